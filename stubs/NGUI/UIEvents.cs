// Stand-in for the NGUI user-interface plug-in's input and events: UICamera, UIButton, UIEventListener, EventDelegate.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;
	public bool oneShot;
	public EventDelegate(Callback call) { callback = call; }
	public void Execute() { callback?.Invoke(); }

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			d.Execute();
			if (d.oneShot) list.Remove(d);
		}
	}
	public static EventDelegate Add(List<EventDelegate> list, Callback call) => Add(list, call, false);
	public static EventDelegate Add(List<EventDelegate> list, Callback call, bool oneShot)
	{
		EventDelegate d = new EventDelegate(call) { oneShot = oneShot };
		list.Add(d);
		return d;
	}
	public static void Set(List<EventDelegate> list, Callback call) { list.Clear(); Add(list, call); }
	public static bool Remove(List<EventDelegate> list, Callback call) => list.RemoveAll(d => d.callback == call) > 0;
}

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Never assigned in this stub, so it stays at its default; NGUI sets it from the raycast of
	/// each touch.
	/// </summary>
	public static RaycastHit lastHit;
	public static Camera mainCamera => Camera.main;
	/// <summary>
	/// Always the main camera here; in NGUI it is the camera that received the latest event.
	/// </summary>
	public static Camera lastCamera => Camera.main;
}

/// <summary>Receives NGUI's touch messages (OnClick, OnPress, OnDrag) and hands them to its delegates.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;
	public object parameter;

	public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	void OnClick() { onClick?.Invoke(gameObject); }
	void OnPress(bool isPressed) { onPress?.Invoke(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { onDrag?.Invoke(gameObject, delta); }
}

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;
	public List<EventDelegate> onClick = new List<EventDelegate>(), onPress = new List<EventDelegate>(), onRelease = new List<EventDelegate>();
	void OnClick() { current = this; EventDelegate.Execute(onClick); current = null; }
	void OnPress(bool pressed) { current = this; EventDelegate.Execute(pressed ? onPress : onRelease); current = null; }
	public List<EventDelegate> onDeselect = new List<EventDelegate>();
	void OnSelect(bool selected) { current = this; if (!selected) EventDelegate.Execute(onDeselect); current = null; }
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }
	public Color defaultColor = Color.white, disabledColor = Color.gray;
	public State state { get; set; }
	public Color hover = Color.white, pressed = Color.gray;
	public Color pressedTone = Color.gray;

	/// <summary>
	/// Only sets the state here; NGUI's also tweens the target widget to that state's colour.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate) { state = shouldBeEnabled ? State.Normal : State.Disabled; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool _isEnabled = true;
	public virtual bool isEnabled
	{
		get => _isEnabled && enabled;
		set   // as NGUI, a button switched off switches its collider off: no touch reaches it
		{
			_isEnabled = value;
			state = value ? State.Normal : State.Disabled;
			foreach (Collider col in GetComponents<Collider>()) col.enabled = value;
		}
	}
	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}
