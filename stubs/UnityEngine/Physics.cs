// Stand-in for Unity's physics queries: rays cast against the box colliders of active objects, the triggers' messages, and layers
// named in the order first asked.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit();
			float nearest = maxDistance;
			bool found = false;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit hit;
				if (((1 << collider.gameObject.layer) & layerMask) == 0) continue;
				if (collider.Raycast(ray, out hit, nearest) && (!found || Vector3.Distance(ray.origin, hit.point) < nearest))
				{
					hitInfo = hit;
					nearest = Vector3.Distance(ray.origin, hit.point);
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		// the colliders made (EngineLoop.Added), and the pairs of triggers that overlapped at the last step
		internal static readonly List<Collider> colliders = new List<Collider>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>The physics step's trigger messages: two enabled triggers on active objects, one of them on a Rigidbody, send
		/// OnTriggerEnter to the scripts of both objects (each with the other's collider) when their bounds begin to overlap, and
		/// OnTriggerExit when they no longer do. Colliders that are no triggers take part in rays only.</summary>
		internal static void Triggers()
		{
			colliders.RemoveAll(c => c.destroyed);
			var live = colliders.Where(c => c.isTrigger && c.enabled && c.gameObject.activeInHierarchy).Select(c => (c, c.bounds, body: c.attachedRigidbody != null)).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++)
					if ((live[i].body || live[j].body) && Overlap(live[i].bounds, live[j].bounds)) now.Add((live[i].c, live[j].c));
			var exits = touching.Where(p => !p.Item1.destroyed && !p.Item2.destroyed && !now.Contains(p)).ToArray();   // a destroyed one sends none
			var enters = now.Where(p => !touching.Contains(p)).ToArray();
			touching = now;
			foreach (var (a, b) in exits) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
			foreach (var (a, b) in enters) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
		}

		static bool Overlap(Bounds a, Bounds b) =>
			Mathf.Abs(a.center.x - b.center.x) <= a.extents.x + b.extents.x && Mathf.Abs(a.center.y - b.center.y) <= a.extents.y + b.extents.y
			&& Mathf.Abs(a.center.z - b.center.z) <= a.extents.z + b.extents.z;

		static void Send(Collider to, string message, Collider other) => to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			int layer = names.IndexOf(layerName);
			if (layer < 0 && !string.IsNullOrEmpty(layerName) && names.Count < 32)
			{
				names.Add(layerName);
				layer = names.Count - 1;
			}
			return layer;
		}

	}
}
