// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string _name;
		internal bool destroyed, unplaced;   // as in Unity, a destroyed object, or a component made with new (on no game object), is null
		public HideFlags hideFlags;

		public virtual string name { get => _name; set => _name = value; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed && !o.unplaced;
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed || a.unplaced, bn = ReferenceEquals(b, null) || b.destroyed || b.unplaced;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && (destroyed || unplaced);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static void Destroy(Object o) => Destroy(o, 0f);
		public static void Destroy(Object o, float t)
		{
			if (o) EngineLoop.ScheduleDestroy(o, t);
		}
		public static void DestroyImmediate(Object o) { if (o) o.DestroyNow(); }
		/// <summary>
		/// The flag is ignored and an asset is destroyed like any other object, whereas Unity
		/// refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets) => DestroyImmediate(o);
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// Marks the root of whatever hierarchy holds the object, whereas Unity applies this
			// only to root objects and warns when given a child.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);
		public static Object Instantiate(Object original) => Clone(original);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Clone(original);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		static Object Clone(Object original)
		{
			if (original is GameObject go) return go.CloneTree();
			if (original is Component c) { GameObject copy = c.gameObject.CloneTree(); return copy.GetComponent(c.GetType()); }
			Object o = (Object)original.MemberwiseClone();
			o.GetType().GetField("id", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(o, ++nextId);
			return o;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject root in GameObject.roots.ToArray())
				foreach (GameObject go in root.SelfAndDescendants())
					if (go.activeInHierarchy)
					{
						if (type.IsInstanceOfType(go)) list.Add(go);
						list.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
					}
			return list.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		/// <summary>A prefab loaded as an asset: not in the scene.</summary>
		internal bool isAsset;
		/// <summary>An object of a scene or prefab that the stand-in builds blank: GetComponent adds the asked component
		/// (filled as a scene fills it), as the real scene or prefab would have held it.</summary>
		internal bool isPlaceholder;
		bool _activeSelf = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			roots.Add(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Collider collider => GetComponent<Collider>();
		public Animation animation => GetComponent<Animation>();

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, activeInHierarchy);
		}

		internal IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in transform.children.ToArray())
				foreach (GameObject g in c.gameObject.SelfAndDescendants()) yield return g;
		}

		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className) => AddComponent(Type.GetType("UnityEngine." + className) ?? Type.GetType(className));
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			EngineLoop.Added(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed) ?? Placeholder(type);
		Component Placeholder(Type type) => isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? EngineLoop.AddSceneComponent(this, type) : null;
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T c = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			return c != null ? c : (T)(object)Placeholder(typeof(T));
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) =>
			SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>()
		{
			// The object and its parents are searched even when inactive, whereas Unity's
			// GetComponentInParent without includeInactive skips inactive objects.
			for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponents<T>().FirstOrDefault(); if (c != null) return c; }
			return (T)(object)Placeholder(typeof(T));
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed) received |= mb.CallMessage(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/'); int i = path.IndexOf('/');
				GameObject root = roots.FirstOrDefault(r => r.activeInHierarchy && r.name == path.Substring(0, i));
				Transform t = root?.transform.Find(path.Substring(i + 1));
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			foreach (GameObject root in roots.ToArray())
				foreach (GameObject go in root.SelfAndDescendants())
					if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
		/// Unity, which throws a UnityException for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			roots.ToArray().SelectMany(r => r.SelfAndDescendants()).Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform c in transform.children.ToArray()) c.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray()) { EngineLoop.Removed(c, wasActive); c.destroyed = true; }
			transform.SetParent(null, false);
			roots.Remove(this);
			destroyed = true;
		}

		internal GameObject CloneTree()
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneInto(map);
			void Repoint(object c, Type end, int depth)
			{
				for (Type t = c.GetType(); t != end && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object r && map.TryGetValue(r, out Object nr)) f.SetValue(c, nr);
						else if (f.GetValue(c) is Object[] a && a.Any(e => e != null && map.ContainsKey(e)))   // an array of them too, as Unity serializes it
						{
							Array elements = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
							for (int i = 0; i < a.Length; i++) elements.SetValue(a[i] != null && map.TryGetValue(a[i], out Object ne) ? ne : a[i], i);
							f.SetValue(c, elements);
						}
						else if (f.GetValue(c) is object v && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && v.GetType().IsClass && v.GetType().IsSerializable
							&& !(v is Object) && !(v is Delegate) && v.GetType().Assembly != typeof(object).Assembly && depth < 10)   // a serialized class (to Unity's depth of 10): its own copy, its fields re-pointed
						{
							object copied = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
							Repoint(copied, typeof(object), depth + 1);
							f.SetValue(c, copied);
						}
			}
			foreach (Object o in map.Values.ToArray())
				if (o is Component c && !(c is Transform)) Repoint(c, typeof(Component), 0);
			EngineLoop.Build(() =>
			{
				foreach (GameObject go in copy.SelfAndDescendants().ToArray())
					foreach (Component c in go.components.ToArray()) EngineLoop.Added(c);
			});
			return copy;
		}

		GameObject CloneInto(Dictionary<Object, Object> map)
		{
			// The copy keeps the original name unchanged, whereas Unity's Instantiate names it
			// with "(Clone)" appended.
			GameObject copy = new GameObject(name) { tag = tag, layer = layer, _activeSelf = _activeSelf, isPlaceholder = isPlaceholder };
			map[this] = copy;
			Transform src = transform, dst = copy.transform;
			dst.localPosition = src.localPosition; dst.localRotation = src.localRotation; dst.localScale = src.localScale;
			map[src] = dst;
			foreach (Component c in components.Skip(1))
			{
				Component cc = (Component)c.CloneComponent();
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.children)
			{
				GameObject cg = child.gameObject.CloneInto(map);
				cg.transform.SetParent(dst, false);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		GameObject placed;
		public Component() { unplaced = true; }
		public GameObject gameObject { get => placed; internal set { placed = value; unplaced = value is null; } }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Animation animation => GetComponent<Animation>();
		internal MonoBehaviourState state;

		internal object CloneComponent()
		{
			// MemberwiseClone copies every field, private unserialized ones included, whereas
			// Unity's Instantiate carries over only serialized fields and leaves the others at
			// their initial values.
			Component c = (Component)MemberwiseClone();
			c.state = null;
			return c;
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform) { gameObject.DestroyNow(); return; }
			EngineLoop.Removed(this, gameObject.activeInHierarchy);
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; EngineLoop.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{

		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return EngineLoop.StartCoroutine(this, (IEnumerator)r, methodName);
		}
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, c => c == routine);
		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, c => c.routine == routine);
		public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, c => true);


		internal bool CallMessage(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			if (m == null) return false;
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			if (r is IEnumerator e) StartCoroutine(e);
			return true;
		}
	}
}
