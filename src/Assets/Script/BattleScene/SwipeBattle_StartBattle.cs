/*
 * Prepares the battle as a coroutine. It loads tutorial assets when needed and registers the
 * scene's king and ramparts. It then initializes the wave managers that match the mode. In PvP it
 * builds a rampart and one station spawn point per defending general for each line. Next it builds
 * the party and sortie gauge, pre-instances enemies, assigns drops per wave, and loads models.
 * Finally it sets the timer, camera, layout and sound, and GameSet(StartProduction) hands control
 * to Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Share;

/// <summary>
/// スワイプバトル用クラス
/// バトル開始処理
/// </summary>
public partial class SwipeBattle : MonoBehaviour
{
	/// <summary>
	/// バトルの準備 (ユニットの読み込み→パーティー→ウェーブ→カメラ→開始演出)
	/// </summary>
	IEnumerator Start()
	{
		// The loading flag is raised first, because the steps below yield across several frames.
		GUI_Battle.isLoading = true;
		StayBarrier = SingletonMonoBehaviour<RexStayProc>.Instance;
		gameData = GameDataHolder.Instance.GameData;
		bossData = GameDataHolder.Instance.BossData;
		if (StayBarrier.IsTutorial)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("Tutorial/GUI_Tutorial_Prefab", "Tutorial", null, null, false, false, false, false));
			Instantiate(RexAssetBundle.Load("Tutorial/GUI_Tutorial_Prefab"));
			Tutorial = new GameObject("BattleTutorial").AddComponent<BattleTutorial>();
		}
		// Only quests read stage info and the time limit from it. PvP keeps TimeLimit's existing
		// value.
		if (!IsPvP())
		{
			stageInfo = ShareQuestDB.Instance.GetStageInfoByNo(GameDataHolder.Instance.SelectedStageIndex);
			TimeLimit = stageInfo.LimitTime;
		}

		// 戦場のキング・城壁・出撃禁止区間・ウェーブ
		foreach (UnitBase unit in FindObjectsOfType<UnitBase>())
		{
			if (unit is SwipeKing || unit is SwipeRampart)
			{
				AddUnit(unit);
			}
		}
		swipeKing = FindObjectOfType<SwipeKing>();
		Forbarrier = FindObjectOfType<Forbidden>();
		// PvP keeps managers with a rampart number above 0, and quests keep the others. For
		// example, a manager numbered 2 in a quest gives true == false and is dropped.
		waveManagers = System.Array.FindAll(FindObjectsOfType<WaveManager>(), manager => manager.RampartNo > 0 == IsPvP());	// 対戦では防衛ラインごとの (城壁の番号の) ウェーブ管理
		foreach (WaveManager manager in waveManagers)
		{
			// Managers are initialized one after another, each finishing before the next starts.
			yield return StartCoroutine(manager.Init());
		}
		if (IsPvP())
		{
			// 対戦相手の防衛ライン (防衛プレビューでは自分の防衛ライン): ラインごとの武将 (防衛スキルのもと) が、ラインの番号のウェーブ管理から出る
			VersusDefenseTeamData enemy = StayBarrier._IsSetDefenseTest ? new VersusDefenseTeamData() : RexOnlineProc.getVersusDefenseTeamData();
			// Defense preview fills an empty team with the player's own defense.
			if (StayBarrier._IsSetDefenseTest)
			{
				enemy.SetMyData();
			}
			PvPEnemyUserName = enemy.PlayerName;
			isInvasion = true;	// 城壁を順に攻め落とす (最後の城壁が落ちたら勝ち)
			// A null TroopsSet becomes empty, and null troops or numbers of 0 or less are dropped.
			// Only the number and level are copied.
			PvPEnemyParameters = System.Array.ConvertAll(enemy.WallData, wall => new PvPDefenseParameter { RampartGenerals = System.Array.ConvertAll(
				System.Array.FindAll(wall.TroopsSet ?? new TroopsData[0], troop => troop != null && troop.No > 0), troop => new ButtonParameter { GeneralNo = troop.No, Level = troop.Level }) });
			foreach (WaveManager manager in waveManagers)
			{
				// ラインの城壁 (ステージの城壁のプレハブ) はラインのウェーブ管理の位置に立ち、ウェーブ管理がラインの武将をひとりずつ出す
				SwipeRampart rampart = ((GameObject)Instantiate(RexAssetBundle.Load("GamePrefab/Rampart_Obj"), manager.transform.position, Quaternion.identity)).GetComponent<SwipeRampart>();
				rampart.RampartNo = manager.RampartNo;
				AddUnit(rampart);
				// Each general gets its own spawn point at the manager's position, set up as a
				// station spawn of one soldier.
				foreach (ButtonParameter general in PvPEnemyParameters[manager.RampartNo - 1].RampartGenerals)
				{
					SwipeSpawnPoint sp = CreateSpawnPoint(manager.transform.position, manager);
					manager.AddSpawnPointList(sp);
					sp.StationInit(1, SwipeSpawnPoint.SPAWN_UNIT_TYPE.SOLDIER, general.GeneralNo, general.Level);
				}
			}
		}
		HitEffectDelayList = new List<HitEffectList>();

		// パーティーと出撃ゲージ
		baseMaxSortie = MaxSortie;
		// InitParty must run before the icon list below, which is sized from PlayerData.Count.
		InitParty();
		ShowIconList = new ShowSkillStatusIcon[PlayerData.Count];
		for (int i = 0; i < ShowIconList.Length; i++)
		{
			ShowIconList[i] = new ShowSkillStatusIcon();
		}
		CheckPassiveSkill();
		CheckDefenseSkill();
		CalcMaxSortie();
		CalcSortieRepair();
		// Starts at MaxSortie and drops to the cheapest general's cost. With a max of 100 and
		// costs of 30 and 50, it ends at 30.
		minSortieCost = MaxSortie;
		foreach (PlayerGeneralData data in PlayerData)
		{
			if (data.mTroopData != null)
			{
				minSortieCost = Mathf.Min(minSortieCost, data.mTroopData.TownSortieGauge);
				AddPreInstancedList(data.generalParameter, PLAYER_TEAM, false);
			}
		}
		// 街の人口で戦う (街の人口がまだないチュートリアルと、防衛プレビューはシーンの人口)
		mStartPopulation = mPopulation = StayBarrier.IsTutorial || StayBarrier._IsSetDefenseTest ? MaxPopulation : GameDataHolder.Instance.PopulationNum;
		SetLimitPopulation();
		GUI_Battle.liveNum = (long)mPopulation;
		SetSortie(0f);
		ChangeSortieSplit();

		// 敵の部隊・ボス・ドロップをスポーンポイントに用意する
		List<DropItemData> drops = new List<DropItemData>(GameDataHolder.Instance.BattleDropItems ?? new List<DropItemData>());
		// Drops were copied into a local list on the line above, so the loop below works from its
		// own copy whatever this clear resets.
		GameDataHolder.Instance.ClearBattleResult();
		foreach (WaveManager manager in waveManagers)
		{
			// Waves are numbered from 1. A spawn parameter is used only in the wave matching its
			// SpawnTiming.
			for (int wave = 1; wave <= manager.WaveParameters.Length; wave++)
			{
				foreach (SwipeSpawnPoint spawnPoint in manager.GetSpawnPointList(wave))
				{
					foreach (SwipeSpawnPoint.SpawnParameter parameter in spawnPoint.SpawnParameters)
					{
						if (parameter.SpawnTiming != wave)
						{
							continue;
						}
						if (parameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.BOSS)
						{
							yield return StartCoroutine(spawnPoint.InitBoss(parameter));
						}
						else if (parameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.SOLDIER || parameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.MIDDLE_BOSS)
						{
							AddPreInstancedList(gameData.GetGeneralParameter(parameter.ParameterNo), ENEMY_TEAM, parameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.MIDDLE_BOSS, parameter.SpawnCount);
						}
						// A drop matches on wave and unit type. Each drop is given to at most one
						// spawn point, and a point that already has a drop gets no second one.
						DropItemData drop = drops.Find(item => item.dropPriority == wave && item.unitType == parameter.UnitType);
						if (drop != null && spawnPoint.dropItemData == null)
						{
							spawnPoint.SetDropItemData(drop, wave, 1);   // the first unit the point sends in that wave carries it
							drops.Remove(drop);
						}
					}
				}
			}
		}
		yield return StartCoroutine(LoadUnitModels());
		yield return StartCoroutine(CreatePreInstancedObjects(true));

		// 制限時間と開始位置
		remainingDeadLineSecond = (float)TimeLimit;
		// Converts seconds to milliseconds. A limit of 180 becomes 180000.
		battleTime_MAXMilliSecond = (int)(TimeLimit * 1000d);
		GUI_Battle.battleTimeLimit = remainingDeadLineSecond;
		GUI_Battle.battleTimeLimitColor = GetTimeLimitColor(remainingDeadLineSecond);
		GUI_Battle.isTimerVisible = true;
		crystalMAXHp = (int)GetKing().GetVitality();
		WaveNumber = 1;
		Forbarrier.InitForbidden();
		Forbarrier.ChangeForbiddenPosition(Forbarrier.m_sortieTgtObj.position, null, true);
		GetKing().InitPosition();
		ShowBossLifeGauge(false, () => { });
		// Quests use QUEST_READY, preview uses PREVIEW_READY, and other PvP uses PvP_READY. The
		// first sortie changes these to the battle layouts.
		GUI_Battle.layoutMode = !IsPvP() ? GUI_BattleB_Properties.LAYOUT_MODE.QUEST_READY
			: StayBarrier._IsSetDefenseTest ? GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_READY : GUI_BattleB_Properties.LAYOUT_MODE.PvP_READY;
		if (IsPvP() && !StayBarrier._IsSetDefenseTest)
		{
			SetTacticsCost();
		}

		SingletonMonoBehaviour<SoundPlayer>.Instance.Init(SoundPlayer.VOLUME_TYPE.BATTLE);
		SingletonMonoBehaviour<SoundPlayer>.Instance.StopBGM();
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetEnvironmentalSoundName(), true, true);

		startProductionTimer = StartProductionTime;
		// The last step. From here Update counts down the opening production.
		GameSet(GameStat.StartProduction);
		isBattle = true;
		LoadFinished = true;
	}

	public void OnCompleteBattleStart()
	{
	}

	public void OnCompleteNextBattle()
	{
	}

	public void OnCompleteBossBattle()
	{
	}

	public void OnCompleteFinalBattle()
	{
	}
}
