// Stand-in for the NGUI user-interface plug-in's TweenColor: a widget's colour moves from `from` to `to` on the frame loop.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : current; }
		set { current = value; UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}
	Color current = Color.white;
	protected override void Sample(float f) { value = Color.Lerp(from, to, f); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f) { comp.Sample(1f); comp.enabled = false; }
		return comp;
	}
}
