// Stand-in for Unity's physics queries: rays cast against the box colliders of active objects, and layers named in the order first asked.
using System;
using System.Collections.Generic;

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
