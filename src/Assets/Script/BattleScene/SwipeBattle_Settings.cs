/*
 * Holds the swipe battle's shared settings and run-time state, plus small queries that the rest of
 * the partial class calls. Inspector-assigned references (managers, GUI prefabs, particle effects)
 * sit beside private timers and flags, and most public properties have private setters, so only
 * this class can change them. Awake makes sure a persistent asset-bundle loader and a sound player
 * exist when the component wakes. The rampart helpers all rebuild one shared list from the live
 * unit list, so each call reflects the units standing at that moment. CrashedRampart uses those
 * helpers to close the current line's wave record, then either moves WaveNumber on to the next
 * rampart or hands over to BattleEndCheck.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Share;

public partial class SwipeBattle : MonoBehaviour
{
	/// <summary>
	/// コリジョン判定するレイのレイヤー名
	/// </summary>
	private const string GROUND_COLLISION_LAYER_NAME = "GroundCollision";

	/// <summary>
	/// Team indices compared against a unit's player number; GetHPGaugeColor treats PLAYER_TEAM as
	/// friendly and any other value as enemy.
	/// </summary>
	public const int PLAYER_TEAM = 0;
	public const int ENEMY_TEAM = 1;
	public const float LIMIT_ANGLE = 70f;
	/// <summary>
	/// Half-width of the playable area used by IsMapOut, checked against world x and against z
	/// measured from the camera's base position.
	/// </summary>
	public const float LIMIT_DISTANCE = 100f;
	private const float WAIT_SECOND_LONG = 3f;
	private const float WAIT_SECOND_SHORT = 1f;
	private const float RAY_DISTANCE = 10f;
	private const float RAY_HEIGHT = 30f;

    private const int ADD_SORTIE_LIMIT_BY_AD = 5;
    private const int ADD_TACTIC_COUNT_BY_AD = 5;

	public int DebugResultTextID1 = 0;
	public int DebugResultTextID2 = 0;


	/// <summary>
	/// ゲーム値
	/// </summary>
	public double TimeLimit = 180;
	public float ComboTime = 3.0f;
	public float KnockbackTime = 0.2f;
	public float MaxPopulation = 1000000;
	public float MaxSortie = 10000;
	public float SortieRepair = 5000;
	public float SortieDistance = 5f;	// スタートから出撃基地まで5m
	public GuardianParameterInformation GuardianParameterInfo=null;	// ガーディアンのステータス
	private int update_count;

	/// <summary>
	/// 経過時間
	/// </summary>
	private float HeroLevel = 100f;

	/// <summary>
	/// Raw elapsed time; keep writes going through the property below so the stored value keeps
	/// full precision while reads are rounded.
	/// </summary>
	private double _elapse_time = 0;
	public bool isUsePreInstancedObject = true;
	private double elapse_time {
		// Reads round to two decimals with ties going away from zero, e.g. 2.125 reads as 2.13
		// (banker's rounding would give 2.12); the stored value is left unrounded, so rounding
		// never accumulates across updates.
		get { return System.Math.Round(_elapse_time, 2, System.MidpointRounding.AwayFromZero); }
		set { _elapse_time = value; }
	}

	//戦闘の種類
	public BATTLE_TYPE BattleType;

	public bool isInvasion = false;

	/// <summary>
	/// GUI
	/// </summary>
	public GUI_BattleB_Properties GUI_Battle = null;	// 登録ファイル
	public BoxCollider EscapeButtonCol = null;			// 登録ファイル
	
	/// <summary>
	/// カメラのスクリプト宣言
	/// </summary>
	public SwipeCamera CameraScript = null;			// 登録ファイル

	/// <summary>
	/// バトル中のイベント・入力の管理(無ければその機能は働かない)
	/// </summary>
	public CaptainManager captainManager_ = null;			// 登録ファイル
	public WaveSmokeManager waveSmokeManager_ = null;		// 登録ファイル
	public QuestManager QuestMgr = null;					// 登録ファイル
	public SwipeInput SwipeInput = null;					// 登録ファイル
	public ToyEventManager ToyEventManagerScript = null;	// 登録ファイル

	/// <summary>
	/// GUI:ボタンプレハブ
	/// </summary>
	public GameObject GUIPauseButton = null;		// 登録ファイル
	public GameObject GUINextSearchButton = null;	// 登録ファイル
	public GameObject GUITacticsButton = null;		// 登録ファイル
	public GameObject GUIBattleCancelButton = null;	// 登録ファイル
	
	/// <summary>
	/// GUI:作戦ボタンプレハブ
	/// </summary>
	public GameObject GUITacticsAllButton = null;		// 登録ファイル
	public GameObject GUITacticsScoutButton = null;		// 登録ファイル
	public GameObject GUITacticsPowerUpButton = null;	// 登録ファイル
	public GameObject GUITacticsSPChargeButton = null;	// 登録ファイル
	public GameObject GUITacticsScoutCompleteButton = null;	// 登録ファイル

	//共通画面パーツのプレハブ
	public GameObject GUIPartyChangeButton = null;		// 登録ファイル
	public GUI_BasicButtonAnimation GUIEscapeButtonAnim = null;	// 登録ファイル

	/// <summary>
	/// GUI:SP発動ボタンプレハブ
	/// </summary>
	public GameObject GUILeaderSPSkillButton = null;	// 登録ファイル
	public GameObject GUIFriendSPSkillButton = null;	// 登録ファイル

	/// <summary>
	/// GUI:ビルド画面プレハブ
	/// </summary>
	public GameObject GUIBattleStartCountDown = null;	// 登録ファイル
	
	/// <summary>
	/// GUI:リザルト画面プレハブ
	/// </summary>
	public GameObject GUIVersusRanking = null;	// 登録ファイル
	public GameObject GUIPlayerRanking = null;	// 登録ファイル
	

	/// <summary>
	/// アタックコンボ表示プレハブ
	/// </summary>
	public GameObject GUIComboCounter = null;			// 登録ファイル

	/// <summary>
	/// ゲーム状態
	/// </summary>
	private bool isGameEnd		= false;	//ゲーム開始

	private float startTimeCount		= 0f;	//ゲーム開始からの経過時間
	private float remainingSortieSecond	= 0f;	//出撃可能時間の残り時間
	private float remainingComboSecond	= 0f;	//コンボ可能時間の残り時間
	
	private float remainingSPSkillSecond = 0f;	//SPスキル発動・解除間の残り時間

	private float remainingDeadLineSecond = 0f;	//ゲーム終了までの残り時間

	private float remainingSmokeIntervalSec = 0f;		//走った時の土煙の発生間隔時間
	private double elapse_process_timecount = 0;
	private double elapse_update_framecount = 0;

    private const int AUTO_PAUSE_CLOSE_FRAMECOUNT = 1;
    private const float DEVICE_BG_CLOSE_SECOND = 0.2f;

	/// <summary>
	/// PU:ロード完了状態
	/// </summary>
	private int loadState = 0;
	private int load_count_save;
	private int load_count_constant;
	private int load_framecount;

	private int load_touch_state;
	private float load_touch_timelimit;

	/// <summary>
	/// スワイプカメラの自動移動フラグ
	/// </summary>
	private bool isAutoMoveCamera = false;

	private Vector3 cameraTargetPos;

	/// <summary>
	/// Current battle phase; IsBattleEnded and IsActiveStationUnit both decide from this value
	/// alone.
	/// </summary>
	private GameStat StatusGame	= GameStat.BATTLE_INIT;	//バトル状態
	/// <summary>
	/// Phase from the previous update, kept so a change of phase can be told apart from staying in
	/// it.
	/// </summary>
	private GameStat StatusGamePast = GameStat.BATTLE_INIT;	//前回バトル状態
	
	
	// ----------------------------------------
	// 外部共有用
	// ----------------------------------------

	/// <summary>
	/// 本体プレハブ関係
	/// </summary>
	public GameObject DebugKnightPref = null;
	public GameObject DebugArcherPref = null;
	public GameObject DebugCavalryPref = null;
	public GameObject DebugTankPref = null;
	public GameObject DebugHeavyTankPref = null;
	public GameObject DebugBomberPref = null;
	public GameObject DebugWizardPref = null;
	public GameObject DebugGunnerPref = null;

	//エスケープ
	private bool isTouchEscapeButton = false;

	//バトル勝利演出
	public GameObject BattleWinSeq = null;
	private float remainingWinTimeSecond = 0f;

	/// <summary>
	/// キングパワー表示用
	/// </summary>
	private bool isKingHit = false;
	private float remainingKingHitSecond = 0f;

	/// <summary>
	/// スクリプト共有用
	/// </summary>
	public ParticleSystem TouchEffect;
	public ParticleSystem[] HitEffect;
	public ParticleSystem RopeBreakEffect;
	public GameObject RopeShotEffect;
	public GameObject SwipeEffect;
	public GameObject impossibleSpawnSwipeEffect;

	public ParticleSystem SPStateUpEffect;
	public GameObject SPStateUpBossEffect;
	public ParticleSystem SPStateDownEffect;
	public GameObject SPStateDownBossEffect;
	public ParticleSystem HealEffect;
	public GameObject HealBossEffect;
	public ParticleSystem SPStunEffect;
	public ParticleSystem ShieldEffect;
	public GameObject WindEffect;
	
	public ParticleSystem UnitCharge01_01Effect;
	public ParticleSystem UnitCharge01_02Effect;
	public GameObject SwipeCharge01_01Effect;
	public GameObject SwipeCharge01_02Effect;
	
	public ParticleSystem TankFireEffect;
	public ParticleSystem Explosion01Effect;
	public ParticleSystem Explosion02Effect;
	public ParticleSystem Explosion03Effect;
	public ParticleSystem MagicHit01EffectSize1;
	public ParticleSystem MagicHit01EffectSize2;
	public ParticleSystem MagicHit01EffectSize3;
	public ParticleSystem FlashHit01EffectSize1;
	public ParticleSystem FlashHit01EffectSize2;
	public ParticleSystem FlashHit01EffectSize3;

	public ParticleSystem SmokeRun01Effect;
	public ParticleSystem SmokeRun02Effect;
	public GameObject RangeBreak02Effect;

	public ParticleSystem PoisonEffect;

	/// <summary>
	/// 遠距離攻撃プレハブ
	/// </summary>
	public ParticleSystem ArrowEffect;			// 登録ファイル
	public ParticleSystem Arrow02Effect;		// 登録ファイル
	public ParticleSystem BombEffect;			// 登録ファイル
	public ParticleSystem BulletEffect;			// 登録ファイル
	public ParticleSystem ArchBulletEffect;		// 登録ファイル
	public ParticleSystem GunEffect;			// 登録ファイル
	public ParticleSystem Gun02Effect;			// 登録ファイル
	public ParticleSystem RockEffect;			// 登録ファイル
	public ParticleSystem RockCrashEffect;		// 登録ファイル
	
	/// <summary>
	/// SP遠距離攻撃プレハブ
	/// </summary>
	public ParticleSystem AmbushEffect;			// 登録ファイル
	public ParticleSystem MagicEffect;			// 登録ファイル
	
	/// <summary>
	/// 遠距離攻撃特殊攻撃プレハブ
	/// </summary>
	public ParticleSystem StraightCrashEffect;	// 登録ファイル
	public ParticleSystem ArchCrashEffect;		// 登録ファイル
	public ParticleSystem ObstacleCrashEffect;	// 登録ファイル
	
	
	/// <summary>
	/// レンジ表示プレハブ
	/// </summary>
	public GameObject DefRange01Effect;			// 登録ファイル
	public GameObject DefRange02Effect;			// 登録ファイル

	public float LongTouchTime = 0.2f;

	/// <summary>
	/// ちょっと動いたら基準
	/// </summary>
	public int DragThresholdPixel = 10;

	private Vector3 ScoutResultMyHandPos = Vector3.zero;
	private Vector3 ScoutResultEnemyHandPos = Vector3.zero;
	
	/// <summary>
	/// 次のタゲ取り基準
	/// </summary>
	public float NextTargetSearchIntervalTime = 1.0f;

	/// <summary>
	/// 必殺技使用リスト
	/// </summary>
	List<UseSpecialAttack> UseSPAttacks = new List<UseSpecialAttack>();

	/// <summary>
	/// 機体データ格納用
	/// </summary>
	private List<PlayerGeneralData> PlayerData = new List<PlayerGeneralData>();

	/// <summary>
	/// BattleWin演出プレハブ
	/// </summary>
	public GameObject BattleWinBossSeq = null;			// 登録ファイル

	/// <summary>
	/// プレインスタンスされたオブジェクト
	/// </summary>
	List<PreInstancedObjectList> preInstancedList = new List<PreInstancedObjectList>();
	public int PreInstanceCreateCount = 2;

	/// <summary>
	/// パッシブスキル効果
	/// </summary>
	List<PassiveSkillEffect> PassiveSkills = new List<PassiveSkillEffect>();

	/// <summary>
	/// 防衛側の特殊効果
	/// </summary>
	List<DefenseSkillEffect>[] DefSkills = new List<DefenseSkillEffect>[3];

	/// <summary>
	/// ダメージ量表示用
	/// </summary>
	public int DamagePosShowMax = 10;
	public int DragonDamagePosShowMax = 20;

	/// <summary>
	/// 自動カメラワーク関連のパブリック変数
	/// </summary>
	public float AutoCameraStandbyTime = 1f;				//自動カメラ開始までの待ち時間
	public float AutoCameraMoveSpeed = 15;					//自動カメラ移動速度(最初と最後の移動速度)
	public float AutoCameraAddMoveSpeed = 0.2f;				//自動カメラ移動速度加算値
	public float AutoCameraOffset = -3f;					//自動カメラのキングからの位置オフセット
	public float AutoCameraMainUnitOffset = -5f;			//自動カメラのメインからの位置オフセット
	private bool autoCameraMoveActing = false;				//自動カメラ移動中フラグ
	List<UnitBase> KingList = new List<UnitBase>();

	/// <summary>
	/// 前線基地防衛モードのパブリック変数(初期出現のバラツキ)
	/// </summary>
	public float StartProductionTime = 2;
	public float TeamStartProductionMaxTime = 2;
	public float TeamStartProductionMinTime = 1;
	public float TeamStartProductionSpeed = 30;
	private float startProductionTimer;

	/// <summary>
	/// ユニットに付いてくるHPゲージの色
	/// </summary>
	public Color[] HPGaugeColor = new Color[]{
		new Color(242.0f / 255.0f, 0 / 255.0f, 0 / 255.0f, 1.0f),
		new Color(30.0f / 255.0f, 191.0f / 255.0f, 0 / 255.0f, 1.0f),
		new Color( 4.0f / 255.0f, 161.0f / 255.0f, 244.0f / 255.0f, 1.0f)
	};

	//占領バリア関係
	public float ForbiddenRange = 8f;

	//防衛基地マーカーの座標
	private int OccupationCount = 0;
	private float fRampOccupationScale = 0;

	// 出撃制限
	private float remainingSortieLimitSecond = 0f;
	
	// アラート
	private bool isDrawAlert = false;

	// データ保管用
	private GameData _gameData;
	/// <summary>
	/// Set only from inside this class through the private setter; other scripts can read it but
	/// not replace it.
	/// </summary>
	public GameData gameData {
		get { return _gameData; }
		private set { _gameData = value; }
	}

	private BossData _bossData;
	public BossData bossData {
		get { return _bossData; }
		private set { _bossData = value; }
	}

	private int stageID = 0;
	private StageInformation stageInfo;

	private bool isIphone = false;

	// 出撃/撤退制限に対する相対視
	public int SortieLimitMax = 50;								// 出撃/撤退制限 - Max
	public float SortieLimitAlert = 0.6f;						// 出撃/撤退制限 - アラート基準

	/// <summary>
	/// オープン/クローズチェック用
	/// 1.フレームの中で複数の柵と衝突しないように1つに制限
	/// 2.現柵から開けようとしている時だけ通さないようにしよう
	/// </summary>
	private float openRampartChecker = 0.5f;				// チェッカー初期化基準（高さ：片方のみ＆フレーム込み）
	
	private float closeRampartChecker = 0.5f;				// チェッカー初期化基準（高さ：両方/フレーム込み）

	/// <summary>
	/// 前線基地関係
	/// </summary>
	// 前線基地の開放率
	private float fieldOpenSortieLimit = 1000;				// 出撃制御し、フィールドが開放する値
	private float fieldOpenRate = -35;						// field_fileの上開く時のY座標
	private float closeRate = 35;							// field_fileのY座標
	
	private float frontOpenSiteTop = -250;					// 攻略地域の上部制限
	private float frontOpenSiteBottom = 150;				// 攻略地域の下部制限
	
	// 防衛基地
	private List<SwipeRampart> swipeRampart = new List<SwipeRampart>();
	private SwipeRampart targetRampart;
	private Vector3 rampartPos;
	
	// 防衛基地のパラメーター格納用
	private GUI_BattleB_ScoutParamView[] ScoutSweepView = new GUI_BattleB_ScoutParamView[5];
	private GUI_BattleB_PreviewProtectionInfo[] PreviewSafetyZoneInfo = new GUI_BattleB_PreviewProtectionInfo[5];
	private GUI_BattleB_PreviewWallInfo PreviewSafetyWallInfo = new GUI_BattleB_PreviewWallInfo();
	
	/// <summary>
	/// 作戦実行関係
	/// </summary>
	public float TacticsMulPower = 1.1f;					// 作戦効果倍率

	/// <summary>
	/// Both marker arrays also start as five null references, not as created objects.
	/// </summary>
	private GameObject[] questionMarkMark = new GameObject[5];		// スワイプ達成率表示オブジェクト
	private GameObject[] questionMark = new GameObject[5];			// スワイプ達成率表示オブジェクト
	
	/// <summary>
	/// 煙幕関係
	/// </summary>
	private bool isFirstSmoke = true;				// 初回時のみ、移動することに発生させるための制御用（trueで発生する）
	
	//煙幕プレハブ
	private List<GameObject[]> preSmokeRun = new List<GameObject[]>();				// 煙幕エフェクト
	public float runSmokeIntervals = 0.3f;
	
	
	/// <summary>
	/// 自機投下禁止区間
	/// </summary>
	private bool isDrawForbidden = false;
	public float SideForbiddenMin = -20;				// 防衛基地出現座標（左）
	public float SideForbiddenMax = 20;				// 防衛基地出現座標（右）
	
	// 占領基地名
	private string _BaseName = string.Empty;			// NONE/FLAME/VOLTAGE/WIND


	private List<DropItemData> DroppedItemDatas = new List<DropItemData>();

	/// <summary>
	/// 待機状態の位置移動アニメーション用
	/// </summary>
	private float standByAnimeTime = (float)1.0;

	private List<int> sortieOrderList = new List<int>();

	/// <summary>
	/// 撤退したかどうか
	/// </summary>
	bool isEscaped = false;

	private float aiming_timer_start;
	private float aiming_timer;

	private int check_frame_count_save;

	private float load_update_sec;
	public bool isSpawnBattleStart = false;
	private bool isPrepared = false;
	private bool isPrepareStarted = false;
	private bool isSpawnStarted;

	/// <summary>
	/// 次の回避条件としての認識用
	/// </summary>
	public bool bPartsTouching = false;
	public bool bPartsTouchTrg = false;

	private int freeze_animation_frame_count;
	private int freeze_animation_frame_count_save;
	private UnityEngine.Vector3 cameraFromPos;
	private UnityEngine.Vector3 cameraToPos;
	private float waitSecond;
	private SwipeKing swipeKing;
	private SwipeCharBase mainUnit;
	private SwipeBossBase bossBattle;
	private WaveManager[] waveManagers;
	private WaveManager waveManager;
	//カメラ向き固定モード
	public bool NewCameraAngleMode = false;
	public bool isStraightAI = false;
	public bool isNewCameraControlDisable = false;
	private bool isNewCameraSet;
	public Vector3 NewCameraPos;
	public Vector3 NewCameraRot;
	public float NewCameraFOV;

	public bool isTitleBattle = false;				// タイトル画面のデモバトル(敵のHPゲージを出さない)
	public bool LoadFinished = false;				// 戦闘の読み込みが終わった(読み込み画面を閉じてよい)
	public bool IsSetPauseWindow = false;			// アプリ中断時にポーズウィンドウを出すか
	public bool bPvpTest = false;					// PvPテスト(部隊は動かずHPゲージだけ出す)
	public bool isLaneBattle = false;				// レーンバトル(自軍は慣性移動せず速度ボーナスを得る)
	public float laneBattleBonusSpeed = 0f;			// レーンバトルの自軍速度ボーナス
	public bool isCheckObstacle = false;			// 城壁を攻撃するとき障害物も守備側に数えるか
	private bool isBossLifeGaugeVisible = false;	// ボスのライフゲージ表示中

	//自動カメラモード	演出スクリプトから実行
	public bool isAutoCamera = false;
	private float autoCameraWait;
	Transform player;
	Transform enemy;
	float shakeAmount;			// シェイクの強さ
	float shakeTime; 			// シェイク時間
	float currenttime;			// 経過時間
	float shakeStartTime;


	/// <summary>
	/// バトルエンド用にパラメータ仮置き
	/// </summary>
	SwipeBattle.BattleEndParam endBattleParam;
	SwipeBattle.PvPEndParam endBattleParamPvP;
	
	SwipeBattle.BattleEndResult BattleRetBattle;
	SwipeBattle.PvpEndResult BattleRetPvP;

	/// <summary>
	/// Starts true so that no server round-trip counts as pending before one is sent; both result
	/// callbacks set it back to true.
	/// </summary>
	private bool isServerResponded = true;
	
	private double update_sec2;

	public SwipeBattle.ButtonParameter[] ButtonParameters;

	/// <summary>
	/// 防衛側パラメータ
	/// </summary>
	public SwipeBattle.PvPDefenseParameter[] PvPEnemyParameters;
	public SwipeBattle.PvPDefenseParameter[] TutorialEnemyParameters;

	/// <summary>
	/// 対戦相手の名前
	/// </summary>
	public string PvPEnemyUserName = "";

	/// <summary>
	/// 対戦相手のランク
	/// </summary>
	public int PvPEnemyRank = 0;

	/// <summary>
	/// 対戦相手の戦力順位
	/// </summary>
	public int PvPEnemyRanking = 0;

	public int PvpRanking = 0;

	private VersusDefenseTeamData versusDefenseTeam;

	/// <summary>
	/// パッシブスキル発動状況アイコン表示
	/// </summary>
	SwipeBattle.ShowSkillStatusIcon[] ShowIconList;

	/// <summary>
	/// 画面解像度
	/// </summary>
	private int ScreenW;
	private int ScreenH;

	/// <summary>
	/// エフェクトの破棄を一時的に止める
	/// </summary>
	private bool isHitEffectPause = false;

	/// <summary>
	/// 武器の衝突判定通知用
	/// </summary>
	List<SwipeBattle.HitEffectList> HitEffectDelayList;

	/// <summary>
	/// チャージ予約
	/// </summary>
	GameObject ChargePreparation = null;

	/// <summary>
	/// SP回避の処理中か？
	/// </summary>
	bool isDoingChargeSPDodge = false;

	/// <summary>
	/// チャージSPを放っているかどうか
	/// </summary>
	GameData.CHARGE_COLOR_TYPE ChargeSPColorType;
	int chargeDoingCount = 0;
	int backupSPGage = 0;

	GameData.ChargeSkillParameter chargeSkillParam;

	private int sendWaitBattleCount;
	private int comboCount;

	private GameObject tacticsWindow;
	private GameObject resultWindow;

    static string[] random_text_table = {
        "Mu",
        "Re",
        "Gr",
        "Bl",
        "Ye",
        "Pu",
    };

	/// <summary>
	/// GameSpeedで押したかをBoolで判断↓
	/// </summary>
	bool isGameSpeedPushed = false;
	bool isGameSpeedChanged = false;	

	float standbyWait = 0;
	float move_speed;
	
	float buff_move_speed;
	float camera_offset;
	float camera_main_offset;

	SwipeBattle.AUTO_CAMERA_PHASE AutoCameraPhase;		// 自動カメラ - フェーズ判定用

    //演出中監視用フラグ初期化
    private bool autoEmergency_flag = false;

	Vector3 arrowTarget;
	
	float camera_dist = 0;
	float boss_camera_dist = 0;
	
	Vector3 forwardPos;
	Quaternion add_forwardRot;

	float backup_move_speed = 0;
	float arrive_dist = 0;
	float boss_arrive_dist = 0;
	float baseAddMoveSpeed;
	float boss_addMove_speed;
	RaycastHit hit;
	int cnt_ray = 0;

	bool isRayHit = false;

	Vector3 touchStartPos;
	Vector3 touchEndPos;


	GameObject effectDuplicate;
	GameObject effectDuplicate2;

	float waitEvent;
	int boss_spawn_limit;
	int cur_boss_spawn_limit;

	Transform cameraControlTarget;
	Camera cameraControlCamera;
	Camera cameraControlCamera_parent;
	Camera cameraControllCamera02;
	
	int Max;
	SwipeBossBase.CameraShakeParamData param;

	double update_sec = 0;

	GameObject rampart_prefab;

	bool activating = false;

	float CameraPosCheckOkSecond = 0f;

	private int _sortieCount;
	public int SortieCount {
		get { return _sortieCount; }
		private set { _sortieCount = value; }
	}

	private int _gameSpeed;
	public int GameSpeed {
		get { return _gameSpeed; }
		private set { _gameSpeed = value; }
	}

	/// <summary>
	/// ポーズ中はバトルのアップデートを止める
	/// </summary>
	private bool _isUpdateStop;
	public bool isUpdateStop {
		get { return _isUpdateStop; }
		private set { _isUpdateStop = value; }
	}

	private int _waveNumber;
	public int WaveNumber {
		get { return _waveNumber; }
		private set { _waveNumber = value; }
	}

	/// <summary>
	/// バトル始まったかどうかのフラグ
	/// </summary>
	private bool _battleStart;
	public bool BattleStart {
		get { return _battleStart; }
		private set { _battleStart = value; }
	}

	private float _battleTime;
	public float BattleTime {
		get { return _battleTime; }
		private set { _battleTime = value; }
	}

	private GUI_BattleB_UnitSlot[] _GUI_BattleB_UnitSlots;
	public GUI_BattleB_UnitSlot[] GUI_BattleB_UnitSlots {	// GUI_BattleB_UnitSlot.cs 編集
		get { return _GUI_BattleB_UnitSlots; }
		private set { _GUI_BattleB_UnitSlots = value; }
	}

	private Forbidden _Forbarrier;
	public Forbidden Forbarrier {									// 編成不可区間
		get { return _Forbarrier; }
		private set { _Forbarrier = value; }
	}

	private float _newCampunch;
	public float newCampunch {										// 新コンボによるカメラ演出
		get { return _newCampunch; }
		private set { _newCampunch = value; }
	}

	private RexStayProc _StayBarrier;
	public RexStayProc StayBarrier {									// 防衛破壊区間
		get { return _StayBarrier; }
		private set { _StayBarrier = value; }
	}

	private Camera _MapCamera;
	public Camera MapCamera {				// Map - カメラ
		get { return _MapCamera; }
		private set { _MapCamera = value; }
	}

	private int _partID;
	public int PartID {
		get { return _partID; }
		private set { _partID = value; }
	}

	private int _stageID;
	public int StageID {
		get { return _stageID; }
		private set { _stageID = value; }
	}

	private bool _isInBoss;
	public bool isInBoss {
		get { return _isInBoss; }
		private set { _isInBoss = value; }
	}

	private BattleTutorial _tutorial;
	public BattleTutorial Tutorial {
		get { return _tutorial; }
		private set { _tutorial = value; }
	}

	/// <summary>
	/// Stores the battle-end result for later reading and marks the server as answered; the battle
	/// and server codes are accepted but not looked at here.
	/// </summary>
	private void BattleEndResultCallback(SwipeBattle.BattleEndResult result, SERVER_BATTLE_CODE battleCode, SERVER_CODE code)
	{
		BattleRetBattle = result;
		isServerResponded = true;
	}

	/// <summary>
	/// Same as the battle callback but for PvP, and it also sets mIsReturnReady, which is declared
	/// in another part of this class.
	/// </summary>
	private void PvpEndResultCallback(SwipeBattle.PvpEndResult result, SERVER_BATTLE_CODE battleCode, SERVER_CODE code)
	{
		BattleRetPvP = result;
		isServerResponded = true;
		mIsReturnReady = true;
	}

	private bool _isBattle;
	public bool isBattle {
		get { return _isBattle; }
		private set { _isBattle = value; }
	}

	// Use this for initialization
	void Awake () 
	{
		// Not in battle until the startup sequence says so.
		isBattle = false;

		// インスタンスデータ
		if( GameObject.Find("AssetBundleLoader") == null ) {
			var obj = new GameObject("AssetBundleLoader");
			obj.AddComponent<RexAssetBundle>();
			// Keeps the loader alive across scene loads, which is what lets the Find check above
			// see it on the next load.
			GameObject.DontDestroyOnLoad( obj );
		}

		// Runs after the loader block, so the loader object already exists when the sound player
		// prefab is loaded through RexAssetBundle.
		if (GameObject.FindWithTag("SoundPlayer") == null) {
			// Instantiated only when no object tagged SoundPlayer exists, so repeated Awake calls
			// do not stack sound players.
			GameObject.Instantiate( RexAssetBundle.Load( "Sound/SoundPlayerPrefab", "Sound" ) );
		}
	}

	/// <summary>
	/// 迎撃戦(城壁を順に攻略する戦闘)か
	/// </summary>
	public bool IsInvasionBattle()
	{
		return isInvasion;
	}

	/// <summary>
	/// 部隊戦(ウェーブ戦)か
	/// </summary>
	public bool IsTeamBattle()
	{
		// Only BATTLE_TYPE.TEAM counts; every other battle type returns false.
		return BattleType == BATTLE_TYPE.TEAM;
	}

	/// <summary>
	/// 攻略中の城壁の番号(残っている中で一番手前の城壁)
	/// </summary>
	public int ActiveRampartNo
	{
		get
		{
			// Zero marks "none found yet" and is also the result when no rampart is standing.
			int rampartNo = 0;
			foreach (SwipeRampart rampart in GetRampartList())
			{
				// Keeps the lowest RampartNo among the standing ramparts, e.g. numbers 3, 1, 2
				// visited in that order give 3, then 1, then stay at 1.
				if (rampartNo == 0 || rampart.RampartNo < rampartNo)
				{
					rampartNo = rampart.RampartNo;
				}
			}
			return rampartNo;
		}
	}

	/// <summary>
	/// 戦場に立っている城壁 (手前の城壁から)
	/// </summary>
	public List<SwipeRampart> GetRampartList()
	{
		// The shared field is cleared and refilled on every call, so every caller gets the same
		// list object; a list kept from an earlier call changes when this runs again.
		swipeRampart.Clear();
		// Dead ramparts are dropped here, so a rampart stops counting as soon as IsDead reports
		// true.
		foreach (UnitBase unit in GetUnitList(unit => unit is SwipeRampart && !unit.IsDead()))
		{
			swipeRampart.Add(unit as SwipeRampart);
		}
		return swipeRampart;
	}

	/// <summary>
	/// 勝敗が決まったか
	/// </summary>
	public bool IsBattleEnded()
	{
		// Only the in-progress phases listed below return false; any other phase, including one
		// added to GameStat later, counts as ended.
		switch (StatusGame)
		{
		case GameStat.BATTLE_INIT:
		case GameStat.Start:
		case GameStat.StartProduction:
		case GameStat.Battle:
		case GameStat.WaitCallBack:
		case GameStat.SpecialAttack:
		case GameStat.TutorialExplain:
		case GameStat.Pause:
			return false;
		}
		return true;
	}

	/// <summary>
	/// ユニットに付いてくるHPゲージの色(敵:赤、味方:緑)
	/// </summary>
	public Color GetHPGaugeColor(int playerNumber, ELEMENT_TYPE elementType)
	{
		// Friendly units get index 1 (green) and every other player number gets index 0 (red);
		// elementType is not used, and index 2 of the colour array is never picked here.
		return HPGaugeColor[playerNumber == PLAYER_TEAM ? 1 : 0];
	}

	/// <summary>
	/// 稼働中のウェーブ管理(全ウェーブを終えていない最初のもの。迎撃戦では攻略中の城壁のライン)
	/// </summary>
	public WaveManager GetEnableWaveManager()
	{
		// The cached manager is reused while it is still valid: in an invasion battle it must
		// belong to the active rampart line, otherwise it must still have waves left.
		if (waveManager != null && (IsInvasionBattle() ? waveManager.RampartNo == ActiveRampartNo : !waveManager.IsWaveEnd()))
		{
			return waveManager;
		}
		if (waveManagers != null)
		{
			// Scans in array order and caches the first match, so with several valid managers the
			// earliest in the array wins.
			foreach (WaveManager manager in waveManagers)
			{
				if (IsInvasionBattle() ? manager.RampartNo == ActiveRampartNo : !manager.IsWaveEnd())
				{
					waveManager = manager;
					break;
				}
			}
		}
		// When nothing matches, the old cached value is returned unchanged, which is null if none
		// was ever found.
		return waveManager;
	}

	/// <summary>
	/// 最初のウェーブを待機状態で生成中か
	/// </summary>
	public bool _IsFirstWavePlayerStandby { get; private set; }

	/// <summary>
	/// チャージ中の経過時間
	/// </summary>
	public float ChargeTime {
		get { return mChargeTime; }
	}

	/// <summary>
	/// 城壁の駐屯部隊が攻撃するか(バトル中のみ)
	/// </summary>
	public bool IsActiveStationUnit {
		// False during Pause, SpecialAttack and every other phase, so garrison units only attack
		// in the plain Battle phase.
		get { return GetGameStat() == GameStat.Battle; }
	}

	/// <summary>
	/// 最終城壁の番号
	/// </summary>
	public int LastRampartNo {
		get {
			// Starts at zero, so with no standing rampart the result is 0.
			int rampartNo = 0;
			foreach (SwipeRampart rampart in GetRampartList())
			{
				// Keeps the highest number, the opposite of ActiveRampartNo; e.g. numbers 1, 3, 2
				// give 3.
				rampartNo = Mathf.Max(rampartNo, rampart.RampartNo);
			}
			return rampartNo;
		}
	}

	/// <summary>
	/// 最終城壁
	/// </summary>
	public SwipeRampart LastRampart {
		get { return GetRampartList().Find(rampart => rampart.RampartNo == LastRampartNo); }
	}

	/// <summary>
	/// 城壁が壊れた: そのラインの結果を記録して、次の城壁のゲージに切り替える。残りがなければ勝敗判定
	/// </summary>
	public void CrashedRampart()
	{
		// Read after the crashed rampart has died, so this is the next line still standing, or 0
		// when none is left.
		int rampartNo = ActiveRampartNo;
		SwipeRampart next = GetRampartList().Find(rampart => rampart.RampartNo == rampartNo);
		if (next != null)
		{
			// Uses the current WaveNumber as a one-based index into the wave records, so
			// WaveNumber must be at least 1 here.
			WaveResult wave = m_PvPEndParam.fWaveCharaHp[WaveNumber - 1];
			// Records how much king vitality was lost on this line: with crystalMAXHp 1000 and
			// vitality now 820, the gauge value is 180.
			wave.fm_castle_gauge = crystalMAXHp - (int)GetKing().GetVitality();
			// Resets the baseline to the current vitality so the next line's loss is measured from
			// here.
			crystalMAXHp = (int)GetKing().GetVitality();
			// Time spent on this line in milliseconds: with 180000 stored and 150.5 s remaining,
			// the value is 180000 - 150500 = 29500.
			wave.fm_time = battleTime_MAXMilliSecond - (int)(remainingDeadLineSecond * 1000);
			// Moves the time baseline to the remaining time so the next line's duration starts
			// from this moment.
			battleTime_MAXMilliSecond = (int)(remainingDeadLineSecond * 1000);
			wave.fm_result = 1;
			// Advances the wave counter to the next rampart's number, which becomes the index base
			// for the next crash.
			WaveNumber = rampartNo;
			// Switches the displayed HP gauge to the rampart now being attacked.
			next.SetHPGauge();
		}
		else
		{
			// No rampart is left standing, so the result of the battle is decided instead.
			BattleEndCheck();
		}
	}

	/// <summary>
	/// ボスのライフゲージを出す/消す(別のボスを表示中なら一度閉じてから開く)
	/// </summary>
	public void ShowBossLifeGauge(bool isShow, Action callback)
	{
		// A gauge already on screen is closed first and the callback is handed to that close call;
		// otherwise the callback runs at once.
		if (isBossLifeGaugeVisible)
		{
			GUI_Battle.ShowLifeGauge(false, callback);
		}
		else
		{
			callback();
		}
		// This method never opens a gauge itself; it only records isShow, right after the close or
		// callback has been dispatched, so the next call knows whether a gauge is up.
		isBossLifeGaugeVisible = isShow;
	}

	/// <summary>
	/// 画面(カメラの見える範囲)の外に出たか
	/// </summary>
	public bool IsMapOut(Vector3 pos)
	{
		// Out means beyond 100 on x either side or more than 100 on z from the camera base: (120,
		// 0, 0) is out, while (0, 0, 250) with a base z of 180 is 70 away and stays in.
		return Mathf.Abs(pos.x) > LIMIT_DISTANCE || Mathf.Abs(pos.z - CameraScript.GetBasePos().z) > LIMIT_DISTANCE;
	}

	/// <summary>
	/// アニメーションのタグイベント(タグ名の効果音を鳴らす)
	/// </summary>
	public void TagEvent(GameObject obj, string eventName)
	{
		// The event name is passed straight through as the sound effect name; the obj argument is
		// not used.
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(eventName, false, true);
	}
}
