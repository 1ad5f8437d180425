/*
 * Spawns battle units at this object's position from a table of spawn parameters, each keyed by a
 * spawn timing. A caller picks a timing with SpawnStart or NextWaveStart, which selects the
 * matching entry, enters START and spawns one unit at once. Update then calls SpawnExecute every
 * frame, which counts a timer down and spawns again until the count reaches SpawnCount, or without
 * limit when it is -1. SpawnUnit dispatches on the unit type to per-type builders that instantiate
 * a prefab, fill it from the battle's gameData and register it with the battle, then advances the
 * count and timer and attaches drop-item data. Bosses are built ahead by the InitBoss coroutine
 * and only shown when their spawn comes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SwipeSpawnPoint : MonoBehaviour
{
	/// <summary>
	/// Chooses the builder SpawnUnit calls; GetAllSpawnUnitPreloadAssetName and IsPriorityType
	/// switch on it too.
	/// </summary>
	public enum SPAWN_UNIT_TYPE
	{
		SOLDIER = 0,
		BOSS,
		MIDDLE_BOSS,
		OBSTACLE,
		BATTERY,
		MARSHY,
		POISON_MARSHY,
		MINE,
		CAPTURE,
		AMBUSH,
	}

	/// <summary>
	/// Only START makes Update spawn. STANDBY is the initial value of _state, and ChangeState
	/// resets the counters on entering START.
	/// </summary>
	public enum STATE
	{
		STANDBY = 0,
		START,
		END,
	}

	/// <summary>
	/// One entry per spawn timing; lookups scan SpawnParameters in order and take the first entry
	/// whose SpawnTiming matches.
	/// </summary>
	[System.Serializable]
	public class SpawnParameter
	{
		/// <summary>
		/// Matched against the timing given to SpawnStart; NextWaveStart and SpawnStandbyUnit
		/// always look for 1.
		/// </summary>
		public int SpawnTiming;
		public SPAWN_UNIT_TYPE UnitType;
		public int ParameterNo;
		public int Level;
		/// <summary>
		/// Seconds added to _timer after each spawn, so it is the delay before the next one.
		/// </summary>
		public float SpawnInterval;
		/// <summary>
		/// -1 means no limit in SpawnStart and SpawnExecute, while IsSpawnAllUnit then reports true
		/// at once because any count is at least -1.
		/// </summary>
		public int SpawnCount;
		/// <summary>
		/// When true, SpawnSoldier overwrites the created team's TargetType with EnemyTargetType.
		/// </summary>
		public bool isFixedEnemyTargetType;
		public SwipeTeam.TARGET_TYPE EnemyTargetType;
		/// <summary>
		/// A nonzero value lets the first spawn in SpawnStart alert idle enemy soldiers, and
		/// SpawnSoldier uses it to look up ambush stat multipliers.
		/// </summary>
		public int ambushNo;
		/// <summary>
		/// Used by SpawnAmbush as the general number when the ambush data's GeneralNo is 0.
		/// </summary>
		public int ambushGeneralNo;
	}
	
	public const string PREF_SPAWN_POINT_OBJ = "GamePrefab/SpawnPoint/SpawnPoint_Obj";							//!< スポーンポイント
	
	public int SpawnPointNo;
	/// <summary>
	/// Filled in the inspector or replaced by StationInit; every lookup indexes it with
	/// _spawnParameterNo.
	/// </summary>
	public SpawnParameter[] SpawnParameters;

	protected SwipeBattle _battle;
	// メンバ
	private STATE _state;
	/// <summary>
	/// Countdown to the next spawn. Overshoot carries over: with interval 2, a timer at -0.1
	/// becomes 1.9 after the spawn.
	/// </summary>
	private float _timer;
	/// <summary>
	/// Units created for the current entry since START was last entered; compared with SpawnCount
	/// and with dropItemSpawnRampartNo.
	/// </summary>
	private int _count;
	/// <summary>
	/// Battle time since the last state change; ChangeState clears it.
	/// </summary>
	private float _envelopeTime;

	/// <summary>
	/// Index of the entry chosen by the last timing lookup; it keeps its old value when no entry
	/// matches.
	/// </summary>
	private int _spawnParameterNo;
	/// <summary>
	/// Built by InitBoss, shown by SpawnBoss and given drop items by SetDropItemData.
	/// </summary>
	private SwipeBossBase _boss;
	/// <summary>
	/// Copied onto every unit and boss built here.
	/// </summary>
	private int _rampartNo;
	private Share.DropItemData _dropItemData;
	public int rampartNo
	{
		get { return _rampartNo; }
		set { _rampartNo = value; }
	}
	/// <summary>
	/// Together with dropItemSpawnRampartNo, selects which spawned unit carries dropItemData.
	/// </summary>
	private int _dropItemSpawnTiming;
	public Share.DropItemData dropItemData
	{
		get { return _dropItemData; }
		private set { _dropItemData = value; }
	}
	public int dropItemSpawnTiming
	{
		get { return _dropItemSpawnTiming; }
		private set { _dropItemSpawnTiming = value; }
	}
	/// <summary>
	/// Compared with _count after it is incremented, so 1 means the first unit of that timing.
	/// </summary>
	private int _dropItemSpawnRampartNo;
	public int dropItemSpawnRampartNo
	{
		get { return _dropItemSpawnRampartNo; }
		private set { _dropItemSpawnRampartNo = value; }
	}



	//=========================================================================
	// システム.
	//=========================================================================

	// 初期化.
	void Awake()
	{
		// Requires a scene object named SwipeBattle; Find returns null otherwise and this line
		// throws.
		_battle = GameObject.Find("SwipeBattle").GetComponent<SwipeBattle>();
		// Children flagged isEditorOnly are destroyed here so they take no part in the battle.
		UnitBase[] disableUnit = this.gameObject.GetComponentsInChildren<UnitBase>();
		foreach (UnitBase unit in disableUnit)
		{
			if (unit.isEditorOnly)
			{
				Destroy(unit.gameObject);
			}
		}
	}

	// 開始.
	void Start()
	{
		_timer = 0.0f;
	}

	// 更新.
	void Update()
	{
		// Only battle time counts, so pauses do not advance it.
		if (_battle.IsTimeProgress())
			_envelopeTime += Time.deltaTime;
	
		switch (_state)
		{
		case STATE.STANDBY:
			// 何もしない.
			break;

		case STATE.START:
			// 生成実行.
			SpawnExecute();
			break;

		case STATE.END:
			// 何もしない.
			break;
		}
	}

	/// <summary>
	/// Replaces the whole table with this one entry.
	/// </summary>
	public void StationInit(SpawnParameter spawnParameter)
	{
		SpawnParameters = new SpawnParameter[1];
		SpawnParameters[0] = spawnParameter;
	}


	/// <summary>
	/// Builds a one-unit entry. SpawnInterval and ambushNo stay 0, so SpawnStart spawns it without
	/// alerting idle soldiers.
	/// </summary>
	public void StationInit(int spawnTiming, SPAWN_UNIT_TYPE unitType, int parameterNo, int level, int ambushGeneralNo=0)
	{
		SpawnParameter spawnParameter = new SpawnParameter();
		spawnParameter.SpawnTiming = spawnTiming;
		spawnParameter.UnitType = unitType;
		spawnParameter.ParameterNo = parameterNo;
		spawnParameter.Level = level;
		spawnParameter.SpawnCount = 1;// プレイヤー側では１しか使用しない.
		spawnParameter.isFixedEnemyTargetType = false;
		spawnParameter.EnemyTargetType = SwipeTeam.TARGET_TYPE.FAR;
		spawnParameter.ambushGeneralNo = ambushGeneralNo;
		SpawnParameters = new SpawnParameter[1];
		SpawnParameters[0] = spawnParameter;
	}

	//=========================================================================
	// 生成.
	//=========================================================================

	// 生成開始.
	public void SpawnStart(int spawnTiming)
	{
		// 生成タイミング指定.
		SpawnParameter parameter;
		// If no entry matches, _spawnParameterNo keeps its previous value and that entry is
		// spawned.
		for (int i = 0; i < SpawnParameters.Length; i++)
		{
			if(SpawnParameters[i].SpawnTiming == spawnTiming)
			{
				_spawnParameterNo = i;
				break;
			}
		}

		// 生成開始.
		ChangeState(STATE.START);
		// ChangeState above resets _count and _timer only when the state was not already START;
		// calling again while started keeps the running count.
		parameter = SpawnParameters[_spawnParameterNo];
		// The first unit comes at once instead of waiting for Update. With SpawnCount 3, _count
		// becomes 1 here and SpawnExecute makes the other two SpawnInterval apart.
		if (_count < parameter.SpawnCount || parameter.SpawnCount == -1)
		{
			// A zero ambushNo selects solo idle mode, which skips the alert to idle enemy
			// soldiers.
			if(parameter.ambushNo != 0)
			{
				SpawnUnit(parameter);
			}
			else
			{
				SpawnUnit(parameter, true);
			}
		}
	}

	//ウェーブ進行時スポーン時処理
	public void NextWaveStart(bool isEnemyTypeFixed)
	{
		// 生成するユニットと倍率をセットする
		for (int i = 0; i < SpawnParameters.Length; i++)
		{
			// Always starts the timing-1 entry, whatever wave is running.
			if (SpawnParameters[i].SpawnTiming == 1)
			{
				_spawnParameterNo = i;
				break;
			}
		}
		
		// 生成開始への変更
		ChangeState(STATE.START);
		// Unlike SpawnStart, there is no count check here. A true isEnemyTypeFixed lets the spawn
		// alert idle soldiers.
		SpawnUnit(SpawnParameters[_spawnParameterNo], !isEnemyTypeFixed);
	}

	// 待機状態のユニットを生成(マルチ時の敵側の初期配置用)
	public void SpawnStandbyUnit()
	{
		// 生成する一番最初のユニットを取得
		for (int i = 0; i < SpawnParameters.Length; i++)
		{
			// Uses the timing-1 entry, like NextWaveStart, but never changes state, so Update does
			// not continue spawning.
			if (SpawnParameters[i].SpawnTiming == 1)
			{
				_spawnParameterNo = i;
				break;
			}
		}
		
		//最初のウェーブを待機状態で生成
		SpawnUnit(SpawnParameters[_spawnParameterNo]);
		
		// 状態変更
		_timer = 0.0f;
		// The spawn above raised _count and _timer, so they are cleared for the next SpawnStart;
		// the index resets to 0 whichever entry matched.
		_count = 0;
		_spawnParameterNo = 0;
	}

	/// <summary>
	/// 全てのスポーンで使用されるアセット名を取得します
	/// </summary>
	public string[] GetAllSpawnUnitPreloadAssetName()
	{
		// Lists the paths the builders below load, so they can be loaded in advance. Soldier and
		// boss entries add nothing, and duplicates are kept: two battery entries add the warning
		// effect twice.
		var assetNames = new List<string>();

		for (int i = 0; i < SpawnParameters.Length; i++)
		{
			var pathName = string.Empty;
			switch (SpawnParameters[i].UnitType)
			{
			case SPAWN_UNIT_TYPE.SOLDIER:
				break;
			case SPAWN_UNIT_TYPE.BOSS:
				break;
			case SPAWN_UNIT_TYPE.MIDDLE_BOSS:
				break;
			case SPAWN_UNIT_TYPE.OBSTACLE:
				pathName = "GamePrefab/E_Fence01_Obj";
				break;
			case SPAWN_UNIT_TYPE.BATTERY:
				{
					// Same BallisticType test as SpawnBattery, so the listed cannon matches the
					// one instantiated.
					var battery = _battle.gameData.GetBatteryParameter(SpawnParameters[i].ParameterNo);
					if (battery.BallisticType == 0)
					{
						pathName = "GamePrefab/E_Cannon01_Obj";
					}
					else
					{
						pathName = "GamePrefab/E_Cannon02_Obj";
					}
					assetNames.Add("Effects/Misc/E_Warning01");
				}
				break;
			case SPAWN_UNIT_TYPE.MARSHY:
				pathName = "GamePrefab/E_Numa01_Obj";
				break;
			case SPAWN_UNIT_TYPE.POISON_MARSHY:
				pathName = "GamePrefab/E_Numa02_Obj";
				break;
			case SPAWN_UNIT_TYPE.MINE:
				pathName = "GamePrefab/Trap/SwipeMine_Obj";
				assetNames.Add("Effects/Misc/E_TrapBomb01");
				break;
			case SPAWN_UNIT_TYPE.CAPTURE:
				pathName = "GamePrefab/Trap/SwipeCapture_Obj";
				assetNames.Add("Effects/Misc/E_TrapStun01");
				break;
			case SPAWN_UNIT_TYPE.AMBUSH:
				var parameter = _battle.gameData.GetAmbushParameter(SpawnParameters[i].ParameterNo);
				// Same ColliderType choice as SpawnAmbush.
				if (parameter.ColliderType == 1)
				{
					pathName = "GamePrefab/SpawnPoint/AmbushSpawnPointBox_Obj";
				}
				else
				{
					pathName = "GamePrefab/SpawnPoint/AmbushSpawnPoint_Obj";
				}
				break;
			}

			// An empty path marks the types that add no prefab.
			if (pathName != string.Empty)
			{
				assetNames.Add(pathName);
			}
		}

		return assetNames.ToArray();
	}

	// 生成実行.
	private void SpawnExecute()
	{
		// パラメータ取得.
		SpawnParameter parameter = SpawnParameters[_spawnParameterNo];
		
		// The timer runs only while battle time progresses.
		if (_battle.IsTimeProgress())
			_timer -= Time.deltaTime;

		// Example: _timer 0.5 with 0.6 elapsed reaches -0.1, so a unit spawns this frame.
		if (_timer > 0.0f)
			return;
	
		//生成数に足りていなければ生成
		if (_count < parameter.SpawnCount || parameter.SpawnCount == -1)
		{
			SpawnUnit(parameter);

			// After each timed spawn, the forbidden area is recalculated at its sortie target's
			// position.
			if (_battle.Forbarrier != null)
			{
				_battle.Forbarrier.ChangeForbiddenPosition(_battle.Forbarrier.m_sortieTgtObj.position, null, true);
			}
		}
	}

	// 生成したユニットの情報を記録
	private void SpawnUnit(SpawnParameter parameter, bool UnitSoloIdleMode = false)
	{
		UnitBase unit = null;

		//タイプ別で生成
		switch (parameter.UnitType)
		{
		case SPAWN_UNIT_TYPE.SOLDIER:
			unit = SpawnSoldier(parameter);
			break;

		case SPAWN_UNIT_TYPE.BOSS:
			unit = SpawnBoss(parameter);
			break;

		case SPAWN_UNIT_TYPE.MIDDLE_BOSS:
			unit = SpawnMiddleBoss(parameter);
			break;

		case SPAWN_UNIT_TYPE.OBSTACLE:
			unit = SpawnObstacle(parameter);
			break;

		case SPAWN_UNIT_TYPE.BATTERY:
			unit = SpawnBattery(parameter);
			break;

		case SPAWN_UNIT_TYPE.MARSHY:
			unit = SpawnMarshy(parameter);
			break;

		case SPAWN_UNIT_TYPE.POISON_MARSHY:
			unit = SpawnPoisonMarshy(parameter);
			break;

		case SPAWN_UNIT_TYPE.MINE:
			unit = SpawnMine(parameter);
			break;

		case SPAWN_UNIT_TYPE.CAPTURE:
			unit = SpawnCapture(parameter);
			break;

		case SPAWN_UNIT_TYPE.AMBUSH:
			unit = SpawnAmbush(parameter);
			break;
		}

		//生成したユニットパラメータ設定
		if (unit != null)
		{
			//兵士・ボス生成時はアイドリング状態にしている他ユニットに敵でないかを警告させる
			if (unit.IsSoldier() || unit.IsBoss())
			{
				// Solo idle mode skips the alert, so idle enemies are not prompted to react to
				// this unit.
				if (!UnitSoloIdleMode)
				{
					// Collects living soldiers hostile to the new unit's player number; each gets
					// to check the newcomer as a target.
					List<UnitBase> unitList = _battle.GetUnitList(
						other => other.IsAliveEnemy(unit.PlayerNumber) && other.IsSoldier());
					foreach (UnitBase stayUnit in unitList)
					{
						stayUnit.SpawnEnemyTargetCheck(unit);
					}
				}
			}

			// Count and interval advance only when a unit was created. A null result, such as
			// SpawnBoss without a prepared boss, leaves both unchanged, so SpawnExecute retries
			// next frame.
			_count++;
			_timer += parameter.SpawnInterval;

			// Example: timing 2 with rampart number 3 puts the item on the third unit spawned for
			// timing 2; every other unit has ItemData cleared, including a boss given data
			// earlier.
			if (dropItemData != null && dropItemSpawnTiming == parameter.SpawnTiming && dropItemSpawnRampartNo == _count)
			{
				unit.ItemData = dropItemData;
			}
			else
			{
				unit.ItemData = null;
			}
		}
	}

	//ユニットを生成する
	private UnitBase SpawnSoldier(SpawnParameter parameter)
	{
		// 中ボスかどうか.
		bool isMedium = false;
		// True only when reached through SpawnMiddleBoss.
		if (parameter.UnitType == SPAWN_UNIT_TYPE.MIDDLE_BOSS)
		{
			isMedium = true;
		}
	
		// 生成した兵.
		SwipeBattle.PlayerGeneralData data = new SwipeBattle.PlayerGeneralData();
		data.generalParameter = _battle.gameData.GetGeneralParameter(parameter.ParameterNo);
		_battle.gameData.GetGeneralLevelParameter(
			data.generalParameter.LevelType, parameter.Level, out data.generalLevelParameter, true);
		GameObject team = _battle.CreateTeam(1, isMedium, data, gameObject.transform.position, 
			false, rampartNo);

		if (team)
		{
			SwipeTeam swipeTeam = team.GetComponent<SwipeTeam>();
			if (parameter.isFixedEnemyTargetType)
			{
				swipeTeam.TargetType = parameter.EnemyTargetType;
			}

			// Looked up by ambushNo, not ParameterNo. When it returns null, the stats stay as
			// created. Otherwise attack, ranged attack, speed and vitality are scaled, and
			// CalcMaxMoveSpeed runs after MaxMoveSpeed changes.
			GameData.AmbushParameter ambushParam = _battle.gameData.GetAmbushParameter(parameter.ambushNo);
			if(ambushParam != null )
			{
				swipeTeam.AttackPower *= ambushParam.AttackMulValue;
				swipeTeam.RangeAttackPower *= ambushParam.AttackMulValue;
				swipeTeam.MaxMoveSpeed *= ambushParam.SpeedMulValue;
				swipeTeam.CalcMaxMoveSpeed();
				swipeTeam.InitVitality(swipeTeam.MaxVitality * ambushParam.VitalityMulValue);
			}
			// During the first-wave player standby, the team starts in Standby.
			if (_battle._IsFirstWavePlayerStandby)
			{
				swipeTeam.SpawnStat = SwipeTeam.TeamStat.Standby;
				swipeTeam.InitStat();
			}

			// Stores the spawn timing, not the array index, as every builder here does.
			swipeTeam.spawnParameterNo = parameter.SpawnTiming;

			return swipeTeam;
		}

		return null;
	}

	//ボスをリソースロードしてから生成する
	public IEnumerator InitBoss(SpawnParameter bossParameter)
	{
		// Waits for the boss asset to load before CreateBoss. This must finish before SpawnBoss
		// runs for the entry, or SpawnBoss returns null.
		yield return StartCoroutine(
			SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(_battle.GetBossResourceName(bossParameter.ParameterNo)));

		GameObject bossResourceObj = _battle.CreateBoss(bossParameter.ParameterNo, gameObject.transform.position);
		if (bossResourceObj)
		{
			_boss = bossResourceObj.GetComponent<SwipeBossBase>();
			_boss.PlayerNumber = 1;
			_boss.spawnParameterNo = bossParameter.SpawnTiming;
			_boss.RampartNo = rampartNo;
			// The boss stays hidden and out of the unit list until SpawnBoss.
			_boss.SetEnable(false);
		}
	}

	//ボスを所定の位置に立たせる
	private UnitBase SpawnBoss(SpawnParameter bossParameter)
	{
		// --------------------
		// すでにプレハブが生成済みならビジビリティON
		// --------------------
		if (_boss)
		{
			// The boss is registered with the battle only here, not in InitBoss.
			_boss.SetEnable(true);

			//部隊リストに登録
			_battle.AddUnit(_boss);

			// A boss at zero vitality is set to 1.0 so it enters the battle alive.
			if (_boss.GetVitality() == 0.0f)
			{
				_boss.InitVitality(1.0f);
			}

			return _boss;
		}

		return null;
	}

	//中ボスを生成する
	private UnitBase SpawnMiddleBoss(SpawnParameter parameter)
	{
		//兵士を生成して、
		SwipeTeam team = SpawnSoldier(parameter) as SwipeTeam;
		// Built as a soldier team with isMedium set; MiddleBossInitStat then turns it into a
		// middle boss.
		if (team)
		{
			//中ボスの武将リストを生成、中ボスを生成する
			team.MiddleBossInitStat();
			return team;
		}

		return null;
	}

	private UnitBase SpawnObstacle(SpawnParameter parameter)
	{
		// Each builder below follows the same order: instantiate the base prefab at this point,
		// parent a model at its local origin, set player 1 and rampart, copy type data, then
		// AddUnit.
		GameObject baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/E_Fence01_Obj")) as GameObject;
		baseObj.transform.position = gameObject.transform.position;

		SwipeObstacle baseData = baseObj.GetComponent<SwipeObstacle>();

		GameObject modelPrefab = Instantiate(baseData.obstacle1Prefab) as GameObject;
		modelPrefab.transform.parent = baseObj.transform;
		modelPrefab.transform.localPosition = Vector3.zero;
		
		// パラメータ記録.
		GameData.ObstacleParameter gameData = _battle.gameData.GetObstacleParameter(parameter.ParameterNo);
		// ユニットの基本情報.
		baseData.PlayerNumber = 1;	// プレイヤー生成時はプレイヤー１.
		baseData.RampartNo = rampartNo;
		// 固有情報.
		baseData.InitVitality(gameData.MaxVitality);

		//システム登録
		_battle.AddUnit(baseData);
		baseData.spawnParameterNo = parameter.SpawnTiming;

		return baseData;
	}

	// バリスタ生成.
	private UnitBase SpawnBattery(SpawnParameter parameter)
	{
		// 生成するプレハブを新規作成.
		GameData.BatteryParameter gameData = _battle.gameData.GetBatteryParameter(parameter.ParameterNo);
		GameObject baseObj = null;
		// BallisticType 0 selects the first cannon prefab; any other value selects the second.
		if (gameData.BallisticType == 0)
		{
			baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/E_Cannon01_Obj")) as GameObject;
		}
		else
		{
			baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/E_Cannon02_Obj")) as GameObject;
		}
		baseObj.transform.position = gameObject.transform.position;

		SwipeBattery baseData = baseObj.GetComponent<SwipeBattery>();

		GameObject modelPrefab = Instantiate(baseData.ModelPref) as GameObject;
		modelPrefab.transform.parent = baseObj.transform;
		modelPrefab.transform.localPosition = Vector3.zero;
		
		// ユニットの基本情報.
		baseData.PlayerNumber = 1;	// プレイヤー生成時はプレイヤー１.
		baseData.RampartNo = rampartNo;
		// 固有情報.
		baseData.SetBatteryParameter(gameData);

		//システム登録
		_battle.AddUnit(baseData);
		baseData.spawnParameterNo = parameter.SpawnTiming;

		return baseData;
	}

	private UnitBase SpawnMarshy(SpawnParameter parameter)
	{
		GameObject baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/E_Numa01_Obj")) as GameObject;
		baseObj.transform.position = gameObject.transform.position;

		SwipeMarshy baseData = baseObj.GetComponent<SwipeMarshy>();

		GameObject modelPrefab = Instantiate(baseData.skillGraphicPrefab) as GameObject;
		modelPrefab.transform.parent = baseObj.transform;
		modelPrefab.transform.localPosition = Vector3.zero;
		
		// パラメータ記録.
		GameData.MarshyParameter gameData = _battle.gameData.GetMarshyParameter(parameter.ParameterNo);
		// ユニットの基本情報.
		baseData.PlayerNumber = 1;	// プレイヤー生成時はプレイヤー１.
		baseData.RampartNo = rampartNo;
		// 固有情報.
		baseData.DARK_SPEED_RATE = gameData.MulSpeed;

		//システム登録
		_battle.AddUnit(baseData);
		baseData.spawnParameterNo = parameter.SpawnTiming;

		return baseData;
	}

	private UnitBase SpawnPoisonMarshy(SpawnParameter parameter)
	{
		GameObject baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/E_Numa02_Obj")) as GameObject;
		baseObj.transform.position = gameObject.transform.position;

		SwipePoisonMarshy baseData = baseObj.GetComponent<SwipePoisonMarshy>();

		GameObject modelPrefab = Instantiate(baseData.skillGraphicPrefab) as GameObject;
		modelPrefab.transform.parent = baseObj.transform;
		modelPrefab.transform.localPosition = Vector3.zero;
		
		// パラメータ記録.
		GameData.PoisonMarshyParameter gameData = _battle.gameData.GetPoisonMarshyParameter(parameter.ParameterNo);
		// ユニットの基本情報.
		baseData.PlayerNumber = 1;	// プレイヤー生成時はプレイヤー１.
		baseData.RampartNo = rampartNo;
		// 固有情報.
		baseData.POISON_DAMAGE = gameData.Damage;
		baseData.POISON_INTERVAL = gameData.DamageInterval;

		//システム登録
		_battle.AddUnit(baseData);
		baseData.spawnParameterNo = parameter.SpawnTiming;

		return baseData;
	}

	private UnitBase SpawnMine(SpawnParameter parameter)
	{
		GameObject baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/Trap/SwipeMine_Obj")) as GameObject;
		baseObj.transform.position = gameObject.transform.position;

		SwipeMine baseData = baseObj.GetComponent<SwipeMine>();

		// パラメータ記録.
		GameData.MineParameter gameData = _battle.gameData.GetMineParameter(parameter.ParameterNo);
		// ユニットの基本情報.
		baseData.PlayerNumber = 1;	// プレイヤー生成時はプレイヤー１.
		baseData.RampartNo = rampartNo;
		// 固有情報.
		baseData.EXPLOSION_DAMAGE = gameData.Damage;
		baseData.EXPLOSION_SIZE = gameData.ExplosionRange;

		//システム登録
		_battle.AddUnit(baseData);
		baseData.spawnParameterNo = parameter.SpawnTiming;

		return baseData;
	}
	private UnitBase SpawnCapture(SpawnParameter parameter)
	{
		GameObject baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/Trap/SwipeCapture_Obj")) as GameObject;
		baseObj.transform.position = gameObject.transform.position;

		SwipeCapture baseData = baseObj.GetComponent<SwipeCapture>();
	
		// パラメータ記録.
		GameData.CaptureParameter gameData = _battle.gameData.GetCaptureParameter(parameter.ParameterNo);
		// ユニットの基本情報.
		baseData.PlayerNumber = 1;	// プレイヤー生成時はプレイヤー１.
		baseData.RampartNo = rampartNo;
		// 固有情報.
		baseData.effectTime = gameData.EffectTime;
		baseData.explosionRange = gameData.ExplosionRange;

		//システム登録
		_battle.AddUnit(baseData);
		baseData.spawnParameterNo = parameter.SpawnTiming;

		return baseData;
	}
	private UnitBase SpawnAmbush(SpawnParameter parameter)
	{
		// Creates the ambush trigger and stores a soldier spawn entry on it instead of creating a
		// team here.
		GameData.AmbushParameter ambushData = _battle.gameData.GetAmbushParameter(parameter.ParameterNo);
		GameObject baseObj = null;
		if (ambushData.ColliderType == 1)
		{
			baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/SpawnPoint/AmbushSpawnPointBox_Obj")) as GameObject;
		}
		else
		{
			baseObj = Instantiate(RexAssetBundle.Load("GamePrefab/SpawnPoint/AmbushSpawnPoint_Obj")) as GameObject;
		}
		baseObj.transform.position = gameObject.transform.position;
		// 武将パラメーター生成.
		int generalNo = ambushData.GeneralNo;
		// The ambush data's GeneralNo wins; the entry's ambushGeneralNo is used only when it is 0.
		if (generalNo == 0)
		{
			generalNo = parameter.ambushGeneralNo;
		}
		SpawnParameter generalParameter = new SpawnParameter();
		generalParameter.UnitType = SPAWN_UNIT_TYPE.SOLDIER;
		generalParameter.ParameterNo = generalNo;
		generalParameter.Level = parameter.Level;
		// Interval 0, count 1 and targeting fixed to the ambush's TargetType; ambushNo stays 0, so
		// no ambush multipliers apply to this entry.
		generalParameter.SpawnInterval = 0.0f;
		generalParameter.SpawnCount = 1;
		generalParameter.isFixedEnemyTargetType = true;
		generalParameter.EnemyTargetType = ambushData.TargetType;
		generalParameter.SpawnTiming = parameter.SpawnTiming;


		SwipeAmbush ambush = baseObj.GetComponent<SwipeAmbush>();
		ambush.PlayerNumber = 1;
		ambush.RampartNo = rampartNo;
		ambush.ambushNo = ambushData.AmbushNo;
		ambush.spawnParameter = generalParameter;

		_battle.AddUnit(ambush);

		return ambush;
	}

	// 生成終了.
	public void SpawnEnd()
	{
		// Stops Update from spawning; _count and _timer keep their values until START is entered
		// again.
		ChangeState(STATE.END);
	}


	//=========================================================================
	// ステート.
	//=========================================================================

	// ステート変更.
	private void ChangeState(STATE state)
	{
		// 現在と違うなら変更.
		if( _state != state )
		{
			// 変更先ステートの初期処理.
			switch(state)
			{
			case STATE.STANDBY:	break;
			case STATE.START:
				// Entering START restarts the count and makes the next SpawnExecute spawn
				// immediately.
				_count = 0;
				_timer = 0.0f;
				break;
			case STATE.END:		break;
			}
			// 変更.
			_envelopeTime = 0.0f;
			// Requesting the current state again changes nothing, so neither the counters nor
			// _envelopeTime reset.
			_state = state;
		}
	}
	
	/// <summary>
	/// 現在スポーンしているアイテムの生成が終了しているか。
	/// </summary>
	public bool IsSpawnAllUnit()
	{
		// Checks only the current entry. A SpawnCount of -1 always yields true.
		var parameter = SpawnParameters[_spawnParameterNo];
		if (_count >= parameter.SpawnCount)
		{
			return true;
		}

		return false;
	}


	public bool IsPriorityType()
	{
		// Soldiers, middle bosses and batteries count as priority; bosses, traps, marshes,
		// obstacles and ambushes do not.
		switch (SpawnParameters[_spawnParameterNo].UnitType)
		{
		case SPAWN_UNIT_TYPE.SOLDIER:
		case SPAWN_UNIT_TYPE.MIDDLE_BOSS:
		case SPAWN_UNIT_TYPE.BATTERY:
			return true;
		default:
			break;
		}
		return false;
	}

	public void SetDropItemData(Share.DropItemData dropItem, int spawnTiming, int rampartNo)
	{
		// Later spawns compare against these values in SpawnUnit. A boss that already exists gets
		// the item at once, but SpawnUnit overwrites it when the boss spawns if timing and count
		// do not match.
		dropItemData = dropItem;
		dropItemSpawnTiming = spawnTiming;
		dropItemSpawnRampartNo = rampartNo;
		if (_boss != null)
		{
			_boss.ItemData = dropItem;
		}
	}
}
