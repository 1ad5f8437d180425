/*
 * Covers the screen by tweening one sprite's alpha up to 1, runs a callback while it is opaque,
 * then tweens the alpha back to 0 and runs a second callback. Each half waits _fadeTime seconds,
 * so the whole sequence takes twice that.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面を単色でフェードアウトさせ、切り替えてからフェードインする
/// </summary>
public class GUI_BattleB_ColorFade : MonoBehaviour
{
	[SerializeField]
	private UISprite _sprite;

	[SerializeField]
	private float _fadeTime = 0.3f;

	/// <summary>
	/// フェードアウトしてonFadeOutを呼び、フェードインしてonFadeInを呼ぶ
	/// </summary>
	public void FadeOutIn(Action onFadeOut, Action onFadeIn)
	{
		gameObject.SetActive(true);
		StartCoroutine(FadeOutInCoroutine(onFadeOut, onFadeIn));
	}

	private IEnumerator FadeOutInCoroutine(Action onFadeOut, Action onFadeIn)
	{
		TweenAlpha.Begin(_sprite.gameObject, _fadeTime, 1f);
		yield return new WaitForSeconds(_fadeTime);

		if(onFadeOut != null) {
			onFadeOut();
		}

		TweenAlpha.Begin(_sprite.gameObject, _fadeTime, 0f);
		yield return new WaitForSeconds(_fadeTime);

		if(onFadeIn != null) {
			onFadeIn();
		}
	}
}
