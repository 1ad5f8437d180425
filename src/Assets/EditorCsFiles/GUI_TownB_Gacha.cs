using System;
using System.Linq;
using UnityEngine;


public partial class GUI_TownB_Gacha : GUI_TownB_Contents
{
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

	Share.GachaData[] _allGachaData;
	GUI_TownB_GachaWindow _curWindow;
	GUI_TownB_GachaWindow _nextWindow;
	GUI_TownB_GachaWindow _curUpdWindow;
	GUI_TownB_GachaWindow _nextUpdWindow;
	Share.GACHA_TYPE _gachaType;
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
		if( ShareTroopsDB.inst.IsStoreOverTroopsData() == true ) {
			var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertTroopsDataOver;
			alert._originActiveWindowLayer = frame.windowLayer.current - 1;
			alert.showAlert(true, null);
			return;
		}
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		ShareGacha.Instance.GetGacaDataAsync(delegate(Share.GachaData[] allGacha, Share.SERVER_CODE code) {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			if(allGacha == null) {
				var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.showServerCommonError(0, code, null);
				return;
			}
			_allGachaData = allGacha;
			CityMain.setExitEvent(disposeBanner);
			hasEvent = _allGachaData.Any(data => data.type == Share.GACHA_TYPE.EVENT);
			gachaType = hasEvent ? Share.GACHA_TYPE.EVENT : Share.GACHA_TYPE.RARE;
			openEvt();

			base.frame.Open(GUIEnum.MainContents.Gacha);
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
		_nextWindow = _curWindow.Clone();
		_nextWindow._localX = 0f;
	}

	void Start()
	{
		ObserveEvt();
	}

	void OnEnable()
	{
		if( frame.createAnimation.hasPendingGachaResult == true ) {
			frame.createAnimation.ContinueGachaResult();
		}
		sidePlayerInfo._questUI.showItems(GUI_TownB_SidePlayerDataInfo.DataType.jewelAndFriendP);
		sidePlayerInfo.setY(sidePlayerInfo._questUI, 340f );
	}

	void OnDisable()
	{

		sidePlayerInfo.restoreY(sidePlayerInfo._questUI);
		sidePlayerInfo.hide();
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

	void ChangeGachaType(Share.GACHA_TYPE newGachaType, iTween.EaseType animType = iTween.EaseType.easeOutQuad)
	{
		gachaType = newGachaType;
		_curUpdWindow = _curWindow;
		_nextUpdWindow = _nextWindow;
		SwitchGachaWindow();
		SetGachaWindow(newGachaType);
		_curUpdWindow._localX = 0f;
		_nextUpdWindow._localX = 1f;
	}

	void UpdateTween(float progress)
	{
		float progress2 = Mathf.Abs(progress);
		_curUpdWindow._localX = 1f - progress2;
		_nextUpdWindow._localX = progress2;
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
		var gachaData = _allGachaData.FirstOrDefault(a => a.type == type);

		_eventTab.enabled = (type == Share.GACHA_TYPE.EVENT);
		_rareTab.enabled = (type == Share.GACHA_TYPE.RARE);
		_friendTab.enabled = (type == Share.GACHA_TYPE.FRIEND);

		_curWindow._gachaData = gachaData;
	}

	public void OnClickSingleButton()
	{
		_lastGachaType = gachaType;
		confirmExecGacha(_curWindow._gachaData, 1);
	}

	public void OnClickContinuousButton()
	{
		_lastGachaType = gachaType;
		confirmExecGacha(_curWindow._gachaData, 11);
	}

	public void OnClickBuyJewelButton()
	{
		frame.OpenShop(Share.SHOP_TYPE.JEWEL);
	}

	public void OnClickProvideButton()
	{
		_provideWindow.show(_curWindow._gachaData);
	}

	void confirmExecGacha(Share.GachaData gachaData, int num)
	{
		var confirm = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmGacha;
		confirm._originActiveWindowLayer = frame.windowLayer.current - 1;
		confirm.showConfirmGacha(gachaData, num, delegate() {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			ShareGacha.Instance.ExecGachaAsync(gachaData, num, delegate(Share.TurnGachaData[] acquireData, Share.ReceivedItemInformation[] receivedData, Share.SERVER_CASTLE_CODE castleCode, Share.SERVER_CODE code) {
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
				if(castleCode != Share.SERVER_CASTLE_CODE.OK || code != Share.SERVER_CODE.OK) {
					confirm.hide();
					ShareAction.Instance.GameAction(Share.ACTION.TAP, null);
					var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert._originActiveWindowLayer = frame.windowLayer.current - 1;
					alert.showServerCommonError((int)castleCode, code, null);
					return;
				}
				ShareAction.Instance.GameAction(Share.ACTION.OK, null);
				StartGacha(acquireData, receivedData, delegate() {
					confirm.hide();
				});
			});
		});
	}

	void StartGacha(Share.TurnGachaData[] _acquireData, Share.ReceivedItemInformation[] _receivedItemInfos, System.Action callback)
	{
		
		_gachaResults = _acquireData;
		this._receivedItemInfos = _receivedItemInfos;

		GachaAnimation animation = SingletonMonoBehaviour<GachaAnimation>.Instance;
		if (animation == null)
			return;

		startGachaEvt();
		animation.Play(_lastGachaType, _gachaResults, EndGacha, callback);
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isScrollEnabled = false;
	}

	void EndGacha()
	{
		SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.isScrollEnabled = true;
		frame.createAnimation.PlayGachaResult(_lastGachaType, _gachaResults, _receivedItemInfos);
	}

	void ObserveEvt()
	{
		var gachaResult = frame.createAnimation.GetGachaResult();
		gachaResult.closeEvt+=(()=>{
			if( ShareTroopsDB.inst.IsStoreOverTroopsData() == true ) {
				frame.Close(false);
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

		public bool enabled { get { return _selected.gameObject.activeSelf; } set { _selected.gameObject.SetActive(value); _button.isEnabled = !value; } }
		public bool interactable { get { return _back.gameObject.activeSelf; } set { _back.gameObject.SetActive(value); } }
	}
}
