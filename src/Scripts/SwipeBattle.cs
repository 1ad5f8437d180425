/*
 * Coroutines that drive a battle scene from setup to the start of play. ie_InitializationLines
 * frees old assets and memory, then reads the session data, loads the stage and asset bundles,
 * finds units and cameras in the scene, and sets up the GUI, population and sound before switching
 * to StartProduction. PreloadAllSpawnUnitAsset relies on the waveManagers array that the
 * initializer fills. The PvP matching and loading coroutines wait each frame on the
 * m_pvpMatchingComplete and m_isNextSceneReady flags before changing scene. ie_BattleStart
 * finishes the countdown and moves the state to Battle, or to TutorialExplain when a tutorial
 * object exists.
 */
using UnityEngine;
using Ionic.Zlib;
using System;
using System.Collections;
using System.Collections.Generic;
using Share;

public partial class SwipeBattle : MonoBehaviour
{
	/// <summary>
	/// Sets up a battle in one pass; the do/while(false) body has no break, so it serves only as a
	/// scope. Many later steps read fields set earlier, for example TimeLimit from m_stage_info and
	/// m_back_vitality from mMyKing, so keep the order when moving steps.
	/// </summary>
	private IEnumerator ie_InitializationLines()
	{
		GameObject stayObj = null;
		GameObject tutorialObj = null;
		string stagePath = null;
		StageManager sm = null;
		StageManager.StageData sd = null;
		do {
			// Yields between cleanup steps spread the work over several frames. The second
			// GC.Collect after WaitForPendingFinalizers reclaims objects that were only released
			// once their finalizers ran.
			yield return null;
			SingletonMonoBehaviour<RexAssetBundle>.Instance.RemoveObjAll();
			yield return null;
			RexAssetBundle.RemoveAllAssets();
			yield return Resources.UnloadUnusedAssets();
			System.GC.Collect();
			yield return null;

			System.GC.WaitForPendingFinalizers();
			yield return null;
			System.GC.Collect();
			yield return null;

			{
				// Init must run before the seed, deck index and stage number are copied.
				// m_stage_info is read later for the quest time limit.
				GameDataHolder.Instance.Init();
				GameDataHolder.Instance.ClearBattleResult();
				m_scramble_seed = GameDataHolder.Instance.m_Seed;
				m_deck_index = GameDataHolder.Instance.m_DeckIndex;
				m_stage_info = ShareQuestDB.Instance.GetStageInfoByNo(GameDataHolder.Instance.m_StageNum);
			}

			// Waits for this bundle to load so that RexAssetBundle.Load can return the model for
			// the Instantiate below.
			yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("Models/2D/0102_King_Mu", "2D", null, null, false, false, false, false));
			// The tutorial prefab is loaded only when a RexStayProc instance exists and its
			// tutorial flag is set.
			if (SingletonMonoBehaviour<RexStayProc>.Instance != null && SingletonMonoBehaviour<RexStayProc>.Instance.m_bTutorial)
			{
				yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("Tutorial/GUI_Tutorial_Prefab", "Tutorial", null, null, false, false, false, false));
			}
			yield return StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset("StageData/Stage_0001", "StageData", null, null, false, false, false, true));
			Instantiate(RexAssetBundle.Load("Models/2D/0102_King_Mu"));

			m_cityAndWorldUpdateCnt = 0;
			m_questStartUpdateCnt = 0;
			m_endingUpdateCnt = 0;
			m_batlleEndCheckUpdateCnt = 0;
			m_capturedObjectCnt = 0;

			stayObj = GameObject.Find("StayProc");
			// With no StayProc object, the else branch sets up standalone share data, and wave
			// managers are found later by the null check on waveManagers.
			if (stayObj)
			{
				StayBarrier = stayObj.GetComponent<RexStayProc>();
				if (StayBarrier)
				{
					if (IsPvP())
					{
						m_PvPEndParam = new PvPEndParam();
					}

					if(StayBarrier.m_bTutorial)
					{
						// A non-null Tutorial later selects TutorialExplain in ie_BattleStart and
						// a fixed opponent name in PvP.
						tutorialObj = new GameObject();
						Tutorial = tutorialObj.AddComponent<BattleTutorial>();
						GUIEscapeButtonAnim.m_isCoroutine = false;
					}
					else
					{
						Tutorial = null;
					}

					stagePath = GetStageFilePath();
					// The stage is loaded only for a non-empty path. The battle type is applied
					// first, then map and rampart assets are loaded, and SetupStage runs after
					// both loads finish.
					if (stagePath.Length > 0)
					{
						sm = new StageManager();
						sd = sm.Load(stagePath);
						sm.ChangeBattleType(sd.BattleTypeIndex);
						
						yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(sm.GetPreloadMapAssetName(sd), "Maps", null, null, false, false));
						yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(sm.GetPreloadRampartAssetName(sd), "GamePrefab", null, null, false, false));
						
						sm.SetupStage(sd);
					}

					NewCameraAngleMode = StayBarrier.IsNewViewMode();
					isStraightAI = NewCameraAngleMode;

					// Each wave manager's Init finishes before the next one starts.
					waveManagers = UnityEngine.Object.FindObjectsOfType(typeof(WaveManager)) as WaveManager[];
					foreach(WaveManager wm in waveManagers)
					{
						yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(wm.Init());
					}

					PvpDefenseSetting();
				}
			}
			else
			{
				GameDataHolder.Instance.Init();
				GameDataHolder.Instance.SetupStandaloneShareData();
			}

			// Quests use the stage limit. PvP uses the server value divided by 1000, so 180000
			// becomes 180, the same as the fallback used when no PvP data exists.
			if (IsPvP() == false)
			{
				TimeLimit = m_stage_info.LimitTime;
			}
			else if(PvPBattleInitializeData != null)
			{
				TimeLimit = PvPBattleInitializeData.time_limit/1000;
			}
			else
			{
				TimeLimit = 180;	// 3' 00''
			}

			if (IsPvP () == false)
			{
				// Only quests get a BattleEndParam; PvP uses the m_PvPEndParam created above.
				m_BattleEndParam = new BattleEndParam ();
			} 

			m_ForbiddenObj = GameObject.Find("Forbidden");
			// The double negation tests a Unity object for existence. The Forbidden object is
			// hidden in boss battles that are not invasions.
			if(!!m_ForbiddenObj)
			{
				Forbarrier	= m_ForbiddenObj.GetComponent<Forbidden>();
				if(IsBossBattle() && !IsInvasionBattle())
				{
					m_ForbiddenObj.SetActive(false);
				}
			}

			//Main Camera の位置や角度を変える
			if(NewCameraAngleMode)
			{
				m_MainCamera.transform.position		= NewCameraPos;
				{
					Quaternion rot	= Quaternion.identity;
					rot.eulerAngles	= NewCameraRot;
					m_MainCamera.transform.rotation		= rot;
				}
				m_MainCameraComp.fieldOfView		= NewCameraFOV;

				if(!!CameraScript.ForegroundRenderCamera)
				{
					CameraScript.ForegroundRenderCamera.fieldOfView = NewCameraFOV;
				}
			}

			// 各種レイヤー情報
			m_gui_3dcamera		= GUI_Battle.GetComponentInChildren<Camera>();
			// Each mask has one bit set at the layer's index; for example, layer 8 gives 256.
			m_ground_mask		= 1 << LayerMask.NameToLayer("Ground");
			m_gui_mask			= 1 << LayerMask.NameToLayer("GUI");
			m_forbidden_mask	= 1 << LayerMask.NameToLayer("Forbidden");
			m_partstouch_mask	= 1 << LayerMask.NameToLayer("PartsTouch");

			HitEffectDelayList		= new List<HitEffectList>();

			// This runs only when the StayProc branch did not fill waveManagers.
			if (waveManagers == null)
			{
				waveManagers = UnityEngine.Object.FindObjectsOfType(typeof(WaveManager)) as WaveManager[];
				foreach(WaveManager wm in waveManagers)
				{
					yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(wm.Init());
				}
			}

			ChangeWave(1);
			AddGroundCollision();
			// The map extends one scroll length per wave manager; with three managers the size is
			// -3 × MAP_SCROLL_LENGTH + 50.
			SetMapSize(-waveManagers.Length * MAP_SCROLL_LENGTH + 50.0f);

			{
				// Editor-only units are destroyed and skipped. King units are registered and
				// stored as mMyKing, so the last king found wins. Ramparts are registered, and any
				// other unit is left out here.
				UnitBase[]	utl	= UnityEngine.Object.FindObjectsOfType(typeof(UnitBase)) as UnitBase[];
				for(int ii = 0 ; ii < utl.Length ; ++ii)
				{
					UnitBase	ub	= utl[ii];

					if(ub.isEditorOnly)
					{
						Destroy(ub.gameObject);
						continue;
					}

					SwipeKing	king	= ub.GetComponent<SwipeKing>();
					if(!!king)
					{
						AddUnit(ub);
						mMyKing = king;
					}
					else
					{
						SwipeRampart	rampart	= ub.GetComponent<SwipeRampart>();
						if(!!rampart)
						{
							AddUnit(ub);
						}
					}
				}
			}

			InitBoss(null);

			// The rampart list exists only in invasion battles; otherwise its count is zero.
			if(IsInvasionBattle())
			{
				InitRampartList();
			}
			else
			{
				mRampartListNum	= 0;
			}

			// 初期カメラの値
			m_now_magnif_camera		= 1.0f;
			m_old_magnif_camera		= 0.0f;

			m_now_forcus_value		= 0.0f;

			m_now_cinema_camera		= 1.0f;
			m_old_cinema_camera		= 0.0f;

			m_now_bullet_magnif		= 1.0f;

			m_ReEntryInvalid		= false;
			m_waveStartCancelFlg	= false;

			// Partyの準備
			InitParty();
			CheckDefenseSkill();
			
			yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(InitUsePreInstancedObjectAsset());
			InitUsePreInstancedObject(false);

			m_bBattleResultCall = false;
			m_bGetResult = false;
			m_bReEntry = false;
			m_bSortieSplit = false;


			m_isEntry = true;


			// In preview, five copies of each range effect are parked far below the field at y =
			// -1000.
			if(StayBarrier != null && StayBarrier.m_bPreview)
			{
				for(int ii = 0 ; ii < 5 ; ++ii)
				{
					DefRange01Effect[ii]	= Instantiate(DefRange01Effect) as GameObject;
					DefRange01Effect[ii].transform.position = new Vector3(0, -1000, 0);
					DefRange02Effect[ii]	= Instantiate(DefRange02Effect) as GameObject;
					DefRange02Effect[ii].transform.position = new Vector3(0, -1000, 0);
				}
			}

			// Outside invasions the boss gauge is hidden, with an empty completion callback.
			if (!IsInvasionBattle())
			{
				ShowBossLifeGauge(false, () => { });
			}

			GUI_Battle.StartGoldNum		= 0;
			GUI_Battle.EndGoldNum			= 0;
			GUI_Battle.BattleResultOpen	= false;
			GUI_Battle.NowWave			= GameDataHolder.Instance.m_currentWave + 1;	// インデックス値を0-3から1-4に修正

			// Preview takes priority over PvP, and any other case uses the quest layout.
			if(StayBarrier != null && StayBarrier.m_bPreview)	GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PREVIEW_READY;
			else if(IsPvP())
			{
				GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.PvP_READY;
				GUI_Battle.isAttacker 		= false;
				GUI_Battle.isToKingAttack 	= false;
				GUI_Battle.isCheckButtle 		= false;
				GUI_Battle.playerKingdomRank				= GameDataHolder.Instance.m_PvPRank;
				GUI_Battle.playerRanking			= PvpRanking;
				
				// A tutorial PvP shows a fixed opponent with the player's own rank and a ranking
				// 10 places higher.
				if (Tutorial != null) {
					GUI_Battle.versusName			= "ムゲンナイツ";
					GUI_Battle.versusKingdomRank			= GameDataHolder.Instance.m_PvPRank;
					GUI_Battle.versusRanking			= PvpRanking + 10;
				} else {
					GUI_Battle.versusName			= PvPEnemyUserName;
					GUI_Battle.versusKingdomRank			= PvPEnemyRank;
					GUI_Battle.versusRanking			= PvPEnemyRanking;
				}
				GUI_Battle.isOppClear			= false;
				GUI_Battle.isBossRescued		= false;
				GUI_Battle.kingElement		= GameDataHolder.Instance.m_PvPKingElement;
				GUI_Battle.gachaPt			= GameDataHolder.Instance.m_PvPGachaPt;
				
				SetBattleStartCount(CommonData.PVP_BATTLE_START_COUNT);
			}
			else GUI_Battle.layoutMode = GUI_BattleB_Properties.LAYOUT_MODE.QUEST_READY;
			GUI_Battle.bSetBgTexData	= true;

			if(IsInvasionBattle())
			{
				InitInvasion();
			}

			// Finds the camera through the "Main Camera" and "Camera Component" names. The loop
			// stops at the first child named "Foreground Render Camera"; if there is none,
			// m_ForegroundCameraComp keeps its earlier value. The base positions are saved after
			// the lookup.
			m_MainCamera			= GameObject.Find("Main Camera");
			m_CameraComponent		= m_MainCamera.transform.FindChild("Camera Component");
			m_MainCameraComp		= m_CameraComponent.GetComponent<Camera>();
			for(int ii = 0 ; ii < m_CameraComponent.childCount ; ++ii)
			{
				if(m_CameraComponent.GetChild(ii).name == "Foreground Render Camera")
				{
					m_ForegroundCameraComp	= m_CameraComponent.GetChild(ii).GetComponent<Camera>();
					break;
				}
			}
			m_MainCameraBasePos				= m_MainCamera.transform.position;
			m_CameraComponentBaseLocalPos	= m_CameraComponent.localPosition;

			// Before the boss material is set, the code waits one frame at a time until
			// RexAssetBundle stops loading.
			yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(PreloadAllSpawnUnitAsset());
			{
				if (IsBossBattle())
				{
					SwipeBossBase wb = (SwipeBossBase)GetBoss(1, true);
					if (wb)
					{
						while (SingletonMonoBehaviour<RexAssetBundle>.Instance.IsLoading())
						{
							yield return 0;
						}
						wb.SetElmentMaterial();
					}
				}
			}

			m_isDataSetuped = true;

			m_StartProductionTimer		= TimeLimit;
			// The count is the limit in thousandths; for example, 180 becomes 180000. The cast
			// drops any remaining fraction.
			m_StartProductionCount		= (int)(TimeLimit * 1000.0f);
			m_StartProductionFinished	= false;

			// Requires a king from the unit scan above; the cast truncates the vitality.
			m_back_vitality	= (int)mMyKing.GetVitality();

			if(IsPvP())
			{
				if (m_PvPEndParam != null) {
					m_PvPEndParam.point = 0;
				}
			}

			m_BossStartProductionTimer	= 0.0f;

			// In a pure boss battle the intro starts at the king and sorties from the camera moved
			// to the boss's z. In a boss invasion both positions use that boss-z point and the
			// boss intro timer is set. Otherwise both positions use the camera's base position.
			GameSet(GameStat.StartProduction);
			if(IsBossBattle() && !IsInvasionBattle())
			{
				SwipeCharBase	wb		= GetBoss(1, true);
				Vector3				new_pos	= m_MainCamera.transform.position;
				new_pos.z				= wb.mTrnsObj.position.z;
				m_StartBasePos		= GetKing().mTrnsObj.position;
				m_SortieBasePos		= new_pos;
				GUI_Battle.StartBossBattle();
			}
			else
			{
				m_StartBasePos	= CameraScript.GetBasePos();
				if(IsBossBattle())
				{
					SwipeCharBase	wb		= GetBoss(1, true);
					Vector3				new_pos	= m_MainCamera.transform.position;
					new_pos.z				= wb.mTrnsObj.position.z;
					m_StartBasePos	= new_pos;
					m_SortieBasePos	= new_pos;
					m_BossStartProductionTimer	= StartProductionTime;
				}
				else
				{
					m_SortieBasePos	= CameraScript.GetBasePos();
				}
			}

			if(IsInvasionBattle())
			{
				GUI_Battle.playInvasionStart = true;
			}


			// MaxPopulation is the default, replaced by the PvP or quest value when StayProc
			// exists and is not in development mode; a copy is kept in m_MaxPopulationSave.
			m_MaxPopulation	= MaxPopulation;
			if(StayBarrier && !StayBarrier.IsDevelopmentMode())
			{
				if(IsPvP())		m_MaxPopulation	= GameDataHolder.Instance.m_PvPMaxPopulation;
				else			m_MaxPopulation	= GameDataHolder.Instance.m_MaxPopulation;
			}
			m_MaxPopulationSave	= m_MaxPopulation;
			SetLimitPopulation();

			m_SpawnFade = 0;
			m_PopulationFadeTimer = 0.0;

			GUI_Battle.m_BuffTime				= 0;
			GUI_Battle.m_invasionDisplayTimer	= 0;
			m_InvasionDisplayTimer				= 0;

			// The squared distance allows comparisons without a square root; for example, a
			// distance of 10 gives 100.
			m_SortieDistanceSq = SortieDistance * SortieDistance;

			m_sortieCounter = 0;
			m_isFoundPlayerAtStart = false;

			GUI_Battle.m_playerPopulation	= (long)m_MaxPopulation;
			SetSortie(0.0f);
			ChangeSortieSplit();

			// Forbidden is initialized and placed at the sortie target before the king's position
			// is reset.
			if(Forbarrier)
			{
				Forbarrier.InitForbidden();
				//キング出撃口から出撃するようになったので、フォビドゥンの初期位置は出撃口。
				Forbarrier.ChangeForbiddenPosition	(Forbarrier.m_sortieTgtObj.position, null, true);
				GetKing().InitPosition();
			}

			m_prev_jogress_value = 0;
			m_now_jogress_value = 0;
			m_jogress_count = 0;
			m_GetJogressPos = null;
			m_after_damage_timer = 0.0f;
			m_auto_camera_phase = AUTO_CAMERA_PHASE.NONE;
			m_manual_camera = false;
			m_manual_camera_offset = 1.0f;

			// The environmental SE is started looping. The battle BGM name is only stored here and
			// is not played.
			SingletonMonoBehaviour<SoundPlayer>.Instance.Init(SoundPlayer.VOLUME_TYPE.BATTLE);
			SingletonMonoBehaviour<SoundPlayer>.Instance.StopBGM();
			SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetEnvironmentalSoundName(), true, true);
			m_current_wave_bgm = GetBattleBGMName();
		} while(false);

		yield break;
	}

	/// <summary>
	/// After the delay, plays boss or non-boss BGM only when the state is none of Start,
	/// StartProduction, Battle or Pause.
	/// </summary>
	private IEnumerator ie_PlayLines(float delay)
	{
		yield return new WaitForSeconds(delay);

		if(GetGameStat() != SwipeBattle.GameStat.Start &&
		   GetGameStat() != SwipeBattle.GameStat.StartProduction &&
		   GetGameStat() != SwipeBattle.GameStat.Battle &&
		   GetGameStat() != SwipeBattle.GameStat.Pause)
		{
			if(m_existBoss)	SingletonMonoBehaviour<SoundPlayer>.Instance.PlayBGM("BGM_502", true);					// ボスあり
			else SingletonMonoBehaviour<SoundPlayer>.Instance.PlayBGM("BGM_504", true);								// ボスなし
		}

		yield break;
	}

	/// <summary>
	/// Collects preload names from every wave manager, removes names that begin with "Effects", and
	/// loads the rest in one call; duplicate names are not removed. waveManagers must already be
	/// filled.
	/// </summary>
	private IEnumerator PreloadAllSpawnUnitAsset()
	{
		List<string>	assetList	= new List<string>();
		foreach(WaveManager wm in waveManagers)
		{
			string[]	names	= wm.GetAllSpawnUnitPreloadAssetName();
			if(names.Length > 0)
			{
				assetList.AddRange(names);
			}
		}
		assetList.RemoveAll(name => name.IndexOf("Effects") == 0);

		yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(assetList.ToArray(), "GamePrefab", null, null, false, false));
	}

	private IEnumerator ie_PvpMatcing()
	{
		GUI_Battle.showSearchWaitWindow(true);

		Debug.Log("PVP MACHING...");
		// The flag is reset before matching starts, so a true value left from an earlier match
		// cannot end the wait loop below.
		m_pvpMatchingComplete = false;

		if (SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null) {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.m_isCommunicating = true;
		}

		//	対戦相手マッチング
		SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(
			RexOnlineProc.PvP_Matching(new Action<Share.VersusDefenseTeamData, Share.SERVER_BATTLE_CODE, Share.SERVER_CODE>(PvpMatchingDataCallback)));

		// Polls once per frame until m_pvpMatchingComplete becomes true, then clears the
		// communicating flag, changes scene and moves to WaitLoading.
		while(!m_pvpMatchingComplete)
		{
			yield return null;
		}
		if (SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null) {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.m_isCommunicating = false;
		}
		//	シーン変更
		StayBarrier.ChangeScene(RexStayProc.SceneType.Battle, 0, null);

		GameSet(GameStat.WaitLoading);
	}

	private IEnumerator ie_WaitLoading()
	{
		if (SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null) {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.m_isCommunicating = true;
		}
		// The communicating flag stays true until m_isNextSceneReady is set; then the scene
		// changes to City.
		while(!m_isNextSceneReady)
		{
			yield return null;
		}
		if (SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance != null) {
			SingletonMonoBehaviour<GUI_ServerCommunicate>.Instance.m_isCommunicating = false;
		}
		StayBarrier.ChangeScene(RexStayProc.SceneType.City);
		yield break;
	}

	private IEnumerator ie_InitUsePreInstancedObjectFor2D()
	{
		yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(InitUsePreInstancedObjectAsset());
		// Same as the step in the initializer, but passes true for 2D.
		InitUsePreInstancedObject(true);
	}

	private IEnumerator ie_BattleStart(float wait)
	{
		// Sets the four GUI flags that the PvP setup cleared, then plays the sound and waits for
		// the given time.
		GUI_Battle.isOppClear		= true;
		GUI_Battle.isBossRescued	= true;
		GUI_Battle.kingElement		= true;
		GUI_Battle.gachaPt			= true;
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_109", false, true);

		yield return new WaitForSeconds(wait);

		SetEnableTacticsPowerUp(true);
		SetEnableSPCharge(true);
		StartScout();
		// The guard makes the start-count bonus apply only once, even if this coroutine runs
		// again.
		if(!m_isBattleStartCountAdded)
		{
			m_isBattleStartCountAdded = true;
			SetBattleStartCount(m_battleStartCount + CommonData.BATTLE_START_COUNT_ADD);
		}

		if(Tutorial != null)
		{
			GameSet(GameStat.TutorialExplain);
		}
		else
		{
			GameSet(GameStat.Battle);
		}
	}
}
