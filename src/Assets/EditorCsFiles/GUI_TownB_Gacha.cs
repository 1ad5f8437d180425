/*
 * Loads the gacha list from the server, shows one gacha at a time in a window, and runs a draw
 * from confirmation through to the result screen. showGacha first refuses to open while stored
 * troop data is over its limit. Otherwise it fetches the list and stores it. It picks the event
 * tab if any event gacha exists, and the rare tab if not. Only then does it open the Gacha
 * contents, whose showing() fills the window for that type. Tab clicks swap two window instances
 * and give the new current one its data. Buy buttons go through a confirm dialog, the server call,
 * GachaAnimation and finally the result screen. disposeBanner frees every loaded entry.
 */
using System;
using System.Linq;
using UnityEngine;


public partial class GUI_TownB_Gacha : GUI_TownB_Contents
{
	/// <summary>
	/// Both events start with an empty handler, so they can be invoked when nothing has subscribed.
	/// </summary>
	public event Action openEvt = () => { };
	public event Action startGachaEvt = () => { };

	[SerializeField]
	private GUI_TownB_GachaWindow _window;
	[SerializeField]
	private TabButton _eventTab;
	[SerializeField]
	private TabButton _rareTab;
	[SerializeField]
	private TabButton _friendTab;
	[SerializeField]
	private UIButton _next;
	[SerializeField]
	private UIButton _prev;
	[SerializeField]
	private GUI_TownB_ProvideWindow _provideWindow;
	[SerializeField]
	private UILabel _eventLabel;
	[SerializeField]
	private UIWidget _tmp;

	/// <summary>
	/// Set by showGacha and set to null by disposeBanner. SetGachaWindow reads it, so the list must
	/// be loaded before the window is shown.
	/// </summary>
	Share.GachaData[] _allGachaData;
	/// <summary>
	/// These two hold the serialized window and its clone and trade places on each tab change. Only
	/// _curWindow gets data, and the buy and provide buttons read from it.
	/// </summary>
	GUI_TownB_GachaWindow _curWindow;
	GUI_TownB_GachaWindow _nextWindow;
	/// <summary>
	/// Taken before the swap in ChangeGachaType, so they point at the outgoing and incoming windows
	/// for UpdateTween.
	/// </summary>
	GUI_TownB_GachaWindow _curUpdWindow;
	GUI_TownB_GachaWindow _nextUpdWindow;
	Share.GACHA_TYPE _gachaType;
	/// <summary>
	/// Captured when a buy button is clicked, so the animation and the result screen use the type
	/// chosen at that moment.
	/// </summary>
	Share.GACHA_TYPE _lastGachaType;
	Share.TurnGachaData[] _gachaResults;
	Share.ReceivedItemInformation[] _receivedItemInfos;

	Share.GACHA_TYPE gachaType
	{
		get { return _gachaType; }
		set { _gachaType = value; }
	}

	bool _hasEvent = false;
	public bool hasEvent
	{
		get { return _hasEvent; }
		// The setter also shows or hides the event tab's back sprite and sets the event label's
		// bottom anchor offset (-328 with an event, -234 without). Assign through the property,
		// not the field.
		private set
		{
			_hasEvent = value;
			_eventTab.interactable = hasEvent;
			if(hasEvent)_eventLabel.bottomAnchor.absolute = -328;
			else _eventLabel.bottomAnchor.absolute = -234;
		}
	}

	public void showGacha()
	{
		// This check runs before any request. When storage is over, an alert is drawn one depth
		// below the fade and nothing is fetched or opened.
		if( ShareTroopsDB.inst.IsStoreOverTroopsData() == true ) {
			var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertTroopsDataOver;
			alert.thisWindow.panelDepth = controller.fade.depth - 1;
			alert.showAlert(true, null);
			return;
		}
		// The communicating flag covers only the request. The callback clears it first, for
		// success and failure alike.
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		ShareGacha.Instance.GetGacaDataAsync(delegate(Share.GachaData[] allGacha, Share.SERVER_CODE code) {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			// A null list counts as failure: the server code goes to the common error alert and
			// the contents stay closed.
			if(allGacha == null) {
				var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.showServerCommonError(0, code, null);
				return;
			}
			_allGachaData = allGacha;
			// Registered so that leaving the city frees the banners. disposeBanner clears this
			// hook again.
			CityMain.setExitEvent(disposeBanner);
			hasEvent = _allGachaData.Any(data => data.GachaType == Share.GACHA_TYPE.EVENT);
			// Example: a list holding only RARE and FRIEND entries gives hasEvent false, which
			// selects the RARE type and hides the event tab's back sprite.
			gachaType = hasEvent ? Share.GACHA_TYPE.EVENT : Share.GACHA_TYPE.RARE;
			openEvt();

			// Opened last because showing() calls SetGachaWindow, which needs both _allGachaData
			// and gachaType already set.
			base.controller.Open(GUIEnum.MainContents.Gacha);
		});
	}

