// Stand-in for the unity-webview plug-in's WebViewObject: a native web view, which has no window here; it shows nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> cb) { }

	public void LoadURL(string url) { }

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void SetVisibility(bool v) { }
}
