// Stand-in for the NGUI user-interface plug-in's controls and helpers: UIProgressBar, UISlider, UIScrollBar, UIScrollView, NGUIMath, NGUITools.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UIWidget foregroundWidget, backgroundWidget;
	float _value = 1f;
	public float value
	{
		get => _value;
		set { float v = Mathf.Clamp01(value); if (v == _value) return; _value = v; current = this; EventDelegate.Execute(onChange); current = null; }
	}
	public float alpha = 1f;
	/// <summary>How many positions the bar snaps to (0 or 1: any position).</summary>
	public int numberOfSteps = 0;
	/// <summary>Redraws the bar at its value; nothing is drawn here.</summary>
	public void ForceUpdate() { }
}

public class UISlider : UIProgressBar
{
	/// <summary>The length of the slider's track, in its local units.</summary>
	public float Y => backgroundWidget != null ? backgroundWidget.width : 100f;
}

public class UIScrollBar : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar, verticalScrollBar;
	public void UpdatePosition() { }
	// the view starts at its top (or left), where NGUI's view sets its bars as it lays its contents out
	void Awake() => ResetPosition();
	public void ResetPosition() { if (horizontalScrollBar != null) horizontalScrollBar.value = 0f; if (verticalScrollBar != null) verticalScrollBar.value = 0f; }
	public delegate void OnDragNotification();
	public OnDragNotification onDragFinished;
	public bool shouldMoveVertically = true;
}

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		UIWidget w = content.GetComponent<UIWidget>();
		Vector3 center = relativeTo.InverseTransformPoint(content.position);
		return new Bounds(center, w != null ? new Vector3(w.width, w.height, 0) : Vector3.zero);
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent) => AddChild(parent, (GameObject)null);
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? Object.Instantiate(prefab) : new GameObject();
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}
	public static T AddChild<T>(GameObject parent) where T : Component => AddChild(parent).AddComponent<T>();
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static void Destroy(Object o) { if (o != null) Object.Destroy(o); }
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	string mValue = "";
	/// <summary>The field's text, shown in its label.</summary>
	public string value { get { return mValue; } set { mValue = value ?? ""; if (label != null) label.text = mValue; } }
	public List<EventDelegate> onSubmit = new List<EventDelegate>(), onChange = new List<EventDelegate>();
	public UILabel label;
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name }
	/// <summary>What the keyboard may type into the field: a character it refuses is dropped as it is typed.</summary>
	public Validation validation = Validation.None;
	/// <summary>Text typed on the keyboard, a character at a time, each checked against the validation.</summary>
	public void Insert(string text)
	{
		foreach (char c in text)
		{
			bool digit = c >= '0' && c <= '9', letter = char.IsLetter(c), sign = c == '-' && value.Length == 0;
			switch (validation)
			{
			case Validation.Integer: if (digit || sign) value += c; break;
			case Validation.Float: if (digit || sign || c == '.' && !value.Contains(".")) value += c; break;
			case Validation.Alphanumeric: if (digit || letter) value += c; break;
			case Validation.Username: if (digit || letter) value += char.ToLowerInvariant(c); break;
			case Validation.Name: if (letter || c == ' ' || c == '\'') value += c; break;
			default: value += c; break;
			}
		}
	}
	/// <summary>Whether the field has the keyboard focus; setting it true opens the keyboard on a device.</summary>
	public bool isSelected;
	/// <summary>What the keyboard's return key does: hands the text to the onSubmit list.</summary>
	public void Submit() { current = this; EventDelegate.Execute(onSubmit); current = null; }
	void OnSelect(bool selected) { isSelected = selected; }
}
