// Stand-in for the Unity engine's built-in components: cameras, audio, renderers, colliders. They keep their state and draw or play nothing.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Returns any camera found, while Unity returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectOfType<Camera>();
		public float orthographicSize = 1f, fieldOfView = 60f, depth;
		public Color backgroundColor;
		/// <summary>
		/// Always maps as an orthographic camera and ignores fieldOfView: with a 640 by 1136 screen
		/// and size 1, the point (320, 1136) lands one unit above the camera's centre.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) / Screen.height * 2f * orthographicSize, (p.y - Screen.height / 2f) / Screen.height * 2f * orthographicSize, p.z));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 l = transform.InverseTransformPoint(p); return new Vector3(l.x / (2f * orthographicSize) * Screen.height + Screen.width / 2f, l.y / (2f * orthographicSize) * Screen.height + Screen.height / 2f, l.z); }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Never ends by itself: isPlaying stays true until Stop or Pause, even for a clip that
		/// does not loop, since no sound time passes.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; time = 0; }
		public void Pause() { isPlaying = false; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
		/// <summary>
		/// Holds one material: the getter gives a one-element array and the setter keeps only the
		/// first, while Unity keeps one per sub-mesh.
		/// </summary>
		public Material[] materials { get => new[] { sharedMaterial }; set => sharedMaterial = value.Length > 0 ? value[0] : null; }
	}
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public class Mesh : Object { public Vector2[] uv = new Vector2[0]; }
	public class ParticleSystem : Component
	{
		public float startSpeed = 5f, startSize = 1f, gravityModifier;
		bool _playing = true, _hasParticles = true;
		public bool isPlaying => _playing;
		public void Play(bool withChildren = true) { _playing = true; _hasParticles = true; }
		public void Pause(bool withChildren = true) { _playing = false; }
		public void Stop(bool withChildren = true) { _playing = false; }
		public void Clear(bool withChildren = true) { _hasParticles = false; }
		public bool IsAlive(bool withChildren = true) => _playing && _hasParticles;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public struct Particle { public Vector3 position, velocity; public float lifetime, size; public Color32 color; }
		private readonly System.Collections.Generic.List<Particle> particles = new System.Collections.Generic.List<Particle>();
		public int particleCount => particles.Count;
		/// <summary>
		/// Only stores the particle; nothing moves or ages it, unlike Unity's simulation.
		/// </summary>
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { particles.Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, color = color }); }
		public void Emit(int count) { for (int i = 0; i < count; i++) Emit(transform.position, Vector3.zero, startSize, startLifetime, startColor); }
		public int GetParticles(Particle[] buffer) { int n = System.Math.Min(buffer.Length, particles.Count); particles.CopyTo(0, buffer, 0, n); return n; }
		public void SetParticles(Particle[] buffer, int size) { particles.Clear(); for (int i = 0; i < size; i++) if (buffer[i].lifetime > 0f) particles.Add(buffer[i]); }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody[] r = t.gameObject.GetComponents<Rigidbody>(); if (r.Length > 0) return r[0]; } return null; } }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		/// <summary>
		/// Never hits here; only BoxCollider overrides it, while Unity tests each collider's own
		/// shape.
		/// </summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size));
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			// slab test in the box's own space
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(dd[i]) < 1e-6f) { if (oo[i] < -hh[i] || oo[i] > hh[i]) return false; continue; }
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2)); far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || far < 0) return false;
			Vector3 point = transform.TransformPoint(o + d * Mathf.Max(near, 0) + center);
			if (Vector3.Distance(ray.origin, point) > maxDistance) return false;
			hitInfo.point = point;
			hitInfo.collider = this;
			return true;
		}
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>No device input reaches the stand-in: taps come through the UI's touch messages, and the host presses
	/// the virtual buttons (a touch on the town's 3D objects is "Fire1" at the mouse position).</summary>
	public static class Input
	{
		static readonly System.Collections.Generic.HashSet<string> held = new System.Collections.Generic.HashSet<string>();
		public static void SetButton(string buttonName, bool down) { if (down) held.Add(buttonName); else held.Remove(buttonName); }
		public static int touchCount => 0;
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;
		public static Touch GetTouch(int i) => new Touch();
		// the left mouse button as the host presses it: down and up in the frame after the change
		static int mouseChanged = -1;
		public static void SetMouseButton(bool down) { SetButton("Mouse0", down); mouseChanged = Time.frameCount + 1; }
		public static bool GetMouseButton(int b) => held.Contains("Mouse" + b);
		public static bool GetMouseButtonDown(int b) => GetMouseButton(b) && mouseChanged == Time.frameCount;
		public static bool GetMouseButtonUp(int b) => !GetMouseButton(b) && mouseChanged == Time.frameCount;
		public static bool GetButton(string buttonName) => held.Contains(buttonName);
		public static bool GetKeyDown(KeyCode k) => false;
		public static bool GetKey(KeyCode k) => false;
	}
	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	/// <summary>The immediate-mode debug GUI: nothing is drawn, so no button is ever pressed.</summary>
	public static class GUI
	{
		public static bool Button(Rect position, string text) => false;
	}
}