	public override void setupLayout(GUI_TownB_ContentsLayout layout, UIPanel root)
	{
		_tmp.topAnchor.target = layout.headerTransform;
		_tmp.leftAnchor.target = layout.headerTransform;
		_tmp.rightAnchor.target = layout.headerTransform;
		_eventLabel.leftAnchor.target = layout.middleTransform;
		_eventLabel.rightAnchor.target = layout.middleTransform;

	}

	//全てリリース　重い
	public void disposeBanner()
	{
		if(_allGachaData != null) {
			foreach(var data in _allGachaData)data.Dispose();
			_allGachaData = null;
		}
		Resources.UnloadUnusedAssets();
		CityMain.setExitEvent(null);
	}

	void Awake()
	{
		_curWindow = _window;
		// A second window is cloned from the serialized one, giving ChangeGachaType two instances
		// to swap. The clone starts at positionY 0.
		_nextWindow = _curWindow.Clone();
		_nextWindow.positionY = 0f;
	}

	void Start()
	{
		ObserveEvt();
	}

	void OnEnable()
	{
		// A gacha still in progress when this view is re-enabled gets its result screen resumed.
		if( controller.createAnimation.isGachaOpening == true ) {
			controller.createAnimation.ContinueGachaResult();
		}
		// The side panel shows jewels and friend points, raised to Y 340. OnDisable restores its Y
		// and hides it.
		side.PlayerDataInfo.showItems(GUI_TownB_SidePlayerDataInfo.DataType.jewelAndFriendP);
		side.setY(side.PlayerDataInfo, 340f );
	}

	void OnDisable()
	{

		side.restoreY(side.PlayerDataInfo);
		side.hide();
	}

	protected override void showing()
	{
		SetGachaWindow(gachaType);
	}

	protected override void weakDispose()
	{
		disposeBanner();
	}

	public void OnClickFriendGachaButton()
	{
		ChangeGachaType(Share.GACHA_TYPE.FRIEND);
	}

	public void OnClickRareGachaButton()
	{
		ChangeGachaType(Share.GACHA_TYPE.RARE);
	}

	public void OnClickEventGachaButton()
	{
		ChangeGachaType(Share.GACHA_TYPE.EVENT);
	}

	public void OnClickNextButton()
	{
	}

	public void OnClickPrevButton()
	{
	}

	/// <summary>
	/// Trace: with A current and B next, after this call B is current, holds the new data and has
	/// positionY 1, while A has positionY 0.
	/// </summary>
	void ChangeGachaType(Share.GACHA_TYPE newGachaType, iTween.EaseType animType = iTween.EaseType.easeOutQuad)
	{
		gachaType = newGachaType;
		_curUpdWindow = _curWindow;
		_nextUpdWindow = _nextWindow;
		SwitchGachaWindow();
		SetGachaWindow(newGachaType);
		_curUpdWindow.positionY = 0f;
		_nextUpdWindow.positionY = 1f;
	}

	void UpdateTween(float progress)
	{
		// The sign of progress is ignored. For example, -0.25 puts the outgoing window at 0.75 and
		// the incoming one at 0.25.
		float progress2 = Mathf.Abs(progress);
		_curUpdWindow.positionY = 1f - progress2;
		_nextUpdWindow.positionY = progress2;
	}

	void SwitchGachaWindow()
	{
		var t = _curWindow;
		_curWindow = _nextWindow;
		_nextWindow = t;
	}

