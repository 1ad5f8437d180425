// Stand-in for the NGUI user-interface plug-in's tweens: UITweener, TweenAlpha, TweenScale, TweenPosition (values move from `from` to `to` on the frame loop).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay, duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor, started = -1f;
	bool forward = true;

	public float tweenFactor { get => factor; set { factor = Mathf.Clamp01(value); Sample(factor); } }

	/// <summary>
	/// Plays once on scaled Time.time and deltaTime; NGUI's tweener can also loop or ping-pong by
	/// its style, and by default it ignores the time scale.
	/// </summary>
	void Update()
	{
		if (started < 0f) started = Time.time;
		if (Time.time < started + delay) return;
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		tweenFactor = factor + (forward ? step : -step);
		if (forward ? factor >= 1f : factor <= 0f)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	public void ResetToBeginning() { started = -1f; tweenFactor = forward ? 0f : 1f; }
	public void PlayReverse() { Play(false); }
	public void Play(bool forward) { this.forward = forward; started = -1f; enabled = true; }

	protected abstract void Sample(float f);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
		comp.duration = duration;
		comp.delay = 0f;
		comp.forward = true;
		comp.factor = 0f;
		comp.started = -1f;
		comp.enabled = true;
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : current; }
		set { current = value; UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}
	float current = 1f;
	protected override void Sample(float f) { value = Mathf.Lerp(from, to, f); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f); comp.enabled = false; }
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	public Vector3 value { get => transform.localScale; set => transform.localScale = value; }
	protected override void Sample(float f) { value = Vector3.Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public Vector3 value { get => transform.localPosition; set => transform.localPosition = value; }
	protected override void Sample(float f) { value = Vector3.Lerp(from, to, f); }
}
