// Stand-in for Unity's physics bodies: a Rigidbody and a sphere trigger keep their settings; no physics step runs.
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
		public bool isTrigger;
	}
}
