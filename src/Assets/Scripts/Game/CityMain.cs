/*
 * Runs the town scene from its first frame until a battle or download scene is entered. Start
 * releases the previous scene's assets and builds the ground, factories and NPCs. Online, it also
 * fetches quest and helper data, then decides the tutorial state and picks the first CityStat.
 * Update then works as a small state machine: it adds population over time and turns raycast
 * touches into factory or NPC clicks. The start buttons chain stage text, clear text and scenario
 * playback through callbacks before StartBattle saves the restart point and pending population.
 * Much of the state lives in GameDataHolder, RexStayProc and ShareTutorial singletons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Share;

using S = ScenarioScene;

/// <summary>
/// 街シーンにおける最初のゲームクラス.
/// シーン上(階層構造)の一番上位ではありません
/// </summary>
public class CityMain : MonoBehaviour

{
	/// <summary>
	/// Holds inspector-set debug values. InitCityObjects copies them only when development mode is
	/// on; otherwise it uses a freshly initialised copy, so level-up test timing has no effect in
	/// normal play.
	/// </summary>
	[System.Serializable]
	public struct DebugSettingsProperties
	{	
		public bool LEVEL_UP_TEST_MODE;						///< 施設をレベルアップする時の時間をテスト時間に変換する
		public float LEVEL_UP_TEST_TIME;					///< テスト時間（分）。LEVEL_UP_TEST_MODEがON時のみ有効
		
		/// <summary>
		/// Gives a defined "off" state to the copy InitCityObjects builds before it decides whether
		/// to use the inspector values instead.
		/// </summary>
		public void Init()
		{
			this.LEVEL_UP_TEST_MODE = false;
			this.LEVEL_UP_TEST_TIME = 0f;
		}
	}
	
	// 街本体のプロパティ
	[UnityEngine.SerializeField] DebugSettingsProperties _DebugSetting;
	
	/// <summary>
	/// These layer indices and their single-bit masks (1 &lt;&lt; index) are resolved by name in
	/// Start. Touch raycasts OR the ground and city masks so one ray can return either kind of hit,
	/// and then compare the hit object's layer with the index to tell them apart.
	/// </summary>
	int _LayerGround;									///< 地面のレイヤー
	int _LayerGroundMask;								///< 街地面のレイヤーマスク
	int _LayerGUI;										///< GUIのレイヤー
	int _LayerGUIMask;									///< GUIのレイヤーマスク
	int _LayerCity;										///< 街オブジェクトのレイヤー
	int _LayerCityMask;									///< 街オブジェクトレイヤーマスク
	
	/// <summary>
	/// The shown code reads only some of these fades. PlaySelectStageText uses the before-select
	/// fade when a non-development StayProc exists, and the after-normal fade otherwise. The clear
	/// text uses after-normal, or before-event when a scenario follows it. The scenario uses
	/// after-normal, or after-event when a clear text preceded it.
	/// </summary>
	const S.ScenarioFade _ScenarioScene_BeforeSelectStageFadeType = S.ScenarioFade.FIRST_START;					///< ステージスタート前の街フェード
	const S.ScenarioFade _ScenarioScene_AfterSelectStageFadeType = S.ScenarioFade.FIRST_START;					///< ステージ終了後の街フェード
	const S.ScenarioFade _ScenarioScene_BeforeNormalStageScenarioFadeType = S.ScenarioFade.FIRST_START_FADE_OUT;	///< 通常ステージ前シナリオのフェード種類
	const S.ScenarioFade _ScenarioScene_AfterNormalStageScenarioFadeType = S.ScenarioFade.AFTER_STOP;			///< 通常ステージ後シナリオのフェード種類
	const S.ScenarioFade _ScenarioScene_BeforeEventStageScenarioFadeType = S.ScenarioFade.AFTER_STOP_FADE_IN;	///< イベントステージ前シナリオのフェード種類
	const S.ScenarioFade _ScenarioScene_AfterEventStageScenarioFadeType = S.ScenarioFade.AFTER_STOP_FADE_OUT;	///< イベントステージ後シナリオのフェード種類
	
	/// <summary>
	/// Caches the parent objects that the properties below find or create on first use. It is a
	/// struct held in a field, so assignments such as _PrefabSetting.FactoryRoot = ... change this
	/// field in place.
	/// </summary>
	PrefabSettingsProperties _PrefabSetting;			///< 生成した部品の親オブジェクトの記録
	
	/// <summary>
	/// A release counts as a tap only if _touchTime reached this value. _touchTime is reset on the
	/// press frame and grows only on later frames. A press released in the same frame therefore has
	/// 0 and is ignored, while one extra frame at 60 fps gives about 0.0167, which passes.
	/// </summary>
	public float TouchTime = 0.01f;					///< タッチ結果の反応タイム
	/// <summary>
	/// Once the hold time reaches this value, TouchUpdate calls OnEndTouch while the finger is
	/// still down, so a long press acts without waiting for release. At 60 fps that takes 12
	/// frames.
	/// </summary>
	public float LongTouchTime = 0.2f;				///< NPCを押し続ける設定時間(この時間を過ぎたら押し続けているとして扱う)
	public int DragThresholdPixel = 10;				///< ドラッグ出来る閾値
	/// <summary>
	/// Screen point recorded at press time. The ground/city raycast in OnBeganTouch and the
	/// tutorial hit tests in CheckTouchToutorialContents both use it, not the current pointer
	/// position.
	/// </summary>
	private Vector3 _FirstTouchPosition = Vector3.zero;	///< 一番最初のタッチ位置のスクリーン座標
	
	public GUI_TownB_Properties GUI_Town;					///< 街の下地のGUI
	public Camera GUICamera;								///< 街GUIの描画カメラ
	
	private float _touchTime = 0f;					///< タッチ時間
	private bool _isTouch;							///< タッチ中
	/// <summary>
	/// Set when a press starts over GUI (or over a hidden or closed town map). While it is set,
	/// hold time does not grow, so such a press can never become a long press; it is cleared on
	/// release.
	/// </summary>
	private bool _isDrageState;						///< ドラッグ中(街装備メニュー開始時の画像凝視からのドラッグ開始判定用)
	/// <summary>
	/// Set only when a non-tutorial press started outside GUI, and cleared on release. It gates
	/// both the early long-press call and the release handling in OnEndTouch. Tutorial and GUI
	/// presses leave it false, so those touches never click town objects.
	/// </summary>
	private bool _isBeforeTouch;					///< 直前にタッチしたか？(ドラッグ中か、ドラッグで立ち上がるメニュー上で発生した場合などはfalseになる)
	/// <summary>
	/// Population earned in this scene but not yet added to PopulationNum; TownScore adds it in
	/// while it is positive. StartBattle moves it into PopulationNum. UpdateStatusLable zeroes it
	/// after pushing the clamped total to the player data, and AddPoputaion zeroes it when the cap
	/// is reached.
	/// </summary>
	private long _PopulationBuffer;					///< ステージ開始時・クエスト終了時に、GUIに伝えるメモリ
	/// <summary>
	/// Raised whenever the buffer grows. While it is set, UpdateStatusLable refreshes the
	/// population even if no status-label flag requests it.
	/// </summary>
	private bool _isBeforeLoadAddPopulation;		///< 人口バッファがGUIにまだ反映されていないか
	private CityStat _CityStat;						///< 街の稼働具合
	/// <summary>
	/// While true, CheckTouchGUI reports every point as GUI, so the town map ignores touches. Start
	/// holds it true for the whole login announcement sequence.
	/// </summary>
	private bool _isCloseTownBg;					///< お知らせ表示中などで街のタッチを無効にしているか
	private bool _isStartedWithTutorialGUI;			///< チュートリアルGUIを使って開始したか
	/// <summary>
	/// Start resets this to OK before the quest fetch, LoadQuestCallback overwrites it, and Start
	/// checks it after setup to show a dialog that reloads the city scene.
	/// </summary>
	private Share.SERVER_CODE _loadQuestResultCode;	///< クエスト情報取得の結果
	/// <summary>
	/// Handshake for AnnouncementCo. Each popup sets it true, the coroutine spins until
	/// InfoCallback clears it, and only then is the next popup opened.
	/// </summary>
	private bool _isShowingInfo;					///< お知らせウインドウを表示中か
	/// <summary>
	/// Set by AnnouncementCo when it opens the inbox or the cost-over alert. UpdateBonusNPC then
	/// waits half a second before it polls for the window to close.
	/// </summary>
	private bool _IsFirstGoToTown;					///< お知らせでウインドウを開いたか
	/// <summary>
	/// Set after the development Barracks click opens every stage. It keeps that click from
	/// repeating and makes the non-scene StartBattle branch skip its own stage-unlock step.
	/// </summary>
	private bool _reloadStageData;					///< 全ステージを開放したか
	/// <summary>
	/// PvPMachingCo polls this flag and _isMatchFailed each frame. PvpMatchingDataCallback sets
	/// exactly one of them, depending on whether the server answered OK.
	/// </summary>
	private bool _isNotHit;							///< 対戦相手のマッチングが完了したか
	private bool _setupCompleteFlag;
	private bool _isMatchFailed;					///< 対戦相手のマッチングが失敗したか
	
	/// <summary>
	/// Holder for novel display. NewScenarioScene creates each ScenarioScene as a sibling of this
	/// object; when the field is null, stage and scenario texts are dumped instead of played and
	/// the chain moves on at once.
	/// </summary>
	[UnityEngine.SerializeField] GUI_Novel_Properties _ScenarioSceneObject;						///< シナリオ制御オブジェクト
	
	/// <summary>
	/// 街のタッチ検出用
	/// </summary>
	private CityCharBase _FirstNpc;									///< 一番最初にタッチしたNPC
	/// <summary>
	/// Static, so it outlives this component; setExitEvent replaces any earlier action. OnDestroy
	/// invokes it once and clears it, so each registration fires at most once.
	/// </summary>
	private static event System.Action _ExiEvent;					///<　街遷移を通知するイベント
	/// <summary>
	/// One hit record shared by every raycast in this class. Each cast overwrites it, so read it
	/// right after the call that filled it.
	/// </summary>
	RaycastHit _hit;
	
	/// <summary>
	/// Start replaces this with GameDataHolder's PopulationPerSecond (cast to int) only if it is
	/// zero or less. With the default of 100, the stored rate is never used.
	/// </summary>
	public int AddPopulationPerSecond = 100;		///< 一秒間に加算される人口

	/// <summary>
	/// Awake clears this flag and Start sets it after the factories, GUI and restart state are
	/// ready, before the login announcements run.
	/// </summary>
	public bool SetupCompleteFlag
	{
		get
		{
			return this._setupCompleteFlag;
		}
		private set
		{
			this._setupCompleteFlag = value;
		}
	}

	/// <summary>
	/// These names forward to the constants at the bottom of the class. The ones below feed the
	/// lazy parent lookups and SetupBaseMaps.
	/// </summary>
	string _PrefabDynamicObjectsName { get { return PrefabSettingsProperties.DynamicObjectsName; } }
	string _PrefabFactoryRootName { get { return PrefabSettingsProperties.FactoryRootName; } }			///< 施設一個一個の親
	string _PrefabNpcRootName { get { return PrefabSettingsProperties.NpcRootName; } }					///< 住人の親
	string _PrefabBaseMapNameGround { get { return PrefabSettingsProperties.GroundCollisionName; } }	///< 街地面
	string _PrefabGroundMap00 { get { return PrefabSettingsProperties.GroundMap00; } }
	string _PrefabGroundMap01 { get { return PrefabSettingsProperties.GroundMap01; } }
	string _PrefabGroundMap02 { get { return PrefabSettingsProperties.GroundMap02; } }
	string _TownWorldParentObjectName { get { return PrefabSettingsProperties.TownWorldParentObjectName; } }
	/// <summary>
	/// Looked up with GameObject.Find on first use and cached. Unity's null test treats a destroyed
	/// object as null, so the lookup runs again after one; if nothing is found, the search repeats
	/// on every access.
	/// </summary>
	public GameObject DynamicObjectsParentObject
	{
		get
		{
			if (_PrefabSetting.DynamicObjectsParentObject == null)
			{
				_PrefabSetting.DynamicObjectsParentObject = GameObject.Find(_PrefabDynamicObjectsName);
			}
			
			return _PrefabSetting.DynamicObjectsParentObject;
		}
	}
	/// <summary>
	/// Found by name anywhere in the scene, or created under DynamicObjects. AddGroundCollision
	/// turns it into the catch-all ground plane for touch raycasts.
	/// </summary>
	public GameObject GroundCollision
	{
		get
		{
			if (_PrefabSetting.GroundCollision == null)
			{
				_PrefabSetting.GroundCollision = FindOrCreateObject(_PrefabBaseMapNameGround, DynamicObjectsParentObject);
			}
			
			return _PrefabSetting.GroundCollision;
		}
	}
	/// <summary>
	/// Parent for the factory objects that CreateFactory builds; found or created lazily in the
	/// same way as the ground object.
	/// </summary>
	public GameObject FactoryRoot
	{
		get
		{
			if (_PrefabSetting.FactoryRoot == null)
			{
				_PrefabSetting.FactoryRoot = FindOrCreateObject(_PrefabFactoryRootName, DynamicObjectsParentObject);
			}
			
			return _PrefabSetting.FactoryRoot;
		}
	}
	/// <summary>
	/// Parent handed to the NPC manager's Init in InitCityObjects; found or created lazily.
	/// </summary>
	public GameObject NpcRoot
	{
		get
		{
			if (_PrefabSetting.NpcRoot == null)
			{
				_PrefabSetting.NpcRoot = FindOrCreateObject(_PrefabNpcRootName, DynamicObjectsParentObject);
			}
			
			return _PrefabSetting.NpcRoot;
		}
	}
	
	#region Tutorial
	/// <summary>
	/// Kinds of tutorial taps that TutorialTouchParam can describe; None is -1 so the real kinds
	/// start at 0.
	/// </summary>
	public enum TutorialTouchType
	{
		None = -1,
		SendMessege,
		HelperSelectButton,
		FactoryButton,
		PartyEdit_Subs,
		TroopsList,
	}

	/// <summary>
	/// Describes one tutorial tap. Depending on the constructor, it names an object plus a method
	/// to message, or a factory type stored as an int in TargetValue.
	/// </summary>
	[System.Serializable]
	public class TutorialTouchParam
	{
		public TutorialTouchType TouchType;
		public GameObject Obj;
		public string MethodName;
		public int TargetValue;

		public TutorialTouchParam(TutorialTouchType type, int targetValue = 0, GameObject obj = null, string method = "OnClick")
		{
			this.TouchType = type;
			this.Obj = obj;
			this.MethodName = method;
			this.TargetValue = targetValue;
		}

		/// <summary>
		/// Shorthand for a SendMessege tap with TargetValue 0; the method name defaults to
		/// "OnClick".
		/// </summary>
		public TutorialTouchParam(GameObject obj, string method = "OnClick") : this(TutorialTouchType.SendMessege, 0, obj, method)
		{
		}

		/// <summary>
		/// Shorthand for a factory tap: the factory type is cast to int in TargetValue, with no
		/// object and an empty method name.
		/// </summary>
		public TutorialTouchParam(Share.FACTORY_TYPE fType) : this(TutorialTouchType.FactoryButton, (int)fType, null, string.Empty)
		{
		}
	}

	/// <summary>
	/// Inspector-wired GUI objects returned by GetTownGUIContentObject for fixed tutorial targets.
	/// An unassigned field reads as null, and callers get null for that target.
	/// </summary>
	[System.Serializable]
	public class TutorialContentsProperties
	{
		public GameObject _BattleMenu;
		public GameObject _QuestMenu;
		public GameObject _QuestButton0;
		public GameObject _StageButton0;
		public GameObject _HelpreSelectPanel;
		public GameObject _SortieButton;
		public GameObject _VersusMenu;
		public GameObject _Versus_VsMedal;
		public GameObject _HistoryButton;
		public GameObject _RankingButton;
		public GameObject _GuerdonButton;
		public GameObject _SearchButton;
		public GameObject _TownButton;
		public GameObject _BackButton;
		public GameObject _HeaderRank;
		public GameObject _HeaderPopulation;
		public GameObject _HeaderGold;
		public GameObject _HeaderJewel;
		public GameObject _GachaMenu;
		public GameObject _AleartBasic_OkButton;
		public GameObject _Gacha_SideMenu;
		public GameObject _SingleGachaButton;
		public GameObject _ConfirmGacha_OkButton;
		public GameObject _ShopMenu;
		public GameObject _OtherMenu;
		public GameObject _PartyEdit;
		public GameObject _PartyView_Cost;
		public GameObject _PartyView_TotalGauge;
		public GameObject _PartyView_Skill;
		public GameObject _TroopsList;
		public GameObject _TroopsListPanel;
		public GameObject _TroopsCombineMenu;
		public GameObject _TroopsCombine_PowerUpButton;
		public GameObject _ComfirmTroopsCombline_SelectButton;
		public GameObject _CombineInfo_OkButton;
		public GameObject _ComfirmTroopsCombline_StartCombineButton;
		public GameObject _PlantLevelUpMenu;
		public GameObject _PlantLevelUp_ConditonRank;
		public GameObject _PlantLevelUp_ConditonGold;
		public GameObject _PlantLevelUp_ConditonTime;
		public GameObject _PlantLevelUp_OtherEffects;
		public GameObject _LevelUpWindow_LevelUpButton;
		public GameObject _PlantLevelUpping_BuyButton;
		public GameObject _ComfirmBuyWindow_BuyButton;
		public GameObject _DismantleMenu;
		public GameObject _ItemList;
		public GameObject _ItemListPanel;
		public GameObject _Dismantle_ProductMaterialButton;
		public GameObject _ProductWeaponMaterial_TimeInfo;
		public GameObject _ProductWeaponMaterial_MaterialInfo;
		public GameObject _ProductWeaponMaterial_ProductButton;
		public GameObject _Dismantling_BuyButton;
		public GameObject _DismantleCompletionMenu;
		public GameObject _GetItemWindow_OkButtun;
		public GameObject _FactorySubMenu_CloseBox;	
		public GameObject _WeaponComblineMenu;
		public GameObject _WeaponCombline_ProductionButton;
		public GameObject _ProductWeapon_ProductionButton;
		public GameObject _AnimationBackgraound;
		public GameObject _WeaponCombline_EquipmentButton;
		public GameObject _WillItemBackgournd;
		public GameObject _EquipmentWeapon_EquipButton;
		public GameObject _EditDefenseMenu;
		public GameObject _EditDefense_NextCastleWallNavi;
		public GameObject _EditDefense_WallMinMap1;
		public GameObject _EditDefense_WallMinMap2;
		public GameObject _EditDefense_WallMinMap3;
		public GameObject _EditDefense_DefenseSelect2;
		public GameObject _EditDefense_WallCostInfo;
		public GameObject _EditDefense_AutoSettingButton;
		public GameObject _EditDefense_Swap1_2;
		public GameObject _EditDefense_PreviewButton;
	}
	[SerializeField] TutorialContentsProperties _TutorialContentsProperty;
	/// <summary>
	/// Creates an empty instance on first use when the inspector left none, so lookups return null
	/// fields instead of throwing.
	/// </summary>
	public TutorialContentsProperties TutorialContents
	{
		get
		{
			if (_TutorialContentsProperty == null)
			{
				_TutorialContentsProperty = new TutorialContentsProperties();
			}
			return _TutorialContentsProperty;
		}
	}
	#endregion // Tutorial
	
	#region Factories
	/// <summary>
	/// Update runs WaitLoad once after loading. PlayingStory adds population but ignores touches,
	/// Start adds population and reads touches, and End matches no Update case. The start buttons
	/// also return early while End is set, which blocks a second launch.
	/// </summary>
	public enum CityStat
	{
		None,
		WaitLoad,
		PlayingStory,
		Start,
		End
	}

	/// <summary>
	/// Stored through GameDataHolder.SetCityRestart when a battle starts, and read back as
	/// _CityStart to decide what the town shows when it reopens.
	/// </summary>
	public enum RestartPoints
	{
		None = -1,
		Town,
		QuestList,
		Versus,
		Defense,
		Tutorial,
		PvpTutorial,
	}
	
	/// <summary>
	/// 施設一覧
	/// </summary>
	List<CityFactoryBase> _FactoryListValue;
	/// <summary>
	/// Created empty on first read so lookups never see null. InitFactoryList replaces it with the
	/// factories built for this scene.
	/// </summary>
	private List<CityFactoryBase> _FactoryList
	{
		get
		{
			if (_FactoryListValue == null)
			{
				_FactoryListValue = new List<CityFactoryBase>();
			}
			return _FactoryListValue;
		}
		set
		{
			_FactoryListValue = value;
		}
	}
	
	private int _FactoryCount { get { return _FactoryList.Count; } }
	
	
	/// <summary>
	/// タッチしている施設を記録する、ドラッグなどで街オブジェクトを押し下げた判定に必要
	/// </summary>
	CityFactoryBase _Value_FocusFactoryObject;
	/// <summary>
	/// Factory pressed at touch start. It gets OnPress(true) then, and OnPress(false) in
	/// OnEndTouch, and a release clicks only a factory of the same FactoryType, so dragging onto
	/// another factory cancels the tap.
	/// </summary>
	private CityFactoryBase FocusFactoryObject
	{
		get
		{
			return this._Value_FocusFactoryObject;
		}
		set
		{
			this._Value_FocusFactoryObject = value;
		}
	}
	
	/// <summary>
	/// 街タッチ開始時にタッチした物体、オブジェクトを押したか判定する際に利用する
	/// </summary>
	GameObject _Value_FocusMenu;
	/// <summary>
	/// Collider object hit when the press began. It stays null when the press started over GUI,
	/// during the tutorial or on empty space, and OnEndTouch returns at once in that case.
	/// </summary>
	private GameObject FocusMenu
	{
		get
		{
			return this._Value_FocusMenu;
		}
		set
		{
			this._Value_FocusMenu = value;
		}
	}

	/// <summary>
	/// 長押し中か
	/// </summary>
	bool IsLongTouch
	{
		get
		{
			// True only while a touch is active and its held time has reached LongTouchTime.
			// TouchUpdate calls OnEndTouch before clearing _isTouch, so clicks still see the held
			// time.
			return this._isTouch && this._touchTime >= this.LongTouchTime;
		}
	}
	#endregion
	
	#region CityNPC
	CityNpcManager NPCMGR 											///< NPC管理クラスを、毎シーンキャッシュすると重いのでキャッシュをしない
	{
		get
		{
			// Fetched from the singleton on every access rather than kept in a field.
			return SingletonMonoBehaviour<CityNpcManager>.Instance;
		}
	}
	#endregion
	
	#region Population
	/// <summary>
	/// 街が持つスコアを取得するプロパティ
	/// </summary>
	public long TownScore
	{
		// Sum of the saved population and any positive buffer; for example 5000 saved plus 300
		// buffered gives 5300. A negative buffer is ignored here.
		get
		{
			// プレイヤーデータに保存されているスコアと、増えて行ってるスコアの合算を返す
			long score = GameDataHolder.Instance.PopulationNum;	// 本体
			
			// 端数加算分が0以上で継続している
			if (this._PopulationBuffer > 0)
			{
				score += this._PopulationBuffer;
			}
			
			return score;
		}
		private set
		{
			// Writes only PopulationNum and leaves the buffer as it is, so TownScore adds any
			// buffer on top. AddPoputaion clears the buffer right after setting the cap.
			GameDataHolder.Instance.PopulationNum = value;
		}
	}
	
	/// <summary>
	/// 街の人口の上限を取得するプロパティ
	/// </summary>
	public long TownNeedScore
	{
		get
		{
			return GameDataHolder.Instance.TotalPopulationNum;
		}
		private set
		{
			GameDataHolder.Instance.TotalPopulationNum = value;
		}
	}
	
	/// <summary>
	/// 街の人口が、上限以上になっているかを取得するプロパティ
	/// </summary>
	public bool IsTownFullScore
	{
		get
		{
			// Cap test used by AddPoputaion: reaching the cap exactly already counts as full.
			return this.TownScore >= this.TownNeedScore;
		}
	}
	#endregion Population

	/// <summary>
	/// 街の再開位置
	/// </summary>
	RestartPoints _CityStart
	{
		get
		{
			// Restart point saved by StartBattle in the previous visit. None means the town was
			// entered without a recorded battle.
			return GameDataHolder.Instance.isSelectRestart;
		}
	}

	public CityStat GetStat()
	{
		return _CityStat;
	}

	/// <summary>
	/// Start sets DEVELOP_TOWN_STANBY when no StayProc exists and DEVELOP_TOWN when the StayProc
	/// reports development mode. The development King Castle click steps through the values with
	/// NextDevelopTownMode.
	/// </summary>
	public enum DEVELOP_TOWN_MODE
	{
		NONE,					///< 開発モードじゃない時
		DEVELOP_TOWN_STANBY,	///< 開発モード 準備中
		DEVELOP_TOWN,			///< プロデュースシーンから帰ってきたモード
		NPC_TEST,				///< 住人テストモード
	}
	
	/// <summary>
	/// 開発時に街を表示していく時のモードのプロパティ
	/// </summary>
	public DEVELOP_TOWN_MODE DevelopTownMode
	{
		get
		{
			return GameDataHolder.Instance.DevelopTownMode;
		}
		
		set
		{
			GameDataHolder.Instance.DevelopTownMode = value;
		}
	}

	public bool IsEnableDevelopmentMode
	{
		get
		{
			return GameDataHolder.Instance.IsDevelopTownMode;
		}
	}

	public static void setExitEvent(System.Action exitEvent)
	{
		_ExiEvent = exitEvent;
	}

	/// <summary>
	/// Fires the registered exit action once as the town is destroyed, then clears the static
	/// reference so a later scene does not fire it again.
	/// </summary>
	void OnDestroy()
	{
		if (_ExiEvent != null)
		{
			_ExiEvent();
			_ExiEvent = null;
		}
	}

	/// <summary>mono
	///
	/// unity関数。初期処理
	/// </summary>
	void Awake()
	{
		// Runs before Start's coroutine, so other objects see SetupCompleteFlag false and town
		// touches enabled until setup finishes.
		SetupCompleteFlag = false;
		_isCloseTownBg = false;
	}
	
	
	
	/// <summary>
	/// Setup coroutine; the order matters because later steps read what earlier ones build. The
	/// yields spread the cleanup and loading over several frames, and Update does nothing useful
	/// until _CityStat leaves None near the end.
	/// </summary>
	[System.Diagnostics.DebuggerHidden]
	IEnumerator Start()
	{
		// Tutorial GUI start: a TutorialStep of 9 or more means the VS tutorial has begun, so the
		// new-game tutorial mode is turned off and the PvP tutorial marked started. The town map
		// root is hidden until the tutorial shows it.
		if (this.IsUseTutorialGUI() && !this.IsTutorialCalncelled)
		{
			var newGameTut = ShareTutorial.NowInstance.GetNewGameTutorialData();
			var pvpTut = ShareTutorial.NowInstance.GetPvpTutorialData();
			bool sceneChaned = (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep >= 9);
			newGameTut.modeTutorial = !sceneChaned;
			pvpTut.IsStarted = sceneChaned;
			
			SingletonMonoBehaviour<GUI_TownB_Properties>.Instance.townMapRoot = false;
			this._isStartedWithTutorialGUI = true;
		}
		
		// 前のシーンのアセットを解放
		SingletonMonoBehaviour<RexAssetBundle>.Instance.RemoveObjAll(false);
		yield return null;
		RexAssetBundle.RemoveAllAssets(false);
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return null;
		System.GC.WaitForPendingFinalizers();
		yield return null;
		System.GC.Collect();
		yield return null;

		this._LayerGround = LayerMask.NameToLayer("Ground");
		this._LayerGroundMask = 1 << this._LayerGround;
		this._LayerGUI = LayerMask.NameToLayer("GUI");
		this._LayerGUIMask = 1 << this._LayerGUI;
		this._LayerCity = LayerMask.NameToLayer("CityObject");
		this._LayerCityMask = 1 << this._LayerCity;
		
		// The ground plane is added before the maps load, so the touch raycasts have a surface to
		// hit even where the map models have no colliders.
		this.AddGroundCollision();
		
		// The sound player prefab is instantiated only when no object tagged SoundPlayer exists
		// yet, so one carried over from an earlier scene is reused.
		if (GameObject.FindWithTag("SoundPlayer") == null)
		{
			Instantiate(RexAssetBundle.Load("Sound/SoundPlayerPrefab", "Sound"));
		}

		//---------------------------------------------- 保持オブジェクトからデータを取得
		GameObject stayProc = GameObject.Find("StayProc");
		// _Rex stays null when the scene runs without a StayProc object. Many branches below treat
		// a missing _Rex like development mode and skip scene changes.
		if (stayProc){
			_Rex = stayProc.GetComponent<RexStayProc>();
		}

		
		yield return StartCoroutine(this.SetupBaseMaps());

		if (this.IsUseTutorialGUI())
		{
			yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("Tutorial/GUI_Tutorial_Prefab", "Tutorial", null, null, false, false, false, false));
		}

		if (this.GUI_Town == null)
		{
			this.GUI_Town = SingletonMonoBehaviour<GUI_TownB_Properties>.Instance;
		}
		if (this.GUICamera == null && this.GUI_Town != null)
		{
			this.GUICamera = this.GUI_Town.GetComponentInChildren<Camera>();
		}

		// Runs after GUI_Town is resolved, because the tutorial checks may update castle info and
		// hide the town map through it.
		this.CheckTutorialMode();

		GameDataHolder gd = GameDataHolder.Instance;
		gd.Init();
		if (!_Rex)
		{
			gd.DevelopTownMode = DEVELOP_TOWN_MODE.DEVELOP_TOWN_STANBY;
		}
		else if (_Rex && _Rex.IsDevelopmentMode())
		{
			gd.DevelopTownMode = DEVELOP_TOWN_MODE.DEVELOP_TOWN;
		}
		gd.ClearBattleResult();
		gd.IsEndBattle = true;
		_loadQuestResultCode = Share.SERVER_CODE.OK;

		// The coroutine is hosted on the asset-bundle singleton rather than on this component, and
		// Start waits for the factories and NPCs to finish before touching the GUI.
		yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(this.InitCityObjects());
		
		// Quest and helper data are fetched only when returning to the quest list while online,
		// and outside the tutorial unless the PvP tutorial is unlocked at step 9. The helper
		// callback stores whatever array arrives, whatever the code. The communicating flag covers
		// both requests.
		if (this._CityStart == RestartPoints.QuestList && RexOnlineProc.IsEnabled() && (!_Rex.IsTutorial || (_Rex.IsTutorial && this.IsFinishedPvpTutorialForPlayerData && this.TipsIndex == 9)))
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Battle_GetQuestInfo(this.LoadQuestCallback));
			yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Battle_GetHelperInfo(
				(Share.HelperTroopsData[] serverHelpers, Share.SERVER_CODE code) => 
				{
					ShareTroopsDB.inst.helpers = serverHelpers;
				}
			));
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		}

		// キャンペーン中かどうかでその他メニューを切り替える
		if (RexOnlineProc.IsEnabled())
		{
			GUI_TownB_MainContentController uiMain = GUI_TownB_MainContentController.instance;
			if (RexOnlineProc.IsCampaignOpen)
			{
				GUI_Town.GetOtherSubMenu().setDefaultMenu();
				GUI_TownB_Privilege privilege = uiMain.getContents<GUI_TownB_Privilege>();
				privilege.privilegeInfo = RexOnlineProc.PrivilegeInfo;
			}
			else
			{
				GUI_Town.GetOtherSubMenu().setNonCampaignMenu();
			}
		}

		if (this.AddPopulationPerSecond <= 0)
		{
			this.AddPopulationPerSecond = (int)gd.PopulationPerSecond;
		}

		// The GUI is set up before the buffer, its pending flag and the fractional time are reset,
		// so Update starts adding from zero seconds.
		this.InitGUI();
		this._PopulationBuffer = 0;
		this._isBeforeLoadAddPopulation = false;
		this._nonAddIntTime = 0f;

		SingletonMonoBehaviour<SoundPlayer>.Instance.Init(SoundPlayer.VOLUME_TYPE.CITY);

		// With a non-development StayProc, the town waits in WaitLoad for Update to finish the
		// return; the world map, versus or defense screen is opened now for those restart points.
		// Otherwise the town starts at once with music and the fairy timer.
		if (_Rex && !_Rex.IsDevelopmentMode())
		{
			this._CityStat = CityStat.WaitLoad;

			RestartPoints restartPoint = this._CityStart;
			// In the tutorial, any restart point other than Tutorial or PvpTutorial becomes
			// PvpTutorial; for example, a tutorial player returning with QuestList opens none of
			// the three screens below.
			if (this.IsTutorial && restartPoint != RestartPoints.Tutorial && restartPoint != RestartPoints.PvpTutorial)
			{
				restartPoint = RestartPoints.PvpTutorial;
			}

			if (restartPoint == RestartPoints.QuestList)
			{
				this.ShowAfterBattleWorldMap();
			}
			else if (restartPoint == RestartPoints.Versus)
			{
				this.ShowAfterBattleVersusContent();
			}
			else if (restartPoint == RestartPoints.Defense)
			{
				this.ShowAfterPreviewDefenense();
			}
		}
		else
		{
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlayBGM("BGM_002", true);
			this._CityStat = CityStat.Start;
			GameDataHolder.Instance.IsEndBattle = false;
			if (NPCMGR.IsFairyEnabled)
			{
				NPCMGR.StartFairyTimeCount();
			}
		}

		this.SetupCompleteFlag = true;

		// Checked only after setup completes so the alert sits over a ready GUI. Pressing it
		// reloads the city scene through OnPushNetworkLoadQuestErrDialog.
		if (_loadQuestResultCode != Share.SERVER_CODE.OK)
		{
			GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
			alert.thisWindow.panelDepth = 1000;
			alert.showServerCommonError((int)_loadQuestResultCode, _loadQuestResultCode, this.OnPushNetworkLoadQuestErrDialog);
		}

		// Online non-tutorial path: friend counts are shown and the announcements run with town
		// touches blocked. The bonus-NPC update is started but not awaited, and the headline code
		// below is skipped because AnnouncementCo sets the headlines itself.
		if (RexOnlineProc.IsEnabled() && !_Rex.IsTutorial)
		{
			RexOnlineProc.UpdateTownCountProperties();
			this.UpdateCastleFriendEventCount(RexOnlineProc.NewFriendCount + RexOnlineProc.FriendRequestCount);

			this._isCloseTownBg = true;
			this._IsFirstGoToTown = false;
			yield return StartCoroutine(this.AnnouncementCo());

			this._isCloseTownBg = false;
			StartCoroutine(this.UpdateBonusNPC(this._IsFirstGoToTown));
			yield break;
		}

		// Feed entries are placed by their OrderNo rather than by list position. Offline, or with
		// an empty feed, the fixed tutorial headlines are shown instead.
		if (RexOnlineProc.IsEnabled() && RS.Generic.Feed.ListCnt > 0)
		{
			string[] headlines = new string[RS.Generic.Feed.ListCnt];
			for (int i = 0; i < RS.Generic.Feed.ListCnt; i++)
			{
				headlines[RS.Generic.Feed.list(i).OrderNo] = RS.Generic.Feed.list(i).Info;
			}
			this.GUI_Town.headlines = headlines;
		}
		else
		{
			this.GUI_Town.headlines = TutorialData.GetHeadlines();
		}
	}

	/// <summary>
	/// Waits half a second when an announcement window was opened, then, online and outside the
	/// tutorial (unless at PvP step 9 with the tutorial unlocked), polls until the GUI window
	/// closes before fetching bonus NPCs and rebuilding the NPCs.
	/// </summary>
	[System.Diagnostics.DebuggerHidden]
	IEnumerator UpdateBonusNPC(bool isFirstGoToTown)
	{
		if (isFirstGoToTown)
		{
			yield return new WaitForSeconds(0.5f);
		}
		if(RexOnlineProc.IsEnabled() && (!_Rex.IsTutorial || (_Rex.IsTutorial && this.IsFinishedPvpTutorialForPlayerData && this.TipsIndex == 9))){
			// ウインドウが閉じられるまで待つ
			while (this.GUI_Town.displayEnable)
			{
				yield return null;
			}
			yield return SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNPCList(null));
			NPCMGR.Setup(false , IsTutorial , IsEnableDevelopmentMode);
			if (NPCMGR.IsFairyEnabled)
			{
				NPCMGR.StartFairyTimeCount();
			}
		}
	}

	/// <summary>
	/// Only the result code is kept; the world-map data passed in is not used here.
	/// </summary>
	void LoadQuestCallback(Share.WorldMapData ret, Share.SERVER_CODE LoadQuestResultCode)
	{
		_loadQuestResultCode = LoadQuestResultCode;
	}

	void OnPushNetworkLoadQuestErrDialog()
	{
		_Rex.ChangeScene(RexStayProc.SceneType.City, 0);
	}

	/// <summary>
	/// ログイン時のお知らせを順番に表示する
	/// </summary>
	[System.Diagnostics.DebuggerHidden]
	IEnumerator AnnouncementCo()
	{
		this._isShowingInfo = false;
		yield return new WaitForSeconds(0.5f);

		// コストオーバーしている部隊を探す
		int costOverPartyIndex = -1;
		// Keeps the first party flagged as over cost, or -1 when none is. That index decides
		// whether the inbox opens and whether the alert appears at the end.
		for (int i = 0; i < RS.Generic.OffenseParty.ListCnt; i++)
		{
			if (RS.Generic.OffenseParty.list(i).IsCostOver != 0)
			{
				costOverPartyIndex = i;
				break;
			}
		}

		if (RS.Generic.Feed.ListCnt > 0)
		{
			string[] headlines = new string[RS.Generic.Feed.ListCnt];
			for (int i = 0; i < RS.Generic.Feed.ListCnt; i++)
			{
				headlines[RS.Generic.Feed.list(i).OrderNo] = RS.Generic.Feed.list(i).Info;
			}
			this.GUI_Town.headlines = headlines;
		}

		// The static flag is set before any popup opens, so a reload of this scene in the same
		// session skips the whole popup sequence.
		if (!RexOnlineProc.IsShownInformation)
		{
			RexOnlineProc.IsShownInformation = true;
			if (this._CityStart != RestartPoints.QuestList && this._CityStart != RestartPoints.Versus)
			{
				// おしらせ
				this._isShowingInfo = true;
				yield return new WaitForSeconds(1f);
				this.GUI_Town.showFullHtmlWindow("おしらせ", RS.Generic.Info.URL, this.InfoCallback);
				while (this._isShowingInfo)
				{
					yield return null;
				}

				// ログインボーナス
				if (RS.Generic.LoginBonus.IsLogin != 0)
				{
					this._isShowingInfo = true;
					// Each consecutive-day entry becomes one bonus type, checked in order: any
					// jewels makes it jewel; otherwise friend points give friendPointAndGold when
					// gold is also present, or friendPoint; otherwise gold. A day with 0 jewels,
					// 10 friend points and 500 gold becomes friendPointAndGold.
					GUI_TownB_AlertLoginBonus.LoginBonusType[] bonusTypes = new GUI_TownB_AlertLoginBonus.LoginBonusType[RS.Generic.LoginBonus.ConsecutiveListCnt];
					for (int i = 0; i < RS.Generic.LoginBonus.ConsecutiveListCnt; i++)
					{
						if (RS.Generic.LoginBonus.consecutiveList(i).Jewel > 0)
						{
							bonusTypes[i] = GUI_TownB_AlertLoginBonus.LoginBonusType.jewel;
						}
						else if (RS.Generic.LoginBonus.consecutiveList(i).FriendPt > 0)
						{
							if (RS.Generic.LoginBonus.consecutiveList(i).Gold > 0)
							{
								bonusTypes[i] = GUI_TownB_AlertLoginBonus.LoginBonusType.friendPointAndGold;
							}
							else
							{
								bonusTypes[i] = GUI_TownB_AlertLoginBonus.LoginBonusType.friendPoint;
							}
						}
						else
						{
							bonusTypes[i] = GUI_TownB_AlertLoginBonus.LoginBonusType.gold;
						}
					}
					this.GUI_Town.ShowLoginBonus(bonusTypes, RS.Generic.LoginBonus.ConsecutiveDays, RS.Generic.LoginBonus.ConsecutiveBonusFriendPt, RS.Generic.LoginBonus.ConsecutiveBonusGold, RS.Generic.LoginBonus.ConsecutiveBonusJewel, this.InfoCallback);
					while (this._isShowingInfo)
					{
						yield return null;
					}
				}

				// 助っ人
				if (RS.Generic.Helper.FriendsUsedHelperNum + RS.Generic.Helper.NonFriendsUsedHelperNum > 0)
				{
					this._isShowingInfo = true;
					this.GUI_Town.ShowHelperInfo(RS.Generic.Helper.FriendsUsedHelperNum, RS.Generic.Helper.NonFriendsUsedHelperNum, RS.Generic.Helper.FriendPt, this.InfoCallback);
					while (this._isShowingInfo)
					{
						yield return null;
					}
				}

				// 防衛結果
				if (RS.Generic.PvP.DefenseNewCnt > 0)
				{
					this._isShowingInfo = true;
					this.GUI_Town.ShowDefenseInfo(RS.Generic.PvP.DefenseNewCnt, this.InfoCallback);
					while (this._isShowingInfo)
					{
						yield return null;
					}
				}

				// メッセージ
				if (RS.Generic.Message.NewMessageCnt > 0)
				{
					this._isShowingInfo = true;
					this.GUI_Town.ShowMessageInfo(RS.Generic.Message.NewMessageCnt, this.InfoCallback);
					while (this._isShowingInfo)
					{
						yield return null;
					}

					// The inbox opens automatically only when no cost-over alert will follow, so
					// the two windows do not both open. Either case marks the town as having
					// opened a window for UpdateBonusNPC.
					if (costOverPartyIndex == -1)
					{
						GUI_TownB_MainContentController.instance.getContents<GUI_TownB_Inbox>().showInbox();
						this._IsFirstGoToTown = true;
					}
				}
			}
		}

		if (costOverPartyIndex >= 0)
		{
			this.GUI_Town.ShowPartyCostOverAlert(costOverPartyIndex);
			this._IsFirstGoToTown = true;
		}
	}

	/// <summary>
	/// Passed as the close callback to every announcement popup; clearing the flag releases
	/// AnnouncementCo's wait loop.
	/// </summary>
	void InfoCallback()
	{
		this._isShowingInfo = false;
	}

	/// <summary>
	/// 街の地形を読み込んで配置する
	/// </summary>
	[System.Diagnostics.DebuggerHidden]
	IEnumerator SetupBaseMaps()
	{
		if (_Rex != null)
		{
			Transform world = GameObject.Find(_TownWorldParentObjectName).transform;
			for (int i = 0; i < world.childCount; i++)
			{
				// Destroy is deferred until the end of the frame, so childCount and the child
				// indices stay stable while this loop runs.
				if (world.GetChild(i).CompareTag("EditorOnly"))
				{
					Destroy(world.GetChild(i).gameObject);
				}
			}

			string[] maps = new string[] { _PrefabGroundMap00, _PrefabGroundMap01, _PrefabGroundMap02 };
			yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(maps, "Maps", null, null, false, false));

			GameObject map = Instantiate(RexAssetBundle.Load(_PrefabGroundMap00)) as GameObject;
			map.transform.parent = world;
			map = Instantiate(RexAssetBundle.Load(_PrefabGroundMap01)) as GameObject;
			map.transform.parent = world;
			map = Instantiate(RexAssetBundle.Load(_PrefabGroundMap02)) as GameObject;
			map.transform.parent = world;
		}
	}

	#region Update
	/// <summary>mono
	///
	/// unity関数。描画直前に行われる毎フレーム処理
	/// </summary>
	void Update()
	{
		switch (this._CityStat)
		{
		case CityStat.WaitLoad:
			if (_Rex && _Rex.IsLoading())
			{
				// 動的ロードを待機中
				return;
			}
			else if (SingletonMonoBehaviour<SoundPlayer>.Instance.GetPlayingBGMClip() != "BGM_002")
			{
				// 再生していない BGM を新たに再生する
				SingletonMonoBehaviour<SoundPlayer>.Instance.PlayBGM("BGM_002", true);
			}
			GameDataHolder.Instance.IsEndBattle = false;
			if (this._CityStart != RestartPoints.None && _Rex && !_Rex.IsDevelopmentMode())
			{
				// 前回からの経過時間分の人口を加算
				System.DateTime NOW = ShareTime.Now;	
				System.DateTime lastUpdateTime = GameDataHolder.Instance.restartPointTime;
				System.TimeSpan span = (NOW - lastUpdateTime);
				
				float addPopationTime = (float)(span.TotalSeconds);
				
				// Offline only: the time since the saved restart becomes population. For example,
				// 90.5 seconds at 100 per second adds 9000 and carries 0.5 seconds into the next
				// frame's count.
				if (addPopationTime > 0.0f && RexOnlineProc.IsEnabled() == false)
				{
					long add = this.AddPopulationByTime(addPopationTime);
					ShowAfterBattleAddPopuraionAnnounce(true, add);
				}
			}

			bool enableClearStageTalk = false;
			// After a quest the clear-stage text always runs. In the unfinished first tutorial it
			// runs unless the current step equals the tutorial data's end rest index.
			if (this._CityStart == RestartPoints.QuestList)
			{
				GUI_UserActionEventSetting.SetUseAction(true);   // back from a quest: the load left touches off, a stage text's own fade takes them again
				enableClearStageTalk = true;
			}
			else if (IsTutorial && !IsFinishFirstScenario)
			{
				Share.NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
				if (tutorialData.EndTutorialRestIndex != TipsIndex)
				{
					enableClearStageTalk = true;
				}
			}
			
			// Both paths leave WaitLoad in this frame: PlayClearStageText switches to
			// PlayingStory, and StartTown switches to Start.
			if (enableClearStageTalk)
			{
				PlayClearStageText();
			}
			else
			{
				GUI_UserActionEventSetting.SetUseAction(true);
				StartTown();
			}
			
			UpdateGUI();
			break;
		
		// Story playback still adds population and refreshes labels, but only the Start state
		// reads touches.
		case CityStat.PlayingStory:
		case CityStat.Start:
			AddPopulationByTime(Time.deltaTime);
			
			if (this._CityStat != CityStat.PlayingStory)
			{
				TouchUpdate();
			}
			
			UpdateGUI();
			break;
		}
	}

	/// <summary>
	/// mono
	/// タッチしたか判定するコード
	/// </summary>
	void TouchUpdate()
	{
		if (Input.GetButton ("Fire1") || Input.touchCount == 1)
		{
			if (this._isTouch == false)
			{
				this.OnBeganTouch();
				this._isTouch = true;
			}
			else
			{
				if (this._isDrageState == false)
				{
					this._touchTime += Time.deltaTime;
					
					if (this._isBeforeTouch && this.IsLongTouch)
					{
						// The long-press end runs on every frame after the threshold while the
						// finger stays down, but OnEndTouch clears FocusMenu the first time, so
						// the later calls and the release return at once.
						this.OnEndTouch();
					}
				}
			}
		}
		else
		{
			if (this._isTouch == true)
			{
				this.OnEndTouch();
				this._isTouch = false;
			}
			this._isDrageState = false;
			this._isBeforeTouch = false;
		}
	}

	/// <summary>
	/// タッチした時に一度だけ呼び出す処理
	/// </summary>
	void OnBeganTouch()
	{
		this._FirstTouchPosition = UnityEngine.Input.mousePosition;
		this._touchTime = 0.0f;
		
		// チュートリアルモード中はCityMainのタッチ判定はしない
		if (this.IsTutorial)
		{
			if (this.CheckTouchToutorialContents(false))
			{
				TownTutorialProc.StartCheck_ClickContents();
			}
			
			return;
		}
		
		// GUI判定
		if (this.CheckTouchGUI(this._FirstTouchPosition))
		{
			this._isDrageState = true;
		}
		else
		{
			// 地面判定用
			Ray _ray = Camera.main.ScreenPointToRay(this._FirstTouchPosition);
			// Infinite-length ray from the main camera through the first touch point, limited to
			// the ground and city layers so other colliders are ignored.
			if (Physics.Raycast(_ray, out _hit, Mathf.Infinity, this._LayerGroundMask | this._LayerCityMask))
			{
				this.FocusMenu = _hit.collider.gameObject;
				if (this.FocusMenu.layer == this._LayerCity)
				{
					CityFactoryBase cityBase;

					// 施設判定用
					if (this.CheckToutchFactory(this.FocusMenu, out cityBase))
					{
						this.FocusFactoryObject = cityBase;
						this.FocusFactoryObject.OnPress(true);
					}
					else
					{
						// NPC判定
						CityCharBase npc;
						if (this.CheckTouchNpc(this.FocusMenu, out npc))
						{
							this._FirstNpc = npc;
						}
					}
				}
			}
			// Armed even when the ray missed; OnEndTouch still does nothing then, because
			// FocusMenu stayed null.
			this._isBeforeTouch = true;
		}
	}
	
	/// <summary>
	/// タッチ終了時の処理
	/// ここにタッチ終了に合った処理を記述する
	/// </summary>
	void OnEndTouch()
	{
		if (this.FocusMenu == null)
		{
			return;
		}
		Vector3 finishTouchPosition = Input.mousePosition;
		
		if (this._isBeforeTouch && this._touchTime >= this.TouchTime && !this.CheckTouchGUI(finishTouchPosition))
		{
			// 地面判定用
			Ray _ray = Camera.main.ScreenPointToRay(finishTouchPosition);
			if (Physics.Raycast(_ray, out this._hit, Mathf.Infinity, this._LayerGroundMask | this._LayerCityMask))
			{
				GameObject target = this._hit.collider.gameObject;
				if (target.layer == this._LayerCity)
				{
					CityFactoryBase cityBase;

					// 施設判定用
					if (this.FocusFactoryObject != null && this.CheckToutchFactory(target, out cityBase) && cityBase.FactoryType == this.FocusFactoryObject.FactoryType)
					{
						ShareAction.Instance.GameAction(Share.ACTION.TAP);
						// Click receives IsLongTouch; because TouchUpdate calls this before
						// clearing _isTouch, the value reflects how long the press was held.
						cityBase.Click(IsLongTouch);
					}
					CityCharBase npc;
					if (this._FirstNpc != null && this.CheckTouchNpc(target, out npc) && npc == this._FirstNpc)
					{
						NPCMGR.Click(this._FirstNpc, IsLongTouch);
					}
				}
				else if (target.layer == _LayerGround &&
					IsEnableDevelopmentMode &&
					DevelopTownMode == DEVELOP_TOWN_MODE.NPC_TEST && 
					FocusMenu.layer == _LayerGround && 
					IsLongTouch
					)
				{
					//----------------------- NPCのスポーンテスト
					// Developmentモードの時は押したらNPCを生み出す
					this.SpawnNewNpc(_hit.point);
				}
			}
		}
		
		// The press highlight is always released and all focus is cleared here, whether or not a
		// click fired.
		if (this.FocusFactoryObject != null)
		{
			this.FocusFactoryObject.OnPress(false);
			this.FocusFactoryObject = null;
		}
		if (this._FirstNpc != null)
		{
			this._FirstNpc = null;
		}
		this.FocusMenu = null;
	}

	/// <summary>
	/// タッチ対象がGUI上かチェックする
	/// </summary>
    /// <returns>タッチ対象がGUI上であればTRUE</returns>
	bool CheckTouchGUI(Vector3 position)
	{
		if (!GUI_Town.townMapRoot || _isCloseTownBg)
		{
			return true;
		}
		else
		{
			// UGUI判定
			if (this.GUICamera == null)
			{
				return false;
			}
			Ray _ray = this.GUICamera.ScreenPointToRay(position);
			return Physics.Raycast(_ray, 100, this._LayerGUIMask);
		}
	}
	/// <summary>
	/// 押したオブジェクトが施設のボタンかをチェックする
	/// </summary>
	bool CheckToutchFactory(GameObject target, out CityFactoryBase result)
	{
		GameObject buttonPanelRoot = target;

		// The first factory whose IsButtonParts accepts the object wins, so it matters only if two
		// factories could claim the same object.
		result = _FactoryList.Find((value) => value.IsButtonParts(buttonPanelRoot));
		return result != null;
	}

	/// <summary>
	/// 押したオブジェクトがNPCかチェックする
	/// </summary>
	/// <returns><c>true</c>, if touch npc type was checked, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	bool CheckTouchNpc(GameObject target, out CityCharBase npc)
	{
		// A null target or a missing NPC manager counts as no NPC. Otherwise the manager's NPC
		// type decides, with None meaning the object is not an NPC.
		if (target == null)
		{
			npc = null;
			return false;
		}
		
		if (NPCMGR == null)
		{
			npc = null;
			return false;
		}
		CityNpcManager.NpcType npcType = this.NPCMGR.CheckTouchNpc(target, out npc);
		return npcType != CityNpcManager.NpcType.None;
	}
	
	/// <summary>
	/// 新しく入るNPCを表示する
	/// </summary>
	/// <param name="pos">Position.</param>
	public int SpawnNewNpc(Vector3 pos)
	{
		// Returns the new NPC's No, or 0 when there is no manager or no NPC was spawned.
		if (NPCMGR == null)
		{
			return 0;
		}
		
		CityNpc o = this.NPCMGR.SpawnNewNpc(pos, Vector3.zero);
		int id = o ? o.No : 0;
		return id;
	}
	/// <summary>
	/// 前フレームでRayCastに当たらなかった対策の追加関数
	/// </summary>
	void AddGroundCollision()
	{
		// Puts the ground object on the Ground layer and gives it a flat 1000 by 1000 box
		// collider, so touch rays hit ground over the whole town.
		GameObject BaseMap = GroundCollision;
		if (BaseMap)
		{
			BaseMap.layer = LayerMask.NameToLayer("Ground");
			BoxCollider col = (BaseMap.AddComponent("BoxCollider") as BoxCollider);
			col.size = new Vector3(1000f, 0f, 1000f);	/// ちょっと地面の用意が大変なので量押し
		}
	}
	#endregion Update
	#region FactorySetup
	/// <summary>
	/// 街を構成する施設関係を生成します
	/// </summary>
	/// <returns>The city objects.</returns>
	[System.Diagnostics.DebuggerHidden]
	IEnumerator InitCityObjects()
	{
		yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(NPCMGR.Init(NpcRoot, 99));
		yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(this.InitFactoryList());

		// FindObjectsOfType returns only active objects, so inactive city objects get no
		// components here.
		foreach (var d in FindObjectsOfType<GameObject>())
		{
			// CityObjectBaseをSetup
			if (d.layer != this._LayerCity)
			{
				continue;
			}
			
			CityObjectBase city = d.GetComponent<CityObjectBase>();
			if (city == null)
			{
				city = d.AddComponent<CityObjectBase>();
			}
			
			if(d.GetComponentInParent<CityFairy>() != null || d.GetComponentInParent<CityPeddler>() != null)
			{
				// 制御不能なNPCだけのオブジェクトなので先に判定する
			}
			// Pivotだったらセットアップ
			else if (d.name == "Pivot")
			{
				CityFactoryPivot pivot = d.GetComponent<CityFactoryPivot>();
				if (pivot == null)
				{
					pivot = d.AddComponent<CityFactoryPivot>();
				}
			}
		}
		
		// Starts from the reset values; in development mode the inspector copy is used with test
		// mode forced on, and a test time of 0 or less becomes 5.
		DebugSettingsProperties debugSettings = new DebugSettingsProperties();
		debugSettings.Init();
		if (this.IsEnableDevelopmentMode)
		{
			debugSettings = this._DebugSetting;
			
			if (this.IsEnableDevelopmentMode)
			{
				debugSettings.LEVEL_UP_TEST_MODE = true;
				if (debugSettings.LEVEL_UP_TEST_TIME <= 0.0f)
				{
					debugSettings.LEVEL_UP_TEST_TIME = 5f;
				}
			}
		}
		
		
		//------------------------- 新住人システム
		NPCMGR.Setup(true , true , IsEnableDevelopmentMode);
		
		// ------------------- 施設システム
		foreach (CityFactoryBase fact in _FactoryList)
		{
			if (IsEnableDevelopmentMode)
			{
				// defenseのデバッグタイマー
				fact.SetDebugLevelUpTime(debugSettings.LEVEL_UP_TEST_TIME);
			}
			// Every factory gets Setup(0); in development mode the test level-up time is applied
			// to it first.
			fact.Setup(0);
		}
		
		//--------------------------------------
		// デフォルトは待機状態
		if (!IsFinishedPvpTutorial || IsTutorial)
		{
			// Defense goes on standby during the tutorial and until the PvP prologue is finished;
			// EndTutorial releases it when the VS tutorial ends.
			ChangeDefensStanbyMode(true);
		}
		
		//------------------------ 施設のレベルアップイベント管理
		ObserveEvt();
	}
	
	/// <summary>
	/// 城壁を、街RootのIdleモードに変更する
	/// </summary>
	public void ChangeDefensStanbyMode(bool isStandby)
	{
		// Has no effect when no defense factory was created.
		CityDefense defense = GetFactoryInstanse(Share.FACTORY_TYPE.DEFENSE) as CityDefense;
		if (defense)
		{
			defense.ChangeStandbyMode(isStandby);
		}
	}
	
	/// <summary>
	/// 施設のイベントを登録する
	/// </summary>
	void ObserveEvt()
	{
		// Routes each ShareFactoryDB event to the matching factory: level-up start and completion
		// for barracks, plant and defense, plus the plant's research start, completion and
		// findings close. Each call adds new handlers to those events.
		ShareFactoryDB factoryDB = ShareFactoryDB.Instance;
		// town.StartLevelUpBarracksEvtに登録
		factoryDB.StartLevelUpBarracksEvt += () =>
		{
			StartLevelUp(Share.FACTORY_TYPE.BARRACKS);
		};
		factoryDB.LevelUpBarracksEvt += () =>
		{
			CompleteLevelUp(Share.FACTORY_TYPE.BARRACKS);
		};

		// town.StartLevelUpPlantEvtに登録
		factoryDB.StartLevelUpPlantEvt += () =>
		{
			StartLevelUp(Share.FACTORY_TYPE.PLANT);
		};
		factoryDB.LevelUpPlantEvt += () =>
		{
			CompleteLevelUp(Share.FACTORY_TYPE.PLANT);
		};
		
		// town.StartLevelUpDefenseEventに登録
		factoryDB.StartLevelUpDefenseEvt += () =>
		{
			StartLevelUp(Share.FACTORY_TYPE.DEFENSE);
		};
		factoryDB.LevelUpDefenseEvt += () =>
		{
			CompleteLevelUp(Share.FACTORY_TYPE.DEFENSE);
		};
		
		
		//---------------------------------- 研究
		factoryDB.StartResearchEvt += () =>
		{
			CityPlant plant = GetFactoryInstanse(Share.FACTORY_TYPE.PLANT) as CityPlant;
			if (plant)
			{
				plant.StartResearch();
			}
		};
		factoryDB.CompleteResearchEvt += () =>
		{
			CityPlant plant = GetFactoryInstanse(Share.FACTORY_TYPE.PLANT) as CityPlant;
			if (plant)
			{
				plant.CompleteResearch();
			}
		};
		factoryDB.CloseResearchFindingsEvt += () =>
		{
			CityPlant plant = GetFactoryInstanse(Share.FACTORY_TYPE.PLANT) as CityPlant;
			if (plant)
			{
				plant.CloseResearchFindings();
			}
		};
		
		// DEVELOPMENT_MODE用レベル変更
		if (this.IsEnableDevelopmentMode)
		{
			AddDelelopTownEvt();
		}
	}
	
	/// <summary>
	/// レベルアップ開始を検知して施設を進化させる処理
	/// </summary>
	/// <param name="id">施設ID</param>
	void StartLevelUp(FACTORY_TYPE id)
	{
		CityFactoryBase fact = GetFactoryInstanse(id);
		if (fact)
		{
			fact.StartLevelUp();
		}
	}
	void CompleteLevelUp(FACTORY_TYPE id)
	{
		CityFactoryBase fact = GetFactoryInstanse(id);
		if (fact)
		{
			fact.CompleteLevelUp();
		}
	}
	
	// 施設をクリックした時の処理を作成
	void AddDelelopTownEvt()
	{
		foreach (CityFactoryBase fact in _FactoryList)
		{
			switch (fact.FactoryType)
			{
			case Share.FACTORY_TYPE.KING_CASTLE:
				fact.ShortTouchedClickEvt += () => 
				{
					if (this.IsEnableDevelopmentMode)
					{
						// プロデュースレベル変更
						GameDataHolder.Instance.NextDevelopTownMode();
						
						if (NPCMGR != null)
						{
							if (DevelopTownMode == DEVELOP_TOWN_MODE.DEVELOP_TOWN)
							{
								NPCMGR.DevelopuSetup();
							}
							
							NPCMGR.IsEnableTouch = DevelopTownMode != DEVELOP_TOWN_MODE.NPC_TEST;
						}
					}
				};
				break;
			
			case Share.FACTORY_TYPE.DEFENSE:
				fact.ShortTouchedClickEvt += () =>
				{
					if (this.IsEnableDevelopmentMode && DevelopTownMode == DEVELOP_TOWN_MODE.DEVELOP_TOWN)
					{
						// 結晶の表示制御
						CityPlant plant = GetFactoryInstanse(Share.FACTORY_TYPE.PLANT) as CityPlant;
						if (plant)
						{
							plant.NextCrystal();
						}
					}
				};
				break;
			
			case Share.FACTORY_TYPE.BARRACKS:
				fact.ShortTouchedClickEvt += () =>
				{
					if(!_reloadStageData){
						GameDataHolder.Instance.ChangeWorldMapAllOpenStage (true);
						UpdateWorldMap (false);
						_reloadStageData = true;
					}
				};
				break;
			}
		}
	}
	
	// 施設の生成と初期化
	[System.Diagnostics.DebuggerHidden]
	IEnumerator InitFactoryList()
	{
		_FactoryList = new List<CityFactoryBase>();
		GameObject FactoryParent = FactoryRoot;

		foreach (FACTORY_TYPE factoryType in ShareUtils.GetEnumValues<FACTORY_TYPE>() )
		{
			CityFactoryBase factory = CreateFactory(factoryType, FactoryParent);
			if (factory)
			{
				//開始待ちコルーチンを仕込む
				yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(factory.FactoryInit(null));
			}
			else
			{
				continue;
			}
			_FactoryList.Add(factory);
		}
	}
	
	/// <summary>
	/// Factry_TypeからCityBaseを検索
	/// </summary>
	public CityFactoryBase GetFactoryInstanse(Share.FACTORY_TYPE factoryType)
	{
		Share.FACTORY_TYPE value = factoryType;
		return this._FactoryList.FirstOrDefault((value2) => value2.FactoryType == value);
	}
	
	/// <summary>
	/// Enumを指定して施設用のコンポーネントを持ったオブジェクトを生成
	/// </summary>
	CityFactoryBase CreateFactory(Share.FACTORY_TYPE type, GameObject parent)
	{
		GameObject buf = CityCharBase.CreateObject(type.ToString(), parent);
		if (buf)
		{
			switch(type)
			{
			case Share.FACTORY_TYPE.KING_CASTLE:
				return buf.AddComponent<CityKingCastle>();
			
			case Share.FACTORY_TYPE.BARRACKS:
				return buf.AddComponent<CityBarracks>();
			
			case Share.FACTORY_TYPE.PLANT:
				return buf.AddComponent<CityPlant>();
			
			case Share.FACTORY_TYPE.DEFENSE:
				return buf.AddComponent<CityDefense>();
			
			default:
				CityFactoryBase factory = buf.AddComponent<CityFactoryBase>();
				factory.FactoryType = type;
				return factory;
			}
		}
		return null;
	}
	
	
	
	#endregion FactorySetup
	
	#region ScoreCalc
	/// <summary>
	/// 指定した秒数分に加算されるスコアを加算する処理
	/// </summary>
	/// <returns>加算した人口数</returns>
	/// <param name="plusTime">Plus time.</param>
	public long AddPopulationByTime(float plusTime)
	{
		long addedPopuration = this.TownScore;
		
		_nonAddIntTime += plusTime;
		if (_nonAddIntTime >= 1.0f)
		{
			int intTime = (int)_nonAddIntTime;
			_nonAddIntTime -= (float)intTime;
			
			// 人口を加算
			this.AddPoputaion((int)(AddPopulationPerSecond * intTime));
		}

		addedPopuration = this.TownScore - addedPopuration;
		return addedPopuration;
	}
	/// <summary>
	/// Fraction of a second not yet turned into population; StartBattle subtracts it from the
	/// restart time.
	/// </summary>
	float _nonAddIntTime;	/// 1秒に満たない端数の時間を記録して次回の加算に活かします
	
	/// <summary>
	/// 少しずつ、人口を加算する処理
	/// </summary>
	/// <param name="addPopula">Add popula.</param>
	void AddPoputaion(long addPopula)
	{
		// 既に人口数MAXならバッファを削除
		if (this.IsTownFullScore)
		{
			if (this._PopulationBuffer > 0)
			{
				this._PopulationBuffer = 0;
			}
			return;
		}
		
		// 加算するならメモリに加算
		if (addPopula > 0)
		{
			// 加算から減算に切り替わる場合は加算メモリをリセットする
			if (this._PopulationBuffer < 0)
			{
				this._PopulationBuffer = 0;
			}
			
			this._PopulationBuffer += addPopula;
			this._isBeforeLoadAddPopulation = true;
		}

		// 人口数が+になれば決まった数でストップ
		if (this._PopulationBuffer > 0)
		{
			if (this.TownScore >= this.TownNeedScore)
			{
				this.TownScore = this.TownNeedScore;
				this._PopulationBuffer = 0;
			}
		}
		
		GameDataHolder.Instance.LocalTownScore = this.TownScore;
	}
	#endregion ScoreCalc
	
	#region GUI

	/// <summary>
	/// 街に必要なGUIを設定
	/// </summary>
	void InitGUI()
	{
		if (GUI_Town == null)	return;
		
		GameDataHolder gd = GameDataHolder.Instance;
		// フィールドに出発するボタンに関数を登録
		EventDelegate.Add (GUI_Town.sortieStartButton,	OnClickQuestBattleStartConfirmButton);
		// 対戦に出発するボタンに関数を登録
		EventDelegate.Add(GUI_Town.VsBattleStartButton, OnClickVersusBattleStartConfirmButton);
		// 初回ゲーム時にVSへ入れない警告を出して終了するボタンに関数を登録
		EventDelegate.Add(GUI_Town.VsActionStartButton, OnClickVersusWhenNotCompleteTutorialEvents);
		// プレビューボタンに関数を登録
		EventDelegate.Add(GUI_Town.PreviewButton, OnClickPreviewButton);
		
		// ガチャWindow関連のイベントを登録
		GUI_Town.gachaContent.openEvt += () => {
			if (IsTutorial && this.TownTutorialProc != null)
			{
				TownTutorialProc.StartCheck_OpenGacha();
			}
		};
		GUI_Town.gachaContent.startGachaEvt += () => {
			if (IsTutorial && this.TownTutorialProc != null)
			{
				TownTutorialProc.StartCheck_GachaStart();
			}
		};
		GUI_Town.gachaResultContent.closeEvt += () => {
			if (IsTutorial && this.TownTutorialProc != null)
			{
				TownTutorialProc.StartCheck_GachaResultClose();
			}
		};
		GUI_Town.confirmTroopsCombine.combineCompleteEvt += () => {
			if (IsTutorial && this.TownTutorialProc != null)
			{
				TownTutorialProc.StartCheck_TroopsCombineComplete();
			}
		};
		GUI_Town.gridTroopsCombine.produceCompleteEvt += () => {
			if (IsTutorial && this.TownTutorialProc != null)
			{
				TownTutorialProc.StartCheck_WeaponProductCombineComplete();
			}
		};
		// [初期化] わからないので全て送って初期化を行う
		gd._UpdateStatusLabel.SetAll(true);
		//----------------------
		UpdateStatusLable();

		// 基地レベルの最大値を代入
		GUI_Town.castleLvAll = gd.MaxCastleRank;
		
		// 施設UIのデフォルトデータはAssetBundleの読み込みが遅れて設定されたらまずいので
		// ここで初期値を設定
		GUI_FactoryProperties factoryProperty = GUI_Town.factoryProperties;
		factoryProperty.kingCastle.NewFriendEventCount = 0;
		factoryProperty.kingCastle.level = 0;
		factoryProperty.kingCastle.TreasureEventLv = 0;
		factoryProperty.kingCastle.TreasureEventCount = 0;
		factoryProperty.barracks.level = 0;
		factoryProperty.plant.level = 0;

		bool showAfterBattleWorldMap = false;
		// After a battle with a non-development StayProc, the previous stage selection is kept and
		// the quest type re-checked; otherwise the selection is reset and only the quest index is
		// updated.
		if (_Rex && !_Rex.IsDevelopmentMode() && this._CityStart != RestartPoints.None)
		{
			// ワールドシーンから戻った時のみ行われる処理
			showAfterBattleWorldMap = true;
		}
		else
		{
			gd.InitSelectStage (true);
		}
		
		UpdateWorldMap(showAfterBattleWorldMap);
	}

	// 街画面の友達イベント数を設定する処理
	public void UpdateCastleFriendEventCount(int cfec){
		GUI_FactoryProperties factoryProperty = GUI_Town.factoryProperties;
		factoryProperty.kingCastle.NewFriendEventCount = cfec;
	}

	/// <summary>
	/// 街GUIを更新する
	/// </summary>
	void UpdateGUI()
	{
		UpdateStatusLable();
	}
	
	/// <summary>
	/// 街GUIのスコアに関わる部分を更新する
	/// </summary>
	void UpdateStatusLable()
	{
		if (this.GUI_Town == null)
		{
			return;
		}
		
		// ステージ情報をセット中は戻る
		if (this.GUI_Town.IsInitSelectStage)
		{
			return;
		}
		
		GameDataHolder gd = GameDataHolder.Instance;
		Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
		if (!gd.TrainingVsGiveUp && playerData.vs_medal_store_endtime <= ShareTime.Now)
		{
			playerData.RecoverVsMedal();	// 回復時間を満たしたので回復させる
		}
		
		if (!gd._UpdateStatusLabel.lastUpdateResistant && !this._isBeforeLoadAddPopulation)
		{
			return;
		}
		
		if (gd._UpdateStatusLabel.gold || this._isBeforeLoadAddPopulation || gd._UpdateStatusLabel.numOfGold)
		{
			// 人口を更新
			long gold = GameDataHolder.ClampLong(this.TownScore, 0, this.TownNeedScore);
			playerData.SetPopulation(gold);
			
			// 加算して減った分を記録したメモリ変数をリセット
			if (this._PopulationBuffer > 0)
			{
				this._PopulationBuffer = 0;
				this._isBeforeLoadAddPopulation = false;
			}
		}
		gd._UpdateStatusLabel.SetAll(false);	///< 一度更新したら更新の必要無しにする
	}
	
	#region CommandButton
	/// <summary>
	/// クエスト挑戦開始ボタンを押した時
	/// </summary>
	public void OnClickQuestBattleStartConfirmButton()
	{
		if(this._CityStat == CityStat.End){
			return;
		}

		GameDataHolder gd = GameDataHolder.Instance;

		// 行くぜステージ
		gd.SetSelectStage(GUI_Town.QuestType, GUI_Town.selectedQuestIndex, ShareQuestDB.Instance.GetWorldMapData().GetStageData(GUI_Town.QuestType, GUI_Town.selectedQuestIndex, GUI_Town.selectedStageIndex).stageNo, true);
		gd.IsFirstPushStartButton = GUI_Town.isAutomaticSortie;

		Share.HelperTroopsData helper = GUI_Town.selectedHelperTroopsData;
		if (helper == null) {
			helper = gd.SelectedFriend;
		}
		
		gd.SelectedFriend = helper;
		
		// ヘルパーの更新
		if (!RexOnlineProc.IsEnabled() || IsTutorial)
		{
			gd.UpdateSelectedHelperLasetHelpTime();
		}
		this.PlaySelectStageText();
	}
	
	// 選択中のステージ番号
	int _checkSelectStageIndex
	{
		get { return GameDataHolder.Instance.SelectedStageIndex; }
	}
	/// <summary>
	/// Clears the stage selection and helper and moves to End. Online outside the tutorial it
	/// searches for an opponent; otherwise it goes straight to the battle transition.
	/// </summary>
	public void OnClickVersusBattleStartConfirmButton()
	{
		if(this._CityStat == CityStat.End){
			return;
		}
		GameDataHolder gd = GameDataHolder.Instance;
		gd.InitSelectStage(false);
		gd.IsFirstPushStartButton = GameDataHolder.Instance._ExceptVsTutorial_Start;
		gd.SelectedFriend = null;	// VSでは使わないので消しておく
		this._CityStat = CityStat.End;
		
		if (!SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial && RexOnlineProc.IsEnabled())
		{
			this.StartCoroutine(this.PvPMachingCo(0));	///< 対戦相手を検索する
		}
		else
		{
			this.StartCoroutine(this.PvPMachingCo(1));	///< 検索せずに進める
		}
	}

	/// <summary>
	/// Existing defense test data is first applied on the server, with the town map hidden, before
	/// the preview starts; otherwise the preview starts at once. Both paths call StartBattle(-2).
	/// </summary>
	public void OnClickPreviewButton()
	{
		if(this._CityStat == CityStat.End){
			return;
		}
		GameDataHolder gd = GameDataHolder.Instance;
		gd.InitSelectStage(false);
		gd.IsFirstPushStartButton = GameDataHolder.Instance._ExceptVsTutorial_Start;
		gd.SelectedFriend = null;	// プレビューでは使わないので消しておく
		this._CityStat = CityStat.End;
		
		bool isFirstDefenceTest = ShareDefenseDB.ins.ExistsDefenseTestTeamData;
		if (isFirstDefenceTest)
		{
			GUI_Town.townMapRoot = false;
			this.StartCoroutine(this.PreviewApplyCo());
		}
		else
		{
			this.StartBattle(-2);
		}
	}
	[System.Diagnostics.DebuggerHidden]
	IEnumerator PreviewApplyCo()
	{
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
		yield return StartCoroutine(RexOnlineProc.Defense_ApplyDefense(this.PreviewCB, 0L));
		SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
	}
	/// <summary>
	/// A failed request returns the town to Start so the buttons work again; success starts the
	/// defense preview.
	/// </summary>
	void PreviewCB(Share.SERVER_DEFENSE_CODE errCode, Share.SERVER_CODE responseCode)
	{
		if (responseCode != Share.SERVER_CODE.OK)
		{
			this._CityStat = CityStat.Start;
		}
		else
		{
			this.StartBattle(-2);
		}
	}
	
	/// <summary>
	/// Zero means search: it shows the wait window and starts the matching request, then polls the
	/// two result flags each frame. After a failure it stops, leaving the reset to the callback.
	/// Any other value skips the search. After a match it fades, waits 0.2 seconds, removes the
	/// banner and starts the PvP battle.
	/// </summary>
	[System.Diagnostics.DebuggerHidden]
	IEnumerator PvPMachingCo(int waitFrame)
	{
		if (waitFrame == 0)
		{
			GUI_TownB_MainContentController.instance.getContents<GUI_TownB_Versus>().showSearchWaitWindow(true);
			
			this._isNotHit = false;
			this._isMatchFailed = false;
			RexOnlineProc._HasNotHit = false;
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = true;
			SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(RexOnlineProc.PvP_Matching(this.PvpMatchingDataCallback));
			while (!this._isNotHit && !this._isMatchFailed)
			{
				yield return null;
			}
			GUI_TownB_MainContentController.instance.getContents<GUI_TownB_Versus>().showSearchWaitWindow(false);
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			if (this._isMatchFailed)
			{
				yield break;
			}
		}
		
		//----------------------------------------------------- 対戦開始の演出
		GUI_TownB_MainContentController.instance.fade.fadeout(0.1f);
		
		yield return new WaitForSeconds(0.2f);
	
		GUI_TownB_MainContentController.instance.getContents<GUI_TownB_Versus>().disposeBanner();
		
		//----------------------------------------------------- 当たったのでバトルへ
		StartBattle(-1);
	}
	
	/// <summary>
	/// On failure, a no-opponent result shows an alert, and the town returns to Start only when its
	/// button is pressed; any other failure fades, removes the banner and returns to Start at once.
	/// </summary>
	void PvpMatchingDataCallback(VersusDefenseTeamData resultData, SERVER_BATTLE_CODE code, Share.SERVER_CODE responeseCode)
	{
		if (responeseCode == Share.SERVER_CODE.OK)
		{
			this._isNotHit = true;
		}
		else
		{
			this._isMatchFailed = true;
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
			if (code == SERVER_BATTLE_CODE.MATCH_PVP_NONE)
			{
				GUI_TownB_MainContentController.instance.getContents<GUI_TownB_Versus>().showSearchWaitWindow(false);
				
				GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
				alert.thisWindow.panelDepth = 10000;
				alert.show("対戦相手が見つかりませんでした", "対戦相手が見つかりませんでした。\nしばらく時間をあけてから再度お試しください。", this.OnPushPvPNone);
			}
			else
			{
				GUI_TownB_MainContentController.instance.fade.fadeout(0.1f);
				GUI_TownB_MainContentController.instance.getContents<GUI_TownB_Versus>().disposeBanner();
				this._CityStat = CityStat.Start;
			}
		}
	}
	
	void OnPushPvPNone()
	{
		_CityStat = CityStat.Start;
	}
	
	// 挑戦、対人戦開始時の処理
	void StartBattle(int stageNo)
	{
		this._CityStat = CityStat.End;
		
		GameDataHolder.Instance.IsEndBattle = true;
		
		if (this._Rex && !this._Rex.IsDevelopmentMode())
		{
			RexStayProc.RexBattleMode mode = RexStayProc.RexBattleMode.Quest;
			int sceneId = 0;
			RestartPoints startPoint = RestartPoints.QuestList;
			bool isFirstDefenceTest = false;
			long consumePopuration = 0;
			if (stageNo < 0)
			{
				startPoint = RestartPoints.Versus;
				mode = RexStayProc.RexBattleMode.PvP;
				if (stageNo == -2)
				{
					isFirstDefenceTest = true;
					
					startPoint = RestartPoints.Defense;
					
					var uiMain = GUI_TownB_MainContentController.instance;
					var versus = uiMain.getContents<GUI_TownB_EditDefense>();
					GameDataHolder.Instance.DefenseFocusIndex = versus.pageNo - 1;
				}
				sceneId = 3;
				GameDataHolder.Instance.SegmentId = 0;
			}
			else if (stageNo == 0)
			{
				startPoint = RestartPoints.Tutorial;
				
				sceneId = -1;
			}
			else
			{
				Share.StageInformation selectedStage = ShareQuestDB.Instance.GetStageInfoByNo(GameDataHolder.Instance.SelectedStageIndex);
				sceneId = (selectedStage != null) ? selectedStage.StageDataNo : 1;	// データが無い時は１固定
				if (sceneId < 1)
				{
					sceneId = 1;
				}
				
				GameDataHolder.Instance.ClearNewStageNo(stageNo);
				
				consumePopuration = (selectedStage != null) ? selectedStage.Population : 0;
			}
			
			if (!isFirstDefenceTest && RexOnlineProc.IsEnabled())
			{
				RexOnlineProc.bQuitQuestBattle = false;
			}
			
			this._Rex._IsSetDefenseTest = isFirstDefenceTest;
			this._Rex.SetBattleMode(mode);
			
			// In the tutorial, the restart point comes from the step instead (PvpTutorial from 9
			// on) and the step advances by one per battle.
			if (IsTutorial)
			{
				if (this.TownTutorialProc != null)
				{
					TownTutorialProc.SetTownTutorialMode(false, false);
				}
				
				if (TipsIndex >= 9)
				{
					startPoint = RestartPoints.PvpTutorial;
				}
				else
				{
					startPoint = RestartPoints.Tutorial;
				}
				TipsIndex++;
			}
		
			this.GUI_Town.townMapRoot = false;
			if (0 < sceneId)
			{
				this._Rex.ChangeScene(RexStayProc.SceneType.Battle, sceneId, new System.Action<SERVER_BATTLE_CODE, SERVER_CODE> (NetworkCommCallback));
			}
			else
			{
				this._Rex.ChangeScene(RexStayProc.SceneType.Download, 0);
			}
			// The restart time is moved back by the unconsumed fraction so the next catch-up
			// counts it; with 0.7 seconds pending, the saved time is 0.7 seconds before now.
			System.DateTime now = ShareTime.Now;
			if (this._nonAddIntTime > 0.0f)
			{
				now = now.AddSeconds((double)-this._nonAddIntTime);
			}
			GameDataHolder.Instance.SetCityRestart(startPoint, now);

			if (this._PopulationBuffer > 0)
			{
				GameDataHolder.Instance.PopulationNum += this._PopulationBuffer;
				this._PopulationBuffer = 0;
			}

			// ステージで消費する人口を差し引く
			GameDataHolder.Instance.LocalTownScore -= consumePopuration;
			if (GameDataHolder.Instance.LocalTownScore < 0) {
				GameDataHolder.Instance.LocalTownScore = 0;
			}
		}
		else
		{
			// シーン遷移を通らない場合はローカルステートを直接書き換える
			this._CityStat = CityStat.Start;

			GameDataHolder.Instance.IsEndBattle = false;

			if (this._PopulationBuffer > 0)
			{
				GameDataHolder.Instance.PopulationNum += this._PopulationBuffer;
				this._PopulationBuffer = 0;
			}
			ShowAfterBattleAddPopuraionAnnounce(true);
			
			// クリアしていたら、行くことが出来るステージが増えているかもしれないので反映
			if (!this._reloadStageData && stageNo > 0)
			{
				// New stages are opened and the world map refreshed when the clear changes
				// anything; this is skipped after the development open-all click has run.
				bool clearStage = GameDataHolder.Instance.SetClearStageNo(stageNo);
				
				int[] stageNos = GameDataHolder.Instance.GetNormalStageNosByClearStageNo(stageNo);
				if(stageNos.Length > 0 || clearStage){
					if (stageNos.Length > 0) {
						GameDataHolder.Instance.SetOpenStageNos(stageNos);
					}
					UpdateWorldMap (false);
				}
			}
			
			if (stageNo > 0)
			{
				PlayClearStageText();
			}
		}
	}
	
	/// ステージテキスト関連

	QuestParameterData.MessegeTimingParam _MessageData
	{
		get
		{
			QuestParameterData.MessegeTimingParam messege = QuestParameterData.GetMessegeTimingParamByStageNo(this._checkSelectStageIndex);
			
			return messege;
		}
	}
	
	/// <summary>
	/// Gives the pre-battle text number only for a stage not yet cleared (or in development mode),
	/// and only if that number has stage text; otherwise it returns 0.
	/// </summary>
	int _OpenStageTextNoData
	{
		get
		{
			int textNo = 0;
			QuestParameterData.MessegeTimingParam messege = this._MessageData;
			if (messege != null)
			{
				if (IsEnableDevelopmentMode || !GameDataHolder.Instance.IsClearStage(this._checkSelectStageIndex))
				{
					textNo = messege.GetStegeTextNo(false);
				}
			}
			
			StoryTextData.TextParam[] texts = (textNo > 0) ? StoryTextData.GetStageTextParamsByTextNo(textNo) : null;
			if (texts != null && texts.Length > 0)
			{
				return textNo;
			}
			return 0;
		}
	}
	/// <summary>
	/// Like the opening text, but keyed to a first clear; the number is returned only when clear
	/// text exists for it.
	/// </summary>
	int _ClearStageTextNoData
	{
		get
		{
			int textNo = 0;
			QuestParameterData.MessegeTimingParam messege = this._MessageData;
			if (messege != null)
			{
				if (IsEnableDevelopmentMode || this._isFirstClear)
				{
					textNo = messege.GetStegeTextNo(true);
				}
			}
			
			StoryTextData.TextParam[] texts = (textNo > 0) ? StoryTextData.GetStageTextParamsByTextNo(textNo) : null;
			
			if (texts != null && texts.Length > 0)
			{
				return textNo;
			}
			return 0;
		}
	}
	/// <summary>
	/// Scenario number shown after a first clear, returned only when scenario text exists for it; a
	/// positive value also changes the fades of the clear text and scenario.
	/// </summary>
	int _ClearStageScenarioNoData
	{
		get
		{
			int textNo = 0;
			QuestParameterData.MessegeTimingParam messege = this._MessageData;
			if (messege != null)
			{
				if (IsEnableDevelopmentMode || this._isFirstClear)
				{
					textNo = messege.GetScenarioNo();
				}
			}
			
			StoryTextData.TextParam[] texts = (textNo > 0) ? StoryTextData.GetScenarioTextParamsByTextNo(textNo) : null;
			
			if (texts != null && texts.Length > 0)
			{
				return textNo;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// 選択中のステージを初めてクリアしたか
	/// </summary>
	bool _isFirstClear
	{
		// False while the tutorial stop rest is active. Otherwise it means the selected stage is
		// now cleared and the clear was not a repeat, as read after the battle.
		get
		{
			if (TownTutorialProc != null && TownTutorialProc.IsTutorialStopRest)
			{
				return false;
			}
			
			return GameDataHolder.Instance.IsClearStage(this._checkSelectStageIndex) && !GameDataHolder.Instance.IsRepeatClear;
		}
	}

	/// <summary>
	/// Returns null when no holder is set. Otherwise it removes any current ScenarioScene, makes
	/// sure the holder is active and creates a fresh object beside it carrying a new ScenarioScene.
	/// </summary>
	ScenarioScene NewScenarioScene()
	{
		if (this._ScenarioSceneObject == null)
		{
			return null;
		}
		
		this.DestoryScenarioSceneObject();
		
		if (!this._ScenarioSceneObject.gameObject.activeSelf)
		{
			this._ScenarioSceneObject.gameObject.SetActive(true);
		}
		
		GameObject o = CityCharBase.CreateObject("_ScenarioScene", this._ScenarioSceneObject.gameObject.transform.parent);
		return o.AddComponent<ScenarioScene>();
	}
	
	/// <summary>
	/// Removes the current scenario and, unless asked to keep it shown, deactivates the holder.
	/// </summary>
	void EndScenarioScene(bool isNotOffDisplay = false)
	{
		if (this._ScenarioSceneObject == null)
		{
			return;
		}
		
		this.DestoryScenarioSceneObject();
		
		if (!isNotOffDisplay && this._ScenarioSceneObject.gameObject.activeSelf)
		{
			this._ScenarioSceneObject.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Finds and destroys one ScenarioScene, the first that FindObjectOfType returns.
	/// </summary>
	void DestoryScenarioSceneObject()
	{
		ScenarioScene currentSenatio = GameObject.FindObjectOfType<ScenarioScene>();
		if (currentSenatio != null)
		{
			GameObject.Destroy(currentSenatio.gameObject);
		}
	}
	
	/// <summary>
	/// First link of the pre-battle chain: it enters PlayingStory and plays the opening text with
	/// SelectStageTextCallback when there is one. With no text, or with no scenario holder (the
	/// text is then dumped), it goes straight to EndSelectStageText and the battle.
	/// </summary>
	void PlaySelectStageText()
	{
		// 再生中はシナリオ再生状態に変更
		if (this._CityStat != CityStat.PlayingStory)
		{
			this._CityStat = CityStat.PlayingStory;
		}

		int textNoBuf = this._OpenStageTextNoData;
		if (textNoBuf > 0)
		{
			ScenarioScene scenarioScene = NewScenarioScene();
			if (scenarioScene != null)
			{
				bool isTutorialMode = false;
				if (this._Rex && !this._Rex.IsDevelopmentMode())
				{
					isTutorialMode = true;
				}
				ScenarioScene.ScenarioFade fadeType = (isTutorialMode) ? _ScenarioScene_BeforeSelectStageFadeType : _ScenarioScene_AfterNormalStageScenarioFadeType;
				scenarioScene.SetStageTextNumber(textNoBuf, this.SelectStageTextCallback, true, fadeType, GUI_Novel_Properties.NOVEL_BACKGROUND.WORLD_MAP, default(Color), isTutorialMode);
				return;
			}
			else
			{
				StoryTextData.DampStageText(textNoBuf);
			}
		}
		
		this.EndSelectStageText();
	}
	
	/// <summary>
	/// Only a finished status continues to the battle; other statuses leave the scenario running.
	/// </summary>
	void SelectStageTextCallback(S.ScenarioStat status)
	{
		if (status == S.ScenarioStat.E_Finished)
		{
			this.EndSelectStageText();
		}
	}
	
	/// <summary>
	/// With a non-development StayProc the novel display stays active through the scene change;
	/// then the battle starts with the selected stage.
	/// </summary>
	void EndSelectStageText()
	{
		bool isTutorialMode = false;
		if (this._Rex && !this._Rex.IsDevelopmentMode())
		{
			isTutorialMode = true;
		}
		
		this.EndScenarioScene(isTutorialMode);
		
		this.StartBattle(this._checkSelectStageIndex);
	}
	
	/// <summary>
	/// First link of the post-battle chain, reached from WaitLoad or the development StartBattle
	/// path. It plays the clear text if there is one, using the event fade when a scenario follows;
	/// otherwise it moves on to the scenario step.
	/// </summary>
	void PlayClearStageText()
	{
		// 再生中はシナリオ再生状態
		if (this._CityStat == CityStat.WaitLoad)
		{
			this._CityStat = CityStat.PlayingStory;
		}
		
		int textNoBuf = this._ClearStageTextNoData;
		if (textNoBuf > 0)
		{
			ScenarioScene scenarioScene = NewScenarioScene();
			if (scenarioScene != null)
			{
				if (IsTutorial)
				{
					// チュートリアルが入った時は、シナリオ再生状態にする
					TownTutorialProc.SetTownTutorialMode(false, false);
				}

				ScenarioScene.ScenarioFade fadeType = _ScenarioScene_AfterNormalStageScenarioFadeType;
				if (this._ClearStageScenarioNoData > 0)
				{
					fadeType = _ScenarioScene_BeforeEventStageScenarioFadeType;
				}
				scenarioScene.SetStageTextNumber(textNoBuf, this.ClearStageTextCallback, true, fadeType, GUI_Novel_Properties.NOVEL_BACKGROUND.WORLD_MAP, default(Color), false);
				return;
			}
			else
			{
				StoryTextData.DampStageText(textNoBuf);
			}
		}
		
		this.EndClearStageText();
	}
	
	/// <summary>
	/// In the tutorial, tutorial stop mode is restored when the text finishes, or when it is
	/// skipped with no scenario to follow. Only a finished text moves on to the scenario.
	/// </summary>
	void ClearStageTextCallback(S.ScenarioStat status)
	{
		if (status == S.ScenarioStat.E_Finished || (status == S.ScenarioStat.E_Skipped && this._ClearStageScenarioNoData == 0))
		{
			if (IsTutorial)
			{
				// チュートリアルストップ状態を継続させる
				TownTutorialProc.SetTownTutorialMode(true, TownTutorialProc.IsTutorialStartRest);
				// タップ無効解除
				GUI_UserActionEventSetting.SetUseAction(false, null);
			}
		}
		
		if (status == S.ScenarioStat.E_Finished)
		{
			this.EndClearStageText();
		}
	}
	
	void EndClearStageText()
	{
		this.PlayScenarioText();
	}

	/// <summary>
	/// Plays the first-clear scenario over the gacha-hole background. In the tutorial, taps are
	/// blocked when a clear text preceded it. Without a scenario the chain ends immediately.
	/// </summary>
	void PlayScenarioText()
	{
		int textNoBuf = this._ClearStageScenarioNoData;
		if (textNoBuf > 0)
		{
			ScenarioScene scenarioScene = NewScenarioScene();
			if (scenarioScene != null)
			{
				if (IsTutorial)
				{
					TownTutorialProc.SetTownTutorialMode(false, false);
					if (this._ClearStageTextNoData > 0)
					{
						GUI_UserActionEventSetting.SetUseAction(true, null);
					}
				}
				
				ScenarioScene.ScenarioFade fadeType = _ScenarioScene_AfterNormalStageScenarioFadeType;
				if (this._ClearStageTextNoData > 0)
				{
					fadeType = _ScenarioScene_AfterEventStageScenarioFadeType;
				}
				scenarioScene.SetScenarioNumber(textNoBuf, this.ScenarioTextCallback, true, fadeType, GUI_Novel_Properties.NOVEL_BACKGROUND.GACHA_HOLE, default(Color));
				return;
			}
			else
			{
				StoryTextData.DampScenarioText(textNoBuf);
			}
		}
		
		this.EndScenarioText();
	}
	
	/// <summary>
	/// Both finished and skipped restore tutorial stop mode and hide the town map in the tutorial,
	/// but only a finished scenario closes the chain.
	/// </summary>
	void ScenarioTextCallback(S.ScenarioStat status)
	{
		if (status == S.ScenarioStat.E_Finished || status == S.ScenarioStat.E_Skipped)
		{
			if (IsTutorial)
			{
				TownTutorialProc.SetTownTutorialMode(true, TownTutorialProc.IsTutorialStartRest);
				
				GUI_Town.townMapRoot = false;
				
				GUI_UserActionEventSetting.SetUseAction(false, null);
			}
		}
		
		if (status == S.ScenarioStat.E_Finished)
		{
			this.EndScenarioText();
		}
	}
	
	/// <summary>
	/// Closes the novel display. A chain that began from WaitLoad is still in PlayingStory and
	/// starts the town. The development StartBattle path left the state at Start, so in development
	/// mode it instead presses the BackTownButton if present.
	/// </summary>
	void EndScenarioText()
	{
		this.EndScenarioScene(false);
		
		if (this._CityStat != CityStat.PlayingStory)
		{
			if (this.IsEnableDevelopmentMode)
			{
				GameObject o = GameObject.Find ("BackTownButton");
				if(o != null){
					o.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else
		{
			this.StartTown();
		}
	}
	
	/// <summary>
	/// 街を稼働状態にします
	/// </summary>
	void StartTown()
	{
		this._CityStat = CityStat.Start;
		if (this.IsTutorial)
		{
			TownTutorialProc.StartCheck_TownStart();
		}
	}
	
	// NWとの通信を終えた後の処理
	void NetworkCommCallback(Share.SERVER_BATTLE_CODE battleCode, Share.SERVER_CODE Code)
	{
		// 通信コードが返ったらコネクトアニメーションは終了する
		if (SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null)
		{
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.communicating = false;
		}
		
		if (Code != Share.SERVER_CODE.OK)
		{
			// 通信エラー処理
			GUI_TownB_AlertBasic alert = GUI_TownB_AlertWindowEx.Instance.contents.alertBasic;
			alert.thisWindow.panelDepth = 1000;
			alert.showServerCommonError((int)battleCode, Code, this.OnPushNetworkErrDialog);
			
			this.GUI_Town.townMapRoot = true;
		}
	}
	
	void OnPushNetworkErrDialog()
	{
		// バトル前の街状態に戻す
		this._CityStat = CityStat.Start;
	}
	#endregion CommandButton
	
	#region Share_function
	// ワールドから戻ってくる処理
	void ShowAfterBattleWorldMap()
	{
		if (this.GUI_Town == null)
		{
			return;
		}
		
		Share.HelperTroopsData[] helpers = ShareTroopsDB.inst.GetHelpers();
		if (!RexOnlineProc.IsEnabled() || IsTutorial)
		{
			helpers = ShareTroopsDB.inst.GetAnyHelpers(10);
		}
		this.GUI_Town.ShowWorldMap(false, helpers, true);
	}

	/// <summary>
	/// Optionally restores the saved quest type, falling back to NORMAL when that type has no
	/// quests. It then always selects the last quest of the shown type: 4 quests give index 3, and
	/// none gives 0.
	/// </summary>
	void UpdateWorldMap(bool isUpdateQuestType)
	{
		// ワールドマップ情報に更新
		Share.WorldMapData worldMapData = ShareQuestDB.Instance.GetWorldMapData();
		
		if (isUpdateQuestType)
		{
			// 対象のリストを設定
			Share.QUEST_TYPE questType = GameDataHolder.Instance.QuestType;
			Share.QuestData[] focusQuests = worldMapData.GetQuests(questType);
			if (focusQuests == null || focusQuests.Length == 0)
			{
				// クエストが無い時は、通常を表示
				questType = Share.QUEST_TYPE.NORMAL;
			}
			
			// 対象のリストを設定
			GUI_Town.QuestType = questType;
		}
		
		Share.QuestData[] questList = worldMapData.GetQuests(GUI_Town.QuestType);
		int scrollNo = 0;
		if (questList != null && questList.Length > 0)
		{
			scrollNo = questList.Length - 1;
		}
		// 対象のクエスト番号を設定
		GUI_Town.selectedQuestIndex = scrollNo;
	}

	/// <summary>
	/// Online, the content opens only when the ranking request calls back, and whether it animates
	/// comes from IsPvpRankingOpen rather than the callback's arguments. Offline it opens at once
	/// without animation.
	/// </summary>
	void ShowAfterBattleVersusContent()
	{
		bool isVersusAnimation = false;
		if (RexOnlineProc.IsEnabled())
		{
			// 開催中かはランキング情報の答えで分かる
			SharePvp.Instance.GetPvpRankingInfoAsync((info, list, self, code, result) => GUI_Town.ShowVersusContent(RexOnlineProc.IsPvpRankingOpen()));
			return;
		}
		GUI_Town.ShowVersusContent(isVersusAnimation);
	}
	
	/// <summary>
	/// Reopens the defense editor on the page index StartBattle saved before the preview.
	/// </summary>
	void ShowAfterPreviewDefenense()
	{
		int focus = GameDataHolder.Instance.DefenseFocusIndex;
		GUI_Town.ShowDefenseContent(focus);
	}
	#endregion Share_function
	#region Share_after_conv
	void ShowAfterBattleAddPopuraionAnnounce(bool isFinishedPopulation, long addPopulation = 0)
	{
	}
	#endregion Share_after_conv

	#endregion GUI

	#region BasicObject
	/// <summary>
	/// Convenience overload that drops the status code and returns only the object, or null on
	/// failure.
	/// </summary>
	public static GameObject FindOrCreateObject(string name, GameObject parent = null)
	{
		GameObject result = null;
		FindOrCreateObject(ref result, name, parent);
		return result;
	}

	/// <summary>
	/// オブジェクトを検索し、なければ生成する
	/// </summary>
	/// <returns>0:見つかった 1:生成した -1:失敗</returns>
	public static int FindOrCreateObject(ref GameObject result, string name, GameObject parent = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			result = null;
		}
		else
		{
			result = GameObject.Find(name);
			if (result)
			{
				return 0;
			}
			
			result = CityCharBase.CreateObject(name, parent);
			if (result)
			{
				return 1;
			}
		}
		return -1;
	}
	#endregion BasicObject

	#region TutorialState
	RexStayProc _Rex;
	
	TownTutorial _Tutorial;
	TownTutorial TownTutorialProc
	{
		get
		{
			return this._Tutorial;
		}
		set
		{
			this._Tutorial = value;
		}
	}

	/// <summary>
	/// チュートリアルの休憩ポイント
	/// </summary>
	public int TipsIndex
	{
		get
		{
			if (_Rex != null)
			{
				return _Rex.TutorialStep;
			}
		
			return 0;
		}
		private set
		{
			if (_Rex != null)
			{
				_Rex.TutorialStep = value;
			}
		}
	}

	/// <summary>
	/// False without a StayProc; the setter writes through only when one exists.
	/// </summary>
	bool IsTutorial
	{
		get
		{
			return _Rex && _Rex.IsTutorial;
		}
		set
		{
			if (_Rex != null)
			{
				_Rex.IsTutorial = value;
			}
		}
	}

	bool IsFinishFirstScenario
	{
		get { return ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished; }
		set { ShareTutorial.NowInstance.GetNewGameTutorialData().IsFinished = value; }
	}
	bool IsFinishedPvpTutorialForPlayerData
	{
		get { return ShareTutorial.NowInstance.GetPvpTutorialData().IsUnlocked; }
		set { ShareTutorial.NowInstance.GetPvpTutorialData().IsUnlocked = value; }
	}
	bool IsFinishedPvpTutorial
	{
		get { return ShareTutorial.NowInstance.GetPvpTutorialData().IsFinishedPrologue; }
		set { ShareTutorial.NowInstance.GetPvpTutorialData().IsFinishedPrologue = value; }
	}
	bool IsTutorialCalncelled
	{
		get { return ShareTutorial.NowInstance.GetPvpTutorialData().IsCancelled; }
		set { ShareTutorial.NowInstance.GetPvpTutorialData().IsCancelled = value; }
	}

	/// <summary>
	/// チュートリアルの進行状況を確認して、チュートリアルモードを決める
	/// </summary>
	void CheckTutorialMode()
	{
		GameDataHolder gd = GameDataHolder.Instance;
		if (!RexOnlineProc.IsEnabled() && TipsIndex > 0)
		{
			int restIndex = TipsIndex;
			if (gd.CheckTutorialDebugSetting(ref restIndex))
			{
				if (TipsIndex != restIndex)
				{
					GUI_Town.updateCastleInfoUI();
				}
				TipsIndex = restIndex;
			}
		}

		if (_Rex && TipsIndex > 0)
		{
			bool isTutorial = false;

			// 初回チュートリアル
			if (!IsFinishFirstScenario)
			{
				// Rest points for the first tutorial: step 7 or 8 resumes at 7, 5 or 6 at 5, and
				// anything lower at 3; for example, step 6 resumes at 5.
				if (TipsIndex < 9)
				{
					// 途中から再開する休憩ポイントに戻す
					if (TipsIndex >= 7)
					{
						TipsIndex = 7;
					}
					else if (TipsIndex >= 5)
					{
						TipsIndex = 5;
					}
					else
					{
						TipsIndex = 3;
					}
					isTutorial = true;
					UpdatePlayteDataInTutorial();
				}
				else
				{
					IsFinishFirstScenario = true;
					IsFinishedPvpTutorialForPlayerData = !RexOnlineProc.IsEnabled();
					IsFinishedPvpTutorial = false;
				}
			}

			// VSチュートリアル (サーバーが終了済みとするアカウントは終えている)
			if (!isTutorial && ShareTutorial.NowInstance.GetPvpTutorialData().IsFinished && TipsIndex < 12)
			{
				TipsIndex = 12;
			}
			if (!isTutorial && !IsFinishedPvpTutorial)
			{
				// Steps below 11 resume at 9 and step 11 stays; from 12 on, the prologue counts as
				// finished and no tutorial starts.
				if (TipsIndex < 11)
				{
					TipsIndex = 9;
				}
				else if (TipsIndex < 12)
				{
					TipsIndex = 11;
				}

				if (!IsFinishedPvpTutorialForPlayerData && gd.CastleRank >= 10)
				{
					IsFinishedPvpTutorialForPlayerData = true;
				}

				if (TipsIndex <= 11)
				{
					if (IsFinishedPvpTutorialForPlayerData)
					{
						// A cancelled tutorial stays off only at step 9, the VS explanation; at 11
						// it resumes even after cancellation.
						if (!IsTutorialCalncelled || TipsIndex != 9)
						{
							isTutorial = true;
							UpdatePlayteDataInTutorial();
						}
					}
				}
				else
				{
					IsFinishedPvpTutorial = true;
				}
			}

			if (IsTutorial != isTutorial)
			{
				IsTutorial = isTutorial;
			}
		}

		if (IsTutorial || IsTutorialCalncelled)
		{
			CreateTownTutorial();
		}
		else
		{
			TownTutorialProc = null;
		}

		// When Start used the tutorial GUI but no tutorial helper exists now, the tutorial flags
		// are set again from the step. Otherwise an active tutorial enters stop mode and hides the
		// town map.
		if (_isStartedWithTutorialGUI)
		{
			if (TownTutorialProc == null)
			{
				Share.NewGameTutorialData newGameTut = ShareTutorial.NowInstance.GetNewGameTutorialData();
				Share.PvpTutorialData pvpTut = ShareTutorial.NowInstance.GetPvpTutorialData();
				bool sceneChaned = (SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep >= 9);
				newGameTut.modeTutorial = !sceneChaned;
				pvpTut.IsStarted = sceneChaned;
			}
			_isStartedWithTutorialGUI = false;
		}
		else if (IsTutorial)
		{
			TownTutorialProc.SetTownTutorialMode(true, TownTutorialProc.IsTutorialStartRest);
			GUI_Town.townMapRoot = false;
		}
	}

	/// <summary>
	/// チュートリアル再開時に、休憩ポイントまでのプレイヤーデータを整える
	/// </summary>
	void UpdatePlayteDataInTutorial()
	{
		GameDataHolder gd = GameDataHolder.Instance;
		Share.NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
		int jewel = 0;

		switch (TipsIndex)
		{
		// 3:部隊編成
		case 3:
			{
				gd.ClearRentalTroopsData(false);
				if (tutorialData.GachaPlayCount == 0)
				{
					jewel += CommonData.GachaUseJewel;
				}
			}
			break;

		// 5:素材確認
		case 5:
			{
				ShareTroopsDB troopsDB = ShareTroopsDB.inst;
				gd.CheckTutorialQuestGetTroopUids();
				int tutorialTroopsUid = tutorialData.QuestGetTroopsUid(0);
				
				Share.TroopsData mainTroops = troopsDB.GetTroopsDataByUid(tutorialTroopsUid);
				// Gold for five combines of the tutorial's first quest troop is added, one combine
				// cost per pass.
				for (int i = 0; i < 5; i++)
				{
#pragma warning disable 0618
					gd.PossessionGold += ShareCombine.Instance.GetCombineRequireGold(mainTroops);
#pragma warning restore 0618
				}
			}
			break;

		// 7:チュートリアル終了時ウインドウ
		case 7:
			{
				ShareItemDB itemDB = ShareItemDB.Instance;
				ShareShop shareShop = ShareShop.Instance;

				List<Share.CrystalParameterInformation> allCrystals = itemDB.GetCrystalList();
				// The first owned crystal is used; when none is owned, a new one is created with a
				// count of 2 and added.
				Share.CrystalParameterInformation tutorialCrystalInfo = (allCrystals.Count > 0) ? allCrystals[0] : null;
				if (tutorialCrystalInfo == null)
				{
					int tutorialCrystalNo = TutorialData.GetTutorialGetCrystalNo();
					int tutorialCrystalCount = 2;
					tutorialCrystalInfo = itemDB.CreateNewCrystalStoreInfo(1, tutorialCrystalNo, tutorialCrystalCount);
					itemDB.AddCrystal(tutorialCrystalInfo);
				}
				
				CrystalData.WeaponMaterialSelectCountParam materialBoxCountParam = CrystalData.SafeGetWeaponMaterialCountParam(tutorialCrystalInfo.requireFactoryLevel);
				if (materialBoxCountParam != null)
				{
					int currentPower = tutorialCrystalInfo.getID;
					int crystalColorNo = tutorialCrystalInfo.requireFactoryLevel;
					int materialCount = materialBoxCountParam.Count;
					int[] materialNos = itemDB.GetWeaponMaterialNosInRateParamList(currentPower, crystalColorNo, materialCount, false);
					foreach (int materialNo in materialNos)
					{
						Share.ItemMaterialParameterInformation materialInfo = itemDB.GetWeaponMaterialInfoByNo(materialNo);
						itemDB.IncrementItemMaterialStore(materialInfo, 1);
					}
				}
				
				Share.PlantLevelInformation plantInfo = ShareFactoryDB.Instance.GetPlantLevelInfoByLevel(2);
#pragma warning disable 0618
				gd.PossessionGold += plantInfo.RequireGold;
#pragma warning restore 0618

				System.TimeSpan levelUpTime = plantInfo.NecessareyLevelUpTime.ToTimeSpan();
				jewel += shareShop.GetFactoryLevelUpRequireJewel(levelUpTime);
				
				System.TimeSpan productCompleteRequireTime = tutorialCrystalInfo.makeTimeSpan;
				jewel += shareShop.GetProductCompleteRequireJewel(productCompleteRequireTime);

				int tutorialWeaponRecipeNo;
				int tutorialWeaponNo = TutorialData.GetTutorialWeaponNo(out tutorialWeaponRecipeNo);
#pragma warning disable 0618
				gd.PossessionGold += itemDB.GetWeaponRecipeInfoByNo(tutorialWeaponRecipeNo).getPoint;
				Share.WeaponParameterInformation normalWeaponInfo = itemDB.GetWeaponParamInfoByNo(tutorialWeaponNo);
				gd.PossessionGold += ShareCombine.Instance.GetRequireGoldEquipWEapon(normalWeaponInfo);
#pragma warning restore 0618
				itemDB.IncrementWeaponStore(normalWeaponInfo, 1);
			}
			break;

		// 9:VS説明
		case 9:
			break;

		// 11:VS終了
		case 11:
			{
				gd.ClearRentalTroopsData(true);
				
				// ガーディアンを付与する
				gd.AddTutorialGetGaurdian();
				IsFinishedPvpTutorial = true;
			}
			break;
		}

		// チュートリアルで消費する分のジュエルを補填する
		if (TipsIndex > 0 && jewel > 0)
		{
			Share.SharePlayerData playerData = SharePlayerDB.instance.GetPlayerData();
			int currentJewel = playerData.jewel;
			playerData.SetJewel(currentJewel + jewel);
		}
	}

	/// <summary>
	/// Creates the tutorial helper as a child of this object, at most once while the reference is
	/// held.
	/// </summary>
	void CreateTownTutorial()
	{
		if (TownTutorialProc == null)
		{
			GameObject o = new GameObject("TownTutorial");
			o.transform.parent = this.gameObject.transform;
			TownTutorialProc = o.AddComponent<TownTutorial>();
		}
	}

	/// <summary>
	/// True when the StayProc reports the tutorial, or when the PvP tutorial is unlocked but its
	/// prologue is not yet finished.
	/// </summary>
	bool IsUseTutorialGUI()
	{
		if ((SingletonMonoBehaviour<RexStayProc>.Instance && SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial) || (!IsFinishedPvpTutorial && IsFinishedPvpTutorialForPlayerData))
		{
			return true;
		}
		return false;
	}
	#endregion TutorialState

	/// <summary>
	/// Does nothing outside the tutorial. It applies the player-data changes for the rest point,
	/// then advances. Point 7 starts the tutorial battle and 8 ends the first tutorial. Point 11
	/// ends the VS tutorial at step 12 and releases defense from standby. Points 0, 3, 5 and 9
	/// wait, and any other value starts the selected quest.
	/// </summary>
	public void EndTutorial(int endTutorialRestIndex)
	{
		if(!IsTutorial){
			return;
		}

		// 次の休憩ポイントに移動
		UpdatePlayerData_TutorialEnd(endTutorialRestIndex);

		// 次の状態に進む
		switch(endTutorialRestIndex)
		{
		// 0:モード選択
		case 0:
			break;
		// 3:部隊編成、5:素材確認、9:VS説明
		case 3:
		case 5:
		case 9:
			break;
		// 7:チュートリアル終了時ウインドウ
		case 7:
			{
				StartBattle (0);
			}
			break;
		// 8:チュートリアルバトル終了
		case 8:
			{
				// チュートリアルモードが終了
				_Rex.IsTutorial = false;
				IsFinishFirstScenario = true;
			}
			break;
		// 11:VS終了
		case 11:
			{
				UpdatePlayteDataInTutorial();
				// チュートリアルモードが終了
				_Rex.IsTutorial = false;
				IsFinishedPvpTutorial = true;
				ShareTutorial.NowInstance.GetPvpTutorialData().IsFinished = true;
				TipsIndex = 12;
				ChangeDefensStanbyMode(false);
			}
			break;
		default:
			OnClickQuestBattleStartConfirmButton();
			break;
		}
	}


	/// <summary>
	/// Rest point 9 sets rental troops. Points 1 to 10 other than 9 go to SetupTownTutorialEnd, and
	/// 0 or 11 and above change nothing here.
	/// </summary>
	void UpdatePlayerData_TutorialEnd(int endTutorialRestIndex)
	{
		switch (endTutorialRestIndex)
		{
		// 9:VS説明
		case 9:
			GameDataHolder.Instance.SetRentalTroopsData(true);
			break;

		default:
			if (0 < endTutorialRestIndex && endTutorialRestIndex < 11)
			{
				GameDataHolder.Instance.SetupTownTutorialEnd(endTutorialRestIndex);
			}
			break;
		}
	}

	/// <summary>
	/// The cancellation is recorded with GameDataHolder only the first time; the tutorial is
	/// switched off on every call.
	/// </summary>
	public void CancelTutorial()
	{
		// ガーディアンなどの値はプレイヤーデータに反映されているのでデータクリアは無し
		if (!IsTutorialCalncelled)
		{
			IsTutorialCalncelled = true;
			GameDataHolder.Instance.PvpTutorialCanceled();
		}
		IsTutorial = false;
	}

	// チュートリアルに押されたら呼ぶ
	public void RestartTutorial()
	{
		if (!IsTutorialCalncelled)
		{
			return;
		}
		IsTutorial = true;
	}
	
	// VSボタンが押された
	void OnClickVersusWhenNotCompleteTutorialEvents()
	{
		if (TipsIndex == 9 && TownTutorialProc != null)
		{
			if (IsTutorial)
			{
				GUI_TownB_MainContentController.instance.Open(GUIEnum.MainContents.Versus);
			}
			else if (this.IsTutorialCalncelled)
			{
				TownTutorialProc.StartCheck_PvpTutorial();
			}
		}
	}

	/// <summary>
	/// 施設のPivotの位置を取得するメソッド
	/// </summary>
	/// <returns>The factory pivot position.</returns>
	/// <param name="factoryType">Factory type.</param>
	public Vector3 GetFactoryPivotPosition(Share.FACTORY_TYPE factoryType)
	{
		CityFactoryBase factory = this.GetFactoryInstanse(factoryType);
		CityFactoryPivot pivot = factory.GetComponentInChildren<CityFactoryPivot>();
		if (pivot != null)
		{
			return pivot.gameObject.transform.position;
		}
		else
		{
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// チュートリアルコンテンツを指定して、アイコン表示位置のゲームオブジェクトを取得する処理
	/// </summary>
	/// <returns>The town GUI content object.</returns>
	/// <param name="targetType">Target type.</param>
	public GameObject GetTutorialIconPositionObject(TownTutorial.TARGET_LIST targetType, bool isRevise)
	{
		GameObject o = GetTownGUIContentObject(targetType);
		if (o == null)
		{
			// チュートリアルテキストを表示する座標用のオブジェクトがないので、途中取得
			GUI_TownB_MainContentController parent = GUI_TownB_MainContentController.instance;
			switch (targetType)
			{
			case TownTutorial.TARGET_LIST.SELECT_GAHA_MENU:
				return TutorialContents._Gacha_SideMenu;
				
			case TownTutorial.TARGET_LIST.SUB4_SLOT:
			case TownTutorial.TARGET_LIST.COMBLINE_TROOPS_UNIT_SINPLE_VIEW1:
			case TownTutorial.TARGET_LIST.TROOPS1_SLOT_IN_WALL:
				{
					GUI_TownB_UnitSimpleView[] views = GameObject.FindObjectsOfType<GUI_TownB_UnitSimpleView>();
					if (views != null && views.Length > 0)
					{
						// Each target has its own view name, and the match must sit under the
						// expected panel, because the same view names appear in several windows.
						string trgName = "UnitSimpleView 3";
						if (targetType == TownTutorial.TARGET_LIST.COMBLINE_TROOPS_UNIT_SINPLE_VIEW1)
						{
							trgName = "UnitSimpleView1";
						}
						else if (targetType == TownTutorial.TARGET_LIST.TROOPS1_SLOT_IN_WALL)
						{
							trgName = "UnitSimpleView0";
						}
						foreach (var v in views)
						{
							if (v.gameObject.name != trgName)
							{
								continue;
							}
							
							// 指定データクラスにいるか
							if (targetType == TownTutorial.TARGET_LIST.SUB4_SLOT)
							{
								if (v.GetComponentInParent<GUI_TownB_EditPartyProperties>() == null)
								{
									continue;
								}
							}
							else if (targetType == TownTutorial.TARGET_LIST.COMBLINE_TROOPS_UNIT_SINPLE_VIEW1)
							{
								if (v.GetComponentInParent<GUI_TownB_ConfirmTroopsCombine>() == null)
								{
									continue;
								}
							}
							else if (targetType == TownTutorial.TARGET_LIST.TROOPS1_SLOT_IN_WALL)
							{
								if (v.GetComponentInParent<GUI_TownB_EditDefenseProperties>() == null)
								{
									continue;
								}
							}
							
							return v.gameObject;
						}
					}
				}
				break;
			
			case TownTutorial.TARGET_LIST.PARTY_COST:
				return TutorialContents._PartyView_Cost;
				
			case TownTutorial.TARGET_LIST.SORTIE_GAUGE:
				return TutorialContents._PartyView_TotalGauge;
				
			case TownTutorial.TARGET_LIST.SP_SKILL:
				return TutorialContents._PartyView_Skill;

			// TroopsList内
			case TownTutorial.TARGET_LIST.DEFAULT_TROOPS4:
			case TownTutorial.TARGET_LIST.GACHA_GET_TROOPS:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_1:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_2:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_3:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_4:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_5:
			case TownTutorial.TARGET_LIST.TROOPS_LIST_TOP:
				{
					GUI_TownB_TroopsList troopsList = parent.getContents<GUI_TownB_TroopsList>();
					Share.TroopsData[] troopsDatas = (troopsList != null) ? troopsList.troops_ : null;
					if (troopsDatas != null && troopsDatas.Length > 0)
					{
						var ring = (troopsList != null) ? troopsList.GetComponentInChildren<kgRingScrollView>() : null;
						int scrollNo = 0;
						int uid = 0;
						// The troop whose Uid the tutorial expects is scrolled to when found;
						// otherwise the first row, index 0, is used.
						if (this.TownTutorialProc != null)
						{
							uid = this.TownTutorialProc.GetTroopsUid(targetType);
							if (uid != 0)
							{
								// データを走査
								for (int i = 0; i < troopsDatas.Length; i++)
								{
									if (troopsDatas[i].Uid == uid)
									{
										scrollNo = i;
										break;
									}
								}
							}
						}
						UIWidget w = ring.getWidgetByItemIndex(scrollNo);
						var unit = (w != null) ? w.GetComponent<GUI_TownB_UnitSimpleView>() : null;
						if (unit != null)
						{
							return unit.gameObject;
						}
					}
				}
				break;
				
			case TownTutorial.TARGET_LIST.HELPER_LIST_TOP:
				{
					GUI_TownB_HelperInfo[] helperInfo = GameObject.FindObjectsOfType<GUI_TownB_HelperInfo>();
					if (helperInfo != null && helperInfo.Length > 0)
					{
						var normalHelper = helperInfo.FirstOrDefault(w => w.HelperData != null);	///< 一人しかいないのでそれを探す
						var button = (normalHelper != null) ? normalHelper.GetComponentInChildren<UIButton>() : null;
						if (button != null)
						{
							return button.gameObject;
						}
					}
				}
				return null;
				
			case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_REQUIRE_RANK:
				return TutorialContents._PlantLevelUp_ConditonRank;

			case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_REQUIRE_GOLD:
				return TutorialContents._PlantLevelUp_ConditonGold;

			case TownTutorial.TARGET_LIST.PLANT_NEXT_LEVEL_EFFECT:
				return TutorialContents._PlantLevelUp_OtherEffects;

			case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_REQUIRE_TIME:
				return TutorialContents._PlantLevelUp_ConditonTime;
				
			// itemList内
			case TownTutorial.TARGET_LIST.CRYSTAL_LIST_TOP:
			case TownTutorial.TARGET_LIST.WEAPON_RECIPE_TOP:
			case TownTutorial.TARGET_LIST.WEAPON_LIST_TOP:
				{
					// 選択項目は一番先頭
					GUI_TownB_ItemList itemList = parent.getContents<GUI_TownB_ItemList>();
					object[] itemDatas = (itemList != null) ? itemList.view.currentParams : null;
					if (itemDatas != null && itemDatas.Length > 0)
					{
						var ring = (itemList != null) ? itemList.GetComponentInChildren<kgRingScrollView>() : null;
						int scrollNo = 0;
						UIWidget w = ring.getWidgetByItemIndex(scrollNo);
						
						var item = (w != null) ? w.GetComponent<GUI_TownB_ItemSimpleView>() : null;
						if (item != null)
						{
							return item.gameObject;
						}
					}
				}
				break;

			// ProductWeaponMaterial
			case TownTutorial.TARGET_LIST.PRODUCT_TIME:
				return TutorialContents._ProductWeaponMaterial_TimeInfo;

			case TownTutorial.TARGET_LIST.GET_MATERIALS:
				return TutorialContents._ProductWeaponMaterial_MaterialInfo;

			case TownTutorial.TARGET_LIST.VS_MEDAL:
				return TutorialContents._Versus_VsMedal;
				
			case TownTutorial.TARGET_LIST.GAURDIAN_SLOT:
				{
					GUI_TownB_GuardianSimpleView[] o3 = GameObject.FindObjectsOfType<GUI_TownB_GuardianSimpleView>();
					if (o3 != null && o3.Length > 0)
					{
						foreach (var v in o3)
						{
							// 防衛準備内にいるか
							if (v.GetComponentInParent<GUI_TownB_EditDefenseProperties>() == null)
							{
								continue;
							}
							
							return v.gameObject;
						}
					}
				}
				break;
			
			case TownTutorial.TARGET_LIST.CASTLE_WALL_COST:
				return TutorialContents._EditDefense_WallCostInfo;
			}
		}
		return o;
	}
	
	/// <summary>
	/// チュートリアルコンテンツを指定して、ゲームオブジェクトを取得する処理
	/// </summary>
	/// <returns>The town GUI content object.</returns>
	/// <param name="targetType">Target type.</param>
	public GameObject GetTownGUIContentObject(TownTutorial.TARGET_LIST targetType)
	{
		switch (targetType)
		{
		case TownTutorial.TARGET_LIST.KING_CATLE:
		case TownTutorial.TARGET_LIST.BARRACKS:
		case TownTutorial.TARGET_LIST.PLANT:
		case TownTutorial.TARGET_LIST.DEFENSE:
			// 監視コンポーネントが付与されているオブジェクトを指定
			return null;
			
		case TownTutorial.TARGET_LIST.BACK_BUTTON:		

			return TutorialContents._BackButton;

		case TownTutorial.TARGET_LIST.TOWN_BUTTON:
			return TutorialContents._TownButton;

		case TownTutorial.TARGET_LIST.HEADER_RANK: return TutorialContents._HeaderRank;
		case TownTutorial.TARGET_LIST.HEADER_POPULATION: return TutorialContents._HeaderPopulation;
		case TownTutorial.TARGET_LIST.HEADER_GOLD: return TutorialContents._HeaderGold;
		case TownTutorial.TARGET_LIST.HEADER_JEWEL: return TutorialContents._HeaderJewel;

		case TownTutorial.TARGET_LIST.GACHA_MENU:
			return TutorialContents._GachaMenu;
			
		case TownTutorial.TARGET_LIST.ALEART_BASIC_OK_BUTTON:	
			return TutorialContents._AleartBasic_OkButton;
		
		case TownTutorial.TARGET_LIST.SHOP_MENU:
			return TutorialContents._ShopMenu;
			
		case TownTutorial.TARGET_LIST.OTER_MENU:
			return TutorialContents._OtherMenu;
			
		case TownTutorial.TARGET_LIST.BATTLE_MENU:
			return TutorialContents._BattleMenu;
			
		case TownTutorial.TARGET_LIST.SELECT_GAHA_MENU:
			// 監視コンポーネントが付与されているオブジェクトを指定
			return null;
			
		case TownTutorial.TARGET_LIST.SINGLE_GAHA_BUTTON:
			return TutorialContents._SingleGachaButton;

		case TownTutorial.TARGET_LIST.GACHA_OK_BUTTON:
			return TutorialContents._ConfirmGacha_OkButton;
			
		case TownTutorial.TARGET_LIST.EDIT_PARTY_BUTTON:
			return TutorialContents._PartyEdit;
			
		case TownTutorial.TARGET_LIST.PARTY_COST:
			return null;
			
		case TownTutorial.TARGET_LIST.SORTIE_GAUGE:
			return null;
			
		case TownTutorial.TARGET_LIST.SP_SKILL:
			return null;
		
		case TownTutorial.TARGET_LIST.SUB4_SLOT:

			return null;
			
		case TownTutorial.TARGET_LIST.DEFAULT_TROOPS4:
			return null;
		
		case TownTutorial.TARGET_LIST.QUEST_MENU:
			return TutorialContents._QuestMenu;
			
		case TownTutorial.TARGET_LIST.QUEST_LIST_TOP:
			return TutorialContents._QuestButton0;
			
		case TownTutorial.TARGET_LIST.STAGE_LIST_TOP:
			return TutorialContents._StageButton0;
			
		case TownTutorial.TARGET_LIST.HELPER_LIST_TOP:
			return null;
			
		case TownTutorial.TARGET_LIST.SORTIE_MENU:
			return TutorialContents._SortieButton;
		
		case TownTutorial.TARGET_LIST.TROOPS_COMBLINE_MENU:
			return TutorialContents._TroopsCombineMenu;
			
		case TownTutorial.TARGET_LIST.TROOPS_COMBLINE_POWERUP_BUTTON:
			return TutorialContents._TroopsCombine_PowerUpButton;
			
		case TownTutorial.TARGET_LIST.GACHA_GET_TROOPS:
			return null;

		case TownTutorial.TARGET_LIST.COMBLINE_TROOPS_UNIT_SINPLE_VIEW1:
			return null;
			
		case TownTutorial.TARGET_LIST.COMBLINE_TROOPS_SELECT_BUTTON:
			return TutorialContents._ComfirmTroopsCombline_SelectButton;
			
		case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_1:
		case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_2:
		case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_3:
		case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_4:
		case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_5:
			return null;
			
		case TownTutorial.TARGET_LIST.COMBLINE_INFO_OK_BUTTON:
			return TutorialContents._CombineInfo_OkButton;
			
		case TownTutorial.TARGET_LIST.START_COMBLINE_BUTTON:
			return TutorialContents._ComfirmTroopsCombline_StartCombineButton;

		case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_MENU:
			return TutorialContents._PlantLevelUpMenu;
			
		case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_REQUIRE_RANK:
		case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_REQUIRE_GOLD:
		case TownTutorial.TARGET_LIST.PLANT_NEXT_LEVEL_EFFECT:
		case TownTutorial.TARGET_LIST.PLANT_LEVEL_UP_REQUIRE_TIME:
			return null;
			
		case TownTutorial.TARGET_LIST.LEVEL_UP_WINDOW_LEVEL_UP_BUTTON:
			return TutorialContents._LevelUpWindow_LevelUpButton;
			
		case TownTutorial.TARGET_LIST.PLANT_LEVEL_UPPING_BUY_BUTTON:
			return TutorialContents._PlantLevelUpping_BuyButton;
			
		case TownTutorial.TARGET_LIST.BUY_WINDOW_BUY_BUTTON:
			return TutorialContents._ComfirmBuyWindow_BuyButton;

		case TownTutorial.TARGET_LIST.DISMANTLE_MENU: return TutorialContents._DismantleMenu;

		case TownTutorial.TARGET_LIST.DISMANTLE_PRODUCT_MATERIALS_BUTTON:
			return TutorialContents._Dismantle_ProductMaterialButton;
			
		// itemList内
		case TownTutorial.TARGET_LIST.CRYSTAL_LIST_TOP:
		case TownTutorial.TARGET_LIST.PRODUCT_TIME:
		case TownTutorial.TARGET_LIST.GET_MATERIALS:
			return null;

		case TownTutorial.TARGET_LIST.PRODUCT_MATERIALS_PRODUCT_BUTTON:
			return TutorialContents._ProductWeaponMaterial_ProductButton;

		case TownTutorial.TARGET_LIST.DISMANTLING_BUY_BUTTON:
			return TutorialContents._Dismantling_BuyButton;

		case TownTutorial.TARGET_LIST.DISMANTLE_COMPLETION_MENU:
			return TutorialContents._DismantleCompletionMenu;

		case TownTutorial.TARGET_LIST.GET_ITEM_WINDOW_OK_BUTTON:
			return TutorialContents._GetItemWindow_OkButtun;

		case TownTutorial.TARGET_LIST.FACTORY_SUB_MENU_CLOSE_BUTTON:
			return TutorialContents._FactorySubMenu_CloseBox;
	
		case TownTutorial.TARGET_LIST.WEAPON_COMBLINE_MENU:
			return TutorialContents._WeaponComblineMenu;
	
		case TownTutorial.TARGET_LIST.WEAPON_COMBLINE_PRODUCTION_BUTTON:
			return TutorialContents._WeaponCombline_ProductionButton;
			
		case TownTutorial.TARGET_LIST.WEAPON_RECIPE_TOP:
			return null;
			
		case TownTutorial.TARGET_LIST.PRODUCT_WEAPON_PRODUCTION_BUTTON:
			return TutorialContents._ProductWeapon_ProductionButton;
			
		case TownTutorial.TARGET_LIST.ANIMAITON_BACKGROUND:
			return TutorialContents._AnimationBackgraound;
			
		case TownTutorial.TARGET_LIST.WEAPON_COMBLINE_EQUIPMENT_BUTTON:
			return TutorialContents._WeaponCombline_EquipmentButton;
			
		case TownTutorial.TARGET_LIST.EQUIPMENT_WEAPON_PANEL:
			return TutorialContents._WillItemBackgournd;
			
		case TownTutorial.TARGET_LIST.WEAPON_LIST_TOP:
			return null;
			
		case TownTutorial.TARGET_LIST.EQUIPMENT_WEAPON_EQUIPMENT_BUTTON:
			return TutorialContents._EquipmentWeapon_EquipButton;

		case TownTutorial.TARGET_LIST.VERSUS_MENU:
			return TutorialContents._VersusMenu;

		case TownTutorial.TARGET_LIST.HISTORY_BUTTON: return TutorialContents._HistoryButton;
		case TownTutorial.TARGET_LIST.RANKING_BUTTON: return TutorialContents._RankingButton;
		case TownTutorial.TARGET_LIST.GUERDON_BUTTON: return TutorialContents._GuerdonButton;
		case TownTutorial.TARGET_LIST.SEARCH_BUTTON: return TutorialContents._SearchButton;

		case TownTutorial.TARGET_LIST.EDIT_DEFENSE:
			return TutorialContents._EditDefenseMenu;
		case TownTutorial.TARGET_LIST.CATLE_WALLS:
			return null;
		case TownTutorial.TARGET_LIST.CATLE_WALL1: return TutorialContents._EditDefense_WallMinMap1;
		case TownTutorial.TARGET_LIST.CATLE_WALL2: return TutorialContents._EditDefense_WallMinMap2;
		case TownTutorial.TARGET_LIST.CATLE_WALL3: return TutorialContents._EditDefense_WallMinMap3;
		case TownTutorial.TARGET_LIST.GAURDIAN_SLOT:
			return null;
		case TownTutorial.TARGET_LIST.NEXT_WALL_NAVI:
			return TutorialContents._EditDefense_NextCastleWallNavi;
		case TownTutorial.TARGET_LIST.TROOPS1_SLOT_IN_WALL:
			return null;
		case TownTutorial.TARGET_LIST.TROOPS_LIST_TOP:
			return null;
		case TownTutorial.TARGET_LIST.EDIT_DEFENSE_AUTOSETTING_BUTTON:
			return TutorialContents._EditDefense_AutoSettingButton;
		case TownTutorial.TARGET_LIST.EXCHANGE_CATLE_WALL_BUTTON1:
			return TutorialContents._EditDefense_Swap1_2;
		case TownTutorial.TARGET_LIST.PREVIEW_BUTTON:
			return TutorialContents._EditDefense_PreviewButton;
		
		default:
			return null;

		}
	}
	
	#region Tutorial_Click
	/// <summary>
	/// チュートリアル内で感知するタッチパネルを制御する
	/// </summary>
	/// <returns>The touch toutorial contents.</returns>
	public bool CheckTouchToutorialContents(bool isAuto)
	{
		if (IsTutorial)
		{
			if (this.TownTutorialProc != null)
			{
				if (TownTutorialProc.IsOpenTap)
				{
					return this.CheckTouchToutorialContents(TownTutorialProc._TapParam, isAuto);
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Checks whether the first touch hits what the tutorial asks for and, if so, performs that
	/// action and returns true. The automatic flag must match the tap parameter, and the GUI camera
	/// must exist. Factory taps raycast the town; the other targets raycast the GUI from the first
	/// touch point.
	/// </summary>
	private bool CheckTouchToutorialContents(TownTutorial.TapParam data, bool isAuto)
	{
		if (data == null)
		{
			return false;
		}
		
		if (data.IsAuto != isAuto)
		{
			return false;
		}
		
		if (this.GUICamera == null)
		{
			// GUIが初期化されていない状態
			return false;
		}
		
		if (data.IsFactory)
		{
			// タッチ対象が施設
			Ray _ray = Camera.main.ScreenPointToRay(this._FirstTouchPosition);
			if (Physics.Raycast(_ray, out this._hit, Mathf.Infinity, this._LayerGroundMask | this._LayerCityMask))
			{
				GameObject target = this._hit.collider.gameObject;
				if (target.layer == this._LayerCity)
				{
					// 施設を触らせるタイプのケース
					FACTORY_TYPE factType = (FACTORY_TYPE)data.TargetValue;
					CityFactoryBase city = this.GetFactoryInstanse(factType);
					if (city.IsButtonParts(target))
					{
						ShareAction.Instance.GameAction(Share.ACTION.TAP);
						city.Click(true);
						return true;
					}
				}
			}
		}
		else
		{
			// タッチ対象が施設ではない
			GameObject o = data.Obj;
			string method = data.MethodName;
			int checkNo = 0;		// 任意の値を利用して判定を行う
			GUI_TownB_MainContentController uiManager = GUI_TownB_MainContentController.instance;
			
			Ray _ray = this.GUICamera.ScreenPointToRay(this._FirstTouchPosition);
			switch (data.TapTarget)
			{
				
			// A NONE target accepts any touch anywhere on the screen.
			case TownTutorial.TARGET_LIST.NONE:
				// タッチを無効にします。画面のどこをタッチしても流れていく状態になります。
				return true;
			
			case TownTutorial.TARGET_LIST.SUB4_SLOT:
			case TownTutorial.TARGET_LIST.TROOPS1_SLOT_IN_WALL:
				o = GetTutorialIconPositionObject(data.TapTarget, true);
				if (o != null && !string.IsNullOrEmpty(method))
				{
					Collider colliderData = (o.activeSelf) ? o.collider : null;
					if (colliderData == null || !colliderData.enabled)
					{
						return false;
					}
					if (colliderData.Raycast(_ray, out _hit, Mathf.Infinity))
					{
						o.SendMessage(method, SendMessageOptions.DontRequireReceiver);
						return true;
					}
				}
				break;
			
			case TownTutorial.TARGET_LIST.DEFAULT_TROOPS4:
			case TownTutorial.TARGET_LIST.GACHA_GET_TROOPS:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_1:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_2:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_3:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_4:
			case TownTutorial.TARGET_LIST.QUEST_GET_TROOPS_5:
			case TownTutorial.TARGET_LIST.TROOPS_LIST_TOP:
				{
					GUI_TownB_TroopsList troopsList = uiManager.getContents<GUI_TownB_TroopsList>();
					Share.TroopsData[] troopsDatas = (troopsList != null) ? troopsList.troops_ : null;
					if (troopsDatas != null && troopsDatas.Length > 0)
					{
						// The list-top target expects the first row's Uid; the other troop targets
						// use TargetValue, and 0 there accepts any row.
						if (data.TapTarget == TownTutorial.TARGET_LIST.TROOPS_LIST_TOP)
						{
							checkNo = troopsDatas[0].Uid;
						}
						else
						{
							checkNo = data.TargetValue;
						}
						
						var ring = (troopsList != null) ? troopsList.GetComponentInChildren<kgRingScrollView>() : null;
						var col = (ring != null) ? ring.touchRect : null;
						if (col == null || !col.enabled)
						{
							return false;
						}
						if (col.Raycast(_ray, out this._hit, Mathf.Infinity))
						{
							// The hit point is converted into the widget container's local space
							// and y is negated before the ring view looks up the widget under it.
							Vector3 hitPoint = ring.wigetsContainer.transform.InverseTransformPoint(this._hit.point);
							int widgetNo = 0;
							UIWidget widget = ring.getWidgetOnHit(new Vector2(hitPoint.x, -hitPoint.y), out widgetNo);
							if (widget == null)
							{
								return false;
							}
							
							GUI_TownB_UnitSimpleView unit = widget.GetComponent<GUI_TownB_UnitSimpleView>();
							Share.TroopsData data2 = unit.data as Share.TroopsData;
							if (data2 != null)
							{
								// ターゲット指定が入っていて、指定先ではない
								if (checkNo != 0 && data2.Uid != checkNo)
								{
									break;
								}
								
								ShareAction.Instance.GameAction(Share.ACTION.SELECT);
								troopsList.selectTroops(data2, unit);	// 部隊を選択した処理にする
								return true;
							}
						}
					}
				}
				break;
			// ItemList内
			case TownTutorial.TARGET_LIST.CRYSTAL_LIST_TOP:
			case TownTutorial.TARGET_LIST.WEAPON_RECIPE_TOP:
			case TownTutorial.TARGET_LIST.WEAPON_LIST_TOP:
				{
					GUI_TownB_ItemList itemList = uiManager.getContents<GUI_TownB_ItemList>();
					object[] itemDatas = (itemList != null) ? itemList.view.currentParams : null;
					if (itemDatas != null && itemDatas.Length > 0)
					{
						var ring = (itemList != null) ? itemList.GetComponentInChildren<kgRingScrollView>() : null;
						var col = (ring != null) ? ring.touchRect : null;
						if (col == null || !col.enabled)
						{
							return false;
						}
						if (col.Raycast(_ray, out this._hit, Mathf.Infinity))
						{
							Vector3 hitPoint = ring.wigetsContainer.transform.InverseTransformPoint(this._hit.point);
							int widgetNo = 0;
							UIWidget widget = ring.getWidgetOnHit(new Vector2(hitPoint.x, -hitPoint.y), out widgetNo);
							if (widget == null)
							{
								return false;
							}
							
							GUI_TownB_ItemSimpleView item = widget.GetComponent<GUI_TownB_ItemSimpleView>();
							
							// Only the first row, index 0, is accepted for each item-list target,
							// and the row's data must be of the expected type before it is
							// selected.
							if (data.TapTarget == TownTutorial.TARGET_LIST.CRYSTAL_LIST_TOP)
							{
								if (widgetNo != 0)
								{
									return false;
								}
								
								Share.CrystalParameterInformation crystalData = item.data as Share.CrystalParameterInformation;
								if (crystalData != null)
								{
									if (widgetNo != 0)
									{
										return false;
									}
									itemList.selectItem(item);	// 装備を選択した処理にする
									return true;
								}
							}
							else if (data.TapTarget == TownTutorial.TARGET_LIST.WEAPON_RECIPE_TOP)
							{
								Share.WeaponRecipeParameterInformation recipe = item.data as Share.WeaponRecipeParameterInformation;
								if (recipe != null)
								{
									if (widgetNo != 0)
									{
										return false;
									}
									itemList.selectItem(item);	// 装備を選択した処理にする
									return true;
								}
							}
							else if (data.TapTarget == TownTutorial.TARGET_LIST.WEAPON_LIST_TOP)
							{
								Share.WeaponParameterInformation weapon = item.data as Share.WeaponParameterInformation;
								if (weapon != null)
								{
									if (widgetNo != 0)
									{
										return false;
									}
									itemList.selectItem(item);	// 装備を選択した処理にする
									return true;
								}
							}
						}
					}
				}
				break;
				
			case TownTutorial.TARGET_LIST.HELPER_LIST_TOP:
				{
					// The message goes to whichever helper button collider the ray hits first.
					if (!string.IsNullOrEmpty(method))
					{
						GUI_TownB_HelperInfo[] helperInfo = GameObject.FindObjectsOfType<GUI_TownB_HelperInfo>();
						if (helperInfo != null && helperInfo.Length > 0)
						{
							var normalHelper = helperInfo.FirstOrDefault(w => w.HelperData != null);	///< 一人しかいないのでそれを探す
							var buttons = (normalHelper != null) ? normalHelper.GetComponentsInChildren<UIButton>() : null;
							if (buttons != null)
							{
								foreach (UIButton button in buttons)
								{
									if (button.collider.Raycast(_ray, out this._hit, Mathf.Infinity))
									{
										GameObject target = this._hit.collider.gameObject;
										target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
										return true;
									}
								}
							}
						}
					}
				}				
				break;
				
			default:
				if (o != null && !string.IsNullOrEmpty(method))
				{
					Collider colliderData = (o.activeSelf) ? o.collider : null;
					if (colliderData == null || !colliderData.enabled)
					{
						return false;
					}
					// An automatic tap skips the hit test and messages the object directly.
					if (colliderData.Raycast(_ray, out _hit, Mathf.Infinity) || isAuto)
					{
						o.SendMessage(method, SendMessageOptions.DontRequireReceiver);
						return true;
					}
				}
				break;
			}
		}
		
		return false;
	}
	#endregion Tutorial_Click
	#region BasicFunction
	private Rect GUITableRect(int x, int y, int width, int height)
	{
		Rect tmp = new Rect();
		
		float logicWidth = Screen.width / 32;
		float logicHeight = Screen.height / 24;
		
		tmp.x = logicWidth * (float)x;
		tmp.y = logicHeight * (float)y;
		tmp.width = logicWidth * (float)width;
		tmp.height = logicHeight * (float)height;
		
		return tmp;
	}
	#endregion BasicFunction

	/// <summary>
	/// Names used to find the scene parents and map prefabs, plus the cached references filled by
	/// the lazy properties near the top of the class.
	/// </summary>
	[System.Serializable]
	private struct PrefabSettingsProperties
	{
		public const string DynamicObjectsName = "DynamicObjects";
		public const string GroundCollisionName = "GroundCollision";
		public const string FactoryRootName = "FactoryRoot";
		public const string NpcRootName = "NpcRoot";
		public const string GroundMap00 = "Maps/TM/BG_TM_001_01";
		public const string GroundMap01 = "Maps/TM/BG_TM_001_02";
		public const string GroundMap02 = "Maps/PM/BG_PM_Gate_001_01";
		public const string TownWorldParentObjectName = "World";

		public GameObject DynamicObjectsParentObject;
		public GameObject GroundCollision;
		public GameObject FactoryRoot;
		public GameObject NpcRoot;
	}
}
