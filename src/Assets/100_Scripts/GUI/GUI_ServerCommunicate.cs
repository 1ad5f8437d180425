/*
 * Tracks whether a server exchange is in progress and shows a loading sprite with "CONNECTING"
 * text through a delayed coroutine. Setting communicating to true creates a kgCoroutineDelay
 * wrapper that Update steps each frame; it yields _delayTime and then shows the sprite. Setting it
 * to false hides the sprite and drops the wrapper. A button starts a simulated exchange that
 * clears communicating after yielding _simulateTime.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GUI_ServerCommunicate : SingletonMonoBehaviour<GUI_ServerCommunicate>
{
	[SerializeField]
	private GUI_UserActionEventSetting _userActionEventSetting = null;

	[SerializeField]
	private GUI_LoadB_ChangeText _loadingBar = null;

	[SerializeField]
	private UISprite _loading = null;

	[SerializeField]
	private UIButtonScale _simulateButton = null;

	[SerializeField]
	private float _delayTime = 1.0f;

	[SerializeField]
	private float _simulateTime = 10.0f;

	private evrovel.unity.kgCoroutineDelay _showWidgetCoroutine = null;
	private evrovel.unity.kgCoroutineDelay _simulateCoroutine = null;

	// 通信エラーのアラートを後で出すか (呼び出し側が自分で出す)
	public bool isDelayAlertDisp;

	private bool _communicating = false;
	public bool communicating
	{
		get { return (_communicating); }
		set
		{
			_communicating = value;
			// lockFlag is the inverse of communicating, so it is false while an exchange is in
			// progress.
			_userActionEventSetting.lockFlag = (_communicating == false);
			if (_communicating == true)
			{
				// A wrapper that is already pending is kept, so setting true twice does not
				// restart the delay.
				if (_showWidgetCoroutine == null)
					_showWidgetCoroutine = new evrovel.unity.kgCoroutineDelay(showWidgetCoroutine, false);
			}
			else
			{
				hideSprite();
				// Dropping the wrapper stops its showing step; showSprite also rechecks
				// _communicating.
				_showWidgetCoroutine = null;
			}
		}
	}

	public void simulate(float time)
	{
		_simulateTime = time;
		communicating = true;
		_simulateCoroutine = new evrovel.unity.kgCoroutineDelay(simulateCoroutine, false);
	}

	protected override void ChildAwake()
	{
		base.ChildAwake();
		UIEventListener.Get(_simulateButton.gameObject).onClick += (go) => simulate(_simulateTime);
	}

	private void Update()
	{
		if (_showWidgetCoroutine != null)
		{
			// next() advances the wrapper one step, and false means it has finished, so it is
			// released.
			if (_showWidgetCoroutine.next() == false)
				_showWidgetCoroutine = null;
		}
		if (_simulateCoroutine != null)
		{
			if (_simulateCoroutine.next() == false)
				_simulateCoroutine = null;
		}
	}

	private System.Collections.IEnumerator showWidgetCoroutine()
	{
		yield return _delayTime;
		showSprite();
	}

	private System.Collections.IEnumerator simulateCoroutine()
	{
		yield return _simulateTime;
		communicating = false;
	}

	private void showSprite(bool isShow = true)
	{
		// Shows only while communicating is still true, so a late show after communicating went
		// false keeps the sprite hidden.
		bool isActive = (isShow != false) && (_communicating == true);
		_loading.gameObject.SetActive(isActive);
		if ((isActive != false) && (_loadingBar != null))
			_loadingBar.show("CONNECTING", new string[] { ".", "..", "..." }, false);
	}

	private void hideSprite()
	{
		showSprite(false);
	}
}
