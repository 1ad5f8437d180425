/*
 * Fades an overlay mesh, seen through its own camera, to a color and back by tweening the alpha of
 * its material's _Color with iTween. FadeOut sets alpha to 0, shows the camera and tweens 0 to 1.
 * FadeIn tweens 1 to 0 and hides the camera at the end. Each direction keeps one pending callback,
 * so a new call replaces an unfinished one's callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class GachaFade : MonoBehaviour
{
	[SerializeField] private Camera _camera;
	[SerializeField] private MeshRenderer _mesh;

	private Material _material;
	private Action _onCompleteOut;
	private Action _onCompleteIn;

	void Awake()
	{
		// Renderer.material gives this mesh its own material instance, so alpha changes stay local
		// to it.
		_material = _mesh.material;
	}
	
	public void FadeOut(float time, Action onComplete = null)
	{
		FadeOut(time, Color.black, onComplete);
	}

	public void FadeOut(float time, Color c, Action onComplete = null)
	{
		_onCompleteOut = onComplete;
		c.a = 0.0f;
		_material.SetColor("_Color", c);
	    _camera.gameObject.SetActive(true);
	    // iTween reaches FadeOutUpdate and FadeOutComplete by name, so renaming them breaks the
	    // fade.
	    Hashtable hash = iTween.Hash("from", 0.0f, "to", 1.0f, "time", time, "easetype", iTween.EaseType.linear, "onupdate", "FadeOutUpdate", "oncomplete", "FadeOutComplete");
		iTween.ValueTo(this.gameObject, hash);
	}
	
	public void FadeOutUpdate(float val)
	{
		Color c = _material.GetColor("_Color");
		c.a = val;
		_material.SetColor("_Color", c);
	}
	
	public void FadeOutComplete()
	{
		if(_onCompleteOut != null)
		{
			_onCompleteOut();
		}
	}

	public void FadeIn(float time, Action onComplete = null)
	{
		_onCompleteIn = onComplete;
		_camera.gameObject.SetActive(true);
		Hashtable hash = iTween.Hash("from", 1.0f, "to", 0.0f, "time", time, "easetype", iTween.EaseType.linear, "onupdate", "FadeInUpdate", "oncomplete", "FadeInComplete");
		iTween.ValueTo(this.gameObject, hash);
	}

	public void FadeInUpdate(float val)
	{
		Color c = _material.GetColor("_Color");
		c.a = val;
		_material.SetColor("_Color", c);
	}

	public void FadeInComplete()
	{
		_camera.gameObject.SetActive(false);
		if(_onCompleteIn != null)
		{
			_onCompleteIn();
		}
	}
}
