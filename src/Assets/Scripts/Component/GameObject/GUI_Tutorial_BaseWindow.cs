/*
 * Base for tutorial windows: enabling one pops it from 90% scale to full size over 0.2 s, and Show
 * and Hide switch its GameObject on and off.
 */
using UnityEngine;

public class GUI_Tutorial_BaseWindow : MonoBehaviour
{
	public Transform trans;

	private void OnEnable()
	{
		trans.localScale = Vector3.one * 0.9f;
		iTween.ScaleTo(base.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutCubic));
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}
}
