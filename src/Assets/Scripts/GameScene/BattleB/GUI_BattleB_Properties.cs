/*
 * Acts as the single access point for the battle-screen HUD. Battle code writes plain values
 * through its properties, and each setter keeps the value in a serialized backing field and pushes
 * it to an NGUI widget held in the nested PrefabSettingProperties object. Setting layoutMode runs
 * ChangeLayoutMode, which switches every mode-dependent panel, label and object pool in one pass.
 * Button clicks, confirmations and animation completions go back out through the public
 * EventDelegate lists. Floating effects come from object pools and are placed by projecting world
 * points through Camera.main and scaling by coefficient, and every texture loaded asynchronously
 * is collected in loadedTextures so Dispose can destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 出陣兵士の設定管理
/// </summary>
public class GUI_BattleB_Properties : SingletonMonoBehaviour<GUI_BattleB_Properties> {

    /// <summary>
    /// Screen phases for three battle families: QUEST has READY and BATTLE, while PvP and PREVIEW
    /// also have SCOUT. ChangeLayoutMode and isPauseWindowVisible compare against these members one
    /// by one. DEFAULT (-1) matches none of those comparisons, so it gets the fallback branches:
    /// default start text, diagram at y 277, and every object pool deactivated.
    /// </summary>
    public enum LAYOUT_MODE
    {
        DEFAULT = -1,
        QUEST_READY = 0,
        QUEST_BATTLE = 1,
        PvP_READY = 2,
        PvP_SCOUT = 3,
        PvP_BATTLE = 4,
        PREVIEW_READY = 5,
        PREVIEW_SCOUT = 6,
        PREVIEW_BATTLE = 7,
    }



    /// <summary>
    /// Inspector-assigned references to every widget this class drives. The setters and helpers
    /// dereference these directly without null checks, so each field that a used property touches
    /// must be assigned in the prefab.
    /// </summary>
    [Serializable]
    class PrefabSettingProperties
    {
        /// <summary>
        /// UIのルート
        /// </summary>
        public UIRoot GUIRoot;

        /// <summary>
        /// UIカメラ
        /// </summary>
        public UICamera GUICamera;

        /// <summary>
        /// Its next flag is the storage behind isSkillAnimationComplete, so the skill and tactics
        /// cut-ins report completion through this object.
        /// </summary>
        public GUI_UserActionEventSetting userActionEventSetting;

        /// <summary>
        /// Refreshed by updatePlayerInfoUI, which runs once in ChildAwake and again on every
        /// PlayerUpdateEvt.
        /// </summary>
        public UILabel playerJewelLabel;

        /// <summary>
        /// Written only by the TotalTacticsCost, ScoutCost, PowerUpCost and SpChargeCost setters,
        /// each prefixing the number with "×".
        /// </summary>
        public UILabel allTacticsCostLabel;
        public UILabel scoutCostLabel;
        public UILabel powerUpCostLabel;
        public UILabel spChargeCostLabel;

        /// <summary>
        /// Both sprites get their atlas material replaced by a clone in SetSkillImageTextures. When
        /// leader and friend use the same troop, the leader's textures are also applied to the
        /// friend sprite.
        /// </summary>
        public UISprite leaderSkillNormalImage;
        public UISprite friendSkillNormalImage;

        /// <summary>
        /// The sortieUnit setter copies the sprite name of the chosen unit slot into this sprite.
        /// </summary>
        public UISprite sortieUnitImage;

        /// <summary>
        /// 兵士アイコンの画像
        /// </summary>
        public UIAtlas troopsIconAtlas;
        /// <summary>
        /// オブジェクトを出す親となる
        /// </summary>
        public Transform unitSlotsParent;
        /// <summary>
        /// アニメーション演出用パネル
        /// </summary>
        public UIPanel animationPanel;


        /// <summary>
        /// ライフゲージ
        /// </summary>
        public UIProgressBar lifeProgressBar;
        /// <summary>
        /// Slid between _lifeTransFrom and _lifeTransTo by the ShowLifeGauge tween.
        /// </summary>
        public Transform lifeTrans;
        /// <summary>
        /// Shown only when lifeGaugeType is BOSS and hidden for NORMAL.
        /// </summary>
        public UISprite lifeGaugeBackground;
        public UILabel lifeGaugeName;
        public UISprite lifeGaugeElementType;
        public UISprite lifeGaugeRecoveryEffect;

        /// <summary>
        /// These counters are written with the "{0:#,###0}" format, so large values get thousands
        /// separators.
        /// </summary>
        public UILabel getGoldLengthLabel;
        public UILabel getItemLengthLabel;
        public UILabel battleTimeLimitLabel;
        public UILabel populationLengthLabel;

        /// <summary>
        /// ポーズボタン
        /// </summary>
        public UIButton pauseButton;

        /// <summary>
        /// コンボ演出用パーティ
        /// </summary>
        public Transform comboCountTrans;
        /// <summary>
        /// Its text comes from comboCount, its bitmap font from comboColor and its alpha from
        /// comboProgress.
        /// </summary>
        public UILabel comboCountLabel;
        public UISprite comboSprite;
        /// <summary>
        /// ChangeComboStar writes indexes 0 to 3 directly for GREEN, YELLOW and ORANGE, so this
        /// array needs at least four entries.
        /// </summary>
        public UISprite[] comboStars;
        /// <summary>
        /// 進軍ゲージ
        /// </summary>
        public UIProgressBar sortieProgressBar;
        /// <summary>
        /// Receives totalSpawnLimit through SetSplit to mark the spawn threshold on the sortie bar.
        /// </summary>
        public GUI_BattleB_SortieSplit sortieSplit;
        public UISprite sortieRecoveryEffect;
        public UILabel totalSortieLengthLabel;

        /// <summary>
        /// ポーズ画面
        /// </summary>
        public GUI_BattleB_PauseWindow pauseWindow;
        /// <summary>
        /// isPauseWindowVisible closes this window when the regular pause window opens.
        /// </summary>
        public GUI_BattleB_EscapeWindow escapeWindow;
        public GUI_BattleB_ContinueWindow continueWindow;
        public GUI_BattleB_GiveupWindow giveupWindow;
        /// <summary>
        /// Used instead of pauseWindow while layoutMode is one of the PREVIEW modes.
        /// </summary>
        public GUI_BattleB_PreviewPauseWindow previewPauseWindow;

        /// <summary>
        /// コンボ文字の色
        /// </summary>
        public UIFont[] comboColorFonts;

        public Transform comboTrans;

        /// <summary>
        /// バトルスタート演出用インスタンス
        /// </summary>
        public GameObject battleStartAnimationInstance;

        /// <summary>
        /// タイムアップポップアップ
        /// </summary>
        public GameObject timeupLoseInfoInstance;
        public UILabel timeupLoseCountLabel;

        /// <summary>
        /// 人口喪失ポップアップ
        /// </summary>
        public GameObject lostPopulationLoseInfoInstance;
        public UILabel lostPopulationLoseCountLabel;


        /// <summary>
        /// スキルテキストの背景色
        /// </summary>
        public Color[] skillBackgroundColor;

        public UISprite skillAnimBackgroundSprite;
        public UISprite skillBackgroundColorSprite;
        public UILabel skillNameLabel;

        /// <summary>
        /// スキル演出アニメーション
        /// </summary>
        public GUI_BattleB_Animation skillCutInAnimation;

        public GUI_BattleB_Animation battleStartAnimation;

        public GUI_BattleB_Animation nextBattleAnimation;
        public UILabel nextBattleClearLabel;
        public UILabel nextBattleLabel;

        public GUI_BattleB_Animation bossBattleAnimation;

        public GUI_BattleB_Animation finalBattleAnimation;

        /// <summary>
        /// Shared by the win and the lose sequence, which is why the hide and skip methods for both
        /// act on this one object.
        /// </summary>
        public GUI_BattleB_Animation WinLoseAnimation;
        public UILabel clearTimeLabel;
        public UILabel populationLostLabel;
        public UILabel targetClearTimeLabel;
        public UILabel targetPopulationLostLabel;

        /// <summary>
        /// ChangeLayoutMode toggles it and moves it between y 386 and y 277 depending on the mode.
        /// </summary>
        public GameObject elementTypeDiagram;

        /// <summary>
        /// CheckButtons is re-run on this component whenever any tactics or usage flag setter below
        /// changes a value.
        /// </summary>
        public GUI_BattleB_SearchButtons searchButtons;
        public GameObject previewButtons;

        public GameObject itemGetWindow;

        public GameObject playerKingdomRank;
        public UILabel playerKingdomRankLabel;

        public GameObject versusInfo;
        public UILabel versusName;
        public UILabel versusKingdomRank;
        public UILabel versusRankingLabel;

        public UISprite shieldSprite;
        public UILabel battleStartInfoLabel;
        public UILabel battleStartCountDownLabel;
        public UILabel scoutToSwipeInfoLabel;

        /// <summary>
        /// 出現ボスの弾数を表示するアイコン
        /// </summary>
        public Transform bulletIconParent;

        /// <summary>
        /// interfaceMode fades this panel in for RESULT and fades battleInterfacePanels in for
        /// BATTLE.
        /// </summary>
        public UIPanel ResultModePanel;

        public UIPanel[] battleInterfacePanels;
        public GUI_BattleB_Result result;
        public GUI_BattleB_RegisterFriendWindow registerFriendWindow;

        public GUI_BattleB_AlertWindow alertWindow;

        public UIProgressBar totalSortieProgressBar;

        public GameObject playerRanking;
        public UILabel playerRankingLabel;
        public GameObject versusRanking;

        public GameObject partyChange;
        public UISprite partyChangeButtonSprite;
        public UILabel partyCahngeButtonLabel;
        public UILabel partyNameLabel;

        public GUI_BattleB_TacticsConfirmWindow tacticsConfirmWindow;
        public GUI_BattleB_TacticsTipsWindow tacticsTipsConfirmWindow;

        public GameObject scoutMapInstance;

        public UIButton scoutCompleteButton;

        public GameObject swipeArrowInstance;

        /// <summary>
        /// Each pool hands out instances through GetInstance(true). ChangeLayoutMode activates or
        /// deactivates the pool roots per mode, and this hides all of a pool's instances together.
        /// </summary>
        public GUI_BattleB_ObjectPoolManager damagePopPool;
        public GUI_BattleB_ObjectPoolManager hpGaugePool;
        public GUI_BattleB_ObjectPoolManager dropItemPool;
        public GUI_BattleB_ObjectPoolManager bulletIconPool;
        public GUI_BattleB_ObjectPoolManager chargePopupPool;
        public GUI_BattleB_ObjectPoolManager scoutParamViewPool;
        public GUI_BattleB_ObjectPoolManager previewUnitSlotPool;
        public GUI_BattleB_ObjectPoolManager previewWallInfoPool;

        /// <summary>
        /// SetKingImage replaces this atlas material with a copy before writing the loaded textures
        /// into it.
        /// </summary>
        public UIAtlas kingAtlas;

        public GUI_BattleB_NextSearchWindow nextSearchWindow;
        public GUI_BattleB_EscapePvPWindow escapePvPWindow;
        /// <summary>
        /// Instantiated under searchWaitWindowParent on first use of the searchWaitWindow property.
        /// </summary>
        public GameObject searchWaitWindowPrefab;
        public GameObject searchWaitWindowParent;
        /// <summary>
        /// Shown while isCahngingParty is true.
        /// </summary>
        public GameObject WaitPartyChangeWindow;
    }

    /// <summary>
    /// Assigning the field directly does not refresh the screen; only the layoutMode setter runs
    /// ChangeLayoutMode.
    /// </summary>
    [SerializeField]
    LAYOUT_MODE _layoutMode;

    [SerializeField]
    PrefabSettingProperties _prefabSetting;

    /// <summary>
    /// Collects both textures of every color/alpha pair delivered to a GetTroopsImg callback, so
    /// Dispose can destroy them.
    /// </summary>
    List<Texture2D> loadedTextures = new List<Texture2D>();

    /// <summary>
    /// Replaced with a fresh copy from SharePlayerDB each time updatePlayerInfoUI runs.
    /// </summary>
    public Share.SharePlayerData playerData;

    /// <summary>
    /// 現在選択している兵士のスロット（0~4）
    /// </summary>
    public int selectedSkillIndex = 0;

    /// <summary>
    /// 戦術の命令にかかる宝石数
    /// </summary>
    [Obsolete("Don't use.")]
    public int commandPrice;

    public int coninueJewelCost;

    /// <summary>
    /// 偵察戦術を使ったので、バトル開始時に全戦術の効果を掛ける
    /// </summary>
    public bool mbBattleStartAllBuff;

    /// <summary>
    /// バトルから知らされる状態 (開始済み・必殺技終了・事前生成済み・読み込み中・タイマー表示・メッセージ表示・ゲージ停止・ボタンのロック)
    /// </summary>
    public bool isBattleStart;
    public bool m_bFlg;     // 通信エラーのアラート表示中
    public bool isSpecialAttackEnd;
    public bool isPreInstanceCreated;
    public bool isLoading;
    public bool isTimerVisible;
    public bool isShowMessage;
    public bool isStop;
    public bool lockButton;

    /// <summary>
    /// チャージの回数とゲージ
    /// </summary>
    public int chargeCount;
    public float chargeGauge;

    /// <summary>
    /// まとめて戦術にかかる宝石数
    /// </summary>
    [SerializeField]
    int _totalTacticsCost;

    [SerializeField]
    int _scoutCost;

    /// <summary>
    /// 統率強化にかかる宝石数
    /// </summary>
    [SerializeField]
    int _powerUpCost;

    /// <summary>
    /// スペシャル攻撃のスキルチャージにかかる宝石数
    /// </summary>
    [SerializeField]
    int _spChargeCost;

    /// <summary>
    /// Indexed directly by SetTroopsData, sortieUnit, StartSkillAnimation and ChangeLayoutMode.
    /// Index 5 is accessed unconditionally in ChangeLayoutMode, so the array needs at least six
    /// slots.
    /// </summary>
    public GUI_BattleB_UnitSlot[] unitSlots;

    /// <summary>
    /// 出撃させるユニットの番号
    /// </summary>
    [SerializeField]
    int _sortieUnit;

    /// <summary>
    /// Backing value of the lifeProgress property, kept apart from _sortieNum, which backs
    /// sortieProgress.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    float _sortieProgress;

    // 戦闘ゲージの種類
    [SerializeField]
    LifeGaugeType _lifeGaugeType;

    /// <summary>
    /// 戦闘ゲージに表示するユニットの名前
    /// </summary>
    [SerializeField]
    string _lifeGaugeUnitName;

    /// <summary>
    /// 戦闘ゲージに表示する属性アイコンの種類
    /// </summary>
    [SerializeField]
    Share.ELEMENT_TYPE _lifeGaugeElementType;

    /// <summary>
    /// 取得金貨量
    /// </summary>
    [SerializeField]
    [Range(0, 1000000000)]
    int _getGold;
    
    /// <summary>
    /// 取得アイテム個数
    /// </summary>
    [Range(0, 999)]
    [SerializeField]
    int _getItem;

    [SerializeField]
    float _battleTimeLimit;
 
   /// <summary>
    /// 連撃数
    /// </summary>
    [SerializeField]
    int _comboCount;

    [SerializeField]
    Share.COMBO_COLOR _comboColor;

    /// <summary>
    /// コンボの表示進度
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    float _comboProgress;

    /// <summary>
    /// Not serialized; it changes only through the liveNum property.
    /// </summary>
    long _liveNum;

    /// <summary>
    /// 兵士の出陣前のコスト
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    float _sortieNum;

    /// <summary>
    /// 兵士の出陣可能に必要なコスト
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    float _totalSpawnLimit;

    [SerializeField]
    Share.SORTIE_MODE _sortieMode;

    [SerializeField]
    bool _sortieRecoveryHasEffect;

    long _totalSortieNum;

    [SerializeField]
    [Range(0, 1)]
    float _totalSortieProgress;

    [SerializeField]
    bool _elementTypeDiagramHasEffect;

    [SerializeField]
    bool _searchButtonsVisibility;

    [SerializeField]
    bool _previewButtonsVisibility;

    [SerializeField]
    bool _itemGetWindowVisiblity;

    [SerializeField]
    bool _playerKingdomRankVisiblity;

    /// <summary>
    /// 国内ランキング
    /// </summary>
    [SerializeField]
    int _playerKingdomRank;

    [SerializeField]
    bool _playerRankingVisibility;
    [SerializeField]
    int _playerRanking;

    [SerializeField]
    bool _versusInfoVisibility;
    [SerializeField]
    string _versusName;

    /// <summary>
    /// 国内ランキング
    /// </summary>
    [SerializeField]
    int _versusKingdomRank;

    /// <summary>
    /// 国内ランキング
    /// </summary>
    [SerializeField]
    int _versusRanking;

    [SerializeField]
    bool _isTacticsIconA;
    [SerializeField]
    bool _isTacticsIconB;
    [SerializeField]
    bool _isTacticsIconC;
    [SerializeField]
    bool _isSkipWaitIcon;
    [SerializeField]
    bool _isPlayingAutoBattle;
    [SerializeField]
    bool _isBattleLastMap;
    [SerializeField]
    bool _isAlreadyUsePowerUp;
    [SerializeField]
    bool _isAlreadyUseSPCharge;

	[Obsolete("Don't use")]
	public string Title;
	
	[Obsolete("Don't use")]
	public string Body;

    /// <summary>
    /// Holds only the most recent charge popup. AddChargePopup removes it before creating the next
    /// one, so at most one is tracked at a time.
    /// </summary>
    GUI_BattleB_ChargePopup chargePopup;

    [SerializeField]
    bool _shieldVisibility;

    [SerializeField]
    bool _battleStartInfoLabelVisibility;

    [SerializeField]
    bool _battleStartCountDownLabelVisibility;

    [SerializeField]
    int _battleStartCountDownLabelValue;

    [SerializeField]
    bool _scoutToSwipeInfoLabelVisibility;
    [SerializeField]
    bool _swipeArrowVisibility;
    [SerializeField]
    bool _scoutCompleteButtonVisibility;

    [SerializeField]
    bool _timeupLoseInfoHasEffect;
    [SerializeField]
    int _timeupLoseCountValue;

    [SerializeField]
    bool _lostPopulationLoseInfoHasEffect;
    [SerializeField]
    int _lostPopulationLoseCountValue;

    /// <summary>
    /// Endpoints of the life gauge slide. TweenUpdateLifeGauge interpolates between them with the
    /// tween value.
    /// </summary>
    [SerializeField]
    Vector3 _lifeTransFrom;
    [SerializeField]
    Vector3 _lifeTransTo;
    /// <summary>
    /// iTween calls its update and complete handlers by method name, so the caller's callback is
    /// kept here for TweenCompleteLifeGauge to invoke. A second ShowLifeGauge call overwrites it.
    /// </summary>
    Action _tweenCompleteCallback;

    [SerializeField]
    bool _lifeGaugeRecoveryHasEffect;

    [SerializeField]
    INTERFACE_MODE _interfaceMode = INTERFACE_MODE.BATTLE;

    [SerializeField]
    bool _partyChangeButtonVisibility = false;

    /// <summary>
    /// Not serialized; isCahngingParty also changes the button look and the wait window when it
    /// sets this.
    /// </summary>
    bool _isCahngingParty = false;

    [SerializeField]
    int _nowPartyIndex = 0;

    [SerializeField]
    bool _previewMapInstance = false;

    /// <summary>
    /// Created lazily by the searchWaitWindow property and reused afterwards.
    /// </summary>
    GUI_TownB_SearchWaitWindow _searchWaitWindow;

    /// <summary>
    /// Handler lists executed from this class include eventAfterChangedParty, eventPauseButton,
    /// eventScoutComplete, eventQuestScoutComplete, eventTacticsChangeParty, the eventTactisIcon
    /// lists, eventEscapePvP and the animation-completion lists dispatched by OnCompleteAnimation.
    /// </summary>
    public List<EventDelegate> eventUserAction00;
    public List<EventDelegate> eventUserAction01;
    public List<EventDelegate> eventUserAction02;
    public List<EventDelegate> eventPauseButton;
    public List<EventDelegate> eventUserAction04;
    public List<EventDelegate> eventUserAction05;
    public List<EventDelegate> eventUserAction06;
    public List<EventDelegate> eventUserAction07;
    public List<EventDelegate> eventAfterChangedParty;
    public List<EventDelegate> eventUserAction09;
    public List<EventDelegate> eventBattleStartAnimation;
    public List<EventDelegate> eventNextBattle;
    public List<EventDelegate> eventBossBattle;
    public List<EventDelegate> eventFinalBattle;
    public List<EventDelegate> eventSkillCutIn;
    public List<EventDelegate> eventBattleResult;
    public List<EventDelegate> eventUserAction16;
    public List<EventDelegate> eventUserAction17;
    public List<EventDelegate> eventUserAction18;
    public List<EventDelegate> eventUserAction19;
    public List<EventDelegate> eventTacticsChangeParty;
    public List<EventDelegate> eventTactisIconTotal;
    public List<EventDelegate> eventTactisIconX;
    public List<EventDelegate> eventTactisIconY;
    public List<EventDelegate> eventTactisIconZ;
    public List<EventDelegate> eventUserAction25;
    public List<EventDelegate> eventUserAction26;
    public List<EventDelegate> eventUserAction27;
    public List<EventDelegate> eventScoutComplete;
    public List<EventDelegate> eventUserAction29;
    public List<EventDelegate> eventUserAction30;
    public List<EventDelegate> eventUserAction31;
    public List<EventDelegate> eventUserAction32;
    public List<EventDelegate> eventQuestScoutComplete;
    public List<EventDelegate> eventUserAction34;
    public List<EventDelegate> eventUserAction35;
    public List<EventDelegate> eventTactisIconC;
    public List<EventDelegate> eventEscapePvP;
    /// <summary>
    /// These lists get an empty instance at construction, so adding handlers to them never meets a
    /// null list.
    /// </summary>
    public List<EventDelegate> OnClickNextSearchButton = new List<EventDelegate>();
    public List<EventDelegate> OnClickMenuBackButton = new List<EventDelegate>();
    public List<EventDelegate> OnClickCouldNotUseScout = new List<EventDelegate>();
    public List<EventDelegate> OnClickCompareUnitButton = new List<EventDelegate>();
    public List<EventDelegate> onClickScoutFirstLine = new List<EventDelegate>();
    public List<EventDelegate> onClickScoutSecondLine = new List<EventDelegate>();
    public List<EventDelegate> onClickScoutLastLine = new List<EventDelegate>();
    public List<EventDelegate> onNextState = new List<EventDelegate>();
    public List<EventDelegate> AlertNExclusion_OK_Button = new List<EventDelegate>();
    public List<EventDelegate> FriendNConvertible_AcceptButton = new List<EventDelegate>();
    public List<EventDelegate> FriendNConvertible_RefuseButton = new List<EventDelegate>();

    /// <summary>
    /// 選択中のユニットスロット
    /// </summary>
    public int selectedUnitInformation = 0;

    public Transform goldGetIconTrans;
    public Transform itemGetIconTrans;

    /// <summary>
    /// NORMAL hides the gauge background and BOSS shows it.
    /// </summary>
    public enum LifeGaugeType {
        NORMAL,
        BOSS,
    }
	
	/// <summary>
	/// Chooses which panel group interfaceMode fades in; the other group fades out.
	/// </summary>
	public enum INTERFACE_MODE {
		BATTLE,
		RESULT,
	}

	/// <summary>
	/// OnCompleteAnimation maps each member to exactly one event list.
	/// </summary>
	public enum AnimationType {
		BATTLE_START,  
		SKILL_CUT_IN,  
		NEXT_BATTLE,  
		BOSS_BATTLE,
		WIN_LOSE,
        FINAL_BATTLE,
	}

    /// <summary>
    /// 味方兵士のセット情報を扱うデータ
    /// </summary>
    public class TroopsSetData
    {
        public int baseHP = 0;

        public Share.ELEMENT_TYPE elementType;

        public Share.ATTACK_ICON_TYPE attackType;

        /// <summary>
        /// SetTroopsData reads the slot image, element and attack icon from troopsData.TroopsParam.
        /// A null troopsData marks an empty slot.
        /// </summary>
        public Share.TroopsData troopsData;

        /// <summary>
        /// Copied into the slot's skillStatusIconType and defaults to NONE when not supplied.
        /// </summary>
        public Share.SKILL_STATUS_ICON_TYPE skillType;

        /// <summary>
        /// Only troopsData and skillType are set here; baseHP, elementType and attackType keep
        /// their default values.
        /// </summary>
        public TroopsSetData(Share.TroopsData troopsData, Share.SKILL_STATUS_ICON_TYPE skillType = Share.SKILL_STATUS_ICON_TYPE.NONE)
        {
            this.troopsData = troopsData;
            this.skillType = skillType;
        }
    }

    /// <summary>
    /// The setter re-runs ChangeLayoutMode on every assignment, even when the value is unchanged,
    /// so reassigning the same mode re-applies the whole layout.
    /// </summary>
    public LAYOUT_MODE layoutMode {
        get {
            return _layoutMode;
        }
        set {
            _layoutMode = value;
            this.ChangeLayoutMode();
        }
    }

    /// <summary>
    /// Reads the sortie bar width into GameScene.sortieGaugeWidth, subscribes to player updates and
    /// calls the handler once so the jewel label is filled at once. It then starts the two image
    /// loads and the troop icon atlas update as coroutines, which finish later.
    /// </summary>
    protected override void ChildAwake() {
        loadedTextures = new List<Texture2D>();
        GameScene.sortieGaugeWidth = _prefabSetting.sortieProgressBar.foregroundWidget.width;
        SharePlayerDB.instance.PlayerUpdateEvt += updatePlayerInfoUI;
        updatePlayerInfoUI();
        SetKingImage();
        SetFairyImage();

        // Both callbacks only write to the log, so an atlas update failure does not stop the
        // screen.
        StartCoroutine(GUI_AssetBundle.instance.UpdateTroopsIconAtlas(_prefabSetting.troopsIconAtlas, ()=>
        {
            Debug.Log("SuccessTroopsIconAtlas");
        }, (string error)=>
        {
            Debug.Log("ErrorTroopsIconAtlas:"+error);
        }, false));
    }

    /// <summary>
    /// Loads troop image 8002 as a color/alpha texture pair. On success both textures are recorded
    /// for Dispose and handed to the result screen; on failure the error text is only logged.
    /// </summary>
    public void SetFairyImage()
    {
        StartCoroutine(GUI_AssetBundle.instance.GetTroopsImg(8002, (color, alpha) =>
        {
            loadedTextures.Add(color);
            loadedTextures.Add(alpha);
            _prefabSetting.result.SetFairyImage(color, alpha);

        }, (a)=>
        {
            Debug.Log(a);
        }));
    }

    /// <summary>
    /// Destroys every tracked texture with allowDestroyingAssets set to true and then clears the
    /// list, so a second call destroys nothing. The final UnloadUnusedAssets call lets Unity
    /// release whatever no longer has a reference.
    /// </summary>
    public void Dispose()
    {
        foreach (var texture in this.loadedTextures)
        {
            DestroyImmediate(texture, true);
        }
        this.loadedTextures.Clear();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The "#,###0" pattern groups thousands and forces at least one digit: 1234567 becomes
    /// "1,234,567" and 0 becomes "0".
    /// </summary>
    void updatePlayerInfoUI() {
        playerData = SharePlayerDB.instance.GetPlayerData();
        _prefabSetting.playerJewelLabel.text = string.Format ("{0:#,###0}", playerData.jewel);
    }
    
    /// <summary>
    /// Each cost setter stores the value and writes "×" plus the number, so 30 shows as "×30". The
    /// getters return the stored field and never read the label.
    /// </summary>
    public int TotalTacticsCost {
        set {
            _totalTacticsCost = value;

            _prefabSetting.allTacticsCostLabel.text = "×" + value.ToString ();
        }
        get {
            return _totalTacticsCost;
        }
    }

    public int ScoutCost {
        set {
            _scoutCost = value;

            _prefabSetting.scoutCostLabel.text = "×" + value.ToString ();
        }
        get {
            return _scoutCost;
        }
    }

    public int PowerUpCost {
        set {
            _powerUpCost = value;

            _prefabSetting.powerUpCostLabel.text = "×" + value.ToString ();
        }
        get {
            return _powerUpCost;
        }
    }

    public int SpChargeCost {
        set {
            _spChargeCost = value;

            _prefabSetting.spChargeCostLabel.text = "×" + value.ToString ();
        }
        get {
            return _spChargeCost;
        }
    }
    /// <summary>
    /// Fills the unit slots from the given troops and returns the filled slots in troops order. The
    /// loop runs over unitSlots, not troops: a slot with no matching troop is deactivated and keeps
    /// its old data. Entries of troops beyond unitSlots.Length stay null in the returned array.
    /// troops[0].troopsData must be non-null, and with exactly six troops troops[5].troopsData must
    /// be non-null too, because their TroopsParam is read without a check. With five troops and six
    /// slots, slots 0 to 4 are filled, slot 5 is hidden and only the leader skill image loads.
    /// </summary>
    public GUI_BattleB_UnitSlot[] SetTroopsData(TroopsSetData[] troops, bool isResetTimer = true)
    {
        GUI_BattleB_UnitSlot[] returnSlots = new GUI_BattleB_UnitSlot[troops.Length];

        for (int i = 0; i < unitSlots.Length; i++)
        {
            bool isEnabled = i < troops.Length;
            if (i < troops.Length)
            {
                var troopsData = troops[i].troopsData;
                bool isNone = (troopsData == null);

                unitSlots[i].troopsData = troopsData;
                unitSlots[i].unitImage.spriteName = isNone ? "none" : GUI_SpriteName.instance.GetTroopsSlotImage(troopsData.TroopsParam.No);
                // An empty slot gets -1 cast to each enum, a value outside the named members that
                // the slot uses as its "none" value.
                unitSlots[i].elementType = (Share.ELEMENT_TYPE)(isNone ? -1 : (int)troopsData.TroopsParam.Element);
                unitSlots[i].attackIconType = (Share.ATTACK_ICON_TYPE)(isNone ? -1 : (int)troopsData.TroopsParam.AttackIcon);
                unitSlots[i].skillStatusIconType = (Share.SKILL_STATUS_ICON_TYPE)(isNone ? -1 : (int)troops[i].skillType);
                unitSlots[i].setActiveButtonIcon = !isNone;

                returnSlots [i] = unitSlots [i];
            }
            this.unitSlots[i].gameObject.SetActive(isEnabled);
        }

        // GUI_BattleB_PauseWindowに必殺技ユニットの画像を表示させる
        _prefabSetting.pauseWindow.SetSpecialAttack
        (
            this.unitSlots [0].troopsData,
            troops.Length == 6 ? this.unitSlots [5].troopsData : null,
            isResetTimer
        );

        int mainSkillIconTroops = -1;
        int friendSkillIconTroops = -1;
        mainSkillIconTroops = troops [0].troopsData.TroopsParam.No;
        if(troops.Length == 6){
            friendSkillIconTroops = troops [5].troopsData.TroopsParam.No;
        }

        SetTroopsSkillImages (mainSkillIconTroops, friendSkillIconTroops); // 挑戦パーティーのスキル画像と、補助パーティーのスキル画像をセットする

        // Assigning the property to itself re-runs its setter. This copies the newly set sprite of
        // the selected slot into sortieUnitImage and fires eventAfterChangedParty.
        this.sortieUnit = this.sortieUnit;
        return returnSlots;
    }

    /// <summary>
    /// Picks one of three cases. If friend is -1, only the leader image loads. If the ids differ,
    /// two loads run. If they are equal, for example main 101 and friend 101, one load runs and its
    /// textures go to both sprites.
    /// </summary>
    private void SetTroopsSkillImages(int main, int friend = -1){

        if(friend == -1 ){
            SetSkillImage (main, _prefabSetting.leaderSkillNormalImage);  
        }else if(main != friend){
            SetSkillImage (main, _prefabSetting.leaderSkillNormalImage);    
            SetSkillImage (friend, _prefabSetting.friendSkillNormalImage);    
        }else{
            SetSkillImage (main, _prefabSetting.leaderSkillNormalImage, true); 
        }
    }

    /// <summary>
    /// The textures arrive asynchronously through the coroutine. On success they are tracked for
    /// Dispose; on failure only an error is logged and the sprite keeps its current material.
    /// </summary>
    private void SetSkillImage(int troopsId, UISprite skillImage, bool isSamePartner = false){
        
        StartCoroutine (GUI_AssetBundle.instance.GetTroopsImg (troopsId, (color, alpha) => {
            loadedTextures.Add (color);
            loadedTextures.Add (alpha);
            SetSkillImageTextures (skillImage, color, alpha);
            if( isSamePartner ){
                SetSkillImageTextures (_prefabSetting.friendSkillNormalImage, color, alpha);
            }

        }, (error) => {
            Debug.LogError (error);
        }));
    }

    /// <summary>
    /// Gives the atlas a fresh copy of its material on each call, so the SetTexture calls change
    /// that copy and not the material the atlas had before. Color and alpha come as separate
    /// textures and go into "_MainTex" and "_AlphaTex".
    /// </summary>
    void SetSkillImageTextures(UISprite skillImg, Texture2D color, Texture2D alpha){
        skillImg.atlas.material = (UnityEngine.Material)Instantiate(skillImg.atlas.material);
        skillImg.material.SetTexture ("_MainTex", color);
        skillImg.material.SetTexture ("_AlphaTex", alpha);
    }

    /// <summary>
    /// The material is copied before the load starts, so the callback writes the textures into that
    /// copy. The load is for troop image 8001 and follows the same tracking and error logging as
    /// the other image loads.
    /// </summary>
    void SetKingImage() {
        _prefabSetting.kingAtlas.material = new UnityEngine.Material(_prefabSetting.kingAtlas.material);
        StartCoroutine (GUI_AssetBundle.instance.GetTroopsImg (8001, (color, alpha) => {
            loadedTextures.Add (color);
            loadedTextures.Add (alpha);
            _prefabSetting.kingAtlas.material.SetTexture ("_MainTex", color);
            _prefabSetting.kingAtlas.material.SetTexture ("_AlphaTex", alpha);
        }, (error) => {
            Debug.LogError (error);
        }));
    }
    
    /// <summary>
    /// The value indexes unitSlots directly and must lie within the array. The setter copies that
    /// slot's sprite to sortieUnitImage, enables the slot's button and fires eventAfterChangedParty
    /// on every assignment, including repeats of the same index.
    /// </summary>
    public int sortieUnit {
        set {
            _sortieUnit = value;
			
			_prefabSetting.sortieUnitImage.spriteName = unitSlots[value].unitImage.spriteName;
            unitSlots[value].isUIButtonActive = true;

            EventDelegate.Execute(eventAfterChangedParty);
        }
        get {
            return _sortieUnit;
        }
    }

    /// <summary>
    /// Keeps the value in _sortieProgress and moves lifeProgressBar; it never touches the sortie
    /// bar.
    /// </summary>
    public float lifeProgress {
        get {
            return _sortieProgress;
        }
        set {
            _sortieProgress = value;
            _prefabSetting.lifeProgressBar.value = value;
        }
    }

    /// <summary>
    /// A switch shows or hides the boss background; any value other than the two members leaves it
    /// as it was.
    /// </summary>
    public LifeGaugeType lifeGaugeType {
        set {
            _lifeGaugeType = value;
            switch (value) {
                case LifeGaugeType.NORMAL:
                        _prefabSetting.lifeGaugeBackground.gameObject.SetActive (false);
                    break;

                case LifeGaugeType.BOSS:
                        _prefabSetting.lifeGaugeBackground.gameObject.SetActive (true);
                    break;
            }
        }

        get {
            return _lifeGaugeType;
        }
    }

    public string lifeGaugeUnitName {
        set {
            _lifeGaugeUnitName = value;
            _prefabSetting.lifeGaugeName.text = value;
        }
        get {
            return _lifeGaugeUnitName;
        }
    }
	
	/// <summary>
	/// The sprite name comes from GUI_SpriteName.GetElementType for the stored element.
	/// </summary>
	public Share.ELEMENT_TYPE lifeGaugeElementType {
        set {
            _lifeGaugeElementType = value;
			_prefabSetting.lifeGaugeElementType.spriteName = GUI_SpriteName.instance.GetElementType(value);
        }
        get {
            return _lifeGaugeElementType;
        }
    }

    public int getGold {
        set {
            _getGold = value;
            _prefabSetting.getGoldLengthLabel.text = string.Format ("{0:#,###0}", value);
        }
        get {
            return _getGold;
        }
    }

    public int getItem {
        set {
            _getItem = value;
            _prefabSetting.getItemLengthLabel.text = string.Format ("{0:#,###0}", value);
        }
        get {
            return _getItem;
        }
    }

    /// <summary>
    /// Displayed with two decimals: 12.5 shows as "12.50" and 3 as "3.00".
    /// </summary>
    public float battleTimeLimit {
        set {
            _battleTimeLimit = value;
            _prefabSetting.battleTimeLimitLabel.text = value.ToString ("F2");
        }
        get {
            return _battleTimeLimit;
        }
    }

	/// <summary>
	/// Has no backing field; it reads and writes the label color directly.
	/// </summary>
	public Color battleTimeLimitColor {
        set {
			_prefabSetting.battleTimeLimitLabel.color = value;
        }
        get {
			return _prefabSetting.battleTimeLimitLabel.color;
        }
    }
	
    /// <summary>
    /// AssumeNaturalSize resizes the label widget to its new text, so the widget matches the number
    /// of digits.
    /// </summary>
    public int comboCount {
        set {
            _comboCount = value;
            _prefabSetting.comboCountLabel.text = value.ToString ();
			_prefabSetting.comboCountLabel.AssumeNaturalSize ();
        }
        get {
            return _comboCount;
        }
    }

    /// <summary>
    /// Each color picks one font, one combo sprite from "Combo_01" to "Combo_05" and a star
    /// pattern. A value matching none of the five cases leaves font null, and that null is still
    /// assigned to bitmapFont after the switch.
    /// </summary>
    public Share.COMBO_COLOR comboColor {
        set {
            _comboColor = value;
            UIFont font = null;
            switch (value) {
                case Share.COMBO_COLOR.BLUE:
                    font = _prefabSetting.comboColorFonts [0];
                    _prefabSetting.comboSprite.spriteName = "Combo_01";
                    ChangeComboStar (value);
                    break;

                case Share.COMBO_COLOR.GREEN:
                    font = _prefabSetting.comboColorFonts [1];
                    _prefabSetting.comboSprite.spriteName = "Combo_02";
                    ChangeComboStar (value);
                    break;

                case Share.COMBO_COLOR.YELLOW:
                    font = _prefabSetting.comboColorFonts [2];
                    _prefabSetting.comboSprite.spriteName = "Combo_03";
                    ChangeComboStar (value);
                    break;
                   
                case Share.COMBO_COLOR.ORANGE:
                    font = _prefabSetting.comboColorFonts [3];
                    _prefabSetting.comboSprite.spriteName = "Combo_04";
                    ChangeComboStar (value);
                    break;

                case Share.COMBO_COLOR.RED:
                    font = _prefabSetting.comboColorFonts [4];
                    _prefabSetting.comboSprite.spriteName = "Combo_05";
                    ChangeComboStar (value);
                    break;
            }
            _prefabSetting.comboCountLabel.bitmapFont = font;
        }
        get {
            return _comboColor;
        }
    }

    /// <summary>
    /// TweenAlpha.Begin() 用た程度です
    /// </summary>
    public float comboProgress {
        // Fades the count label and the combo sprite together; the star sprites are not faded by
        // this value.
        set {
            _comboProgress = value;
            _prefabSetting.comboCountLabel.alpha = value;
            _prefabSetting.comboSprite.alpha = value;
        }
        get {
            return _comboProgress;
        }
    }

    /// <summary>
    /// The pattern grows with the color: BLUE sets all stars to "Combo_06", GREEN marks the first
    /// star, YELLOW the first two, ORANGE the first three, and RED sets every star to "Combo_10".
    /// Only BLUE and RED loop over the whole array; the other cases set indexes 0 to 3 and leave
    /// any further stars unchanged.
    /// </summary>
    private void ChangeComboStar(Share.COMBO_COLOR color)
    {
        UISprite[] stars = _prefabSetting.comboStars;

        switch (color)
        {
            case Share.COMBO_COLOR.BLUE:
                foreach (UISprite star in stars){star.spriteName = "Combo_06";}
                // Returning here has the same effect as break, because nothing follows the switch.
                return;

            case Share.COMBO_COLOR.GREEN:
                stars[0].spriteName = "Combo_07";
                stars[1].spriteName = "Combo_06";
                stars[2].spriteName = "Combo_06";
                stars[3].spriteName = "Combo_06";
                break;

            case Share.COMBO_COLOR.YELLOW:
                stars[0].spriteName = "Combo_08";
                stars[1].spriteName = "Combo_08";
                stars[2].spriteName = "Combo_06";
                stars[3].spriteName = "Combo_06";
                break;
                   
            case Share.COMBO_COLOR.ORANGE:
                stars[0].spriteName = "Combo_09";
                stars[1].spriteName = "Combo_09";
                stars[2].spriteName = "Combo_09";
                stars[3].spriteName = "Combo_06";
                break;

            case Share.COMBO_COLOR.RED:
                foreach (UISprite star in stars){star.spriteName = "Combo_10";}
                break;
        }
    }

    public long liveNum {
        set {
            _liveNum = value;
            // A long value uses the same grouping, for example 10000 shows as "10,000".
            _prefabSetting.populationLengthLabel.text = string.Format ("{0:#,###0}", value);
        }
        get {
            return _liveNum;
        }
    }

    /// <summary>
    /// Stores the pre-sortie value in _sortieNum, moves the sortie bar and then recolors it through
    /// CheckSortiePossible.
    /// </summary>
    public float sortieProgress {
        get {
            return _sortieNum;
        }
        set {
            _sortieNum = value;
            _prefabSetting.sortieProgressBar.value = value;

            CheckSortiePossible ();
        }
    }

    /// <summary>
    /// Moves the split marker on the sortie bar and recolors the bar, since the threshold it is
    /// compared against has changed.
    /// </summary>
    public float totalSpawnLimit {
        get {
            return _totalSpawnLimit;
        }
        set {
            _totalSpawnLimit = value;
            _prefabSetting.sortieSplit.SetSplit (value);

            CheckSortiePossible ();
        }
    }

    /// <summary>
    /// NORMAL tints every slot's activeEffect white; ALERT and LIMIT both tint it red.
    /// CheckSortiePossible runs before the tint loop because LIMIT also turns the bar red.
    /// </summary>
    public Share.SORTIE_MODE sortieMode {
        set {
            _sortieMode = value;
            Color color = Color.white;
            switch (value) {
                case Share.SORTIE_MODE.NORMAL:
                    color = Color.white;
                    break;

                case Share.SORTIE_MODE.ALERT:
                    color = Color.red;
                    break;

                case Share.SORTIE_MODE.LIMIT:
                    color = Color.red;
                    break;
            }

            CheckSortiePossible ();

            foreach(GUI_BattleB_UnitSlot slot in unitSlots) {
                slot.activeEffect.color = color;
            }
        }
        get {
            return _sortieMode;
        }
    }

    /// <summary>
    /// The bar turns cyan only when the current value has reached the spawn limit and the mode is
    /// not LIMIT. With 0.6 against 0.5 it is cyan in NORMAL or ALERT and red in LIMIT; with 0.4
    /// against 0.5 it is red in any mode. All three of its callers re-run it, so the color always
    /// reflects the latest of the three values.
    /// </summary>
    void CheckSortiePossible() {
        _prefabSetting.sortieProgressBar.foregroundWidget.color = _sortieNum >= _totalSpawnLimit && _sortieMode != Share.SORTIE_MODE.LIMIT 
            ? Color.cyan 
            : Color.red;
    }

    public bool sortieRecoveryHasEffect {
        set {
            _sortieRecoveryHasEffect = value;
            _prefabSetting.sortieRecoveryEffect.gameObject.SetActive(value);
        }
        get {
            return _sortieRecoveryHasEffect;
        }
    }

    public long totalSortieNum {
        set {
            _totalSortieNum = value;
            _prefabSetting.totalSortieLengthLabel.text = string.Format ("{0:#,###0}", value);
        }
        get {
            return _totalSortieNum;
        }
    }

    public float totalSortieProgress {
        get {
            return _totalSortieProgress;
        }
        set {
            _totalSortieProgress = value;
            // Unlike sortieProgress, this bar gets no color check.
            _prefabSetting.totalSortieProgressBar.value = value;
        }
    }
	
	/// <summary>
	/// This and the visibility properties below store the flag and call SetActive. The getters
	/// return the stored flag, not the object's activeSelf, so they do not reflect activation
	/// changed by other code.
	/// </summary>
	public bool elementTypeDiagramHasEffect {
		get {
            return _elementTypeDiagramHasEffect;
        }
        set {
            _elementTypeDiagramHasEffect = value;
            this._prefabSetting.elementTypeDiagram.SetActive(value);
        }
	}

	public bool searchButtonsVisibility {
		get {
            return _searchButtonsVisibility;
        }
        set {
            _searchButtonsVisibility = value;
            _prefabSetting.searchButtons.gameObject.SetActive(value);
        }
	}

    public bool previewButtonsVisibility {
        get {
            return _previewButtonsVisibility;
        }
        set {
            _previewButtonsVisibility = value;
            _prefabSetting.previewButtons.SetActive(value);
        }
    }

	public bool itemGetWindowVisiblity {
		get {
            return _itemGetWindowVisiblity;
        }
        set {
            _itemGetWindowVisiblity = value;
            this._prefabSetting.itemGetWindow.SetActive(value);
        }
	}

	public bool playerKingdomRankVisiblity {
		get {
            return _playerKingdomRankVisiblity;
        }
        set {
            _playerKingdomRankVisiblity = value;
            this._prefabSetting.playerKingdomRank.SetActive(value);
        }
	}

    /// <summary>
    /// Shown as a plain number without grouping or suffix.
    /// </summary>
    public int playerKingdomRank {
        set {
            _playerKingdomRank = value;
            _prefabSetting.playerKingdomRankLabel.text = value.ToString();
        }
        get {
            return _playerKingdomRank;
        }
    }

    public bool playerRankingVisibility {
        set {
            _playerRankingVisibility = value;
            _prefabSetting.playerRanking.SetActive(value);
        }
        get {
            return _playerRankingVisibility;
        }
    }

    public int playerRanking {
        set {
            _playerRanking = value;
            // A negative ranking shows "--位"; otherwise 12345 shows as "12,345位".
            _prefabSetting.playerRankingLabel.text = value < 0 ? "--位" : string.Format("{0:#,###0}", value)+"位";
        }
        get {
            return _playerRanking;
        }
    }

    public bool versusInfoVisibility {
        set {
            _versusInfoVisibility = value;
            _prefabSetting.versusInfo.SetActive(value);
        }
        get {
            return _versusInfoVisibility;
        }
    }

    public string versusName {
        set {
            _versusName = value;
            _prefabSetting.versusName.text = value;
        }
        get {
            return _versusName;
        }
    }

    public int versusKingdomRank {
        set {
            _versusKingdomRank = value;
            _prefabSetting.versusKingdomRank.text = value.ToString();
        }
        get {
            return _versusKingdomRank;
        }
    }

    public int versusRanking {
        set {
            _versusRanking = value;
            // Uses the same rule as playerRanking: negative values show "--位", and others are
            // grouped and followed by "位".
            _prefabSetting.versusRankingLabel.text = value < 0 ? "--位" : string.Format("{0:#,###0}", value)+"位";
        }
        get {
            return _versusRanking;
        }
    }

    /// <summary>
    /// Clears the completion flag, shows the cut-in background and sets the name, then branches on
    /// the slot index. Only 0 (leader) and 5 (friend) start the slot effect. After that effect the
    /// matching cut-in clip plays, and only when the clip finishes is the flag set to true and the
    /// background hidden. For any other index only the steps before the switch run.
    /// </summary>
    public void StartSkillAnimation(int skillAnimationType, string skillName) {

        isSkillAnimationComplete = false;
        
        _prefabSetting.skillAnimBackgroundSprite.gameObject.SetActive (true);
        _prefabSetting.skillNameLabel.text = skillName;
        switch (skillAnimationType) {
            case 0:
                // The background color comes from the casting slot's element, converted to int and
                // used as an index into skillBackgroundColor.
                _prefabSetting.skillBackgroundColorSprite.color = _prefabSetting.skillBackgroundColor [(int)unitSlots [0].elementType];
                unitSlots [0].StartSkillUsingEffect (() => {
                    _prefabSetting.skillCutInAnimation.Play ("SkillCutIn_Player", () => {
                        isSkillAnimationComplete = true;
                        _prefabSetting.skillAnimBackgroundSprite.gameObject.SetActive(false);
                    });
                });
                break;

            case 5:
                _prefabSetting.skillBackgroundColorSprite.color = _prefabSetting.skillBackgroundColor [(int)unitSlots [5].elementType];
                unitSlots [5].StartSkillUsingEffect (() => {
                    _prefabSetting.skillCutInAnimation.Play ("SkillCutIn_Friend", () => {
                        isSkillAnimationComplete = true;
                        _prefabSetting.skillAnimBackgroundSprite.gameObject.SetActive(false);
                    });
                });
                break;
        }
    }

    public bool isTacticsIconA
    {
        get
        {
            return _isTacticsIconA;
        }

        // This setter and the similar ones below store the flag and then call CheckButtons, so the
        // search buttons are re-evaluated at once. Setting several flags runs CheckButtons once
        // per assignment.
        set
        {
            _isTacticsIconA = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    public bool isTacticsIconB
    {
        get
        {
            return _isTacticsIconB;
        }

        set
        {
            _isTacticsIconB = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    public bool isTacticsIconC
    {
        get
        {
            return _isTacticsIconC;
        }

        set
        {
            _isTacticsIconC = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    /// <summary>
    /// オートバトル中か (対戦相手の再検索と撤退はできない)
    /// </summary>
    public bool isPlayingAutoBattle
    {
        get
        {
            return _isPlayingAutoBattle;
        }

        set
        {
            _isPlayingAutoBattle = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    /// <summary>
    /// 最後のマップか (偵察、再検索と撤退はできない)
    /// </summary>
    public bool isBattleLastMap
    {
        get
        {
            return _isBattleLastMap;
        }

        set
        {
            _isBattleLastMap = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    /// <summary>
    /// 自軍強化を使用済みか
    /// </summary>
    public bool isAlreadyUsePowerUp
    {
        get
        {
            return _isAlreadyUsePowerUp;
        }

        set
        {
            _isAlreadyUsePowerUp = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    /// <summary>
    /// SPチャージを使用済みか
    /// </summary>
    public bool isAlreadyUseSPCharge
    {
        get
        {
            return _isAlreadyUseSPCharge;
        }

        set
        {
            _isAlreadyUseSPCharge = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    /// <summary>
    /// メニューのボタンを押せるか (押せない間は戦場へのタッチも受け付けない)
    /// </summary>
    public bool mbMenuButtonEnable
    {
        // Has no backing field; the pause button's own isEnabled is the state.
        get { return _prefabSetting.pauseButton.isEnabled; }
        set { _prefabSetting.pauseButton.isEnabled = value; }
    }

    /// <summary>
    /// 戦術の確認ウィンドウを表示しているか
    /// </summary>
    public bool mbShowTacticsWindow
    {
        // The getter checks only the confirm window, while the setter shows or hides both the
        // confirm and the tips windows.
        get { return _prefabSetting.tacticsConfirmWindow.gameObject.activeSelf; }
        set {
            _prefabSetting.tacticsConfirmWindow.gameObject.SetActive(value);
            _prefabSetting.tacticsTipsConfirmWindow.gameObject.SetActive(value);
        }
    }

    public bool isSkipWaitIcon
    {
        get
        {
            return _isSkipWaitIcon;
        }

        set
        {
            _isSkipWaitIcon = value;
            _prefabSetting.searchButtons.CheckButtons();
        }
    }

    /// <summary>
    /// Uses the same completion protocol as StartSkillAnimation, but no slot effect runs first. The
    /// background is always gray and the clip is "SkillCutIn_King".
    /// </summary>
    public void StartTacticsAnimation (string tacticsName)
	{

        isSkillAnimationComplete = false;
		
		_prefabSetting.skillAnimBackgroundSprite.gameObject.SetActive (true);
		_prefabSetting.skillNameLabel.text = tacticsName;
        _prefabSetting.skillBackgroundColorSprite.color = Color.gray;
        _prefabSetting.skillCutInAnimation.Play ("SkillCutIn_King", ()=>{
            isSkillAnimationComplete = true;
            _prefabSetting.skillAnimBackgroundSprite.gameObject.SetActive(false);
        });
    }
	
	/// <summary>
	/// Both accessors pick the preview pause window in the three PREVIEW modes and the regular one
	/// otherwise. Opening the regular window also closes the escape window; in PREVIEW modes the
	/// escape window is left as it is.
	/// </summary>
	public bool isPauseWindowVisible {
		get {
			if (layoutMode == LAYOUT_MODE.PREVIEW_READY || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT || layoutMode == LAYOUT_MODE.PREVIEW_BATTLE) {
				return _prefabSetting.previewPauseWindow.gameObject.activeSelf;
			}
			return _prefabSetting.pauseWindow.gameObject.activeSelf;
		}

        set {
			if (layoutMode == LAYOUT_MODE.PREVIEW_READY || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT || layoutMode == LAYOUT_MODE.PREVIEW_BATTLE) {
				_prefabSetting.previewPauseWindow.gameObject.SetActive (value);
			}else {
				_prefabSetting.pauseWindow.gameObject.SetActive (value);
				if (value && isEscapeWindowVisible) {isEscapeWindowVisible = false;} // ポーズ画面が開くなら強制終了
			}
        }
    }

    /// <summary>
    /// 強制終了用ウィンドウが表示されているか
    /// </summary>
    public bool isEscapeWindowVisible {
        // These window properties read and write the window object's activeSelf directly and keep
        // no separate flag.
        get {
            return _prefabSetting.escapeWindow.gameObject.activeSelf;
        }
        set {
            _prefabSetting.escapeWindow.gameObject.SetActive (value);
        }
    }

    public bool isContinueWindowVisible {
        get {
            return _prefabSetting.continueWindow.gameObject.activeSelf;
        }
        set {
            _prefabSetting.continueWindow.gameObject.SetActive (value);
        }
    }

    public bool isGiveupWindowVisible {
        get {
            return _prefabSetting.giveupWindow.gameObject.activeSelf;
        }
        set {
            _prefabSetting.giveupWindow.gameObject.SetActive (value);
        }
    }

    /// <summary>
    /// Convenience overload that forwards with a white label color.
    /// </summary>
    public GameObject AddDamagePop(int damage, Vector3 attackPos, float param = 1.0f) {
        return AddDamagePop(damage, attackPos, param, Color.white);
    }

    /// <summary>
    /// Projects the world point to UI coordinates, takes a pooled instance, places and scales it
    /// (param 1.5 gives 1.5 times size) and stores the world point. The instance is added to
    /// damagePops so UpdateDamagePop can keep it over that point.
    /// </summary>
    public GameObject AddDamagePop(int damage, Vector3 attackPos, float param, Color color)
    {
        Vector3 pos = this.GetScreenPosition(attackPos);

        GameObject obj = _prefabSetting.damagePopPool.GetInstance (true);
        Transform trans = obj.transform;
        trans.localPosition = pos;
        trans.localScale = Vector3.one * param;
        GUI_BattleB_DamagePop dmgEffect = obj.GetComponent<GUI_BattleB_DamagePop>();
        dmgEffect.from = attackPos;
		dmgEffect.damage = damage;
		dmgEffect.label.color = color;

        damagePops.Add(dmgEffect);
        return obj;
    }

    /// <summary>
    /// ダメージエフェクトを更新する
    /// </summary>
    public void UpdateDamagePop()
    {
        // Walks the list backwards so RemoveAt does not skip the next entry. An entry that
        // compares equal to null (a destroyed Unity object) is dropped. Live entries are projected
        // again from their stored world point, and the result is written to followTrans, not to
        // the pooled object's own transform.
        for (int i = this.damagePops.Count -1 ;  i >= 0;  i--)
        {
            GUI_BattleB_DamagePop dmgEffect = this.damagePops [i];
            if(dmgEffect != null)
            {
                Vector3 temp = Camera.main.WorldToScreenPoint(dmgEffect.from);
                // Performs the same pixel-to-UI scaling as GetScreenPosition, written inline.
                temp.x *= coefficient;
                temp.y *= coefficient;
                dmgEffect.followTrans.localPosition = temp;
            }else{
                this.damagePops.RemoveAt (i);
            }
        }
    }

    List<GUI_BattleB_DamagePop> damagePops = new List<GUI_BattleB_DamagePop>();


    /// <summary>
    /// A parameter declared as new Color() defaults to (0,0,0,0), which equals Color.clear, so
    /// leaving out the color gives a white bar. An explicit Color.clear is turned into white as
    /// well.
    /// </summary>
    public GUI_BattleB_HPGauge AddHPGauge(float hpPercent = 1.0f, Vector3 attackPos = new Vector3(), Share.ELEMENT_TYPE elementType = Share.ELEMENT_TYPE.NONE, Color forgroundColor = new Color()) {

        if (forgroundColor == Color.clear)
        {
            forgroundColor = Color.white;
        }

        GameObject obj = _prefabSetting.hpGaugePool.GetInstance (true);
        GUI_BattleB_HPGauge gauge = obj.GetComponent<GUI_BattleB_HPGauge>();

        gauge.attributeTypeImage.spriteName = GUI_SpriteName.instance.GetElementType(elementType);
        gauge.hpBarColor = forgroundColor;
        gauge.lifeValue = hpPercent;
        gauge.fromPosition = attackPos;
        return gauge;
    }

    /// <summary>
    /// Same as AddHPGauge, but the icon is always the "Crown_01" sprite instead of an element icon.
    /// </summary>
    public GUI_BattleB_HPGauge AddHPGaugeKing(float hpPercent = 1.0f, Vector3 attackPos = new Vector3(), Color forgroundColor = new Color()) {
        if (forgroundColor == Color.clear)
        {
            forgroundColor = Color.white;
        }
        GameObject obj = _prefabSetting.hpGaugePool.GetInstance (true);
        GUI_BattleB_HPGauge gauge = obj.GetComponent<GUI_BattleB_HPGauge>();
        gauge.attributeTypeImage.spriteName = "Crown_01";
        gauge.hpBarColor = forgroundColor;
        gauge.lifeValue = hpPercent;
        gauge.fromPosition = attackPos;
        return gauge;

    }

    /// <summary>
    /// Only stores the new world position on the gauge; this class does not project it to the
    /// screen here.
    /// </summary>
    public void UpdateHPGauge(GUI_BattleB_HPGauge gauge, Vector3 attackPos) {

        gauge.fromPosition = attackPos;
    }

    /// <summary>
    /// Toggles the pool root, so all gauges hide or show together. ChangeLayoutMode also writes
    /// this object's active state.
    /// </summary>
    public bool isHPGaugeVisible
    {
        get
        {
            return _prefabSetting.hpGaugePool.gameObject.activeSelf;
        }
        set
        {
            _prefabSetting.hpGaugePool.gameObject.SetActive (value);
        }
    }

    /// <summary>
    /// The offset is added after projection, so it is in UI units. For example, a point projecting
    /// to (540, 960) pixels with coefficient 1280/1920 gives (360, 640); an offset of (0, 40) then
    /// gives (360, 680). The offset is stored on the icon so UpdateBulletIcon can apply it again.
    /// </summary>
    public GUI_BattleB_BulletIcon AddBulletIcon (Vector3 fromPos, Vector2 offset=new Vector2(), int bulletNum = 10) {

        Vector3 pos = this.GetScreenPosition (fromPos);
        Vector3 pos2 = offset;
        pos += pos2;

        GameObject obj = _prefabSetting.bulletIconPool.GetInstance (true);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = pos;
        GUI_BattleB_BulletIcon icon = obj.GetComponent<GUI_BattleB_BulletIcon> ();

        icon.bulletNum = bulletNum;
        icon.positionOffcet = (Vector3)offset;
        return icon;
    }

    /// <summary>
    /// Re-projects the world point and adds the stored offset on each call, so the icon follows a
    /// moving source.
    /// </summary>
    public void UpdateBulletIcon(GUI_BattleB_BulletIcon icon, Vector3 fromPos) {
		
        Vector3 pos = this.GetScreenPosition (fromPos);
        Vector3 pos2 = icon.positionOffcet;
        pos += pos2;

        icon.transform.localPosition = pos;
    }

    /// <summary>
    /// Removes the previous popup first, so only one charge popup is ever tracked; the new one gets
    /// its sprite from the charge type, is placed at the projected position and starts playing.
    /// </summary>
    public GameObject AddChargePopup(Share.CHARGE_STATUS_ICON_TYPE chargeIconType, Vector3 position) {

        if (chargePopup != null) {
            chargePopup.Remove ();
        }
        GameObject obj = _prefabSetting.chargePopupPool.GetInstance (true);
        chargePopup = obj.GetComponent<GUI_BattleB_ChargePopup>();
        chargePopup.sprite.spriteName = GUI_SpriteName.instance.GetChargeStatusIconType (chargeIconType);
        chargePopup.emitPosition = GetScreenPosition (position);
        chargePopup.Play ();
        return obj;
    }

    /// <summary>
    /// The optional callback is passed unchanged to the drop item's Play together with the
    /// projected start position.
    /// </summary>
    public GUI_BattleB_DropItem AddDropItemPopup(Share.DROP_ITEM itemType, Vector3 fromPos, Action callback = null) {

        GameObject obj = _prefabSetting.dropItemPool.GetInstance (true);
        GUI_BattleB_DropItem instance = obj.GetComponent<GUI_BattleB_DropItem>();

        Vector3 screenPos = this.GetScreenPosition (fromPos);
        instance.Play (itemType, screenPos, callback);

        return instance;
    }

    /// <summary>
    /// Projection is not done here; the view receives the raw world position in fromPosition.
    /// </summary>
    public GUI_BattleB_ScoutParamView AddScoutParamView(Share.RARITY rarity, int value, Vector3 fromPosition) {

        GameObject obj = _prefabSetting.scoutParamViewPool.GetInstance (true);
        GUI_BattleB_ScoutParamView instance = obj.GetComponent<GUI_BattleB_ScoutParamView>();

        instance.RaritySpriteRate = rarity;
        instance.ZoumeiCaptionText = value;
        instance.fromPosition = fromPosition;
        return instance;
    }

    public bool isShieldVisible
    {
        set
        {
            _shieldVisibility = value;
            _prefabSetting.shieldSprite.gameObject.SetActive(value);
        }
        get
        {
            return _shieldVisibility;
        }
    }

    public bool isBattleStartInfoLabelVisible
    {
        set
        {
            _battleStartInfoLabelVisibility = value;
            _prefabSetting.battleStartInfoLabel.gameObject.SetActive(value);
        }
        get
        {
            return _battleStartInfoLabelVisibility;
        }
    }

    public bool isBattleStartCountDownLabelVisible{
        set{
            _battleStartCountDownLabelVisibility = value;
            _prefabSetting.battleStartCountDownLabel.gameObject.SetActive (value);
        }
        get{
            return _battleStartCountDownLabelVisibility;
        }
    }

    /// <summary>
    /// Write-only. The number is wrapped in an NGUI color tag: below 10 it is "FF0000", otherwise
    /// "FFFF00", and "[-]" ends the tag. So 9 is shown in the first color and 15 in the second.
    /// </summary>
    public int battleStartCountDownLabelValue{
        set{
            string color = value < 10 ? "FF0000" : "FFFF00";
            _battleStartCountDownLabelValue = value;
            _prefabSetting.battleStartCountDownLabel.text = "バトル開始まで[" + color + "]残り" + value.ToString() + "秒[-]";
        }
    }

    public bool isScoutToSwipeInfoLabelVisible
    {
        set
        {
            _scoutToSwipeInfoLabelVisibility = value;
            _prefabSetting.scoutToSwipeInfoLabel.gameObject.SetActive(value);
        }
        get
        {
            return _scoutToSwipeInfoLabelVisibility;
        }
    }

    public bool swipeArrowVisibility {
        get{
            return _swipeArrowVisibility;
        }
        set{
            _swipeArrowVisibility = value;
			_prefabSetting.swipeArrowInstance.SetActive (value);
        }
    }

    public bool scoutCompleteButtonVisibility {
        get{
            return _scoutCompleteButtonVisibility;
        }
        set{
            _scoutCompleteButtonVisibility = value;
            _prefabSetting.scoutCompleteButton.gameObject.SetActive (value);
        }
    }

    public bool timeupLoseInfoHasEffect {
        get{
            return _timeupLoseInfoHasEffect;
        }
        set {
            _timeupLoseInfoHasEffect = value;
            _prefabSetting.timeupLoseInfoInstance.SetActive (value);
        }
    }

    public int timeupLoseCountValue {
        set{
            _timeupLoseCountValue = value;
            _prefabSetting.timeupLoseCountLabel.text = value.ToString();
        }
        get {
            return _timeupLoseCountValue;
        }
    }

    public bool lostPopulationLoseInfoHasEffect {
        get{
            return _lostPopulationLoseInfoHasEffect;
        }
        set {
            _lostPopulationLoseInfoHasEffect = value;
            _prefabSetting.lostPopulationLoseInfoInstance.SetActive (value);
        }
    }

    public int lostPopulationLoseCountValue {
        set{
            _lostPopulationLoseCountValue = value;
            _prefabSetting.lostPopulationLoseCountLabel.text = value.ToString();
        }
        get {
            return _lostPopulationLoseCountValue;
        }
    }

    /// <summary>
    /// These starters play their named clip with a null callback.
    /// </summary>
    public void StartBattleStart() {
        _prefabSetting.battleStartAnimation.Play ("BattleStart_01", null);
    }

    /// <summary>
    /// The label shows the progress as "current/total", for example 2 and 5 give "2/5".
    /// </summary>
    public void StartNextBattle(int currentBattleCount, int totalBattleCount, string current = "") {
        _prefabSetting.nextBattleClearLabel.text = current;
        _prefabSetting.nextBattleLabel.text = currentBattleCount + "/" + totalBattleCount;
        _prefabSetting.nextBattleAnimation.Play ("NextBattle_01", null);
    }

    public void StartBossBattle() {
        _prefabSetting.bossBattleAnimation.Play ("BossBattle_01", null);
    }

    public void StartFinalBattle() {
        _prefabSetting.finalBattleAnimation.Play ("FinalBattle_01", null);
    }

    /// <summary>
    /// Obsolete overload that forwards with "0" for both target values.
    /// </summary>
    [Obsolete("Don't use.")]
    public void StartWinAnim(string winTime = "00:00:00", string populationLost = "0")
    {
        StartWinAnim(winTime, populationLost, "0", "0");
    }

    /// <summary>
    /// The four labels are filled before "Win_02" starts, so the values are already shown when the
    /// animation reveals them.
    /// </summary>
    public void StartWinAnim(string winTime, string populationLost, string targetWinTime, string targetPopulationLost) {
        SetWinLoseLabelData (winTime, populationLost, targetWinTime, targetPopulationLost);
        _prefabSetting.WinLoseAnimation.PlayToPause ("Win_02", 2f, null);
    }

    /// <summary>
    /// Win and lose share one animation object, so this and SkipLoseAnim make the same call.
    /// </summary>
    public void SkipWinAnim() {
		_prefabSetting.WinLoseAnimation.SkipAndPause();
    }

    [Obsolete("Don't use.")]
    public void StartLoseAnim(string winTime = "00:00:00", string populationLost = "0")
    {
		StartLoseAnim(winTime, populationLost, "0", "0");
    }

	public void StartLoseAnim(string winTime, string populationLost, string targetWinTime, string targetPopulationLost) {
		SetWinLoseLabelData (winTime, populationLost, targetWinTime, targetPopulationLost);
        _prefabSetting.WinLoseAnimation.PlayToPause ("Lose_02", 2f, null);
    }

    public void SkipLoseAnim() {
		_prefabSetting.WinLoseAnimation.SkipAndPause();
    }

	void SetWinLoseLabelData(string time, string lost, string targetTime, string targetLost)
	{
		_prefabSetting.clearTimeLabel.text = time;
		_prefabSetting.populationLostLabel.text = lost;
		_prefabSetting.targetClearTimeLabel.text = targetTime;
		_prefabSetting.targetPopulationLostLabel.text = targetLost;
	}

	public void HideWinAnim() {
		_prefabSetting.WinLoseAnimation.Hide();

	}

	public void HideLoseAnim() {
		_prefabSetting.WinLoseAnimation.Hide();
	}

    /// <summary>
    /// The tween value runs 1 to 0 when showing and 0 to 1 when hiding over 0.3 s with an ease-out
    /// cubic curve. Showing therefore ends at _lifeTransFrom and hiding ends at _lifeTransTo.
    /// callback must be non-null, because the completion handler invokes it without a check.
    /// </summary>
    public void ShowLifeGauge(bool isShow, Action callback) {

        _tweenCompleteCallback = callback;

        float time = 0.3f;
        float from = isShow ? 1f : 0f;
        float to = isShow ? 0f : 1f;
        iTween.ValueTo(this.gameObject, iTween.Hash("from", from,"to",to,
                                                    "time", time, 
                                                    "onupdate", "TweenUpdateLifeGauge", 
                                                    "easetype", iTween.EaseType.easeOutCubic, 
                                                    "onComplete", "TweenCompleteLifeGauge"));

    }

    void TweenUpdateLifeGauge(float param) {
        // The tween value is used as the Lerp fraction: 0.25 places the gauge a quarter of the way
        // from _lifeTransFrom toward _lifeTransTo.
        _prefabSetting.lifeTrans.localPosition = Vector3.Lerp (_lifeTransFrom, _lifeTransTo, Mathf.Abs(param));
    }

    void TweenCompleteLifeGauge() {
        this._tweenCompleteCallback ();
    }

    public bool lifeGaugeRecoveryHasEffect {
        set {
            _lifeGaugeRecoveryHasEffect = value;
            _prefabSetting.lifeGaugeRecoveryEffect.gameObject.SetActive (value);
        }
        get {
            return _lifeGaugeRecoveryHasEffect;
        }
    }

    public void OnClickPauseButton() {
        EventDelegate.Execute(eventPauseButton);
    }

    /// <summary>
    /// Only PvP_SCOUT fires eventScoutComplete; every other mode, PREVIEW_SCOUT included, fires
    /// eventQuestScoutComplete.
    /// </summary>
    public void OnClickScoutCompleteButton() {
        if (layoutMode == LAYOUT_MODE.PvP_SCOUT) {
			EventDelegate.Execute (eventScoutComplete);
		}else {
			EventDelegate.Execute (eventQuestScoutComplete);
		}
    }

    public void OnClickPartyChangeButton() {
        EventDelegate.Execute (eventTacticsChangeParty);
    }

    public INTERFACE_MODE interfaceMode {
        get {
            return _interfaceMode;
        }
        // Starts two fades at the same time: the battle panels toward the BATTLE state and the
        // result panel toward the RESULT state, so one group fades in while the other fades out.
        set {
            _interfaceMode = value;

            this.StartCoroutine(ChangePanelMode(_prefabSetting.battleInterfacePanels, value == INTERFACE_MODE.BATTLE));
            this.StartCoroutine(ChangePanelMode(new UIPanel[] { _prefabSetting.ResultModePanel }, value == INTERFACE_MODE.RESULT));
        }
    }

    /// <summary>
    /// When showing, the panels are activated first so the fade-in is visible. Alpha then changes
    /// linearly over 0.5 s using Time.deltaTime; with 0.1 s frames it goes 0, 0.2, 0.4, 0.6, 0.8.
    /// The final step snaps to exactly 1 or 0 and deactivates the panels when hiding. yield return
    /// 0 waits one frame per step.
    /// </summary>
    IEnumerator ChangePanelMode(UIPanel[] panels, bool isShowing) {
        if (isShowing)
        {
            Array.ForEach(panels, a => a.gameObject.SetActive(true));
        }

        float tweenTime = 0.5f;

        for (float time = 0; time < tweenTime; time += Time.deltaTime)
        {
            var progress = time / tweenTime;
            Array.ForEach(panels, (a) => {
                a.alpha = isShowing ? progress : (1f - progress);
            });

            yield return 0;
        }

        Array.ForEach(panels, (a) => {
			a.alpha = (isShowing ? 1 : 0);
            if (!isShowing) { a.gameObject.SetActive(false); }
        });
    }

    public void ShowResult(ShareBattleResult br, string[] paramList) {
        _prefabSetting.result.StartResult (br, paramList);
    }

    /// <summary>
    /// Both register variants use the same window and differ only in the type set before Show.
    /// </summary>
    public void ShowRegisterFriendWindow(Share.HelperTroopsData helperTroops, int totalFp) {
		_prefabSetting.registerFriendWindow.type = GUI_BattleB_RegisterFriendWindow.FRIEDN_POINT_WINDOW_TYPE.REGISTER;
        _prefabSetting.registerFriendWindow.Show (helperTroops, totalFp);
    }

    public void HideRegisterFriendWindow() {
        _prefabSetting.registerFriendWindow.Hide ();
    }

    public void ShowRegisteredFriendWindow(Share.HelperTroopsData helperTroops, int totalFp) {
		_prefabSetting.registerFriendWindow.type = GUI_BattleB_RegisterFriendWindow.FRIEDN_POINT_WINDOW_TYPE.REGISTERED;
		_prefabSetting.registerFriendWindow.Show (helperTroops, totalFp);
    }

    public void HideRegisteredFriendWindow() {
        _prefabSetting.registerFriendWindow.Hide ();
    }

    /// <summary>
    /// Wraps the message in an NGUI color tag closed by "[-]"; the title is passed without a tag.
    /// </summary>
    public void ShowAlertWindow(string title, string message, Action callback) {

        string color = "[50401F]";
        string bodyText = color + message + "[-]";

        _prefabSetting.alertWindow.Show (title, bodyText, callback);
    }

    public void HideAlertWindow() {
        _prefabSetting.alertWindow.Hide ();
    }

    public bool partyChangeWindowVisibility {
        get {
            return _partyChangeButtonVisibility;
        }

        set {
            _partyChangeButtonVisibility = value;
            _prefabSetting.partyChange.SetActive (value);
        }
    }

    public bool isCahngingParty {
        get {
            return _isCahngingParty;
        }
        set {
            _isCahngingParty = value;
            // While a change runs, the button turns gray, its label switches to the short text at
            // font size 32 and the wait window appears; clearing the flag restores the two-line
            // label at size 26.
            _prefabSetting.partyChangeButtonSprite.color = value ? Color.gray : Color.white;
			_prefabSetting.partyCahngeButtonLabel.text = value ? "切替中" : "パーティー\n切り替え";
			_prefabSetting.partyCahngeButtonLabel.fontSize = value ? 32 : 26;
            _prefabSetting.WaitPartyChangeWindow.SetActive(value);
        }
    }

    public int nowPartyIndex {
        get {
            return _nowPartyIndex;
        }
        set {
            _nowPartyIndex = value;
            // The index is printed as is, so 2 shows "パーティー2" with no offset added.
            _prefabSetting.partyNameLabel.text = "パーティー" + value;
        }
    }

    /// <summary>
    /// When confirmed, the optional callback runs first and then the event list for the tactics
    /// type: ALL, SCOUT, POWER_UP or SP_CHARGE. Any other type runs only the callback.
    /// </summary>
    public void ShowTacticsWindow(Share.TACTICS_TYPE type, Action callback = null) {
        Action beforeExecute = callback;
        Share.TACTICS_TYPE currentType = type;

        _prefabSetting.tacticsConfirmWindow.Show(currentType, ()=>
        {

            if(beforeExecute != null) { beforeExecute(); }

            switch (currentType)
            {
                case Share.TACTICS_TYPE.ALL:
                    EventDelegate.Execute(eventTactisIconTotal);
                    break;

                case Share.TACTICS_TYPE.SCOUT:
                    EventDelegate.Execute(eventTactisIconX);
                    break;

                case Share.TACTICS_TYPE.POWER_UP:
                    EventDelegate.Execute(eventTactisIconY);
                    break;

                case Share.TACTICS_TYPE.SP_CHARGE:
                    EventDelegate.Execute(eventTactisIconZ);
                    break;
            }
        }, null);
    }

    public bool previewMapInstance {
        get {
            return _previewMapInstance;
        }
        set {
            _previewMapInstance = value;
            _prefabSetting.scoutMapInstance.SetActive (value);
        }
    }

    /// <summary>
    /// The instance is taken from the preview unit slot pool and keeps the raw world position.
    /// </summary>
    public GUI_BattleB_PreviewProtectionInfo AddPreviewProtectionInfo(Share.TroopsData troops, int lv, Vector3 fromPosition) {
        GameObject obj = _prefabSetting.previewUnitSlotPool.GetInstance (true);
        GUI_BattleB_PreviewProtectionInfo instance = obj.GetComponent<GUI_BattleB_PreviewProtectionInfo>();

        instance.troops = troops;
        instance.lv = lv;
        instance.fromPosition = fromPosition;
        return instance;
    }

    /// <summary>
    /// Front troops go to PlayerUnitsDatas and back troops to EnemyUnitDatas.
    /// </summary>
    public GUI_BattleB_PreviewWallInfo AddPreviewWallInfo(Share.TroopsData[] frontTroopsList, Share.TroopsData[] backTroopsList, Vector3 fromPosition) {
        GameObject obj = _prefabSetting.previewWallInfoPool.GetInstance (true);
        GUI_BattleB_PreviewWallInfo instance = obj.GetComponent<GUI_BattleB_PreviewWallInfo>();

        instance.PlayerUnitsDatas = frontTroopsList;
        instance.EnemyUnitDatas = backTroopsList;
        instance.fromPosition = fromPosition;
        return instance;
    }

    /// <summary>
    /// Confirming fires eventTactisIconC; the second callback is the window's own Hide.
    /// </summary>
    public void ShowNextSearchWidnow()
    {
        GUI_BattleB_NextSearchWindow window = this._prefabSetting.nextSearchWindow;
        window.Show(()=>{
            EventDelegate.Execute(eventTactisIconC);
        }, window.Hide);
    }
    public void HideNextSearchWidnow()
    {
        GUI_BattleB_NextSearchWindow window = this._prefabSetting.nextSearchWindow;
        window.Hide();
    }

    /// <summary>
    /// Confirming fires eventEscapePvP; the second callback is the window's own Hide.
    /// </summary>
    public void ShowEscapePvPWindow()
    {
        GUI_BattleB_EscapePvPWindow window = this._prefabSetting.escapePvPWindow;
        window.Show(() => {
            EventDelegate.Execute(eventEscapePvP);
        }, window.Hide);
    }
    public bool IsEscapePvPWindowVisible()
    {
       return _prefabSetting.escapePvPWindow.gameObject.activeSelf;
    }
    public void HideEscapePvPWindow()
    {
        GUI_BattleB_EscapePvPWindow window = this._prefabSetting.escapePvPWindow;
        window.Hide();
    }

    private GUI_TownB_SearchWaitWindow searchWaitWindow
    {
        get {
            // Unity's null check is also true after the window object is destroyed, so a destroyed
            // window is instantiated again on next access.
            if(_searchWaitWindow == null)
            {
                _searchWaitWindow = NGUITools.AddChild(this._prefabSetting.searchWaitWindowParent, this._prefabSetting.searchWaitWindowPrefab).GetComponent<GUI_TownB_SearchWaitWindow>();
            }
            return _searchWaitWindow;
        }
    }

    public void showSearchWaitWindow(bool isShow = true)
    {
        if (isShow) {
            this.searchWaitWindow.Show();
        } else {
            this.searchWaitWindow.Hide();
        }
    }

	/// <summary>
	/// Each animation type fires its own event list; an undefined value fires nothing.
	/// </summary>
	public void OnCompleteAnimation(AnimationType type)
	{
		switch (type) {
		case AnimationType.BATTLE_START:
			EventDelegate.Execute (this.eventBattleStartAnimation);
			break;
		case AnimationType.SKILL_CUT_IN:
			EventDelegate.Execute (this.eventSkillCutIn);
			break;
		case AnimationType.NEXT_BATTLE:
			EventDelegate.Execute (this.eventNextBattle);
			break;
		case AnimationType.BOSS_BATTLE:
			EventDelegate.Execute (this.eventBossBattle);
			break;
		case AnimationType.WIN_LOSE:
            EventDelegate.Execute (this.eventBattleResult);
			break;
		case AnimationType.FINAL_BATTLE:
            EventDelegate.Execute(this.eventFinalBattle);
			break;
		}
	}

    public bool isSkillAnimationComplete {
        get {
            // The flag lives on userActionEventSetting, so other code reading that setting's next
            // sees the cut-in completion.
            return _prefabSetting.userActionEventSetting.next;
        }
        set {
            _prefabSetting.userActionEventSetting.next = value;
        }
    }

    public float coefficient{
        get{
            // Converts screen pixels into UI units. With manualHeight 1280 and Screen.height 1920
            // the factor is about 0.667, so a pixel point at (540, 960) maps to (360, 640).
            return (float)_prefabSetting.GUIRoot.manualHeight / Screen.height;
        }
    }

    /// <summary>
    /// Recomputes every mode-dependent element from layoutMode in a fixed order: decorations and
    /// scout widgets, then the start text and its size, then the diagram position, then closing the
    /// windows that are used only in PvP_READY, then the pools. Everything is set each time, so the
    /// result does not depend on the previous mode.
    /// </summary>
    void ChangeLayoutMode()
    {
        // isBattle covers the three BATTLE modes, isFreeScout both QUEST modes, isPartyReady the
        // three READY modes and isListBattle the two SCOUT modes.
        bool isBattle = (layoutMode == LAYOUT_MODE.QUEST_BATTLE || layoutMode == LAYOUT_MODE.PvP_BATTLE || layoutMode == LAYOUT_MODE.PREVIEW_BATTLE);
        bool isFreeScout = (layoutMode == LAYOUT_MODE.QUEST_READY || layoutMode == LAYOUT_MODE.QUEST_BATTLE);
        bool isPartyReady = (layoutMode == LAYOUT_MODE.QUEST_READY || layoutMode == LAYOUT_MODE.PvP_READY || layoutMode == LAYOUT_MODE.PREVIEW_READY);
        bool isListBattle = (layoutMode == LAYOUT_MODE.PvP_SCOUT || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT);

        // 装飾
        isShieldVisible = false;
        // The start hint appears only in READY modes, and its text is chosen by the switch below.
        isBattleStartInfoLabelVisible = isPartyReady;
        searchButtonsVisibility = (layoutMode == LAYOUT_MODE.PvP_READY);
        itemGetWindowVisiblity = isFreeScout;
        playerKingdomRankVisiblity = (layoutMode == LAYOUT_MODE.PvP_READY);
        playerRankingVisibility = (layoutMode == LAYOUT_MODE.PvP_READY);
        versusInfoVisibility = (layoutMode == LAYOUT_MODE.PvP_READY);
        // The party change control appears in PvP_READY, PvP_SCOUT, PREVIEW_READY and
        // PREVIEW_SCOUT.
        this.partyChangeWindowVisibility = (layoutMode == LAYOUT_MODE.PvP_READY || layoutMode == LAYOUT_MODE.PvP_SCOUT || layoutMode == LAYOUT_MODE.PREVIEW_READY || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT);
		// MiniMap
		elementTypeDiagramHasEffect = (layoutMode != LAYOUT_MODE.PvP_SCOUT && layoutMode != LAYOUT_MODE.PREVIEW_READY && layoutMode != LAYOUT_MODE.PREVIEW_SCOUT);
		// Scout
		isBattleStartCountDownLabelVisible = (layoutMode == LAYOUT_MODE.PvP_READY || layoutMode == LAYOUT_MODE.PvP_SCOUT);
		isScoutToSwipeInfoLabelVisible = (layoutMode == LAYOUT_MODE.PvP_SCOUT);
		previewMapInstance = (layoutMode == LAYOUT_MODE.PvP_SCOUT || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT);
		scoutCompleteButtonVisibility = (layoutMode == LAYOUT_MODE.PvP_SCOUT || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT);
		swipeArrowVisibility = (layoutMode == LAYOUT_MODE.PvP_SCOUT);
		// Battle
		unitSlots [5].gameObject.SetActive ((layoutMode == LAYOUT_MODE.QUEST_READY || layoutMode == LAYOUT_MODE.QUEST_BATTLE));

		// 装飾以外
		previewButtonsVisibility = (layoutMode == LAYOUT_MODE.PREVIEW_READY);

        switch(layoutMode) {
            case LAYOUT_MODE.PREVIEW_READY:
                _prefabSetting.battleStartInfoLabel.text = "兵士を配置して模擬戦スタート！\n模擬戦ではＶＳメダルを消費しません";
                break;
            
            case LAYOUT_MODE.PvP_READY:
                _prefabSetting.battleStartInfoLabel.text = "兵士を配置して今すぐバトルスタート！";
                break;

            default:
                _prefabSetting.battleStartInfoLabel.text = "兵士を配置してバトルスタート！";
                break;
        }

        // Resizes the label after the text change so the widget fits the new message.
        _prefabSetting.battleStartInfoLabel.AssumeNaturalSize ();

        Transform trans = _prefabSetting.elementTypeDiagram.gameObject.transform;
        // y 386 is used for QUEST_READY, QUEST_BATTLE, PvP_READY and PvP_SCOUT, and y 277 for
        // every other mode.
        trans.localPosition = (isFreeScout || layoutMode == LAYOUT_MODE.PvP_READY || layoutMode == LAYOUT_MODE.PvP_SCOUT) ? new Vector3(0, 386,0) : new Vector3(0, 277, 0);

        // These windows are closed whenever the new mode is not PvP_READY, so they do not stay
        // open into scout or battle.
        if (_prefabSetting.tacticsConfirmWindow.gameObject.activeSelf && layoutMode != LAYOUT_MODE.PvP_READY) {
            _prefabSetting.tacticsConfirmWindow.gameObject.SetActive (false);
            _prefabSetting.tacticsTipsConfirmWindow.gameObject.SetActive (false);
        }

        if (_prefabSetting.nextSearchWindow.gameObject.activeSelf && layoutMode != LAYOUT_MODE.PvP_READY) {
            _prefabSetting.nextSearchWindow.gameObject.SetActive (false);
        }

        if (_prefabSetting.escapePvPWindow.gameObject.activeSelf && layoutMode != LAYOUT_MODE.PvP_READY)
        {
            _prefabSetting.escapePvPWindow.gameObject.SetActive(false);
        }


        // In QUEST_BATTLE the damage, HP, drop, bullet and charge pools are active while the scout
        // and preview pools are off.
        _prefabSetting.damagePopPool.gameObject.SetActive (isBattle);
        _prefabSetting.hpGaugePool.gameObject.SetActive (isBattle);
        _prefabSetting.dropItemPool.gameObject.SetActive (layoutMode == LAYOUT_MODE.QUEST_BATTLE);
        _prefabSetting.bulletIconPool.gameObject.SetActive (isBattle);
        // The three groups together cover every mode but DEFAULT, so the charge pool is off only
        // there.
        _prefabSetting.chargePopupPool.gameObject.SetActive(isPartyReady || isBattle || isListBattle);
        _prefabSetting.scoutParamViewPool.gameObject.SetActive(layoutMode == LAYOUT_MODE.PvP_READY || layoutMode == LAYOUT_MODE.PvP_SCOUT);
        _prefabSetting.previewUnitSlotPool.gameObject.SetActive(layoutMode == LAYOUT_MODE.PREVIEW_READY || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT);
        _prefabSetting.previewWallInfoPool.gameObject.SetActive(layoutMode == LAYOUT_MODE.PREVIEW_READY || layoutMode == LAYOUT_MODE.PREVIEW_SCOUT);

    }

    private Vector3 GetScreenPosition(Vector3 position) {
        // WorldToScreenPoint returns pixels, and multiplying x and y by coefficient turns them
        // into UI units; z is left as the camera depth.
        Vector3 temp = Camera.main.WorldToScreenPoint (position);
        temp.x *= coefficient;
        temp.y *= coefficient;
        return temp;
    }
}
