// Stand-in for the iTween animation plug-in: ValueTo, MoveTo and ScaleTo reach their end values over their time on the
// frame loop (ShakePosition shakes by its amount and comes back), sending "onupdate" each frame and "oncomplete" at the end (a
// method's name, or an Action to call).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutBack, easeInBack, easeOutBounce, spring, punch, easeOutElastic, easeOutQuint, easeOutSine }

	Hashtable args = new Hashtable();   // none for a tween added bare (a placeholder's GetComponent), which ends at once
	string kind;
	float elapsed, time, delay;
	object from, to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLower()] = args[i + 1];   // a parameter's name in any case, as iTween unifies them
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, "value", args["from"], args["to"]);
	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = args["islocal"] is bool b && b;
		Vector3 start = local ? target.transform.localPosition : target.transform.position;
		Launch(target, args, local ? "movelocal" : "move", start, EndVector(args, "position", start));
	}
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale", target.transform.localScale, EndVector(args, "scale", target.transform.localScale));
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		bool local = args["islocal"] is bool b && b;
		Launch(target, args, local ? "shakelocal" : "shake", local ? target.transform.localPosition : target.transform.position, args["amount"] is Vector3 v ? v : Vector3.zero);
	}
	public static void Stop(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) Destroy(t); }
	public static void Stop(GameObject target, bool includechildren) { foreach (iTween t in includechildren ? target.GetComponentsInChildren<iTween>() : target.GetComponents<iTween>()) Destroy(t); }

	static Vector3 EndVector(Hashtable args, string key, Vector3 start)
	{
		if (args[key] is Vector3 v) return v;
		if (args[key] is Transform t) return t.position;
		Vector3 end = start;
		if (args.ContainsKey("x")) end.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) end.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) end.z = System.Convert.ToSingle(args["z"]);
		return end;
	}

	static void Launch(GameObject target, Hashtable args, string kind, object from, object to)
	{
		iTween t = target.AddComponent<iTween>();
		t.args = args; t.kind = kind; t.from = from; t.to = to;
		t.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		t.delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
	}

	void Update()
	{
		if (args == null) return;   // added bare (GetComponent on a scene object), not launched: no tween
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float p = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(p);
		if (p < 1f) return;
		Destroy(this);
		Send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
	}

	void Apply(float p)
	{
		switch (kind)
		{
			case "value":
				object v = from is Vector3 a ? Vector3.Lerp(a, (Vector3)to, p) : from is Color c ? Color.Lerp(c, (Color)to, p) : (object)Mathf.Lerp(System.Convert.ToSingle(from), System.Convert.ToSingle(to), p);
				Send("onupdate", "onupdatetarget", v);
				break;
			case "move": transform.position = Vector3.Lerp((Vector3)from, (Vector3)to, p); break;
			case "movelocal": transform.localPosition = Vector3.Lerp((Vector3)from, (Vector3)to, p); break;
			case "scale": transform.localScale = Vector3.Lerp((Vector3)from, (Vector3)to, p); break;
			case "shake": transform.position = (Vector3)from + (p < 1f ? Vector3.Scale((Vector3)to, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))) : Vector3.zero); break;
			case "shakelocal": transform.localPosition = (Vector3)from + (p < 1f ? Vector3.Scale((Vector3)to, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))) : Vector3.zero); break;
		}
	}

	void Send(string key, string targetKey, object value)
	{
		if (args[key] is System.Action action) action();   // a callback given as an Action, as this project's iTween takes it
		if (!(args[key] is string method)) return;
		GameObject target = args[targetKey] as GameObject ?? gameObject;
		target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}
}
