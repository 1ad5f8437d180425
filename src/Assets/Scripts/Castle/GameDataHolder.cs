/*
 * Holds the client's session state as a lazily created singleton. Battle, quest, PvP and tutorial
 * flags live in its own fields, while castle rank, population, gold, treasure, medals and friend
 * points are read and written through the Share* singletons such as ShareFactoryDB and
 * SharePlayerDB. The first access to Instance runs LoadDataAll, which creates the status helpers
 * and instantiates the PlayerData, GameData and BossData prefabs under a persistent GameData
 * object. Init then aligns the rank-derived data once, until RemoveShareInstances clears the init
 * flags. Setters clamp values into range before storing them, and rank or total-population changes
 * go through ChangeRank, which also flags the level-up presentation and drops the cached
 * experience total.
 */
using UnityEngine;
using Share;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameDataHolder
{
	/// <summary>
	/// Name that InitializeInstanceObject searches for, and creates if it is absent; every data
	/// prefab is parented under this object.
	/// </summary>
	private const string INITIALIZE_OBJECT_NAME = "GameData";
	/// <summary>
	/// Asset paths passed to RexAssetBundle.Load by LoadDataAll; a path that fails to load leaves
	/// the matching property null until a later LoadDataAll call retries it.
	/// </summary>
	private const string PLAYER_DATA_PREFAB_PATH = "GameData/PlayerDataPrefab";
	private const string GAME_DATA_PREFAB_PATH = "GameData/GameDataPrefab";
	private const string BOSS_DATA_PREFAB_PATH = "GameData/BossDataPrefab";

	/// <summary>
	/// Created on the first read of Instance; its constructor runs LoadDataAll.
	/// </summary>
	private static GameDataHolder instance = null;
	/// <summary>
	/// Cached result of InitializeInstanceObject, so the scene search by name runs only until an
	/// object is found or created.
	/// </summary>
	private GameObject instanceObject = null;

	/// <summary>
	/// Created by LoadDataAll if null; the PopulationNum setter raises isChangedPopulation on it on
	/// every write.
	/// </summary>
	public ChangedValuesStatus changedValues;			// 変更値反映状態

	//---------------------------------------------------------------------------------------------

	private DummyPlayerDB dummyPlayerDb = null;			// 次レベルまでの累積現在経験値（端末に保存しないように直接メモリにおく）
	/// <summary>
	/// Receives the clamped values from the TotalPopulationNum, BindTreasure and PossessionTreasure
	/// setters; ChangeRank copies totalPopulationNum into the castle's maxPopulation only while it
	/// is above zero.
	/// </summary>
	private DevelopValuesStatus developValues;			// 開発後の値

	/// <summary>
	/// Zero means "not computed yet": TotalNextExp fills it on demand, and ChangeRank resets it to
	/// zero so the next read recomputes it for the new rank.
	/// </summary>
	private long totalNextExp;							// 次のランクまでの総経験値
	/// <summary>
	/// A value of zero or less makes OverflowPopulationNum fall back to TotalPopulationNum.
	/// </summary>
	private long overflowPopulationNum = 0;				// オーバーフロー時の人口

	/// <summary>
	/// Holds a value only during the BindFriendPoint setter, which always resets it to zero before
	/// returning.
	/// </summary>
	private int beforeFriendPoint;						// 加算前のフレンドポイント

	/// <summary>
	/// ゲーム開始時のルール違反シールド情報
	/// </summary>
	private ShieldParameter ruleShield;

	/// <summary>
	/// 敵NPC選択にて戦う場合に利用するNPCId
	/// </summary>
	private int selectedNpcId = 0;

	/// <summary>
	/// NPCと戦ったステージIndex(ストーリー系除く)
	/// </summary>
	private int selectedStageIndex = 0;

	/// <summary>
	/// クエストボーナスデータ
	/// </summary>
	private QuestBonusData questBonus;

	public DateTime restartPointTime;					// リスタートポイント用時刻
	public DateTime sleepPointTime;						// スリープ時刻

	private CityMain.DEVELOP_TOWN_MODE developTownMode;			// チュートリアルでの首都軍施設カメラ演出用モード
	private CityMain.DEVELOP_TOWN_MODE developTownModeSelect;	// チュートリアルでの首都軍施設カメラ演出用モード仮想アクセサ

	// PVPチュートリアル用の軍隊情報確保用 (桁は2桁(NGセキュリティ)で、1~)
	private BackupTroopsPropeties backupTroopsBeforeRentalTroops;

	/// <summary>
	/// 未プレイ回数回復用の隊ごとのMAXゲームカウント
	/// </summary>
	private int[] recoveryplayMaxGameCount; 

	private bool isRecoveryplayCheckSave;
	
	/// <summary>
	/// PVP_LOSEのチュートリアルを表示したかどうか
	/// </summary>
	private bool hasPvpTutorialLoseFlag = false;

	/// <summary>
	/// 戦闘情報のドロップアイテム
	/// </summary>
	private List<int> beforeBattleFriendsDadals;

	/// <summary>
	/// 戦闘で入手した素材
	/// </summary>
	private List<DropItemData> materials;

	/// <summary>
	/// 合成で入手した素材
	/// </summary>
	private List<DropItemData> combineMaterials;

	/// <summary>
	/// 戦闘結果
	/// </summary>
	private ShareBattleResult battleResult;

	/// <summary>
	/// 戦闘ドロップ
	/// </summary>
	private List<DropItemData> battleDropItems;
	
	/// <summary>
	/// 戦闘前のフレンド状態
	/// </summary>
	private List<int> beforeFriendBattleInfo;

	/// <summary>
	/// Set by Init after the first UpdataShareData call; RemoveShareInstances clears it so the next
	/// Init runs that alignment again.
	/// </summary>
	private bool hasInit;
	/// <summary>
	/// Set by UpdataShareData and cleared by RemoveShareInstances.
	/// </summary>
	private bool hasInitialized;
	/// <summary>
	/// Filled by LoadDataAll from the prefab's component; it stays null if the prefab failed to
	/// load or lacks the component.
	/// </summary>
	private PlayerData playerData;
	private GameData gameData;
	private BossData bossData;
	private bool isBattleStartTimeCastleRank;
	private int battleStartTimeCastleRank;
	private bool isMovingTutorialTown;
	private int recoveryPlayCount;
	private int pvNpcPromiseBattleWinCount;
	private int pvNpcBattleLoseCount;
	private bool isPvNpcBattleDraw;
	private bool isPvpBattle;
	private bool isPvNpcBattle;
	private QUEST_TYPE saveQuestType;
	private int saveQuestIndex;
	private int saveQuestNo;
	private bool isQuestBattle;
	private bool isPvpTutorialLoseCount;
	private int bindKinship;
	private Share.HelperTroopsData selectedFriend;
	private int debugEnemyTroopsId;
	private int debugEnemyPartyIndex;
	/// <summary>
	/// Read through the PvPEnemyTeam property; PvPEnemyTeamCount treats null and empty the same, as
	/// zero teams.
	/// </summary>
	private VersusDefenseTeamData[] savePvPEnemyTeam;
	private long savedLongValue;

	/// <summary>
	/// リスタートポイント
	/// </summary>
	public CityMain.RestartPoints isSelectRestart = CityMain.RestartPoints.None;

	/// <summary>
	/// Private, so instances come only from Instance; Awake here only loads the data prefabs and
	/// does not align the rank, which Init does.
	/// </summary>
	private GameDataHolder()
	{
		Awake();
	}

	/// <summary>
	/// インスタンス
	/// </summary>
	public static GameDataHolder Instance
	{
		get
		{
			// Lazy creation: the first caller pays for loading all three data prefabs, and later
			// callers share the same object.
			if (instance == null)
			{
				instance = new GameDataHolder();
			}
			return instance;
		}
	}

	private void Awake()
	{
		LoadDataAll();
	}
	
//---------------------------------------------------------------------------------------------

	/// <summary>
	/// データホルダーの初期化完了フラグ
	/// </summary>
	public bool IsInit
	{
		get
		{
			return hasInit;
		}
		
		private set
		{
			hasInit = value;
		}
	}
	
	/// <summary>
	/// データホルダーの初期化処理完了フラグ
	/// </summary>
	public bool IsInitialized
	{
		get
		{
			return hasInitialized;
		}
		
		private set
		{
			hasInitialized = value;
		}
	}
	
	public GameObject InitializeInstanceObject
	{
		get
		{
			// Reuses an existing scene object of that name if one is found; only an object created
			// here is passed to DontDestroyOnLoad, so the data prefabs parented to it survive
			// scene loads.
			if(instanceObject == null) 
			{
				instanceObject = GameObject.Find(INITIALIZE_OBJECT_NAME);
				if (instanceObject == null)
				{
					instanceObject = new GameObject(INITIALIZE_OBJECT_NAME);
					UnityEngine.Object.DontDestroyOnLoad(instanceObject);
				}
			}
			
			return instanceObject;
		}
	}
	
	/// <summary>
	/// プレイヤーデータ管理クラス
	/// </summary>
	public PlayerData PlayerData
	{
		get
		{
			return playerData;
		}
		
		private set
		{
			playerData = value;
		}
	}

	/// <summary>
	/// プレイヤーデータは保存されているかどうか
	/// </summary>
	private bool IsSavedPlayerData
	{
		get
		{
			// Null-checked so it can be read before LoadDataAll has managed to load the player
			// prefab.
			return PlayerData != null && PlayerData.IsSavedData;
		}
	}
	
	/// <summary>
	/// クライアントの参照系が正しいかどうか
	/// </summary>
	private bool IsRelationRestored
	{
		get
		{
			// False whenever either prefab failed to load, for example when an asset bundle path
			// could not be resolved.
			if (GameData == null || BossData == null)
			{
				return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// ゲームデータ
	/// </summary>
	public GameData GameData
	{
		get
		{
			return gameData;
		}
		
		private set
		{
			gameData = value;
		}
	}
	
	/// <summary>
	/// ボスデータ
	/// </summary>
	public BossData BossData
	{
		get
		{
			return bossData;
		}
		
		private set
		{
			bossData = value;
		}
	}
	
	/// <summary>
	/// 共有データ管理
	/// </summary>
	private ShareFactoryDB ShareFactoryDB
	{
		get
		{
			return ShareFactoryDB.Instance;
		}
	}
	
	/// <summary>
	/// 共有データプレイヤー管理
	/// </summary>
	private SharePlayerDB SharePlayerDB
	{
		get
		{
			return SharePlayerDB.instance;
		}
	}

	/// <summary>
	/// 共有データ　軍隊
	/// </summary>
	private ShareTroopsDB ShareTroopsDB
	{
		get
		{
			return ShareTroopsDB.inst;
		}
	}
	
	/// <summary>
	/// 共有データ　防衛
	/// </summary>
	private ShareDefenseDB ShareDefenseDB
	{
		get
		{
			return ShareDefenseDB.ins;
		}
	}
	
	/// <summary>
	/// 共有データ　スキル
	/// </summary>
	private ShareSkillDB ShareSkillDB
	{
		get
		{
			return ShareSkillDB.Instance;
		}
	}

	/// <summary>
	/// 共有データ　クリスタル
	/// </summary>
	private ShareItemDB ShareCrystalDB
	{
		get
		{
			// Returns the same ShareItemDB instance as the ShareItemDB property, so crystal and
			// item lookups share one store.
			return ShareItemDB;
		}
	}
	
	/// <summary>
	/// 共有データ　アイテム管理
	/// </summary>
	private ShareItemDB ShareItemDB
	{
		get
		{
			return ShareItemDB.Instance;
		}
	}
	
	/// <summary>
	/// 共有データ　クエスト
	/// </summary>
	private ShareQuestDB ShareQuestDB
	{
		get
		{
			return ShareQuestDB.Instance;
		}
	}
	
	/// <summary>
	/// 共有データ　ショップ
	/// </summary>
	public ShareShop ShareShop
	{
		get
		{
			return ShareShop.Instance;
		}
	}
	
	//---------------------------------------------------------------------------------------------

	/// <summary>
	/// シェアツールとして現在時刻を取得
	/// </summary>
	private static DateTime ShareNow
	{
		get
		{
			return ShareTime.Now;
		}
	}
	
	/// <summary>
	/// 値を範囲内に収める
	/// </summary>
	public static long ClampLong(long a, long min, long b)
	{
		// If the bounds arrive reversed they are swapped first, so ClampLong(5, 10, 3) clamps to
		// 3..10 and returns 5, and ClampLong(20, 10, 3) returns 10.
		if (b < min)
		{
			long temp = b;
			b = min;
			min = temp;
		}
		return System.Math.Min(System.Math.Max(a, min), b);
	}

	/// <summary>
	/// コメント
	/// </summary>
	public string Comment
	{
		get
		{
			return ShareFactoryDB.GetCastleData().Comment;
		}
		
		private set
		{
			// A null or empty value is replaced by DefaultComment, so the castle comment is never
			// stored empty through this setter.
			if (string.IsNullOrEmpty(value))
			{
				value = DefaultComment;
			}
			
			ShareFactoryDB.GetCastleData().Comment = value;
		}
	}
	
	/// <summary>
	/// デフォルトのコメント
	/// </summary>
	public string DefaultComment
	{
		get
		{
			return CommonData.DefaultComment;
		}
	}
	
	/// <summary>
	/// 首都ランク
	/// </summary>
	public int CastleRank
	{
		get
		{
			return ShareFactoryDB.GetCastleData().Rank;
		}
		
		private set
		{
			// Routed through ChangeRank, so the rank is clamped to 1..MaxCastleRank and the cached
			// experience total is dropped.
			ChangeRank(value);
		}
	}

	/// <summary>
	/// 戦闘開始時の首都ランク  バトル中人口回復でランクが変わるので代用
	/// </summary>
	public bool IsBattleStartTimeCastleRank
	{
		get
		{
			return isBattleStartTimeCastleRank;
		}

		set
		{
			isBattleStartTimeCastleRank = value;
		}
	}

	/// <summary>
	/// 戦闘開始時の首都ランク  バトル中人口回復でランクが変わるので代用
	/// </summary>
	public int BattleStartTimeCastleRank
	{
		get
		{
			return battleStartTimeCastleRank;
		}

		set
		{
			battleStartTimeCastleRank = value;
		}
	}

	/// <summary>
	/// 最大首都ランク
	/// </summary>
	public int MaxCastleRank
	{
		get
		{
			return ShareFactoryDB.GetMaxCastleRank();
		}
	}

	/// <summary>
	/// 次のランクまでの総経験値
	/// </summary>
	public long TotalNextExp
	{
		get
		{
			// Computed from rank 1 up to the current castle rank; if that sum is really zero it is
			// recomputed on every read.
			if (totalNextExp == 0)
			{
				totalNextExp = CalcTotalNextExp(CastleRank, 1);
			}

			return totalNextExp;
		}
	}

	/// <summary>
	/// 現在の経験値
	/// </summary>
	public long TotalCurrentExp
	{
		get
		{
			return dummyPlayerDb.currentExp;
		}
		
		private set
		{
			// Requires dummyPlayerDb, which LoadDataAll creates; the value is clamped to
			// 0..TotalNextExp, so writing 1200 with a total of 1000 stores 1000.
			dummyPlayerDb.currentExp = ClampLong(value, 0, TotalNextExp);
		}
	}

	/// <summary>
	/// 首都の経験値
	/// </summary>
	public int CastleExp
	{
		get
		{
			return ShareFactoryDB.GetCastleData().Fame;
		}

		private set
		{
			ShareFactoryDB.GetCastleData().Fame = value;
		}
	}
	
	/// <summary>
	/// 保存している人口数
	/// </summary>
	public long SavedPopulationNum
	{
		get
		{
			return ShareFactoryDB.GetCastleData().savePopulation;
		}
	}

	/// <summary>
	/// 人口数
	/// </summary>
	public long PopulationNum
	{
		get
		{
			return SharePlayerDB.GetPlayerData().population;
		}

		set
		{
			// The value is clamped to 0..TotalPopulationNum, so a negative write stores 0 and a
			// write above the maximum stores the maximum; the change flag is raised even if the
			// stored value is unchanged.
			value = ClampLong(value, 0, TotalPopulationNum);
			SharePlayerDB.GetPlayerData().SetPopulation(value);
			changedValues.isChangedPopulation = true;
		}
	}

	/// <summary>
	/// オーバーフロー時の人口
	/// </summary>
	public long OverflowPopulationNum
	{
		get
		{
			// Only a positive override is reported; after OverflowPopulationNum = 0 this again
			// returns the castle's maxPopulation.
			if (overflowPopulationNum > 0)
			{
				return overflowPopulationNum;
			}

			return TotalPopulationNum;
		}
		
		set
		{
			overflowPopulationNum = value;
		}
	}

	/// <summary>
	/// 総人数
	/// </summary>
	public long TotalPopulationNum
	{
		get
		{
			return ShareFactoryDB.GetCastleData().maxPopulation;
		}
		
		set
		{
			// The clamped value (0..MaxGold) goes to developValues, and ChangeRank then copies it
			// into castle maxPopulation; setting 0 leaves maxPopulation unchanged, because
			// ChangeRank copies only positive values.
			developValues.totalPopulationNum = ClampMaxPopulationNum(value);
			ChangeRank(CastleRank);
		}
	}

	/// <summary>
	/// 予備の人口数
	/// </summary>
	public long ReservePopulationNum
	{
		get
		{
			if (RexOnlineProc.IsEnabled())
			{
				return ShareFactoryDB.GetCastleData().reservePopulation;
			}

			return ShareFactoryDB.GetCastleData().reservePopulation;
		}
	}
	
	/// <summary>
	/// 所持金
	/// </summary>
	public int PossessionGold
	{
		get
		{
			return SharePlayerDB.GetPlayerData().gold;
		}
		
		set
		{
			// Clamped to 0..MaxGold before it is stored, so a negative total after spending stores
			// 0.
			value = Mathf.Clamp(value, 0, MaxGold);
			SharePlayerDB.GetPlayerData().SetGold(value);
		}
	}
	
	/// <summary>
	/// 所持金最大値
	/// </summary>
	public int MaxGold
	{
		get
		{
			// Also serves as the upper bound for treasure (ClampMaxCost) and total population
			// (ClampMaxPopulationNum).
			return 999999999;
		}
	}
	
	/// <summary>
	/// 金貨の売却ステップ用
	/// </summary>
	public int GoldSaleStep
	{
		get
		{
			return SharePlayerDB.GetPlayerData().goldSaleStep;
		}
	}

	/// <summary>
	/// 対人戦メダルの数 0,1,2,3
	/// </summary>
	public int PossessionVsMedal
	{
		get
		{
			return SharePlayerDB.GetPlayerData().vs_medal;
		}
		set
		{
			// Clamped to 0..3, the same ceiling that GetMaxMedalNumRemainingTime counts up to.
			value = Mathf.Clamp(value, 0, 3);
			SharePlayerDB.GetPlayerData().SetVsMedal(value);
		}
	}

	/// <summary>
	/// 対人戦メダルが有効かどうか
	/// </summary>
	public bool IsEnableVsMedal
	{
		get
		{
			// True from one medal upward; SetupNewGameData refills the medals to 3 only when this
			// is false.
			return SharePlayerDB.GetPlayerData().vs_medal > 0;
		}
	}

	/// <summary>
	/// フレンドポイント
	/// </summary>
	public int PossessionFriendPoint
	{
		get
		{
			return SharePlayerDB.GetPlayerData().friend_value;
		}
		private set
		{
			SharePlayerDB.GetPlayerData().SetFriendPoint(value);
		}
	}
	
	/// <summary>
	/// 加算フレンドポイント
	/// </summary>
	public int BindFriendPoint
	{
		set
		{
			beforeFriendPoint = value;
			// Only positive amounts are added, so binding 0 or a negative number leaves the total
			// as it was; the setter has no getter and keeps no trace of the amount afterwards.
			if(beforeFriendPoint > 0) //マイナス補正は用意してない
			{
				PossessionFriendPoint += beforeFriendPoint;
			}
			beforeFriendPoint = 0;
		}
	}
	
	/// <summary>
	/// チュートリアル中かどうか
	/// </summary>
	public bool IsMovingTutorialTown
	{
		get
		{
			return isMovingTutorialTown;
		}
		set
		{
			isMovingTutorialTown = value;
		}
	}

	/// <summary>
	/// 兵舎レベル
	/// </summary>
	public int BarracksLevel
	{
		get
		{
			return ShareFactoryDB.GetBarracksData().Level;
		}
		
		private set
		{
			// Looks up the level-info record for the requested level in ShareFactoryDB and applies
			// the whole record to the barracks data through setData.
			ShareFactoryDB.GetBarracksData().setData((Share.FactoryLevelInformation)ShareFactoryDB.GetBarracksLevelInfoByLevel(value));
		}
	}

	/// <summary>
	/// 後の演算用に保持しておく財宝数
	/// </summary>
	public int BindTreasure
	{
		get
		{
			return ShareFactoryDB.GetCastleData().bindTreasure;
		}
		set
		{
			// ClampMaxCost keeps the value within 0..MaxGold; the clamped value is kept in
			// developValues and written to the castle's bindTreasure.
			developValues.treasure = ClampMaxCost(value);
			if(developValues.treasure >= 0)
			{
				ShareFactoryDB.GetCastleData().bindTreasure = developValues.treasure;
			}
		}
	}
	
	/// <summary>
	/// 後の演算用に保持しておく食料量
	/// </summary>
	public int BindFood
	{
		get
		{
			return ShareFactoryDB.GetCastleData().bindFood;
		}
	}
	
	/// <summary>
	/// 後の演算用に保持しておく人口、人数
	/// </summary>
	public int BindPopulation
	{
		get
		{
			return ShareFactoryDB.GetCastleData().bindMorale;
		}
	}

	/// <summary>
	/// 農場レベル
	/// </summary>
	public int FarmLevel
	{
		get
		{
			return ShareFactoryDB.GetPlantData().Level;
		}
		
		private set
		{
			ShareFactoryDB.GetPlantData().setData((Share.FactoryLevelInformation)ShareFactoryDB.GetPlantLevelInfoByLevel(value));
		}
	}

	/// <summary>
	/// ゲートレベル
	/// </summary>
	public int GateLevel
	{
		get
		{
			return ShareFactoryDB.GetDefenseData().Level;
		}
		
		private set
		{
			ShareFactoryDB.GetDefenseData().setData( (Share.FactoryLevelInformation)ShareFactoryDB.GetDefenseLevelInfoByLevel(value));
		}
	}

	/// <summary>
	/// 所持財宝数
	/// </summary>
	public int PossessionTreasure
	{
		get
		{
			return ShareFactoryDB.GetCastleData().treasure;
		}
		set
		{
			// Same flow as BindTreasure: the value is clamped to 0..MaxGold and then written to
			// the castle's treasure, so a negative result after spending stores 0.
			developValues.possessionTreasure = ClampMaxCost(value);
			if(developValues.possessionTreasure >= 0)
			{
				ShareFactoryDB.GetCastleData().treasure = developValues.possessionTreasure;
			}
		}
	}

	/// <summary>
	/// 未プレイ回数表示を回復するゲーム数
	/// </summary>
	public int RecoveryPlayCount
	{
		get
		{
			return recoveryPlayCount;
		}
		
		set
		{
			recoveryPlayCount = value;
		}
	}
	
	/// <summary>
	/// プレイではなく次元石の使用による未プレイ回数回復を行った時に、再度カウント用に引くカウント数
	/// </summary>
	public int CountAfterRecoveryUseCrystalCount
	{
		get
		{
			// One less than RecoveryPlayCount, so a count of 5 gives 4; a count of 0 gives -1.
			return RecoveryPlayCount - 1;
		}
	}

	/// <summary>
	/// NPCとおやくそく戦闘した勝利回数
	/// </summary>
	public int PvNpcPromiseBattleWinCount
	{
		get
		{
			return pvNpcPromiseBattleWinCount;
		}
		
		set
		{
			pvNpcPromiseBattleWinCount = value;
		}
	}
	
	/// <summary>
	/// NPCと敗北した数
	/// </summary>
	public int PvNpcBattleLoseCount
	{
		get
		{
			return pvNpcBattleLoseCount;
		}
		
		set
		{
			pvNpcBattleLoseCount = value;
		}
	}
	
	public bool IsPvNpcBattleDraw
	{
		get
		{
			return isPvNpcBattleDraw;
		}
		
		set
		{
			isPvNpcBattleDraw = value;
		}
	}

	public bool IsPvpBattle
	{
		get
		{
			return isPvpBattle;
		}
		
		set
		{
			isPvpBattle = value;
		}
	}

	public bool IsPvNpcBattle
	{
		get
		{
			return isPvNpcBattle;
		}
		
		set
		{
			isPvNpcBattle = value;
		}
	}
	
	public bool IsPvpTutorialLoseCount
	{
		get
		{
			return isPvpTutorialLoseCount;
		}
		private set
		{
			isPvpTutorialLoseCount = value;
		}
	}
	
	/// <summary>
	/// クエスト種別
	/// </summary>
	public QUEST_TYPE QuestType
	{
		get
		{
			return saveQuestType;
		}
		
		private set
		{
			saveQuestType = value;
		}
	}
	
	/// <summary>
	/// クエストタイプ別で保持するステージインデックス
	/// </summary>
	public int QuestIndex
	{
		get
		{
			return saveQuestIndex;
		}
		
		private set
		{
			saveQuestIndex = value;
		}
	}

	/// <summary>
	/// クエストタイプ別で保持するステージのクエストNo
	/// </summary>
	public int QuestNo
	{
		get
		{
			return saveQuestNo;
		}
		
		private set
		{
			saveQuestNo = value;
		}
	}

	public bool IsQuestBattle
	{
		get
		{
			return isQuestBattle;
		}
		
		set
		{
			isQuestBattle = value;
		}
	}

	/// <summary>
	/// 敵NPC選択にて戦う場合に利用するNPCId
	/// </summary>
	public int SelectedNpcId
	{
		get
		{
			// Zero means "derive it": the NPC id is taken from the QuestNo of the stage at
			// SelectedStageIndex and cached; if no stage is found it stays 0 and the lookup
			// repeats on the next read.
			if (selectedNpcId == 0)
			{
				StageInformation stage = ShareQuestDB.GetStageInfoByNo(SelectedStageIndex);
				if (stage != null)
				{
					selectedNpcId = stage.QuestNo;
				}
			}
			
			return selectedNpcId;
		}

		private set
		{
			selectedNpcId = value;
		}
	}

	/// <summary>
	/// 選択された戦闘ステージIndex  1~n
	/// </summary>
	public int SelectedStageIndex
	{
		get
		{
			// Reading writes 1 back when the field is 0, so after InitSelectStage clears it the
			// next read reports stage 1.
			if (selectedStageIndex == 0) 
			{
				selectedStageIndex = 1;
			}

			return selectedStageIndex;
		}
		
		private set
		{
			selectedStageIndex = value;
		}
	}
	
	/// <summary>
	/// クエストのボーナス情報
	/// </summary>
	public Share.QuestBonusData QuestBonus
	{
		get
		{
			return questBonus;
		}
		
		set
		{
			// Stores the result of value.Clone() rather than the caller's object; null is stored
			// as null.
			if (value != null)
			{
				questBonus = value.Clone();
			}
			else
			{
				questBonus = value;
			}
		}
	}
	
	/// <summary>
	/// 親愛度値の保持
	/// </summary>
	public int BindKinship
	{
		get
		{
			return bindKinship;
		}
		
		set
		{
			bindKinship = value;
		}
	}
	
	/// <summary>
	/// 保持しているフレンド情報
	/// </summary>
	public Share.HelperTroopsData SelectedFriend
	{
		get
		{
			return selectedFriend;
		}
		
		set
		{
			selectedFriend = value;
		}
	}

	//--------------------------------------------------------------------------------------------------


	/// <summary>
	/// リスタートポイント情報を保持
	/// </summary>
	/// <param name="Point">ポイントNo</param>
	/// <param name="RestartTime">リスタート時間</param>
	public void SetCityRestart(  CityMain.RestartPoints Point, DateTime RestartTime )
	{
		// RestartInit puts isSelectRestart back to None; restartPointTime is left as it was.
		isSelectRestart = Point;
		restartPointTime = RestartTime;
	}
	
	/// <summary>
	/// 城を離れた時刻を記録する
	/// </summary>
	public void CitySleep()
	{
		// Uses ShareTime.Now, the same clock as ShareNow, so sleep time and medal timers compare
		// on one time base.
		sleepPointTime = ShareTime.Now;
	}

	/// <summary>
	/// バトルメダルが最大数まで回復するまでの時間
	/// </summary>
	public TimeSpan GetMaxMedalNumRemainingTime()
	{
		Share.SharePlayerData playerData = SharePlayerDB.GetPlayerData();
		TimeSpan ret = TimeSpan.Zero;
		// When vs_medals_over is set, the result is zero; otherwise the time left for the next
		// medal is floored at zero, and one full store interval is added for each further medal up
		// to 3.
		if (!playerData.vs_medals_over)
		{
			// 次の1枚は回復予定時刻まで、残りは1枚ごとの回復時間
			ret = playerData.vs_medal_store_endtime - ShareNow;
			if (ret < TimeSpan.Zero) ret = TimeSpan.Zero;
			// With vs_medal = 1 the loop runs for i = 2 only, so the result is the next medal's
			// remaining time plus one vs_medal_store_time; with 0 medals two intervals are added,
			// with 2 none.
			for (int i = playerData.vs_medal + 1; i < 3; i++) ret += playerData.vs_medal_store_time;
		}
		return ret;
	}

	//--------------------------------------------------------------------------------------------------

	/// <summary>
	/// 共有データのインスタンスを削除する。
	/// </summary>
	public void RemoveShareInstances()
	{
		// Clearing both flags first makes the next Init call run UpdataShareData again against
		// freshly created Share singletons.
		IsInit				= false;
		IsInitialized 		= false;
		
		//マスター情報等変更がある可能性があるものは実行後必ずシングルトン共通系を棄却していく
		ShareFactoryDB	.RemoveInstance();
		SharePlayerDB	.RemoveInstance();
		ShareTroopsDB	.RemoveInstance();
		ShareDefenseDB	.RemoveInstance();
		ShareSkillDB	.RemoveInstance();
		ShareItemDB		.RemoveInstance();
		ShareQuestDB	.RemoveInstance();
		ShareShop		.RemoveInstance();
		ShareTutorial	.RemoveInstance();
		ShareCombine	.RemoveInstance();
		ShareFriendDB	.RemoveInstance();
		ShareGacha		.RemoveInstance();
		ShareInfoTextSet.RemoveInstance();
		ShareMessageBox	.RemoveInstance();
		ShareProduction	.RemoveInstance();
		SharePvp		.RemoveInstance();
	}

	/// <summary>
	/// リスタートポイント情報を初期化しておく
	/// </summary>
	public void RestartInit()
	{
		isSelectRestart = CityMain.RestartPoints.None;
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// デバッグ用の敵パーティのインデックス
	/// </summary>
	public int DebugEnemyPartyIndex
	{
		get
		{
			return debugEnemyPartyIndex;
		}
		
		set
		{
			debugEnemyPartyIndex = value;
		}
	}
	
	/// <summary>
	/// デバッグ用の敵部隊
	/// </summary>
	public int DebugEnemyTroopsId
	{
		get
		{
			return debugEnemyTroopsId;
		}
		
		set
		{
			debugEnemyTroopsId = value;
		}
	}
	
	/// <summary>
	/// 配置防衛の保存状態
	/// </summary>
	private VersusDefenseTeamData[] PvPEnemyTeam
	{
		get
		{
			return savePvPEnemyTeam;
		}
		
		set
		{
			savePvPEnemyTeam = value;
		}
	}
	
	//---------------------------------------------------------------------
	/// <summary>
	///  pvp敵数保持
	/// </summary>
	public int PvPEnemyTeamCount
	{
		get
		{
			if (PvPEnemyTeam != null && PvPEnemyTeam.Length > 0)
			{
				return PvPEnemyTeam.Length;
			}
			
			return 0;
		}
	}

	/// <summary>
	/// 対人のデバッグ用の保持
	/// </summary>
	/// <param name="troopsIndex">部隊パーティのindex</param>
	/// <param name="defenceIndex">防衛部隊保存対象index</param>
	public void SetDebugPvPEnemyTeam(int troopsIndex, int defenceIndex = -1)
	{
		DebugEnemyTroopsId = troopsIndex;
		// Without an explicit index the debug team goes after the saved PvP teams: with two saved
		// teams the index becomes 1 + 2 = 3, with none it becomes 1.
		if (defenceIndex < 0)
		{
			defenceIndex = 1;
			if (PvPEnemyTeamCount > 0)
			{
				defenceIndex += PvPEnemyTeamCount;
			}
		}
		
		DebugEnemyPartyIndex = defenceIndex;
	}
	
	//---------------------------------------------------------------
	/// <summary>
	/// 開発進捗
	/// </summary>
	public CityMain.DEVELOP_TOWN_MODE DevelopTownMode
	{
		get
		{
			return developTownMode;
		}
		set
		{
			// Writing the mode also resets the camera selection to it, so NextDevelopTownMode
			// cycles from the new mode.
			developTownMode = value;
			developTownModeSelect = value;
		}
	}

	/// <summary>
	/// 開発データを保持
	/// </summary>
	public bool IsDevelopTownMode
	{
		get
		{
			// Any mode other than NONE counts as active; NextDevelopTownMode does nothing while it
			// is NONE.
			return !(DevelopTownMode == CityMain.DEVELOP_TOWN_MODE.NONE);
		}
	}

	/// <summary>
	/// 適用させるカメラ
	/// </summary>
	public CityMain.DEVELOP_TOWN_MODE DevelopTownModeSelect
	{
		get
		{
			return developTownModeSelect;
		}
		set
		{
			developTownModeSelect = value;
		}
	}

	/// <summary>
	/// 施設カメラのseqを切り替える
	/// </summary>
	public void NextDevelopTownMode()
	{
		if (!IsDevelopTownMode)
		{
			return;
		}

		// Steps the camera selection to the next enum value; when Select + 1 is not a defined
		// value, the selection goes back to DevelopTownMode instead of leaving the enum.
		int selStep = (int)DevelopTownModeSelect;
		selStep = selStep + 1;
		if (Enum.IsDefined(typeof(CityMain.DEVELOP_TOWN_MODE), selStep))
		{
			DevelopTownModeSelect = (CityMain.DEVELOP_TOWN_MODE)selStep;
		}
		else
		{
			DevelopTownModeSelect = DevelopTownMode;
		}
	}

	public void Init()
	{	
		// データホルダー経由して初期化
		LoadDataAll();

		// LoadDataAll reloads only missing prefabs, and the rank alignment runs only once until
		// RemoveShareInstances clears IsInit.
		if (!IsInit)
		{
			UpdataShareData(true);
			IsInit = true;
		}
		
		// Runs on every Init, so any facility-camera sequence in progress is dropped.
		DevelopTownMode = CityMain.DEVELOP_TOWN_MODE.NONE;
	}

	/// <summary>
	/// ステップに応じたセットアップ
	/// </summary>
	/// <param name="blSkip"></param>
	/// <param name="step"></param>
	public void SetupNewGameData(bool blSkip = false, int step = 1) 
	{
		// -1 makes SetupNewGameDataByStep mark the tutorial finished, and the rental-troop setup
		// below is skipped.
		if (blSkip)
		{
			step = -1;
		}
		else
		{
			NewGameTutorialData  tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
			PvpTutorialData		 pvpTutorialData = ShareTutorial.NowInstance.GetPvpTutorialData();
			//進行ステップが変化したので近い値に調整
			if(step >= 7)
			{
				// Steps are snapped down to 1, 3, 5 or 7: for example 9 becomes 7, 6 becomes 5, 4
				// becomes 3, and 2 or less becomes 1.
				step = 7;
			}
			else if(step >= 5)
			{
				step = 5;
			}
			else if(step >= 3)
			{
				step = 3;
			}	
			else
			{
				step = 1;
			}
			// Before the second connection the castle comment is written directly as empty,
			// bypassing the Comment setter and its default.
			if (!RexOnlineProc.ConnectedSecond)
			{
				ShareFactoryDB.GetCastleData().Comment = string.Empty;
			}
			else
			{
				// Writing the comment back through the setter replaces a null or empty comment
				// with DefaultComment and keeps any other text.
				Comment	 = Comment; // 元のコメント維持	
			}

			Share.SharePlayerData bufferPlayer  = SharePlayerDB.GetPlayerData();
			int plaJwel = CommonData.Jewel;
			// A negative CommonData.Jewel value is stored as 0.
			if(plaJwel < 0)
			{
				plaJwel = 0;
			}
			bufferPlayer.SetJewel(plaJwel);
			// With no medals left, the medals are refilled to 3 and the recovery date is updated,
			// so PvP can be entered straight away.
			if (!IsEnableVsMedal)
			{
				PossessionVsMedal = 3;// PVPは有効化しておく
				SharePlayerDB.GetPlayerData().UpdateRecoverDate();
			}
			tutorialData.IsFinished = false;
			// Only snapped steps 3, 5 and 7 are kept; step 1 stores 0.
			if(3 <= step && step <= 7)
			{
				tutorialData.step = step;
			}
			else
			{
				tutorialData.step = 0;
			}
			pvpTutorialData.IsFinished = false;
			pvpTutorialData.isFirstPvpBattleWin = false;
		}
		// Runs in both the skip and non-skip paths, so a skip always reaches the "finished"
		// branch.
		SetupNewGameDataByStep(step, false);
		// Rental troops are installed only for snapped steps 1 and 3, not when skipping.
		if (!blSkip && step <= 3)
		{
				SetRentalTroopsData();
		}
	}

	/// <summary>
	///貸与部隊に切り替える
	/// </summary>
	/// <param name="blRecovery"></param>
	public void SetRentalTroopsData( bool blRecovery = false)
	{
		//退避
		ShareTroopsDB ShareTropsdb = ShareTroopsDB;
		// The backup must be taken before SetRentalTroopsParty clears every party;
		// ClearRentalTroopsData restores from it.
		backupTroopsBeforeRentalTroops = new BackupTroopsPropeties(ShareTropsdb.GetDataSet(), ShareTropsdb.GetParties());

		//貸与部隊のインストール
		SetRentalTroopsParty(blRecovery);

		// Outside recovery the first helper from ShareTroopsDB, or null if there is none, becomes
		// the selected friend.
		if(!blRecovery)
		{
			//チュートリアル中であるフラグ
			SelectedFriend = GetToturialHelper(true);
		}
		else
		{
			SelectedFriend = null; //念のため初期化しておく
		}
	}

	/// <summary>
	///通常部隊に切り替える
	/// </summary>
	/// <param name="blBack"></param>
	public void ClearRentalTroopsData(bool blBack = false)
	{
		//貸与部隊の取り外し
		if (backupTroopsBeforeRentalTroops != null)
		{
			//退避ポイントに戻す
			ShareTroopsDB ShareTropsdb = ShareTroopsDB;
			// The data set goes back first; then every party is cleared before the saved slot uids
			// are copied in, so parties beyond the backup's length end up empty.
			ShareTropsdb.dataSets = backupTroopsBeforeRentalTroops.dataSet;

			//配置情報を消して
			ResetTroopsPartyInfos();

			//保存リストへ再登録
			ExchangeTroopsPartyInfos(backupTroopsBeforeRentalTroops.troopsPartyInfos);

			//保持していた退避部隊を解放
			backupTroopsBeforeRentalTroops = null;
		}
		else
		{
			// With no backup to restore and online play disabled, the parties are rebuilt from the
			// tutorial rental troops instead; online, nothing happens.
			if (!RexOnlineProc.IsEnabled())
			{
				//初期化して貸与部隊へ切り替える
				if (!blBack)
				{
					SetupTroopsAndDefenseByStep(3, false, 0L);
                }
				else
                {
					SetupTroopsAndDefenseByStep(10, false, 0L);
                }
			}
		}


	}

	/// <summary>
	/// ゲームの開始STEP進行
	/// </summary>
	/// <param name="step"></param>
	public void SetupTownTutorialEnd(int step)
	{
		SetupNewGameDataByStep(step, true);
	}

	/// <summary>
	/// 戦闘ドロップ (開始時はサーバーが決めたもの、戦闘後は拾ったもの)
	/// </summary>
	public List<DropItemData> BattleDropItems
	{
		get { return battleDropItems; }
	}

	/// <summary>
	/// 戦闘ドロップを記録する
	/// </summary>
	public void AddDropItemDataList(DropItemData item)
	{
		// Created on first use, so the list stays null until a drop is recorded; ClearBattleResult
		// sets it back to null.
		if (battleDropItems == null)
		{
			battleDropItems = new List<DropItemData>();
		}
		battleDropItems.Add(item);
	}

	//---------------------------------------------------------------------------------------------

	public bool isLevelUpWaiting;		// 首都のランクアップ演出待ち
	public int normalLevelCache;		// ランクアップ前の首都ランク
	public bool isRestoreLevelUping;	// レベルアップ状態を復元中
	public bool mIsTacticsUsePowerUp;	// 戦術「自軍強化」を次の戦闘にも維持中
	public bool mSPReqreshDebuff;		// 戦術「SPチャージ」を次の戦闘にも維持中

	/// <summary>
	/// 保存用の兵士データから兵士データを作る
	/// </summary>
	public TroopsData ConvertTroopsData(PlayerData.TroopsDataMini mini)
	{
		// Builds a TroopsData from the saved troop number and copies the saved fields; the saved
		// SpecialAttackLevel becomes SkillLevel.
		TroopsData data = new TroopsData(mini.TroopsNo);
		data.Uid = mini.Uid;
		data.IsLocked = mini.IsLock;
		data.Level = mini.Level;
		data.Exp = mini.Exp;
		data.LimitExceedCount = mini.LimitExceedCount;
		data.SkillLevel = mini.SpecialAttackLevel;
		return data;
	}
	public bool isBattleRetry;			// 戦闘のリトライ中
	public bool isBattleContinue;		// 戦闘のコンティニュー中
	public bool isUseFreeGoldDoubleBell;	// 資金二倍の無料ベルを使う戦闘
	public long BonusPopulation;		// 人口温存ボーナス後の人口
	public int pvp_plvId;				// 対人戦の終了時に送るプレイヤーレベルID

	/// <summary>
	/// 戦闘が終わって街に戻ったかどうか
	/// </summary>
	public bool IsEndBattle { get; set; }

	/// <summary>
	/// 端末で保持している街の人口
	/// </summary>
	public long LocalTownScore { get; set; }

	/// <summary>
	/// 毎秒増える人口 (兵士生産力)
	/// </summary>
	public long PopulationPerSecond
	{
		get
		{
			return ShareFactoryDB.GetCastleData().SoldierProduction;
		}
	}

	/// <summary>
	/// ステータスラベルの更新状態
	/// </summary>
	public UpdateStatusLabelStatus _UpdateStatusLabel { get; } = new UpdateStatusLabelStatus();

	/// <summary>
	/// 出発ボタンをすぐ押すかどうか
	/// </summary>
	public bool IsFirstPushStartButton { get; set; }

	/// <summary>
	/// 街のチュートリアル中以外は出発ボタンをすぐ押す
	/// </summary>
	public bool _ExceptVsTutorial_Start
	{
		get
		{
			return !ShareTutorial.NowInstance.IsTownTutorialMode();
		}
	}

	/// <summary>
	/// 訓練対戦をあきらめたかどうか
	/// </summary>
	public bool TrainingVsGiveUp { get; set; }

	/// <summary>
	/// 対戦のセグメントID
	/// </summary>
	public int SegmentId { get; set; }

	/// <summary>
	/// 直前のクリアが再クリアだったかどうか
	/// </summary>
	public bool IsRepeatClear { get; private set; }

	/// <summary>
	/// 戦闘結果を消す
	/// </summary>
	public void ClearBattleResult()
	{
		// Only the result, the drops and the battle materials are cleared; combineMaterials and
		// the friend snapshots keep their values.
		battleResult = null;
		battleDropItems = null;
		materials = null;
	}

	/// <summary>
	/// ステージ選択を初期化する
	/// </summary>
	/// <param name="isAll">クエスト種別まで初期化するか</param>
	public void InitSelectStage(bool isAll)
	{
		// Setting 0 makes SelectedStageIndex read as 1 and SelectedNpcId derive again from that
		// stage; with isAll the quest type goes back to NORMAL.
		SelectedStageIndex = 0;
		SelectedNpcId = 0;
		IsQuestBattle = false;
		if (isAll)
		{
			QuestType = QUEST_TYPE.NORMAL;
			QuestIndex = 0;
			QuestNo = 0;
		}
	}

	/// <summary>
	/// 挑戦するステージを選択する
	/// </summary>
	public void SetSelectStage(QUEST_TYPE questType, int questIndex, int stageNo, bool isQuestBattle)
	{
		QuestType = questType;
		QuestIndex = questIndex;
		SelectedStageIndex = stageNo;
		SelectedNpcId = 0;
		// QuestNo is 0 when stageNo has no stage info; SelectedNpcId is cleared so it is derived
		// again from the new stage.
		StageInformation stage = ShareQuestDB.GetStageInfoByNo(stageNo);
		QuestNo = (stage != null) ? stage.QuestNo : 0;
		IsQuestBattle = isQuestBattle;
	}

	/// <summary>
	/// 選択中のヘルパーの最終援軍時刻を更新する
	/// </summary>
	public void UpdateSelectedHelperLasetHelpTime()
	{
		if (SelectedFriend != null)
		{
			// With no selected friend nothing is updated.
			SelectedFriend.ReadTime = ShareNow;
		}
	}

	/// <summary>
	/// ステージをクリア済みかどうか
	/// </summary>
	public bool IsClearStage(int stageNo)
	{
		// Stage status values used here: below 0 not yet open, 0 newly opened, 1 seen, 2 cleared.
		return ShareQuestDB.GetStageDataStatus(stageNo) == 2;
	}

	/// <summary>
	/// ステージをクリア済みにする
	/// </summary>
	/// <returns>初めてクリアしたかどうか</returns>
	public bool SetClearStageNo(int stageNo)
	{
		// IsRepeatClear is recorded before the status changes, so a second clear of stage 5
		// returns false and leaves the world map untouched.
		IsRepeatClear = IsClearStage(stageNo);
		if (IsRepeatClear)
		{
			return false;
		}

		ShareQuestDB.SetStageDataStatus(stageNo, 2);
		ShareQuestDB.UpdateWorldMapData();
		return true;
	}

	/// <summary>
	/// ステージのNEW表示を消す
	/// </summary>
	public void ClearNewStageNo(int stageNo)
	{
		// Only a status of 0 moves to 1; locked and cleared stages are left alone.
		if (ShareQuestDB.GetStageDataStatus(stageNo) == 0)
		{
			ShareQuestDB.SetStageDataStatus(stageNo, 1);
		}
	}

	/// <summary>
	/// クリアしたステージで新しく行けるようになるステージ番号
	/// </summary>
	public int[] GetNormalStageNosByClearStageNo(int stageNo)
	{
		// Keeps only stages unlocked by this clear that are still unopened (status below 0), so
		// stages already opened or cleared are not reported again.
		return ShareQuestDB.GetStageInfosByClearStageNo(stageNo)
			.Where(info => ShareQuestDB.GetStageDataStatus(info.StageNo) < 0)
			.Select(info => info.StageNo).ToArray();
	}

	/// <summary>
	/// ステージを行けるようにする
	/// </summary>
	public void SetOpenStageNos(int[] stageNos)
	{
		// Every listed stage is set to 0, even one already cleared, and the world map is refreshed
		// once after the loop.
		foreach (int stageNo in stageNos)
		{
			ShareQuestDB.SetStageDataStatus(stageNo, 0);
		}
		ShareQuestDB.UpdateWorldMapData();
	}

	/// <summary>
	/// 全てのステージを行けるようにする (開発用)
	/// </summary>
	public void ChangeWorldMapAllOpenStage(bool isOpen)
	{
		if (!isOpen)
		{
			return;
		}

		// Only unopened stages are raised to 0, so seen or cleared stages keep their status.
		foreach (StageData stageData in ShareQuestDB.GetStageDataSet())
		{
			if (stageData.status < 0)
			{
				stageData.status = 0;
			}
		}
		ShareQuestDB.UpdateWorldMapData();
	}

	//---------------------------------------------------------------------------------------------

	/// <summary>
	/// 保持データを全て用意する
	/// </summary>
	private void LoadDataAll()
	{
		// Each piece is created only when missing, so the constructor and every Init call can run
		// this again without duplicating objects or prefab instances.
		if (changedValues == null)
		{
			changedValues = new ChangedValuesStatus();
		}
		if (dummyPlayerDb == null)
		{
			dummyPlayerDb = new DummyPlayerDB();
		}
		if (developValues == null)
		{
			developValues = new DevelopValuesStatus();
		}

		// A failed load leaves the property null, and the next LoadDataAll tries that path again.
		if (PlayerData == null)
		{
			PlayerData = LoadDataPrefab<PlayerData>(PLAYER_DATA_PREFAB_PATH);
		}
		if (GameData == null)
		{
			GameData = LoadDataPrefab<GameData>(GAME_DATA_PREFAB_PATH);
		}
		if (BossData == null)
		{
			BossData = LoadDataPrefab<BossData>(BOSS_DATA_PREFAB_PATH);
		}
	}

	/// <summary>
	/// データのプレハブを初期化オブジェクトの下に作る
	/// </summary>
	private T LoadDataPrefab<T>(string path) where T : Component
	{
		// Returns null when the asset is missing or is not a GameObject; GetComponent can also
		// return null when the prefab lacks T.
		GameObject prefab = RexAssetBundle.Load(path) as GameObject;
		if (prefab == null)
		{
			return null;
		}

		GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		// Parenting under the persistent initialization object keeps the data objects alive across
		// scene loads.
		obj.transform.parent = InitializeInstanceObject.transform;
		return obj.GetComponent<T>();
	}

	/// <summary>
	/// 共有データを保持データに合わせる
	/// </summary>
	private void UpdataShareData(bool isInit)
	{
		// Re-applying the current rank pushes any stored development population into the castle
		// data and clears the cached experience total.
		ChangeRank(CastleRank);
		IsInitialized = isInit;
	}

	/// <summary>
	/// 首都ランクを変更し、開発後の総人口を反映する
	/// </summary>
	private void ChangeRank(int rank)
	{
		Share.CastleData castleData = ShareFactoryDB.GetCastleData();
		int beforeRank = castleData.Rank;
		// The rank is clamped to 1..MaxCastleRank, so 0 becomes 1.
		castleData.ChangeRank(Mathf.Clamp(rank, 1, MaxCastleRank));
		// A rise from an earlier rank above 0, for example 3 to 5, sets isLevelUpWaiting and
		// stores 3 in normalLevelCache; the first rank set from 0 shows no level-up.
		if (castleData.Rank > beforeRank && beforeRank > 0)
		{
			isLevelUpWaiting = true;
			normalLevelCache = beforeRank;
		}
		if (developValues.totalPopulationNum > 0)
		{
			castleData.maxPopulation = developValues.totalPopulationNum;
		}
		// Forces TotalNextExp to recompute for the new rank.
		totalNextExp = 0;
	}

	/// <summary>
	/// ランクnから現在のランクまでに必要な総経験値
	/// </summary>
	private long CalcTotalNextExp(int currentRank, int n)
	{
		// Delegates the sum to ShareFactoryDB.SumTotalFameRequireRankUp, passing the current rank
		// and n unchanged.
		return ShareFactoryDB.SumTotalFameRequireRankUp(currentRank, n);
	}

	/// <summary>
	/// 資金を範囲内に収める
	/// </summary>
	private int ClampMaxCost(int value)
	{
		// Clamps to 0..999999999.
		return Mathf.Clamp(value, 0, MaxGold);
	}

	/// <summary>
	/// 総人口を範囲内に収める
	/// </summary>
	private long ClampMaxPopulationNum(long value)
	{
		// Clamps to 0..MaxGold, i.e. 0..999999999.
		return ClampLong(value, 0, MaxGold);
	}

	/// <summary>
	/// 部隊編成を全て外す
	/// </summary>
	private void ResetTroopsPartyInfos()
	{
		foreach (TroopsPartyInformation party in ShareTroopsDB.GetParties())
		{
			// A uid of 0 is written to every slot of every party, emptying the whole formation.
			for (int i = 0; i < TroopsPartyInformation.MAX_PARTY_SIZE; i++)
			{
				party.SetTroopsUid(i, 0);
			}
		}
	}

	/// <summary>
	/// 部隊編成を退避していた編成に入れ替える
	/// </summary>
	private void ExchangeTroopsPartyInfos(TroopsPartyInformation[] partyInfos)
	{
		TroopsPartyInformation[] parties = ShareTroopsDB.GetParties();
		// Copies slot uids party by party up to the shorter of the two arrays; extra saved parties
		// are ignored.
		for (int p = 0; p < parties.Length && p < partyInfos.Length; p++)
		{
			for (int i = 0; i < TroopsPartyInformation.MAX_PARTY_SIZE; i++)
			{
				parties[p].SetTroopsUid(i, partyInfos[p].GetTroopsUid(i));
			}
		}
	}

	/// <summary>
	/// 貸与部隊を最初の編成に組む
	/// </summary>
	private void SetRentalTroopsParty(bool blRecovery)
	{
		ResetTroopsPartyInfos();
		int[] rentalUids = ShareTutorial.NowInstance.GetNewGameTutorialData().initTroopsGroup;
		// With no stored rental uids outside recovery, rentals are built from master troops that
		// are their own level-1 form, up to MAX_PARTY_SIZE of them; they replace the troop data
		// set and their uids are stored in the tutorial data.
		if (rentalUids == null && !blRecovery)
		{
			// 貸与部隊はマスターデータの基本の部隊(レベル1)から、編成の枠の数だけ
			TroopsData[] rentals = ShareTroopsDB.GetInfos().Where(info => info.ParamInfo.Level1No == info.ParamInfo.No).Take(TroopsPartyInformation.MAX_PARTY_SIZE)
				.Select(info => new TroopsData(info.ParamInfo.No)).ToArray();
			for (int i = 0; i < rentals.Length; i++)
			{
				// Rental uids run from 1 upward, matching their slot order.
				rentals[i].Uid = i + 1;
			}
			ShareTroopsDB.dataSets = rentals;
			rentalUids = ShareTutorial.NowInstance.GetNewGameTutorialData().initTroopsGroup = rentals.Select(t => t.Uid).ToArray();
		}

		TroopsPartyInformation party = ShareTroopsDB.GetPartyByIndex(0);
		// In recovery with no stored uids, party 0 stays empty after the reset above.
		for (int i = 0; rentalUids != null && i < TroopsPartyInformation.MAX_PARTY_SIZE && i < rentalUids.Length; i++)
		{
			party.SetTroopsUid(i, rentalUids[i]);
		}
	}

	/// <summary>
	/// チュートリアルで使うヘルパー
	/// </summary>
	private Share.HelperTroopsData GetToturialHelper(bool isTutorial)
	{
		// Returns the first helper only; null when not in the tutorial or when no helpers exist.
		Share.HelperTroopsData[] helpers = ShareTroopsDB.GetHelpers();
		if (!isTutorial || helpers == null || helpers.Length == 0)
		{
			return null;
		}
		return helpers[0];
	}

	/// <summary>
	/// 進行ステップに合わせてチュートリアルの状態を整える
	/// </summary>
	/// <param name="step">進行ステップ(-1:チュートリアルを飛ばした)</param>
	/// <param name="isTownTutorialEnd">休憩ポイントの案内を終えた時</param>
	private void SetupNewGameDataByStep(int step, bool isTownTutorialEnd)
	{
		NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
		// A negative step marks the tutorial finished and turns tutorial mode off.
		if (step < 0)
		{
			// チュートリアルを飛ばしたので終了済みにする
			tutorialData.IsFinished = true;
			tutorialData.modeTutorial = false;
			return;
		}
		// Only the end of the town guidance records the rest index; other steps change nothing
		// here.
		if (isTownTutorialEnd)
		{
			// 案内を終えた休憩ポイントを覚えておく
			tutorialData.EndTutorialRestIndex = step;
		}
	}

	/// <summary>
	/// 退避した部隊が無い時、編成を初期化してチュートリアルの部隊を組み直す
	/// </summary>
	/// <param name="step">進行ステップ</param>
	/// <param name="isTownTutorialEnd">休憩ポイントの案内を終えた時</param>
	/// <param name="leaderTroopsUid">先頭に置く部隊(0:置かない)</param>
	private void SetupTroopsAndDefenseByStep(int step, bool isTownTutorialEnd, long leaderTroopsUid)
	{
		// Rebuilds party 0 from the rental troops; a positive leaderTroopsUid is then set as that
		// party's leader.
		SetRentalTroopsParty(false);
		if (leaderTroopsUid > 0)
		{
			ShareTroopsDB.GetPartyByIndex(0).SetLeaderTroopsUid((int)leaderTroopsUid);
		}
	}

	/// <summary>
	/// チュートリアルの進行状況を進行ステップに合わせる
	/// </summary>
	public void SetupTutorialStatus()
	{
		// The step comes from RexStayProc; step 9 or above counts as finished, so step 8 keeps
		// tutorial mode on and IsFinished false.
		int step = SingletonMonoBehaviour<RexStayProc>.Instance.TutorialStep;
		NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
		// 9:VS説明 から先は最初のチュートリアルを終えている
		tutorialData.step = step;
		tutorialData.IsFinished = step >= 9;
		tutorialData.modeTutorial = step < 9;
	}

	/// <summary>
	/// サーバーを使わずに遊ぶ時の共有データを作り直す
	/// </summary>
	public void SetupStandaloneShareData()
	{
		// Order matters: removing first clears IsInit, so Init rebuilds the Share data and runs
		// the rank alignment again.
		RemoveShareInstances();
		Init();
	}

	/// <summary>
	/// 保持しているヘルパー候補 (チュートリアル中はチュートリアルのヘルパーのみ、それ以外は無し)
	/// </summary>
	public Share.HelperTroopsData[] GetAnyHelpers(int num)
	{
		// Returns at most one helper whatever num is; null when num is 0 or less, or when there is
		// no tutorial helper.
		Share.HelperTroopsData helper = GetToturialHelper(SingletonMonoBehaviour<RexStayProc>.Instance.IsTutorial);
		if (helper == null || num <= 0)
		{
			return null;
		}
		return new Share.HelperTroopsData[] { helper };
	}

	/// <summary>
	/// パーティの出撃ゲージと、編成コストが兵士生産力の範囲内か
	/// </summary>
	public void GetSortieGaugeInParty(TroopsPartyInformation party, out int sortieGauge, out bool isAvailableCost)
	{
		sortieGauge = party.GetSortieGauge();
		// Cost equal to the soldier production still counts as available.
		isAvailableCost = party.GetCost() <= ShareFactoryDB.GetCastleData().SoldierProduction;
	}

	/// <summary>
	/// 防衛テストから戻った時に開く防衛編成のページ
	/// </summary>
	public int DefenseFocusIndex { get; set; }

	/// <summary>
	/// VSチュートリアルを中断したので貸与部隊を外す
	/// </summary>
	public void PvpTutorialCanceled()
	{
		// Passes true so that, without a backup, the offline rebuild uses step 10 instead of 3.
		ClearRentalTroopsData(true);
	}

	/// <summary>
	/// サーバーを使わずに遊ぶ時、チュートリアルの進行ステップを端末のチュートリアルデータが持つ休憩ポイントに合わせる
	/// </summary>
	/// <param name="restIndex">進行ステップ(合わせた休憩ポイントが返る)</param>
	/// <returns>チュートリアルデータが進行ステップを持っていた時</returns>
	public bool CheckTutorialDebugSetting(ref int restIndex)
	{
		NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
		// restIndex is left unchanged when this returns false.
		if (tutorialData.IsFinished || tutorialData.step <= 0)
		{
			return false;
		}
		restIndex = tutorialData.step;
		return true;
	}

	/// <summary>
	/// チュートリアルのクエストで手に入れた部隊が手元に無ければ、初期部隊以外の手持ちの部隊から選び直す
	/// </summary>
	public void CheckTutorialQuestGetTroopUids()
	{
		NewGameTutorialData tutorialData = ShareTutorial.NowInstance.GetNewGameTutorialData();
		ShareTroopsDB troopsDB = ShareTroopsDB;
		// Keeps the quest uids the player still owns: with initQuestGroup {7, 8} and only troop 8
		// owned, the result is {8}.
		int[] questUids = (tutorialData.initQuestGroup ?? new int[0]).Where(uid => troopsDB.GetTroopsDataByUid(uid) != null).ToArray();
		if (questUids.Length == 0)
		{
			// Falling back, owned uids outside the initial group are chosen: owning {1, 2, 5} with
			// initial {1, 2} gives {5}; if that is empty every owned uid is used, and owning none
			// stores an empty array.
			int[] defaultUids = tutorialData.initTroopsGroup ?? new int[0];
			TroopsData[] troops = troopsDB.GetDataSet() ?? new TroopsData[0];
			questUids = troops.Select(t => t.Uid).Where(uid => !defaultUids.Contains(uid)).ToArray();
			if (questUids.Length == 0)
			{
				questUids = troops.Select(t => t.Uid).ToArray();
			}
		}
		tutorialData.initQuestGroup = questUids;
	}

	/// <summary>
	/// VSチュートリアルを終えた褒美のガーディアンを、まだ一体も持っていなければ付与する
	/// </summary>
	public void AddTutorialGetGaurdian()
	{
		ShareDefenseDB defenseDB = ShareDefenseDB.ins;
		GuardianData[] guardians = defenseDB.GetGuardianDataSet() ?? new GuardianData[0];
		GuardianInformation[] infos = defenseDB.GetGuardianInfos();
		// Nothing is added when a guardian is already owned or no guardian master info exists.
		if (guardians.Length > 0 || infos == null || infos.Length == 0)
		{
			return;
		}
		GuardianInformation info = infos[0];
		int[] skills = new int[4];
		// Built from the first master entry with four zero skill slots; BossData must be loaded to
		// compute the skill adjustment.
		GuardianParameterInformation param = new GuardianParameterInformation(info.element, info.baseHP, info.baseATK, info.baseRUN, info.personarity, false, skills, BossData.GetGuardianAdjustmentInfoFromSkills(skills), info.guardianType);
		defenseDB.guardianDataSet = new GuardianData[] { new GuardianData(1, info.guardianNo, param) };
	}

	/// <summary>
	/// 城壁の追加HP (城壁に置いたガーディアンの補正込みHP。兵士を置いた城壁は0)
	/// </summary>
	public int CalcCastleWallAdditionHp(CastleWallInformation wallData, int wallLevel)
	{
		// A null wall, a wall without a guardian, or a missing guardian gives 0; otherwise the
		// guardian's fixed HP is returned.
		if (wallData == null || !wallData.isGuardian)
		{
			return 0;
		}
		GuardianData guardian = wallData.getGuardianData();
		return (guardian != null) ? guardian.ParamInfo.ParamFixedHp : 0;
	}
}
