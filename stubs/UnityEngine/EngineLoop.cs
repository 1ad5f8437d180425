// Stand-in for the Unity engine's player loop: component life cycle (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines and deferred Destroy, run one frame at a time by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal class MonoBehaviourState { public bool awoken, enabledCalled, started; }

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		internal Func<bool> ready;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : 0f;
		public bool allowSceneActivation = true;
		public int priority;
	}

	public static class EngineLoop
	{
		/// <summary>The fixed time step of one frame, in seconds.</summary>
		public static float step = 1f / 30f;
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<Task> pending = new List<Task>();
		internal static readonly List<Action> frameActions = new List<Action>();

		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame and Destroy.</summary>
		public static void Frame()
		{
			pending.RemoveAll(t => t.IsCompleted);
			if (pending.Count > 0) Task.WaitAny(pending.ToArray(), (int)(step * 1000));
			Time.Advance(step);
			foreach (Action a in frameActions.ToArray()) a();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.isActiveAndEnabled && mb.state.awoken && !mb.state.started && !mb.destroyed)
				{
					mb.state.started = true;
					Call(mb, "Start");
				}
			Physics.Triggers();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.state.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update");
			ResumeCoroutines(false);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.state.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate");
			ResumeCoroutines(true);
			foreach (var d in destroys.ToArray())
				if (d.time <= Time.time) { destroys.Remove(d); d.obj.DestroyNow(); }
		}

		/// <summary>Runs frames for the given number of seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / step));
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Sends OnApplicationPause to the active scripts, as Unity does when the app goes to the background and back.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.isActiveAndEnabled && !mb.destroyed) mb.CallMessage("OnApplicationPause", paused);
		}

		/// <summary>Destroys every object and clears the loop, as a new start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.roots.ToArray()) go.DestroyNow();
			behaviours.Clear(); coroutines.Clear(); sceneScripts.Clear(); built.Clear(); destroys.Clear(); frameActions.Clear();
			Time.Reset();
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.endOfFrame != endOfFrame) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				bool ready;
				try { ready = co.ready(); }
				catch (Exception e) { Debug.LogException(e); ready = true; }
				if (ready) Step(co);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
				if (!moved)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.endOfFrame = y is WaitForEndOfFrame;
				int frame = Time.frameCount;
				float until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
				co.ready = y switch
				{
					WaitForSeconds _ => () => Time.time >= until - 1e-4f,
					WaitForEndOfFrame _ => () => true,
					Coroutine c => () => c.done,
					AsyncOperation op => () => op.isDone,
					_ => () => Time.frameCount > frame,
				};
				return;
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && which(co)) { co.done = true; coroutines.Remove(co); }
		}


		internal static void ScheduleDestroy(Object o, float t)
		{
			if (o is GameObject || o is Component) destroys.Add((o, Time.time + t));
			else o.DestroyNow();
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return;
			try
			{
				object r = m.Invoke(mb, null);
				if (r is IEnumerator e) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static int fillDepth;

		/// <summary>Creates an object as a scene holds it: as Unity fills serialized references from the scene, each null
		/// serialized field of a Component or GameObject type gets a new child holding it (arrays and lists empty, meshes and materials blank), before Awake.</summary>
		public static T CreateSceneObject<T>(string name = null) where T : Component => (T)CreateSceneObject(typeof(T), name);
		public static Component CreateSceneObject(Type type, string name = null) => AddSceneComponent(CreateSceneRoot(name ?? type.Name), type);
		/// <summary>A blank root object of a scene: GetComponent on it adds the asked component, filled.</summary>
		public static GameObject CreateSceneRoot(string name) => new GameObject(name) { isPlaceholder = true };
		/// <summary>The object holds the components it has and no others: GetComponent on it adds none (a scene object whose scripts the host names).</summary>
		public static void Seal(GameObject go) => go.isPlaceholder = false;
		public static Component AddSceneComponent(GameObject go, Type type)
		{
			Component c = null;
			Build(() =>
			{
				fillDepth++;
				try { c = go.AddComponent(type); }
				finally { fillDepth--; }
			});
			return c;
		}

		static int building;
		static readonly List<MonoBehaviour> built = new List<MonoBehaviour>();

		/// <summary>Builds objects as Unity loads a scene or a prefab: every serialized field of every object is set first,
		/// then the active ones get Awake and OnEnable; an object saved hidden waits for its first show.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { if (--building == 0) Wake(); }
		}

		static void Wake()
		{
			int depth = fillDepth;
			fillDepth = 0;
			try
			{
				while (built.Count > 0)
				{
					MonoBehaviour[] list = built.ToArray();
					built.Clear();
					foreach (MonoBehaviour mb in list)
						if (!mb.destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
				}
			}
			finally { fillDepth = depth; }
		}

		// the types whose objects are being filled, outermost first: a field of one of them gets no new object (it would nest without end)
		static readonly HashSet<Type> filling = new HashSet<Type>();

		static void Fill(Component c)
		{
			if (!filling.Add(c.GetType())) return;
			fillDepth++;
			try { FillFields(c, c.transform); }
			finally { fillDepth--; filling.Remove(c.GetType()); }
		}

		// A scene holds each of the game's own scripts once, however many others refer to it: the first object built for a
		// script type serves the references of other owners (an owner's own fields of one type each get their own object).
		internal static readonly Dictionary<Type, Component> sceneScripts = new Dictionary<Type, Component>();

		/// <summary>Fields a scene binds to an object of their own it holds under that name: "PARENT/FIELD" (a field of a serialized
		/// class the script holds also "PARENT/CLASSFIELD.FIELD", which wins), then the object's name.</summary>
		public static readonly Dictionary<string, string> sameObjects = new Dictionary<string, string>();

		static void FillFields(object o, Transform parent, string classField = null)
		{
			HashSet<Type> own = new HashSet<Type>();
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null) continue;
					Type ft = f.FieldType;
					bool gameScript = typeof(MonoBehaviour).IsAssignableFrom(ft) && ft.Assembly != typeof(MonoBehaviour).Assembly;
					bool first = own.Add(ft);
					string key = parent.name + "/" + f.Name;
					if (classField != null && sameObjects.ContainsKey(parent.name + "/" + classField + "." + f.Name)) key = parent.name + "/" + classField + "." + f.Name;
					if (gameScript && (first || filling.Contains(ft)) && !sameObjects.ContainsKey(key) && sceneScripts.TryGetValue(ft, out Component shared) && !shared.destroyed)
						f.SetValue(o, shared);
					else if (filling.Contains(ft)) continue;
					else if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))
					{
						// a child the scene already holds under the field's name (or the name of the object the scene binds it to), else a new one
						string name = sameObjects.TryGetValue(key, out string same) ? same : f.Name;
						GameObject go = parent.Find(name)?.gameObject ?? new GameObject(name) { isPlaceholder = true };
						go.transform.SetParent(parent, false);
						Component c = ft == typeof(GameObject) ? null : ft == typeof(Transform) ? go.transform : go.GetComponent(ft) ?? go.AddComponent(ft);
						f.SetValue(o, ft == typeof(GameObject) ? go : (object)c);
					}
					else if (ft == typeof(Material) || ft == typeof(Mesh)) f.SetValue(o, ft == typeof(Mesh) ? new Mesh() : new Material((Shader)null)); // blank art
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object v = Activator.CreateInstance(ft, true);
						f.SetValue(o, v);
						if (filling.Add(ft))
							try { FillFields(v, parent, f.Name); }
							finally { filling.Remove(ft); }
					}
				}
		}

		internal static void Added(Component c)
		{
			if (c is Collider collider) Physics.colliders.Add(collider);
			if (!(c is MonoBehaviour mb)) { if (fillDepth > 0) Fill(c); return; }
			mb.state = new MonoBehaviourState();
			behaviours.Add(mb);
			if (fillDepth > 0 && mb.GetType().Assembly != typeof(MonoBehaviour).Assembly && !sceneScripts.ContainsKey(mb.GetType())) sceneScripts[mb.GetType()] = mb;
			if (fillDepth > 0) Fill(mb);
			built.Add(mb);
			if (building == 0) Wake();
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.state.awoken) { mb.state.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.state.enabledCalled && mb.gameObject.activeInHierarchy && !mb.destroyed) { mb.state.enabledCalled = true; Call(mb, "OnEnable"); }
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.state.enabledCalled) { mb.state.enabledCalled = false; Call(mb, "OnDisable"); }
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (GameObject g in go.SelfAndDescendants().ToArray())
			{
				if (g.activeInHierarchy != active) continue;
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.state == null || mb.destroyed) continue;
					if (active) Activate(mb);
					else { Deactivate(mb); StopCoroutines(mb, c => true); }
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.state == null || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Activate(mb); else Deactivate(mb);
		}

		internal static void Removed(Component c, bool wasActive)
		{
			if (!(c is MonoBehaviour mb) || mb.state == null) return;
			if (wasActive) Deactivate(mb);
			if (mb.state.awoken) Call(mb, "OnDestroy");
			StopCoroutines(mb, co => true);
			behaviours.Remove(mb);
		}
	}
}
