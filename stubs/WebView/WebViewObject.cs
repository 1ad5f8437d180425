// Stand-in for the unity-webview plug-in's WebViewObject: a native web view that has no window here; it keeps the page, margins and visibility it is given.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> callback;

	public string url { get; private set; }
	public bool visibility { get; private set; }
	public int left { get; private set; }
	public int top { get; private set; }
	public int right { get; private set; }
	public int bottom { get; private set; }

	public void Init(Action<string> cb)
	{
		callback = cb;
	}

	public void LoadURL(string url)
	{
		this.url = url;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public void SetVisibility(bool v)
	{
		visibility = v;
	}

	// the page's script calls back through this
	public void CallFromJS(string message)
	{
		if (callback != null)
		{
			callback(message);
		}
	}
}
