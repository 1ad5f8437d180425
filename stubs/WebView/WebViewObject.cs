// Stand-in for the unity-webview plug-in's WebViewObject: a native web view, which has no window here; it names the page it loads
// in the log, as Application.OpenURL names the page it sends to the browser.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> cb) { }

	public void LoadURL(string url) { Debug.Log("LoadURL " + url); }

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void SetVisibility(bool v) { }
}
