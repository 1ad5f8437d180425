/*
 * Serves as the town screen's singleton hub. It holds inspector-wired references to the header,
 * sub-menus, alert windows, world map and balloon pools, and routes button clicks either to the
 * main content controller or to those windows. On Awake it can point every shared data store at
 * serialized dummy data, hides all main contents, records the sub-menu backdrop color and starts
 * loading the troops icon atlas. Start initialises the controller and hooks showTown to the
 * controller's and the world map's disable events, while OnEnable/OnDisable keep the header bound
 * to player updates. Opening the world map first checks storage limits, then a coroutine fades an
 * effect sprite while swapping the battle menu for the map.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public partial class GUI_TownB_Properties : SingletonMonoBehaviour<GUI_TownB_Properties> {
	[Serializable]
	private partial class PrefabSettingProperties {
		/// <summary>
		/// Every accessor and handler below dereferences these inspector references directly, so
		/// each one used must be assigned in the prefab; only townMapRoot is checked for null.
		/// </summary>
		public UICamera GUICamera;
		public UIRoot GUIRoot;
		public GUI_UserActionEventSetting userActionEventSetting;
		public UIAtlas troopsIconAtlas;
		/// <summary>
		/// Filled in updatePlayerInfoUI with population divided by the castle's maxPopulation.
		/// </summary>
		public UIProgressBar populationLengthProgressBar;

		/// <summary>
		/// Its labels are written by updatePlayerInfoUI, updateCastleInfoUI and the write-only
		/// playerName property.
		/// </summary>
		public GUI_TownB_Header header;
		public GUI_TownB_BattleSubMenu battleMenu;
		public GUI_TownB_OtherSubMenu otherMenu;
		public GUI_TownB_FactorySubMenu factorySubMenu;

		/// <summary>
		/// Only alertWindow is exposed as a property; most alerts in this class are reached through
		/// GUI_TownB_AlertWindowEx.Instance, while the bonus alerts and Start's init call use
		/// alertWindowEx.
		/// </summary>
		public GUI_TownB_AlertWindow alertWindow;
		public GUI_TownB_AlertWindowEx alertWindowEx;
		public GUI_TownB_FactoryLevelUpWindow factoryLevelUpWindow;
		public GUI_TownB_FullHtmlWindow fullHtmlWindow;

		/// <summary>
		/// The GameObject is what OpenWorldMap activates, while worldMapClass receives
		/// SkipAnimation, StartSelect, the map point arrays and the close request.
		/// </summary>
		public GameObject worldMap;
		public GUI_TownB_WorldMap worldMapClass;
		/// <summary>
		/// ShowWorldMap stores the helper array here before the opening coroutine starts.
		/// </summary>
		public GUI_TownB_HelperSelect helperSelect;

		/// <summary>
		/// May be left unassigned; the townMapRoot property then reads false and ignores writes.
		/// </summary>
		public GameObject townMapRoot;

		public GUI_TownB_MainContentController mainContentController;

		/// <summary>
		/// Name labels positioned by SetFactoryNamePosition; KING_CASTLE has a name label but no
		/// level-up or dismantling transform.
		/// </summary>
		public Transform kingCastleNameTrans;
		public Transform barracksNameTrans;
		public Transform defenseNameTrans;
		public Transform plantNameTrans;

		public Transform barracksLevelUpTrans;
		public Transform defenseLevelUpTrans;
		public Transform plantLevelUpTrans;
		public Transform plantDismantlingTrans;
		/// <summary>
		/// Added to the converted screen position in SetFactoryProgressPosition, so each offset is
		/// in the same GUI units as that position.
		/// </summary>
		public Vector3 barracksLevelUpOffset;
		public Vector3 defenseLevelUpOffset;
		public Vector3 plantLevelUpOffset;
		public Vector3 plantDismantlingOffset;

		public GUI_TownB_Peddler peddlerWindow;

		/// <summary>
		/// Instances returned by GetInstance must carry GUI_TownB_BalloonText or
		/// GUI_TownB_BalloonIcon respectively, since the Add methods fetch that component.
		/// </summary>
		public GUI_BattleB_ObjectPoolManager balloonTextObjectPool;
		public GUI_BattleB_ObjectPoolManager balloonIconObjectPool;

		public GUI_TownB_Info headline;

		public GUI_TownB_BonusInfo bonusInfo;

		/// <summary>
		/// Faded in and out by OpenWorldMap; while active it also makes displayEnable true.
		/// </summary>
		public UISprite effectSprite;
		/// <summary>
		/// Its color switches between the near-transparent black of invisibleSubMenuEmptyArea and
		/// the value captured in ChildAwake.
		/// </summary>
		public UISprite subMenuEmptyArea;
	}

	[SerializeField]
	private PrefabSettingProperties prefabSettingProperties;


	[SerializeField]
	private GameObject[] powerActiveChecks; 
	/// <summary>
	/// When true, ChildAwake calls initShareCache before anything else, redirecting the shared
	/// stores to shareDummyData.
	/// </summary>
	[SerializeField]
	private bool isDummyData;
	
	[SerializeField]
	private ShareDummyData shareDummyData;
	public Share.HelperTroopsData selectedHelperTroopsData; 
	[SerializeField]
	public GUI_FactoryProperties factoryProperties;

	public List<EventDelegate> eventDelegates1;
	public List<EventDelegate> eventDelegates2;
	public List<EventDelegate> eventDelegates3;
	public List<EventDelegate> eventDelegates4;
	
	public GUI_TownB_AlertWindow alertWindow
	{
		get
		{
			return prefabSettingProperties.alertWindow;
		}
	}

	/// <summary>
	/// Resolved through the content controller on every get rather than stored in this class.
	/// </summary>
	public GUI_TownB_Gacha gachaContent
	{
		get
		{
			return prefabSettingProperties.mainContentController.getContents<GUI_TownB_Gacha>();
		}
	}
	/// <summary>
	/// Unlike the other content getters, the gacha result comes from the controller's
	/// createAnimation object.
	/// </summary>
	public GUI_TownB_GachaResult gachaResultContent
	{
		get
		{
			return prefabSettingProperties.mainContentController.createAnimation.GetGachaResult();
		}
	}

	public GUI_TownB_ConfirmTroopsCombine confirmTroopsCombine
	{
		get
		{
			return prefabSettingProperties.mainContentController.getContents<GUI_TownB_ConfirmTroopsCombine>();
		}
	}

	public GUI_TownB_ProductWeapon gridTroopsCombine
	{
		get
		{
			return prefabSettingProperties.mainContentController.getContents<GUI_TownB_ProductWeapon>();
		}
	}

	/// <summary>
	/// The same object that initShareCache hands to each shared store.
	/// </summary>
	public ShareDummyData shareData
	{
		get
		{
			return shareDummyData;
		}
	}
	
	private Share.QUEST_TYPE questType;

	private int subMenuQuestId;
	private int nextStoryQuestId;
	private int gotoKingQuestId;

	//ワールドマップで選んだクエストとステージ
	public int selectedQuestIndex { get; set; }
	public int selectedStageIndex { get; set; }
	//ボタンを押せるか(演出中は押せない)
	public bool isButtonUse { get; set; } = true;
	//キャラクター画像の読み込みを始めてよいか
	public bool isCreating { get; set; } = true;
	//出撃する部隊
	public int SelectedTroopsPartyIndex { get { return ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex; } set { ShareFactoryDB.Instance.GetCastleData().SelectedTroopsPartyIndex = value; } }
	//出撃ボタンで呼ぶ処理
	public System.Collections.Generic.List<EventDelegate> sortieStartButton = new System.Collections.Generic.List<EventDelegate>();
	//ステージ情報をセット中か
	public bool IsInitSelectStage { get; set; }
	//自動で出撃するか
	public bool isAutomaticSortie { get; set; }
	//基地レベルの最大値
	public int castleLvAll { get; set; }
	//ガイドページを表示中か
	public bool isGuidePageActive { get; set; }
	//対戦に出発するボタンで呼ぶ処理
	public System.Collections.Generic.List<EventDelegate> VsBattleStartButton = new System.Collections.Generic.List<EventDelegate>();
	//VSチュートリアル中にVSボタンで呼ぶ処理
	public System.Collections.Generic.List<EventDelegate> VsActionStartButton = new System.Collections.Generic.List<EventDelegate>();
	//プレビューボタンで呼ぶ処理
	public System.Collections.Generic.List<EventDelegate> PreviewButton = new System.Collections.Generic.List<EventDelegate>();

	/// <summary>
	/// These quest accessors pass values straight through to the private fields with no range
	/// check, so any int or enum value is kept as given.
	/// </summary>
	public Share.QUEST_TYPE QuestType
	{
		get
		{
			return questType;
		}
		set
		{
			questType = value;
		}
	}

	public int SubMenuQuestId
	{
		get
		{
			return subMenuQuestId;
		}
		set
		{
			subMenuQuestId = value;
		}
	}

	public int NextStoryQuestId
	{
		get
		{
			return nextStoryQuestId;
		}
		set
		{
			nextStoryQuestId = value;
		}
	}

	public int GotoKingQuestId
	{
		get
		{
			return gotoKingQuestId;
		}
		set
		{
			gotoKingQuestId = value;
		}
	}
	
	/// <summary>
	/// Reads and writes go to worldMapClass, so a set replaces the world map's own array reference.
	/// </summary>
	public Transform[] normalMapPoints 
	{
		get
		{
			return prefabSettingProperties.worldMapClass.normalMapPoints;
		}
		set
		{
			prefabSettingProperties.worldMapClass.normalMapPoints = value;
		}
	}
	public Transform[] specialMapPoints 
	{
		get
		{
			return prefabSettingProperties.worldMapClass.specialMapPoints;
		}
		set
		{
			prefabSettingProperties.worldMapClass.specialMapPoints = value;
		}
	}
	public Transform[] technicalMapPoints
	{
		get
		{
			return prefabSettingProperties.worldMapClass.technicalMapPoints;
		}
		set
		{
			prefabSettingProperties.worldMapClass.technicalMapPoints = value;
		}
	}


	/// <summary>
	/// Write-only; the text goes straight into the header label and is not kept anywhere here.
	/// </summary>
	public string playerName
	{
		set
		{
			prefabSettingProperties.header.playerNameLabel.text = value;
		}
	}

	private Share.WorldMapData worldMapDataField;

	[Obsolete("Don't used")]
	public Share.WorldMapData worldMapData
	{
		get
		{
			return worldMapDataField;
		}
		set
		{
			worldMapDataField = value;
		}
	}
	
	/// <summary>
	/// Stored on the headline component, so reading returns whatever that component currently
	/// holds.
	/// </summary>
	public string[] headlines
	{
		get
		{
			return prefabSettingProperties.headline.texts;
		}
		set
		{
			prefabSettingProperties.headline.texts = value;
		}
	}

	/// <summary>
	/// True only while the controller's current content is Shop or ShopList.
	/// </summary>
	public bool shopInvisible
	{
		get
		{
			GUI_TownB_MainContentController cont = prefabSettingProperties.mainContentController;
			return cont.currentContentType == GUIEnum.MainContents.Shop || cont.currentContentType == GUIEnum.MainContents.ShopList;
		}
	}

	public bool IsUpdateDisplay { get; set; }

	public bool isScrollEnabled { get; set; }

	public bool isInGacha { get; set; }

	public bool mShadow { get; set; }

	/// <summary>
	/// True if any listed panel has activeSelf set or the peddler reports isActive; activeSelf
	/// ignores parents, so a panel under an inactive parent still counts.
	/// </summary>
	public bool displayEnable
	{
		get
		{
			return prefabSettingProperties.mainContentController.gameObject.activeSelf ||
						 prefabSettingProperties.factorySubMenu.gameObject.activeSelf ||
						 prefabSettingProperties.otherMenu.gameObject.activeSelf ||
						 prefabSettingProperties.battleMenu.gameObject.activeSelf ||
						 prefabSettingProperties.effectSprite.gameObject.activeSelf ||
						 prefabSettingProperties.worldMap.gameObject.activeSelf ||
						 prefabSettingProperties.alertWindow.gameObject.activeSelf ||
						 prefabSettingProperties.alertWindowEx.gameObject.activeSelf ||
						 prefabSettingProperties.peddlerWindow.isActive;
		}
	}
	
	#region //################## イベント ##################

	/// <summary>
	/// Runs in Awake order: optional dummy-data redirection, hiding contents, capturing the
	/// backdrop color, starting the atlas load, then factoryProperties.UpdateAll.
	/// </summary>
	protected override void ChildAwake()
	{
		if(isDummyData)
		{
			initShareCache();
		}
		// execContent invokes the callback per content, so every main content starts inactive
		// before Start calls Init.
		prefabSettingProperties.mainContentController.contents.execContent((content)=>
		{
			content.gameObject.SetActive(false);
		});
		// Captured before any code changes it, so setDefaultSubMenuEmptyAreaColor restores the
		// inspector color.
		defaultSubMenuEmptyAreaColor = prefabSettingProperties.subMenuEmptyArea.color;
		
		// The atlas load runs as a coroutine; both outcomes are only logged, and Awake continues
		// without waiting for it.
		StartCoroutine(GUI_AssetBundle.instance.UpdateTroopsIconAtlas( prefabSettingProperties.troopsIconAtlas, () =>
		{
				Debug.Log("SuccessTroopsIconAtlas");

		}, (error) =>
		{
				Debug.Log("ErrorTroopsIconAtlas:" + error);

		}));

		factoryProperties.UpdateAll();
	}

	/// <summary>
	/// Start runs after every Awake, so the controller is initialised with all contents already
	/// hidden; showTown is subscribed so the unread badge refreshes when content or the map is
	/// disabled.
	/// </summary>
	void Start()
	{
		prefabSettingProperties.mainContentController.Init();
		prefabSettingProperties.mainContentController.onDisableEvt+=showTown;
		prefabSettingProperties.worldMapClass.onDisableEvt+=showTown;
		prefabSettingProperties.alertWindowEx.init();
		// Castle rank is drawn once here; later changes appear only when updateCastleInfoUI is
		// called again.
		updateCastleInfoUI();
	}
	
	/// <summary>
	/// Subscribes and then refreshes immediately, so the header is correct even if no player update
	/// event fires.
	/// </summary>
	void OnEnable()
	{
		SharePlayerDB.instance.PlayerUpdateEvt+=updatePlayerInfoUI;
		updatePlayerInfoUI();
		showTown();
	}
	/// <summary>
	/// Mirrors OnEnable so re-enabling does not add a second subscription.
	/// </summary>
	void OnDisable()
	{
		SharePlayerDB.instance.PlayerUpdateEvt-=updatePlayerInfoUI;
	}
	
	/// <summary>
	/// Assigns the one shareData object to eleven separate stores; public, so it can be re-run
	/// after the dummy data changes.
	/// </summary>
	public void initShareCache()
	{
		ShareDefenseDB.ins.dummyData=shareData;
		ShareItemDB.Instance.ShareDummyData=shareData;
		ShareSkillDB.Instance.shareData=shareData;
		ShareTroopsDB.inst.dummyData=shareData;
		ShareFactoryDB.Instance.DummyData=shareData;
		SharePlayerDB.instance.SetDummyData=shareData;
		ShareGacha.Instance.DummyData=shareData;
		ShareFlagDB.instance.dummyData=shareData;
		ShareMessageBox.instance.SetDummyData=shareData;
		ShareTutorial.NowInstance.DmyData=shareData;
		SharePvp.Instance.shareDummyData=shareData;
	}

	
	public Color defaultSubMenuEmptyAreaColor;

	/// <summary>
	/// Alpha is 1 of 255 rather than 0, leaving the area almost invisible but not fully
	/// transparent.
	/// </summary>
	public void invisibleSubMenuEmptyArea()
	{
		prefabSettingProperties.subMenuEmptyArea.color = new Color32(0,0,0,1);
	}
	public void setDefaultSubMenuEmptyAreaColor()
	{
		prefabSettingProperties.subMenuEmptyArea.color = defaultSubMenuEmptyAreaColor;
	}

	// 未使用
	[Obsolete("Don't use")]
	public void ShowWorldMap(bool isNormalQuest)
	{
		var helpers = ShareTroopsDB.inst.GetAnyHelpers(10); // 適当な援軍を取得
		ShowWorldMap(isNormalQuest, helpers, true);
	}

	/// <summary>
	/// isInitShare true runs the storage check first; the Quest button passes false because it
	/// already ran that check before fetching helpers.
	/// </summary>
	public void ShowWorldMap(bool isNormalQuest, Share.HelperTroopsData[] helpers, bool isInitShare = true)
	{
		if(isInitShare)
		{
			// On failure the check has already shown its alert, so the map simply is not opened.
			if(!checkStoreOverBeforeShowWorldMap()) return;
		}

		prefabSettingProperties.helperSelect.selectHelperTroopsDatas = helpers; //援軍配列をセット

		// The coroutine belongs to this MonoBehaviour and stops if this object is disabled
		// mid-fade.
		StartCoroutine(OpenWorldMap(isNormalQuest));
	}
	public void HideWorldMap()
	{
		prefabSettingProperties.worldMapClass.OnClickCloseBox();
	}
	// 副次メニュー
	public void ShowDefenseContent(int setListIndex)
	{
		// Opens the defense factory sub-menu first, then shows the edit-defense content at the
		// given list index.
		OnClickBackground3D(Share.FACTORY_TYPE.DEFENSE);
		prefabSettingProperties.mainContentController.getContents<GUI_TownB_EditDefense>().show(setListIndex);
	}
	// VERSAS
	public void ShowVersusContent(bool versusProc)
	{
		// The battle menu is activated before the versus content is shown.
		prefabSettingProperties.battleMenu.gameObject.SetActive(true);
		prefabSettingProperties.mainContentController.getContents<GUI_TownB_Versus>().showVs(versusProc);
	}

	/// <summary>
	/// The single sub-menu currently claimed through CanOpenMenu.
	/// </summary>
	private GameObject openMenuObject;

	/// <summary>
	/// The index is copied into a local captured by the OK callback, which opens party editing and
	/// then hides the alert when the controller next raises onDisableAtOnce.
	/// </summary>
	public void ShowPartyCostOverAlert(int editPartyListIndex)
	{
		var listIndex = editPartyListIndex;
		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alert.depth = 1000;
		alert.showPartyCostOver(()=>
		{
			var conts = prefabSettingProperties.mainContentController;
			conts.getContents<GUI_TownB_EditParty>().show(listIndex, true);
			conts.onDisableAtOnce+=()=>
			{
				alert.hide();
			};
		});
	}

	/// <summary>
	/// Claims the slot if empty, allows the current owner, refuses while another owner is still
	/// active, otherwise hands the slot over; e.g. with the battle menu open, pressing the
	/// other-menu button returns false and nothing toggles.
	/// </summary>
	public bool CanOpenMenu(GameObject menuObj)
	{
		if( openMenuObject == null )
		{
			openMenuObject = menuObj;
			return true;
		}

		if( openMenuObject == menuObj )
		{
			return true;
		}

		if( openMenuObject.activeSelf )
		{
			return false;
		}

		openMenuObject = menuObj;
		return true;
	}

	// ボタンイベント設定時にUIボタンがキーになるので連想配列のキーはボタンのnameで登録
	public void OnClickOpenMenuButton()
	{
		// UIButton.current identifies the button whose click is being dispatched, so this handler
		// only works as a click callback.
		UIButton button = UIButton.current;
		GameObject menuObject = null;

		// メニュー開くボタンはキーでGetして表示しているオブジェクトを決定
		switch(button.name)
		{
		case "BattleButton":
			menuObject = prefabSettingProperties.battleMenu.gameObject;
			break;
		case "OtherButton":
			menuObject = prefabSettingProperties.otherMenu.gameObject;
			break;
		}

		if(CanOpenMenu(menuObject))
		{
			// Toggles rather than shows, so a second press of the same button closes its menu.
			menuObject.SetActive( menuObject.activeSelf == false );
		}
	}

	

	public void OnClickBackground3D(Share.FACTORY_TYPE factoryType)
	{
		prefabSettingProperties.factorySubMenu.Show(factoryType,factoryProperties);
	}
	
	/// <summary>
	/// Buttons carrying GUI_TownB_OtherMenuInfo go to OpenOtherContents; the rest are dispatched by
	/// GameObject name, and BuyShield or an unmatched name does nothing.
	/// </summary>
	public void OnClickOpenContentButton()
	{
		UIButton button = UIButton.current;

		var menu = button.GetComponent<GUI_TownB_OtherMenuInfo>();

		if(menu!=null)
		{
			OpenOtherContents(menu);
			return;
		}

		GUI_TownB_MainContentController cont = prefabSettingProperties.mainContentController;

		string name = button.name;
		switch(name)
		{
		case "Gacha":
			cont.getContents<GUI_TownB_Gacha>().showGacha();
			break;
		case "Shop":
			cont.Open(GUIEnum.MainContents.Shop);
			break;
		case "KingdomInfo":
			cont.Open(GUIEnum.MainContents.KingdomInfo);
			break;
		case "Friend":
			cont.getContents<GUI_TownB_Friend>().showFriend();
			break;
		case "Troops":
			cont.getContents<GUI_TownB_TroopsList>().showView();
			break;
		case "Items":
			cont.getContents<GUI_TownB_ItemList>().showItemView();
			break;
		case "Guardians":
			cont.getContents<GUI_TownB_GuardianList>().showView();
			break;
		case "Sale":
			cont.Open(GUIEnum.MainContents.CashOut);
			break;
		case "TroopsOrganize":
			cont.Open(GUIEnum.MainContents.EditParty);
			break;
		case "BarracksLevelUp":
			cont.OpenFactoryLevelUp(Share.FACTORY_TYPE.BARRACKS);
			break;
		case "TroopsMix":
			cont.Open(GUIEnum.MainContents.TroopsCombine);
			break;
		case "WeaponCreate":
			cont.Open(GUIEnum.MainContents.WeaponCombine);
			break;
		case "Dismantle":
			cont.getContents<GUI_TownB_ItemList>().showSelectCrystal();
			break;
		case "PlantLevelUp":
			cont.OpenFactoryLevelUp(Share.FACTORY_TYPE.PLANT);
			break;
		case "DefenseOrganize":
			cont.Open(GUIEnum.MainContents.EditDefense);
			break;
		case "DefenseLevelUp":
			cont.OpenFactoryLevelUp(Share.FACTORY_TYPE.DEFENSE);
			break;
		case "BuyPopulation":
			cont.OpenShop(Share.SHOP_TYPE.POPULATION);
			break;
		case "BuyGold":
			cont.OpenShop(Share.SHOP_TYPE.GOLD);
			break;
		case "BuyJewel":
			cont.OpenShop(Share.SHOP_TYPE.JEWEL);
			break;
		case "BuyShield":
			break;
		case "Quest":
			// The storage check runs before any request; isDelayAlertDisp stays true for the async
			// helper fetch and is cleared first in the callback, which shows a server error at
			// depth 1000 on a non-OK code instead of opening the map.
			if (!checkStoreOverBeforeShowWorldMap()) return;

			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.isDelayAlertDisp = true;
			ShareQuestDB.Instance.GetHelperAsync((helpers, retCode) =>{
				SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.isDelayAlertDisp = false;
				if (retCode != Share.SERVER_CODE.OK) {
					var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
					alert.depth = 1000;
					alert.showServerCommonError(0, retCode);
					return;
				}

				ShowWorldMap(true, helpers, false);
			});

			break;
		case "Versus":
			cont.getContents<GUI_TownB_Versus>().showVs();
			break;
		case "BuySoul":
			cont.OpenShop(Share.SHOP_TYPE.VS_MEDAL);
			break;
		}
	}

	/// <summary>
	/// Precedence: a set isDisableMonkeyClick ignores the click, a Type other than None opens one
	/// of four contents and stops, an empty url stops, then isExternalUri picks a browser
	/// confirmation over the in-app HTML window.
	/// </summary>
	public void OpenOtherContents(GUI_TownB_OtherMenuInfo info)
	{
		if (info.isDisableMonkeyClick)
		{
			return;
		}
		if (info.Type != GUIEnum.MainContents.None)
		{
			GUI_TownB_MainContentController cont = prefabSettingProperties.mainContentController;

			switch (info.Type)
			{
				case GUIEnum.MainContents.Privilege:
					cont.Open (info.Type);
					break;

				case GUIEnum.MainContents.JewelCheck:
					cont.getContents<GUI_TownB_JewelCheck> ().showDisplay ();
					break;

				case GUIEnum.MainContents.Inbox:
					cont.getContents<GUI_TownB_Inbox> ().showInbox ();
					break;
				
				case GUIEnum.MainContents.Option:
					cont.Open (info.Type);
					break;
			}
			return;
		}
		if (string.IsNullOrEmpty(info.url))
		{
			return;
		}

		// The category chooses the message line; inquiry and agreement swap in the RexOnlineProc
		// URL only when that is enabled and the URL is non-empty, and an unknown category adds no
		// line before the final question.
		if(info.isExternalUri){
			var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertConfirmBasic;
			alert.buttonColor = GUIEnum.ButtonColor.yellow;
			alert.depth = 150;
			var url = info.url;

			var textBuilder = new System.Text.StringBuilder();
			if (info.category == null || info.category == string.Empty) {
				textBuilder.AppendLine("外部サイトを表示します");
			} else {
				switch(info.category){
				case "inquiry":
					if (RexOnlineProc.IsEnabled () && !string.IsNullOrEmpty (RexOnlineProc.helpURL)) {
						url = RexOnlineProc.helpURL;
					}
					textBuilder.AppendLine ("サンプルゲームズ サポートページを\nブラウザで開きます。");
					break;
				case "recommend":
					textBuilder.AppendLine ("サンプルゲームズのおすすめアプリ\n紹介ページをブラウザで開きます。");
					break;
				case "agreement":
					if (RexOnlineProc.IsEnabled () && !string.IsNullOrEmpty (RexOnlineProc.ruleURL)) {
						url = RexOnlineProc.ruleURL;
					}
					textBuilder.AppendLine ("利用規約のページをブラウザで開きます。");
					break;
				default:
					break;
				}
			}
			textBuilder.Append("よろしいですか？");

			var otherSubMenu = prefabSettingProperties.otherMenu;
			// The color set here is restored from animationLayoutColor by OpenUrlAlertCloseSeq.
			otherSubMenu.color = new Color32(0,0,0,1); // HACK:フェードアウト防止
			// Declared as null first so the lambda can reference itself and remove itself from
			// onClose.
			System.Action OpenUrlAlertCloseSeq = null;
			OpenUrlAlertCloseSeq = ()=>
			{
				otherSubMenu.color = otherSubMenu.animationLayoutColor; // HACK:フェードアウト防止解除
				alert.thisWindow.onClose-=OpenUrlAlertCloseSeq;
			};
			// Both the buttons and onClose may call the sequence; a second call only re-applies
			// the color, and removing a delegate that is no longer attached has no effect.
			alert.thisWindow.onClose+=OpenUrlAlertCloseSeq;
			alert.show("外部サイトの表示", textBuilder.ToString(), "表示する", "表示しない", ()=>
			{
					Application.OpenURL(url);
					OpenUrlAlertCloseSeq();
			}, ()=>
			{
				OpenUrlAlertCloseSeq();
			});

			alert.isDisableMonkeyClick = true;
			alert.thisWindow.copyDisplayLayoutParameter = true;
		}else{
			showFullHtmlWindow(info.label, info.url);
		}

	}

	// HACK: WorldMapをなめらかに表示させるためにコルーチンを使って動かす
	IEnumerator OpenWorldMap(bool isNormalQuest)
	{
		var trans = prefabSettingProperties.worldMap.transform;
		float openingTime = 0.3f; //ゲームモードで開く時間の指定
		float curTime = 0;
		float disableTime = openingTime;
		float progress = 0;

		var eff = prefabSettingProperties.effectSprite;
		// lockControls is cleared for the duration of the fades and set again just before
		// StartSelect.
		lockControls = false;
		if(isNormalQuest)
		{
			//エフェクト表示
			eff.gameObject.SetActive(true);

			// Alpha equals elapsed time over 0.3 s; with 0.1 s frames it goes 0, about 0.33, about
			// 0.67, and is then forced to 1 after the loop.
			while(curTime < disableTime)
			{
				progress = curTime / disableTime;
				eff.alpha = progress;

				curTime += Time.deltaTime;
				yield return null;
			}
			
			eff.alpha = 1;
			
			// ５分の１秒は待つ
			yield return new WaitForSeconds(0.2f);
		}

		// Non-normal quests skip both fades and also tell the world map to skip its own animation.
		prefabSettingProperties.worldMapClass.SkipAnimation = !isNormalQuest;
		trans.gameObject.SetActive(true); //WorldMapオブジェクト有効化
		prefabSettingProperties.battleMenu.gameObject.SetActive(false); //個人バトルメニュー無効化
		if(isNormalQuest)
		{
			curTime = 0; //時間経過リセット
			disableTime = openingTime;
			progress = 0;
			//エフェクト終了
			while(curTime < disableTime)
			{
				progress = curTime / disableTime;
				eff.alpha = 1 - progress;
				curTime += Time.deltaTime;
				yield return null;
			}
			eff.alpha = 0;
			eff.gameObject.SetActive(false);
		}
		
		// Hides the town map; this is a no-op when townMapRoot is unassigned.
		townMapRoot = false;
		
		lockControls = true;
		
		// 表示時の処理
		prefabSettingProperties.worldMapClass.StartSelect();
	}
	
	/// <summary>
	/// Reports the BACK_TOWN action before closing the sub-menus.
	/// </summary>
	public void OnBackTown()
	{
		ShareAction.Instance.GameAction(Share.ACTION.BACK_TOWN);

		BackTown();
	}

	/// <summary>
	/// With false nothing happens; with true all three sub-menus are closed.
	/// </summary>
	public void BackTown(bool isOpenSubmenu = true)
	{
		if(isOpenSubmenu)
		{
			prefabSettingProperties.factorySubMenu.Close();
			prefabSettingProperties.battleMenu.Close();
			prefabSettingProperties.otherMenu.Close();
		}
	}

	public bool townMapRoot
	{
		get
		{
			if(prefabSettingProperties.townMapRoot==null) return false;
			return prefabSettingProperties.townMapRoot.activeSelf;
		}
		set
		{
			if(prefabSettingProperties.townMapRoot==null) return; 
			prefabSettingProperties.townMapRoot.SetActive(value);
		}
	}

	// 3Dのワールド座標からスクリーン座標に変換してGUIに設置
	// スクリーンの解像度が違うと、おかしくなるので、それを補正する処理を追加
	public void SetFactoryNamePosition(Share.FACTORY_TYPE factoryType, Vector3 leadTrans)
	{
		// A type without a name label leaves labels untouched, but the progress transforms are
		// still repositioned.
		Transform target = null;
		
		switch(factoryType)
		{
		case Share.FACTORY_TYPE.KING_CASTLE    : target = prefabSettingProperties.kingCastleNameTrans; break;
		case Share.FACTORY_TYPE.BARRACKS       : target = prefabSettingProperties.barracksNameTrans; break;
		case Share.FACTORY_TYPE.DEFENSE        : target = prefabSettingProperties.defenseNameTrans; break;
		case Share.FACTORY_TYPE.PLANT          : target = prefabSettingProperties.plantNameTrans; break;
		}
		
		if( target != null) target.localPosition = GetPixelSizeAdjustmentScreenPosition(leadTrans);
		
		SetFactoryProgressPosition(factoryType, leadTrans);
	}
	
	// 増築プログレスバーの表示位置を算出
	private void SetFactoryProgressPosition(Share.FACTORY_TYPE factoryType, Vector3 leadTrans)
	{
		// Only BARRACKS, DEFENSE and PLANT move a transform; PLANT moves both its level-up and
		// dismantling transforms from one screen position.
		Vector3 screenPos = GetPixelSizeAdjustmentScreenPosition(leadTrans);
		
		switch(factoryType)
		{
		case Share.FACTORY_TYPE.BARRACKS       :
			prefabSettingProperties.barracksLevelUpTrans.localPosition = screenPos + prefabSettingProperties.barracksLevelUpOffset;
			break;

		case Share.FACTORY_TYPE.DEFENSE        :
			prefabSettingProperties.defenseLevelUpTrans.localPosition = screenPos + prefabSettingProperties.defenseLevelUpOffset;
			break;

		case Share.FACTORY_TYPE.PLANT:
			prefabSettingProperties.plantLevelUpTrans.localPosition = screenPos + prefabSettingProperties.plantLevelUpOffset;
			prefabSettingProperties.plantDismantlingTrans.localPosition = screenPos + prefabSettingProperties.plantDismantlingOffset;
			break;
		}
	}
	
	/// <summary>
	/// depthIndex is multiplied by 3, so indices 0, 1 and 4 give depths 0, 3 and 12.
	/// </summary>
	public GUI_TownB_Balloon AddBalloonIcon(Vector3 targetPosition, Share.BALLOON_ICON_TYPE balloonType, int depthIndex)
	{
		var newIcon = prefabSettingProperties.balloonIconObjectPool.GetInstance();
		var balloonIcon = newIcon.GetComponent<GUI_TownB_BalloonIcon>();

		balloonIcon.iconType = balloonType;
		balloonIcon.SetDepth(depthIndex*3); // HACK:ルートキャンバスの切り替え忘れのつじつま合わせ
		balloonIcon.localPosition = targetPosition;

		return balloonIcon;
	}

	public GUI_TownB_Balloon AddBalloonText(Vector3 screenPosition, string message, int depthIndex)
	{
		var newText = prefabSettingProperties.balloonTextObjectPool.GetInstance();
		var balloonText = newText.GetComponent<GUI_TownB_BalloonText>();

		balloonText.text = message;
		balloonText.SetDepth(depthIndex*3); // HACK:ルートキャンバスの切り替え忘れのつじつま合わせ
		balloonText.localPosition = screenPosition;

		return balloonText;
	}
	
	// スマフォの解像度が違うとうまく表示されなかったので、位置を調整
	private Vector3 GetPixelSizeAdjustmentScreenPosition(Vector3 leadTrans)
	{
		// Without a main camera every caller receives (100, 100, 100), whose z is not zeroed like
		// the normal result.
		if(Camera.main == null) return Vector3.one * 100;

		// Screen pixels are scaled by UIRoot.pixelSizeAdjustment; e.g. a point at (800, 600) with
		// ratio 0.5 becomes (400, 300, 0), with no recentring offset applied.
		Vector3 result = Camera.main.WorldToScreenPoint(leadTrans);
		float ratio = prefabSettingProperties.GUIRoot.pixelSizeAdjustment;

		result.x *= ratio;
		result.y *= ratio;
		result.z = 0;
		
		return result;
	}

	/// <summary>
	/// ゲーム操作無効化（通常時はオリジナルcreateUserActionEventが存在しない為無効化されない）
	/// </summary>
	public bool lockControls
	{
		get
		{
			return prefabSettingProperties.userActionEventSetting.lockControls;
		}
		set
		{
			prefabSettingProperties.userActionEventSetting.lockControls = value;
		}
	}

	/// <summary>
	/// Depth 650 is shared by the login bonus and the report alerts below.
	/// </summary>
	public void ShowLoginBonus(GUI_TownB_AlertLoginBonus.LoginBonusType[] loginBonusTypes, int startIconIndex, int currentStampNo, int totalStampNo, int totalStampImgs, System.Action closeCallback=null)
	{
		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertLoginBonus;
		alert.depth = 650;
		alert.show(loginBonusTypes, startIconIndex, currentStampNo, totalStampNo, totalStampImgs,closeCallback);
	}

	public void HideLoginBonus()
	{
		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertLoginBonus;
		alert.hide();
	}

	/// <summary>
	/// Friends and national helpers together produce a friend prefix line joined to the national
	/// sentence; friends alone get their own sentence; with neither only the point line appears,
	/// e.g. 12345 points formats as 12,345 and 0 as 0.
	/// </summary>
	public void ShowHelperInfo(int friendHelperCount, int nationalHelperCount, int friendPoint, System.Action okClicked)
	{
		StringBuilder sb = new StringBuilder();
		if (friendHelperCount > 0)
		{
			if (nationalHelperCount > 0)
			{
				sb.AppendFormat("{0}人のフレンドと\n", friendHelperCount);
			}
			else
			{
				sb.AppendFormat("{0}人のフレンドの援軍をしました。\n\n", friendHelperCount);
			}			
		}
		if(nationalHelperCount > 0)
		{
			sb.AppendFormat("{0}人の王の援軍をしました。\n\n", nationalHelperCount);
		}

		sb.AppendFormat("援軍のお礼に\nフレンドポイントを{0:#,###0}獲得しました。", friendPoint);

		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alert.depth = 650;
		alert.show("援軍報告", sb.ToString(), okClicked);
		// The background is resized to a fixed 750 by 520 rectangle after show.
		alert.thisWindow.setBackgorundPosSize(new Rect(0, 0, 750, 520) );
	}

	public void ShowDefenseInfo(int defenseCount, System.Action onClosedCallback)
	{
		string message = string.Format("{0}人から攻撃されました！\n対戦結果を確認してください。", defenseCount);

		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alert.depth = 650;
		alert.show("防衛報告", message, onClosedCallback);
	}

	public void ShowMessageInfo(int count, System.Action onClosedCallback)
	{
		string message = string.Format("{0}件のメッセージを受信しました。", count);

		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alert.depth = 650;
		alert.show("メッセージ報告", message, onClosedCallback);
	}

	public void HideBasicAlert()
	{
		var alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
		alert.hide();
	}

	public GUI_TownB_Peddler GetPeddlerWindow()
	{
		return prefabSettingProperties.peddlerWindow;
	}

	public UIRoot GetUIRoot()
	{
		return prefabSettingProperties.GUIRoot;
	}

	public GUI_TownB_OtherSubMenu GetOtherSubMenu()
	{
		return prefabSettingProperties.otherMenu;
	}

	public void showFullHtmlWindow(string title, string urlAddress, System.Action callback = null)
	{
		prefabSettingProperties.fullHtmlWindow.show(title, urlAddress, callback);
	}

	public void hideFullHtmlWindow()
	{
		prefabSettingProperties.fullHtmlWindow.hide();
	}
	
	/// <summary>
	/// The population rate stays 0 when maxPopulation is not positive; otherwise, e.g. 300 of 1200
	/// gives 0.25, and population above the maximum gives a value over 1.
	/// </summary>
	private void updatePlayerInfoUI()
	{
		Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();

		prefabSettingProperties.header.populationLengthLabel.text = string.Format("{0:#,###0}", playerData.population);
		prefabSettingProperties.header.goldLengthLabel.text = string.Format("{0:#,###0}", playerData.gold);
		prefabSettingProperties.header.jewelLengthLabel.text = string.Format("{0:#,###0}", playerData.jewel);

		Share.CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
		double populationRate = 0;
		if (castleData.maxPopulation > 0)
		{
			populationRate = (double)playerData.population / castleData.maxPopulation;
		}
		prefabSettingProperties.populationLengthProgressBar.value = (float)populationRate;

		prefabSettingProperties.header.UpdateTapViewInfo();
	}
		
	public void updateCastleInfoUI()
	{
		Share.CastleData castleData = ShareFactoryDB.Instance.GetCastleData();

		prefabSettingProperties.header.kingdomRankLabel.text = castleData.Rank.ToString();
		// FameRatio is used directly as the sprite's fill amount.
		prefabSettingProperties.header.kingdomRankProgressSprite.fillAmount = castleData.FameRatio;
	}

	public void hideBonusWindow()
	{
		prefabSettingProperties.alertWindowEx.contents.alertBonus.hide();
	}
	public void showGoldBonusWindow(int goldBonusValue, System.Action okCallback = null)
	{
		prefabSettingProperties.alertWindowEx.contents.alertBonus.showGold(goldBonusValue, okCallback);
	}
	public void showJewelBonusWindow(int goldJewelValue, System.Action okCallback = null)
	{
		prefabSettingProperties.alertWindowEx.contents.alertBonus.showJewel(goldJewelValue, okCallback);
	}
	public void showProductionGradeRateUpBonusWindow(float rate, System.Action okCallback = null)
	{
		prefabSettingProperties.alertWindowEx.contents.alertBonus.showProductionGradeRateUp(rate, okCallback);
	}
	public void showCutPlantTimeBonusWindow(int seconds, System.Action okCallback = null)
	{
		prefabSettingProperties.alertWindowEx.contents.alertBonus.showCutPlantTime(seconds, okCallback);
	}

	public void hideBonusInfo()
	{
		prefabSettingProperties.bonusInfo.hide();
	}
	public void showProductionGradeRateInfo(float rate, TimeSpan timeSpan)
	{
		prefabSettingProperties.bonusInfo.showProductionGradeRate(rate, timeSpan);
	}
	public void showCutPlantTime(int seconds, TimeSpan timeSpan)
	{
		prefabSettingProperties.bonusInfo.showCutPlantTime(seconds, timeSpan);
	}

	/// <summary>
	/// Troop storage is checked before items, so at most one alert appears; it sits one depth below
	/// the controller panel, and the backdrop stays dimmed until that alert's callback restores its
	/// color.
	/// </summary>
	private bool checkStoreOverBeforeShowWorldMap()
	{
		GUI_TownB_MainContentController cont = prefabSettingProperties.mainContentController;
		if (ShareTroopsDB.inst.IsStoreOverTroopsData())
		{
			invisibleSubMenuEmptyArea();
			var alertTroopsDataOver = GUI_TownB_AlertWindowEx.Instance.contents.alertTroopsDataOver;
			alertTroopsDataOver.depth = cont.panel.depth - 1;
			alertTroopsDataOver.showAlert(true, ()=>
			{
				setDefaultSubMenuEmptyAreaColor();
			});
			return false;
		}

		if (ShareItemDB.Instance.IsStoreOverItemData())
		{
			invisibleSubMenuEmptyArea();
			var alertItemDataOver = GUI_TownB_AlertWindowEx.Instance.contents.alertItemDataOver;
			alertItemDataOver.depth = cont.panel.depth - 1;
			alertItemDataOver.showAlert(true, ()=>
			{
				setDefaultSubMenuEmptyAreaColor();
			});
			return false;
		}
		return true;
	}

	/// <summary>
	/// The event mark is shown for any nonzero unread count, and the count itself is passed to the
	/// menu as well.
	/// </summary>
	private void showTown(){
		int unreadCount = ShareMessageBox.instance.GetUnreadMessageCount();
		prefabSettingProperties.otherMenu.showEventMark(!(unreadCount == 0));
		prefabSettingProperties.otherMenu.eventCount=unreadCount;
	}
	#endregion
}
