/*
 * Singleton that drives the tutorial overlay. It reveals message text letter by letter in a window
 * that can fade and move, places pooled pointer markers from world positions (projected through
 * the main camera) or from screen positions, and shows info windows and dialogs. Every position is
 * multiplied by the UIRoot pixelSizeAdjustment to turn screen pixels into UI units. Dialogs take
 * their callbacks just before Show, and each call replaces the ones set earlier. OnClickScreen
 * links taps to text playback: a first tap skips the reveal, and once the text is done a tap runs
 * the stored next action one time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GUI_Tutorial_Properties : SingletonMonoBehaviour<GUI_Tutorial_Properties>
{
	/// <summary>
	/// Side a marker points toward; GUI_Tutorial_DirectionObject maps each value to an icon
	/// rotation and a shadow offset.
	/// </summary>
	public enum DIRECTION
	{
		TOP,
		LEFT,
		RIGHT,
		BOTTOM
	}

	/// <summary>
	/// Key for GetWindowInstance, which maps each member to one serialized info window.
	/// </summary>
	public enum WINDOW_TYPE
	{
		BATTLE_END_DECISION,
		ELEMENT_DIAGRAM,
		DAMAGE_INFO,
		RARITY_INFO,
		SP_SKILL_INFO,
		TROOPS_TYPE_INFO,
		CHARGE_INFO,
		COMBO_INFO,
		COMBO_INFO_B,
		DONT_SPAWN_AREA,
		TAP_OR_SWIPE_SPAWN
	}

	[SerializeField]
	private UIRoot _uiroot;

	[SerializeField]
	private GUI_UserActionEventSetting _userActionEventSetting;

	[SerializeField]
	private UIAtlas _troopsIconAtlas;

	/// <summary>
	/// Start resizes this to cover the whole screen in UI units so it can catch taps anywhere.
	/// </summary>
	[SerializeField]
	private BoxCollider _touchCollider;

	/// <summary>
	/// Marker pools read by the Add methods; each call takes one instance from the matching pool.
	/// </summary>
	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _tapObjectPool;

	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _tapSwipeObjectPool;

	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _swipeObjectPool;

	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _lookObjectPool;

	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _advanceObjectPool;

	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _recessionObjectPool;

	[SerializeField]
	private GUI_BattleB_ObjectPoolManager _lookSquareObjectPool;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _battleEndDecisionWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _elementDiagramWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _damageInfoWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _rarityInfoWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _spSkillInfoWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _troopsTypeInfoWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _chargeInfoWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _comboInfoWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _comboInfoBWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _dontSpawnAreaWindow;

	[SerializeField]
	private GUI_Tutorial_BaseWindow _tapOrSwipeSpawnWindow;

	[SerializeField]
	private GUI_Tutorial_UserNameInputWindow _userNameInputWindow;

	[SerializeField]
	private GUI_Tutorial_ReplyWindow _userNameErrorWindow;

	[SerializeField]
	private GUI_Tutorial_ReplyWindow _confirmDownloadWindow;

	[SerializeField]
	private GUI_Tutorial_ReplyWindow _settingPushAlertWindow;

	[SerializeField]
	private GUI_Tutorial_SelectPlaceWindow _settingBirthplaceWindow;

	[SerializeField]
	private GUI_Tutorial_SelectPlaceWindow _settingCurrentplaceWindow;

	[SerializeField]
	private GUI_Tutorial_ReplyWindow _confirmStartTutorialWindow;

	[SerializeField]
	private GUI_Tutorial_ReplyWindow _reConfirmStartTutorialWindow;

	[SerializeField]
	private GUI_Tutorial_ReplyWindow _howStartTutorialWindow;

	[SerializeField]
	private UIWidget _textWindow;

	[SerializeField]
	private UILabel _messageLabel;

	[SerializeField]
	private UISprite _endTouchEffectSprite;

	/// <summary>
	/// Seconds between reveal steps in PlayTextCoroutine.
	/// </summary>
	public float textSpeed = 0.1f;

	/// <summary>
	/// Set by OnClickScreen to stop the reveal early; PlayTextCoroutine clears it at the start of
	/// each run.
	/// </summary>
	private bool _scrubbed;

	/// <summary>
	/// Callback for the next tap after the text is fully shown; OnClickScreen clears it before
	/// calling it.
	/// </summary>
	private Action _nextTouchAction;

	/// <summary>
	/// Shared iTween settings for MoveTextWindow; the position key is overwritten on each call.
	/// </summary>
	private Hashtable _windowHashTable;

	/// <summary>
	/// Reads and writes isNomal on the user action event setting.
	/// </summary>
	public bool nomal
	{
		get
		{
			return _userActionEventSetting.isNomal;
		}
		set
		{
			_userActionEventSetting.isNomal = value;
		}
	}

	/// <summary>
	/// Builds the move tween settings once, then starts loading the troops icon atlas; success and
	/// failure are only logged.
	/// </summary>
	protected override void ChildAwake()
	{
		_windowHashTable = iTween.Hash("time", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutCubic);
		StartCoroutine(GUI_AssetBundle.instance.UpdateTroopsIconAtlas(_troopsIconAtlas, delegate
		{
			UnityEngine.Debug.Log("SuccessTroopsIconAtlas");
		}, delegate(string error)
		{
			UnityEngine.Debug.Log("ErrorTroopsIconAtlas:" + error);
		}, false));
	}

	private void Start()
	{
		// Screen size in pixels times pixelSizeAdjustment gives the size in UI units, e.g.
		// 1280×720 at 1.5 becomes 1920×1080.
		_touchCollider.size = new Vector3(Screen.width, Screen.height, 0f) * _uiroot.pixelSizeAdjustment;
		// Centering at half the size puts the collider's corner at the local origin, so it spans
		// from there up and to the right.
		_touchCollider.center = new Vector3(_touchCollider.size.x * 0.5f, _touchCollider.size.y * 0.5f, 0f);
	}

	public void ShowTextWindow(Action completeAction = null)
	{
		StartCoroutine(TextWindowCoroutine(true, completeAction));
	}

	/// <summary>
	/// With isRelative the position is a fraction of the screen, turned into pixels by
	/// GetRelativePosition before scaling to UI units.
	/// </summary>
	public void ShowTextWindow(Vector2 screenPosition, bool isRelative, Action action = null)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		_textWindow.transform.localPosition = screenPosition * _uiroot.pixelSizeAdjustment;
		StartCoroutine(TextWindowCoroutine(true, action));
	}

	public void HideTextWindow(Action action = null)
	{
		StartCoroutine(TextWindowCoroutine(false, action));
	}

	/// <summary>
	/// Fades alpha linearly over 0.2 s, e.g. 0.1 s after the start the alpha is 0.5 when showing
	/// and 0.5 when hiding.
	/// </summary>
	private IEnumerator TextWindowCoroutine(bool isActive, Action completeAction)
	{
		float time = 0.2f;
		float startTime = Time.time;
		float progress = 0f;
		while (Time.time < startTime + time)
		{
			progress = (Time.time - startTime) / time;
			_textWindow.alpha = ((!isActive) ? (1f - progress) : progress);
			yield return null;
		}
		// The loop can end before progress reaches 1, so the final alpha is set exactly before the
		// callback runs.
		_textWindow.alpha = ((!isActive) ? 0f : 1f);
		if (completeAction != null)
		{
			completeAction();
		}
	}

	public void MoveTextWindow(Vector2 screenPosition, bool isRelative, Action action = null)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		// Same screen-to-UI conversion as ShowTextWindow, but here it feeds a 0.4 s tween.
		Vector3 localPosition = screenPosition * _uiroot.pixelSizeAdjustment;
		_windowHashTable["position"] = localPosition;
		iTween.MoveTo(_textWindow.gameObject, _windowHashTable);
		if (action != null)
		{
			// The callback waits the tween's own duration, so it runs when the move should be
			// finished.
			StartCoroutine(MoveTextWindowCoroutine((float)_windowHashTable["time"], action));
		}
	}

	private IEnumerator MoveTextWindowCoroutine(float time, Action completeAction)
	{
		yield return new WaitForSeconds(time);
		completeAction();
	}

	/// <summary>
	/// Null or empty text clears the label and hides the end-touch effect; no reveal starts and the
	/// stored next-touch action is left as it was.
	/// </summary>
	public void PlayText(string text = null, Action endAction = null)
	{
		if (text == string.Empty || text == null)
		{
			_endTouchEffectSprite.gameObject.SetActive(false);
			_messageLabel.text = string.Empty;
			return;
		}
		_endTouchEffectSprite.gameObject.SetActive(false);
		// The end-touch effect appears only when the reveal finishes, and OnClickScreen checks it
		// to tell a finished message from one still revealing.
		StartCoroutine(PlayTextCoroutine(text, delegate
		{
			_endTouchEffectSprite.gameObject.SetActive(true);
		}));
		// Stored for the first tap after the reveal, not run when the reveal ends.
		_nextTouchAction = endAction;
	}

	/// <summary>
	/// Each step rebuilds the label as the colour prefix, then the text read so far, then [-]. The
	/// prefix shows one character behind the read position: for "ab" the steps show "" and then
	/// "a", and the full text follows after the loop.
	/// </summary>
	private IEnumerator PlayTextCoroutine(string text, Action endAction)
	{
		_scrubbed = false;
		string showText = string.Empty;
		bool bracket = false;
		int length = text.Length;
		int count = 0;
		while (count < length && !_scrubbed)
		{
			// Reset on every step because the lines below append to the label.
			_messageLabel.text = "[50401F]";
			showText = text.Substring(count++, 1);
			if (showText == "[")
			{
				bracket = true;
			}
			if (showText == "]")
			{
				bracket = false;
				// The extra step makes the substring below end on the ], so a whole markup tag
				// such as [ff0000] shows at once, never half.
				count++;
			}
			// Characters inside a tag are passed over with no delay; at the end of the text the
			// step falls through so the loop still ends.
			if (bracket && count < text.Length)
			{
				continue;
			}
			_messageLabel.text += text.Substring(0, count - 1);
			_messageLabel.text += "[-]";
			yield return new WaitForSeconds(textSpeed);
		}
		// Runs after a normal finish or a skip, so the full text always shows before the callback.
		_messageLabel.text = "[50401F]" + text + "[-]";
		if (endAction != null)
		{
			endAction();
		}
	}

	public void OnClickScreen()
	{
		// An active end effect means the reveal is over, so this tap moves the tutorial on.
		if (_endTouchEffectSprite.gameObject.activeSelf)
		{
			if (_nextTouchAction != null)
			{
				// The field is cleared before the call so the action can call PlayText and store a
				// new next action without that action being wiped.
				Action action = _nextTouchAction;
				_nextTouchAction = null;
				action();
			}
		}
		else if (!_scrubbed)
		{
			// During the reveal a tap only sets the skip flag; the coroutine sees it at its next
			// check and shows the full text.
			_scrubbed = true;
		}
	}

	/// <summary>
	/// The Vector3 overloads take a world position and project it through
	/// GetPixelSizeAdjustmentScreenPosition.
	/// </summary>
	public GUI_Tutorial_Object AddTap(Vector3 position, GUI_Tutorial_Properties.DIRECTION direction = GUI_Tutorial_Properties.DIRECTION.BOTTOM)
	{
		return AddIcon(_tapObjectPool, GetPixelSizeAdjustmentScreenPosition(position), direction);
	}

	/// <summary>
	/// The Vector2 overloads take screen pixels, or fractions of the screen with isRelative, e.g.
	/// (0.5, 0.25) on 1280×720 gives (640, 180) before scaling.
	/// </summary>
	public GUI_Tutorial_Object AddTap(Vector2 screenPosition, bool isRelative, GUI_Tutorial_Properties.DIRECTION direction = GUI_Tutorial_Properties.DIRECTION.BOTTOM)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		return AddIcon(_tapObjectPool, screenPosition * _uiroot.pixelSizeAdjustment, direction);
	}

	public GUI_Tutorial_Object AddTapSwipe(Vector3 position)
	{
		return AddIcon(_tapSwipeObjectPool, GetPixelSizeAdjustmentScreenPosition(position));
	}

	public GUI_Tutorial_Object AddTapSwipe(Vector2 screenPosition, bool isRelative)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		return AddIcon(_tapSwipeObjectPool, screenPosition * _uiroot.pixelSizeAdjustment);
	}

	public GUI_Tutorial_Object AddSwipe(Vector3 position)
	{
		return AddIcon(_swipeObjectPool, GetPixelSizeAdjustmentScreenPosition(position));
	}

	public GUI_Tutorial_Object AddSwipe(Vector2 screenPosition, bool isRelative)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		return AddIcon(_swipeObjectPool, screenPosition * _uiroot.pixelSizeAdjustment);
	}

	public GUI_Tutorial_Object AddLook(Vector3 position, GUI_Tutorial_Properties.DIRECTION direction = GUI_Tutorial_Properties.DIRECTION.BOTTOM)
	{
		return AddIcon(_lookObjectPool, GetPixelSizeAdjustmentScreenPosition(position), direction);
	}

	public GUI_Tutorial_Object AddLook(Vector2 screenPosition, bool isRelative, GUI_Tutorial_Properties.DIRECTION direction = GUI_Tutorial_Properties.DIRECTION.BOTTOM)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		return AddIcon(_lookObjectPool, screenPosition * _uiroot.pixelSizeAdjustment, direction);
	}

	/// <summary>
	/// The pooled object must carry GUI_Tutorial_SliceObject; its localSize is scaled to UI units
	/// the same way as the position.
	/// </summary>
	public GUI_Tutorial_Object AddLookSquare(Vector3 position, Vector2 localSize)
	{
		GameObject instance = _lookSquareObjectPool.GetInstance(true);
		instance.transform.localPosition = GetPixelSizeAdjustmentScreenPosition(position);
		GUI_Tutorial_SliceObject component = instance.GetComponent<GUI_Tutorial_SliceObject>();
		component.localSize = localSize * _uiroot.pixelSizeAdjustment;
		return component;
	}

	public GUI_Tutorial_Object AddLookSquare(Vector2 position, bool isRelative, Vector2 localSize)
	{
		if (isRelative)
		{
			position = GetRelativePosition(position);
		}
		GameObject instance = _lookSquareObjectPool.GetInstance(true);
		instance.transform.localPosition = position * _uiroot.pixelSizeAdjustment;
		GUI_Tutorial_SliceObject component = instance.GetComponent<GUI_Tutorial_SliceObject>();
		component.localSize = localSize * _uiroot.pixelSizeAdjustment;
		return component;
	}

	public GUI_Tutorial_Object AddAdvance(Vector3 position)
	{
		return AddIcon(_advanceObjectPool, GetPixelSizeAdjustmentScreenPosition(position));
	}

	public GUI_Tutorial_Object AddAdvance(Vector2 screenPosition, bool isRelative)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		return AddIcon(_advanceObjectPool, screenPosition * _uiroot.pixelSizeAdjustment);
	}

	public GUI_Tutorial_Object AddRecession(Vector3 position)
	{
		return AddIcon(_recessionObjectPool, GetPixelSizeAdjustmentScreenPosition(position));
	}

	public GUI_Tutorial_Object AddRecession(Vector2 screenPosition, bool isRelative)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		return AddIcon(_recessionObjectPool, screenPosition * _uiroot.pixelSizeAdjustment);
	}

	/// <summary>
	/// Needs GUI_Tutorial_Object on the pooled instance; the position must already be in UI units.
	/// </summary>
	private GUI_Tutorial_Object AddIcon(GUI_BattleB_ObjectPoolManager pool, Vector3 position)
	{
		GameObject instance = pool.GetInstance(true);
		instance.transform.localPosition = position;
		GUI_Tutorial_Object component = instance.GetComponent<GUI_Tutorial_Object>();
		return component;
	}

	/// <summary>
	/// Needs GUI_Tutorial_DirectionObject on the pooled instance, since setting direction rotates
	/// its icon.
	/// </summary>
	private GUI_Tutorial_Object AddIcon(GUI_BattleB_ObjectPoolManager pool, Vector3 position, GUI_Tutorial_Properties.DIRECTION direction)
	{
		GameObject instance = pool.GetInstance(true);
		instance.transform.localPosition = position;
		GUI_Tutorial_DirectionObject component = instance.GetComponent<GUI_Tutorial_DirectionObject>();
		component.direction = direction;
		return component;
	}

	private Vector3 GetPixelSizeAdjustmentScreenPosition(Vector3 position)
	{
		// With no main camera it returns (100, 100, 100) as a fixed fallback.
		if (Camera.main == null)
		{
			return Vector3.one * 100f;
		}
		// WorldToScreenPoint gives pixels plus depth; x and y are scaled to UI units and depth is
		// dropped so the marker sits on the UI plane.
		Vector3 vector = Camera.main.WorldToScreenPoint(position);
		float pixelSizeAdjustment = _uiroot.pixelSizeAdjustment;
		vector.x *= pixelSizeAdjustment;
		vector.y *= pixelSizeAdjustment;
		vector.z = 0f;
		return vector;
	}

	private GUI_Tutorial_BaseWindow GetWindowInstance(WINDOW_TYPE windowType)
	{
		switch (windowType)
		{
		case WINDOW_TYPE.BATTLE_END_DECISION:
			return _battleEndDecisionWindow;
		case WINDOW_TYPE.ELEMENT_DIAGRAM:
			return _elementDiagramWindow;
		case WINDOW_TYPE.DAMAGE_INFO:
			return _damageInfoWindow;
		case WINDOW_TYPE.RARITY_INFO:
			return _rarityInfoWindow;
		case WINDOW_TYPE.SP_SKILL_INFO:
			return _spSkillInfoWindow;
		case WINDOW_TYPE.TROOPS_TYPE_INFO:
			return _troopsTypeInfoWindow;
		case WINDOW_TYPE.CHARGE_INFO:
			return _chargeInfoWindow;
		case WINDOW_TYPE.COMBO_INFO:
			return _comboInfoWindow;
		case WINDOW_TYPE.COMBO_INFO_B:
			return _comboInfoBWindow;
		case WINDOW_TYPE.DONT_SPAWN_AREA:
			return _dontSpawnAreaWindow;
		case WINDOW_TYPE.TAP_OR_SWIPE_SPAWN:
			return _tapOrSwipeSpawnWindow;
		// Every current member is mapped, so null comes back only for a value outside the enum,
		// and callers would then fail when they use the result.
		default:
			return null;
		}
	}

	private Vector2 GetRelativePosition(Vector2 screenPosition)
	{
		return new Vector2((float)Screen.width * screenPosition.x, (float)Screen.height * screenPosition.y);
	}

	public void ShowWindow(WINDOW_TYPE windowType, Vector2 screenPosition, bool isRelative)
	{
		if (isRelative)
		{
			screenPosition = GetRelativePosition(screenPosition);
		}
		GUI_Tutorial_BaseWindow windowInstance = GetWindowInstance(windowType);
		// The position is set before Show, so the window is already in place when OnEnable starts
		// its scale pop.
		windowInstance.trans.localPosition = screenPosition * _uiroot.pixelSizeAdjustment;
		windowInstance.Show();
	}

	public void HideWindow(WINDOW_TYPE windowType)
	{
		GetWindowInstance(windowType).Hide();
	}

	/// <summary>
	/// Hands the callback to the input window's Set member before showing it.
	/// </summary>
	public void ShowUserNameInputWindow(Action<string> action)
	{
		_userNameInputWindow.Set = action;
		_userNameInputWindow.Show();
	}

	public void HideUserNameInputWindow()
	{
		_userNameInputWindow.Hide();
	}

	/// <summary>
	/// Only accept is assigned here; cancel keeps whatever it held before.
	/// </summary>
	public void ShowUserNameErrorWindow(Action action)
	{
		_userNameErrorWindow.accept = action;
		_userNameErrorWindow.Show();
	}

	public void HideUserNameErrorWindow()
	{
		_userNameErrorWindow.Hide();
	}

	public void ShowConfirmDownloadWindow(Action action)
	{
		_confirmDownloadWindow.accept = action;
		_confirmDownloadWindow.Show();
	}

	public void HideConfirmDownloadWindow()
	{
		_confirmDownloadWindow.Hide();
	}

	/// <summary>
	/// Both callbacks are replaced on every show, so callbacks from an earlier show are dropped.
	/// </summary>
	public void ShowSettingPushAlertWindow(Action acceptAction, Action cancelAction)
	{
		_settingPushAlertWindow.accept = acceptAction;
		_settingPushAlertWindow.cancel = cancelAction;
		_settingPushAlertWindow.Show();
	}

	public void HideSettingPushAlertWindow()
	{
		_settingPushAlertWindow.Hide();
	}

	/// <summary>
	/// Birthplace and current-place windows share one type; each gets its own callback through act.
	/// </summary>
	public void ShowSettingBirthplaceWindow(Action<Share.AREA> action)
	{
		_settingBirthplaceWindow.act = action;
		_settingBirthplaceWindow.Show();
	}

	public void HideSettingBirthplaceWindow()
	{
		_settingBirthplaceWindow.Hide();
	}

	public void ShowSettingCurrentplaceWindow(Action<Share.AREA> action)
	{
		_settingCurrentplaceWindow.act = action;
		_settingCurrentplaceWindow.Show();
	}

	public void HideSettingCurrentplaceWindow()
	{
		_settingCurrentplaceWindow.Hide();
	}

	public void ShowConfirmStartTutorialWindow(Action acceptAction, Action cancelAction)
	{
		_confirmStartTutorialWindow.accept = acceptAction;
		_confirmStartTutorialWindow.cancel = cancelAction;
		_confirmStartTutorialWindow.Show();
	}

	public void HideConfirmStartTutorialWindow()
	{
		_confirmStartTutorialWindow.Hide();
	}

	public void ShowReConfirmStartTutorialWindow(Action acceptAction, Action cancelAction)
	{
		_reConfirmStartTutorialWindow.accept = acceptAction;
		_reConfirmStartTutorialWindow.cancel = cancelAction;
		_reConfirmStartTutorialWindow.Show();
	}

	public void HideReConfirmStartTutorialWindow()
	{
		_reConfirmStartTutorialWindow.Hide();
	}

	/// <summary>
	/// Only accept is assigned; cancel keeps any earlier value.
	/// </summary>
	public void ShowHowStartTutorialWindow(Action action)
	{
		_howStartTutorialWindow.accept = action;
		_howStartTutorialWindow.Show();
	}

	public void HideHowStartTutorialWindow()
	{
		_howStartTutorialWindow.Hide();
	}
}