	void SetGachaWindow(Share.GACHA_TYPE newGachaType)
	{
		Share.GACHA_TYPE type = newGachaType;
		// FirstOrDefault yields null when no entry has this type, and the window then receives
		// null data.
		var gachaData = _allGachaData.FirstOrDefault(a => a.GachaType == type);

		// For EVENT, RARE or FRIEND exactly one tab is marked selected, and TabButton disables
		// that tab's own button.
		_eventTab.enabled = (type == Share.GACHA_TYPE.EVENT);
		_rareTab.enabled = (type == Share.GACHA_TYPE.RARE);
		_friendTab.enabled = (type == Share.GACHA_TYPE.FRIEND);

		_curWindow.data = gachaData;
	}

	public void OnClickSingleButton()
	{
		_lastGachaType = gachaType;
		confirmExecGacha(_curWindow.data, 1);
	}

	public void OnClickContinuousButton()
	{
		_lastGachaType = gachaType;
		// A continuous draw requests 11 at once, against 1 for a single draw.
		confirmExecGacha(_curWindow.data, 11);
	}

	public void OnClickBuyJewelButton()
	{
		controller.OpenShop(Share.SHOP_TYPE.JEWEL);
	}

	public void OnClickProvideButton()
	{
		_provideWindow.show(_curWindow.data);
	}

	void confirmExecGacha(Share.GachaData gachaData, int num)
	{
		var confirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmGacha;
		// The confirm dialog sits one depth below the fade layer, the same as the alerts in this
		// class.
		confirm.thisWindow.panelDepth = controller.fade.depth - 1;
		confirm.showConfirmGacha(gachaData, num, delegate() {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			ShareGacha.Instance.ExecGachaAsync(gachaData, num, delegate(Share.TurnGachaData[] acquireData, Share.ReceivedItemInformation[] receivedData, Share.SERVER_CASTLE_CODE castleCode, Share.SERVER_CODE code) {
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
				// A non-OK value in either the castle code or the server code counts as failure.
				// The castle code is passed to the alert as an int.
				if(castleCode != Share.SERVER_CASTLE_CODE.OK || code != Share.SERVER_CODE.OK) {
					confirm.hide();
					ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
					var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert.thisWindow.panelDepth = controller.fade.depth - 1;
					alert.showServerCommonError((int)castleCode, code, null);
					return;
				}
				ShareAction.Instance.GameAction(Share.ACTION.OK, null);
				// The confirm dialog is hidden through the callback handed to the animation, not
				// at this point.
				StartGacha(acquireData, receivedData, delegate() {
					confirm.hide();
				});
			});
		});
	}

	void StartGacha(Share.TurnGachaData[] _acquireData, Share.ReceivedItemInformation[] _receivedItemInfos, System.Action callback)
	{
		
		// Results are stored before the animation lookup, because EndGacha later reads them from
		// these fields.
		_gachaResults = _acquireData;
		this._receivedItemInfos = _receivedItemInfos;

		GachaAnimation animation = SingletonMonoBehaviour<GachaAnimation>.Instance;
		if (animation == null)
			return;

		startGachaEvt();
		animation.Play(_lastGachaType, _gachaResults, EndGacha, callback);
		// Scrolling stays off until EndGacha turns it back on.
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isScrollEnabled = false;
	}

	void EndGacha()
	{
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isScrollEnabled = true;
		controller.createAnimation.PlayGachaResult(_lastGachaType, _gachaResults, _receivedItemInfos);
	}

	void ObserveEvt()
	{
		// Start runs once, so this subscribes once. When the result screen closes with troop data
		// over its limit, the contents close and the overflow alert is shown.
		var gachaResult = controller.createAnimation.GetGachaResult();
		gachaResult.closeEvt+=(()=>{
			if( ShareTroopsDB.inst.IsStoreOverTroopsData() == true ) {
				controller.Close(false);
				var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertTroopsDataOver;
				alert.showAlert(true, null);
			}
		});
	}

	[Serializable]
	partial class TabButton
	{
		[SerializeField]
		private UIButton _button;
		[SerializeField]
		private UISprite _selected;
		[SerializeField]
		private UISprite _back;

		/// <summary>
		/// enabled drives the selected highlight and disables the button while selected.
		/// interactable drives only the back sprite.
		/// </summary>
		public bool enabled { get { return _selected.gameObject.activeSelf; } set { _selected.gameObject.SetActive(value); _button.isEnabled = !value; } }
		public bool interactable { get { return _back.gameObject.activeSelf; } set { _back.gameObject.SetActive(value); } }
	}
}
