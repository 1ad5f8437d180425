/*
 * Fades a full-screen panel to a solid colour and back by animating UIPanel alpha in coroutines.
 * User input is blocked through GUI_UserActionEventSetting from the start of a fade-out until a
 * fade-in completes. Handlers added to fadeoutEvtAtOnce run once, at the end of the next fade-out
 * given a finish callback, and are then cleared.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class GUI_TownB_Fade : MonoBehaviour
{
	private UIPanel m_Panel;
	private UISprite m_Sprite;
	private System.Action fadeoutAtOnceEvt;

	public event System.Action fadeoutEvtAtOnce
	{
		add { fadeoutAtOnceEvt += value; }
		remove { fadeoutAtOnceEvt -= value; }
	}

	/// <summary>
	/// Panel and Sprite look up their component on first use and cache it.
	/// </summary>
	public UIPanel Panel
	{
		get
		{
			if (m_Panel == null)
			{
				m_Panel = GetComponent<UIPanel>();
			}
			return m_Panel;
		}
	}

	public UISprite Sprite
	{
		get
		{
			if (m_Sprite == null)
			{
				m_Sprite = GetComponentInChildren<UISprite>();
			}
			return m_Sprite;
		}
	}

	public int depth
	{
		get { return Panel.depth; }
	}

	public void fadeout(float duration, System.Action finishCallback = null)
	{
		fadeout(duration, Color.black, finishCallback);
	}

	public void fadeout(float duration, Color color, System.Action finishCallback = null)
	{
        GUI_UserActionEventSetting.SetUseAction( false );
        //- フェードイン、フェードアウト開始時に、業務用操作を一時無効化する
        Panel.alpha			= 0;
        gameObject.SetActive(true);
		Sprite.color		= color;

		StartCoroutine(fadeoutCoroutine(duration, finishCallback));
	}

	//フェードしない指定秒数を待ってからフェードアウト
	public void delayFadeOut(float deleyTime,float duration, Color color, System.Action finishCallback = null)
	{
		gameObject.SetActive(true);

		StartCoroutine( delayCoroutine(deleyTime, ()=> fadeout(  duration,color,finishCallback )) );
	}

	public void fadeIn(float duration, System.Action finishCallback = null)
	{
		var finishAction = finishCallback;

		// When the overlay is already inactive nothing runs, including finishCallback.
		if (gameObject.activeSelf == false) return;

		StartCoroutine(
				fadeinCoroutine(
						duration,
						() =>
						{
							GUI_UserActionEventSetting.SetUseAction(true);
							if (finishAction != null) finishAction();
						}
					)
			);
	}

	private IEnumerator fadeoutCoroutine(float duration, System.Action finishCallback = null)
	{
		float timebuff = 0;
		float fadeBuff = 0;

		while (timebuff < duration) {
			// Alpha is the elapsed fraction, e.g. 0.25s into a 0.5s fade gives 0.5; a duration of
			// zero or less skips the loop and jumps straight to 1.
			fadeBuff         = timebuff/ duration;
			Panel.alpha		 = fadeBuff;
			timebuff += Time.deltaTime;
			yield return null;
		}

		Panel.alpha = 1;
		// One more frame passes at full alpha before any callback runs.
		yield return null;

		if (finishCallback != null)
		{
			// One-shot handlers run before finishCallback and are then cleared; with no
			// finishCallback they stay registered.
			if (fadeoutAtOnceEvt != null)
			{
				fadeoutAtOnceEvt();
				fadeoutAtOnceEvt = null;
			}
			finishCallback();
		}
	}

	private IEnumerator fadeinCoroutine(float duration, System.Action finishCallback)
	{
		//フェードイン時のSoX打ち切り禁止ルールに対策
		for (var i = 0; i < 2; i++)
		{
			yield return null;
		}

		float timebuff = 0;
		float fadeBuff = 0;
		while (timebuff < duration)
		{
			fadeBuff		= 1 - (timebuff / duration);
			Panel.alpha 	= fadeBuff;
			timebuff		+= Time.deltaTime;
			yield return null;
		}
		// The loop ends just short of alpha 0; deactivating the object hides it instead, and
		// fadeIn's wrapper then re-enables input.
		gameObject.SetActive(false);
		if( finishCallback != null )
			finishCallback();
	}

	//決められたフレーム（時間）数、待機してから処理を実行する
	private IEnumerator delayCoroutine(float waitTime, System.Action finishCallback)
	{
		float count = 0;

		while( count < waitTime ){
			count += Time.deltaTime;
			yield return null;
		}

		if( finishCallback != null ){
			finishCallback();
		}
	}
}
