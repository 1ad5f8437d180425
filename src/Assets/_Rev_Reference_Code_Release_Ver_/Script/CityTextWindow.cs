/*
 * Stores one pending bubble text with an optional callback; empty text clears only the text and
 * keeps any earlier callback, and HasText reports whether text is pending.
 */
using System;
using UnityEngine;

/// <summary> ジムリーダーの一言吹き出し </summary>
public class CityTextWindow : SingletonMonoBehaviour<CityTextWindow>
{
	#region MEMBER

	private string mText;
	private System.Action mCallback;

	#endregion

	#region PROPERTY

	public bool HasText { get { return !string.IsNullOrEmpty(mText); } }

	#endregion

	public void PlayText(string text = "", Action callback = null)
	{
		if (string.IsNullOrEmpty(text) == true)
		{
			mText = string.Empty;
		}
		else
		{
			mText = text;
			mCallback = callback;
		}
	}
}
