/*
 * Displays a caution screen that raises onSkip either when its skip button is tapped or after a
 * timed wait, five seconds by default. show starts a frame-driven countdown coroutine, and the
 * skip handler stops it so the timer does not raise onSkip a second time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
public class GUI_TitleB_Caution : GUI_TitleB_ContentBase
{
	#region event
    public event Action onSkip = ()=>{};
    #endregion event

    public float afterShowSecWaitToHide { get { return 5f;  } }//!< showを実行して、このmember秒後にonSkipを実行します

    #region private
    [SerializeField] UIButton _btSkip;
    IEnumerator _timer;
    #endregion private

    #region public methods
    void Awake()
    {
        observeEvt();
     }

    public void show()
    {
		show(afterShowSecWaitToHide);
    }

    public void show(float sec)
    {
        this._timer = waitCoroutine(sec, ()=>{
            this.onSkip();
        });
        // The object is activated before StartCoroutine, since Unity cannot start a coroutine on
        // an inactive object.
        this.gameObject.SetActive(true);
        StartCoroutine(this._timer);
    }
    #endregion public methods

    #region private methods
    void observeEvt()
    {
		UIEventListener.Get(this._btSkip.gameObject).onClick += _go =>
		{
			ShareAction.Instance.GameAction(Share.ACTION.TAP);

			this.onSkip();
			StopCoroutine(this._timer);
		};
    }

	IEnumerator waitCoroutine(float sec, Action callback)
	{
		float t = 0;
		while (t < sec)
		{
			t = t + Time.deltaTime;
			yield return null;
		}

		if (callback != null)
		{
			callback();
		}
	}
    #endregion private methods
}
