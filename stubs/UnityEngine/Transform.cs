// Stand-in for the Unity engine's Transform: the parent/child tree and local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		/// <summary>
		/// With worldPositionStays, this stub keeps only the world position and rotation and leaves
		/// localScale as it was. Unity also changes the local scale, so that the world scale stays
		/// the same under the new parent.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			Vector3 pos = position; Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this); else GameObject.roots.Remove(gameObject);
			_parent = p;
			if (p != null) p.children.Add(this); else if (!gameObject.destroyed) GameObject.roots.Add(gameObject);
			if (worldPositionStays) { position = pos; rotation = rot; }
			if (wasActive != gameObject.activeInHierarchy) EngineLoop.ActiveChanged(gameObject, gameObject.activeInHierarchy);
		}

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public Vector3 position
		{
			get => _parent != null ? _parent.TransformPoint(localPosition) : localPosition;
			set => localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation
		{
			get => _parent != null ? _parent.rotation * localRotation : localRotation;
			set => localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent != null ? _parent.TransformPoint(v) : v;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = _parent != null ? _parent.InverseTransformPoint(p) : p;
			v = Quaternion.Inverse(localRotation) * (v - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		public Matrix4x4 worldToLocalMatrix { get { Vector3 o = InverseTransformPoint(Vector3.zero); return new Matrix4x4(InverseTransformPoint(Vector3.right) - o, InverseTransformPoint(Vector3.up) - o, InverseTransformPoint(Vector3.forward) - o, o); } }
		static float Div(float a, float b) => b != 0 ? a / b : 0;

		public void Translate(Vector3 d) => Translate(d, Space.Self);
		public void Translate(Vector3 d, Space space) => position += space == Space.Self ? rotation * d : d;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 target)
		{
			Vector3 d = (target - position).normalized;
			float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = -(float)System.Math.Asin(Mathf.Clamp(d.y, -1, 1)) * Mathf.Rad2Deg;
			rotation = Quaternion.Euler(pitch, yaw, 0);
		}
	}
}
