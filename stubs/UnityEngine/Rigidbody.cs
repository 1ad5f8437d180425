// Stand-in for Unity's physics bodies: a Rigidbody and a sphere collider keep their settings; no body moves (the physics step
// sends trigger messages only, Physics.Triggers).
namespace UnityEngine
{
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, freezeRotation, isKinematic;
		public RigidbodyConstraints constraints;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)))); } }
	}
}
