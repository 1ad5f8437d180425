/*
 * Declares the battle scene's data types (weapon, skill, party and result records, state enums)
 * and the part of the class that holds population, charge and end-of-battle state, plus the
 * coroutines that run its timed steps. The result classes nest: each BattleEndParam builds
 * WAVE_MAX WaveResult objects, and each of those builds PARTY_MAX CharaResult objects, so every
 * slot exists before a battle writes to it. The coroutines share fields such as mPopulation and
 * the charge counters with the rest of the class, and most of them hand control back by calling
 * GameSet with the next GameStat. LoadUnitModels gathers unique model paths into one asset load,
 * and CreatePreInstancedObjects fills each team's pool with hidden instances, optionally spread
 * over frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class SwipeBattle : MonoBehaviour
{
	private enum AUTO_CAMERA_PHASE
	{
		NONE = 0x0,
		STANDBY = 0x1,
		MOVE = 0x2
	}

	public enum BATTLE_TYPE
	{
		DRAGON,
		TEAM
	}

	public struct WeaponCalcedParameter
	{
		public float BaseWeaponPower;

		public float payloadWeaponPower;

		public float baseAvertDamageRate;

		public float payloadWeaponHit;

		public float penetratingRate;

		public float weaponImpact;

		public int weaponType;

		public int StateIconNo1;

		public int StateIconNo2;

		public float imageChangeTime1;

		public float imageChangeTime2;

		public float imageChangeTime3;
	}

	/// <summary>
	/// A pool entry. It is a struct, so changing isFree on a copy read out of a List does not
	/// change the entry stored in that list.
	/// </summary>
	public struct PreInstancedObject
	{
		public bool isFree;

		public GameObject instance;
	}

	public struct SkillStatusIconData
	{
		public Share.SKILL_STATUS_ICON_TYPE skillStatusIcon_type;

		public float lifeTime;
	}

	public struct DefenseSkillEffect
	{
		public GameData.DEFENSE_SKILL_TARGET target;

		public GameData.DEFENSE_SKILL_EFFECT_TYPE effectType;

		public float value;

		public float effectTime;

		public float effectInterval;

		public float add;

		public float mul;
	}

	public struct PassiveSkillEffect
	{
		public int no;

		public GameData.OFFENSE_SKILL_TARGET target;

		public float range;

		public GameData.OFFENSE_SKILL_EFFECT_TYPE effectType;

		public float effectTotalValue;

		public float effectSingleValue;

		public float effectTime;

		public float add;

		public float mul;

		public int targetValue;

		public int oldIndex;
	}

	public struct PlayerGeneralData
	{
		public int Index;

		public GameData.GeneralParameter generalParameter;

		public GameData.GeneralLevelParameter generalLevelParameter;

		public GameData.SoldierParameter soldierParameter;

		public GameData.ChargeSkillParameter chargeSkillParameter;

		public GameData.OffenseSkillParameter offenseSkillParameter;

		public GameData.DefenseSkillParameter defenseSkillParameter;

		public GameData.SpecialAttackParameter specialAttackParameter;

		public int hitPoint;

		public ItemData.WeaponParam weaponParameter;

		public WeaponCalcedParameter weaponCalcedParameter;

		public GameObject[] weapons;

		public GameObject[] weaponsGauge;

		public Share.TroopsData mTroopData;

		public Share.HelperTroopsData mHelperTroopData;

		public GameObject[] mParticle;

		public GameObject[] mBossParticle;

		public PartyData partyData;

		public HelperPartyData helperPartyData;
	}

	/// <summary>
	/// 出撃部隊の編成データ (戦闘終了時に送る)
	/// </summary>
	public struct PartyData
	{
		public int virId;

		public int vir;

		public int unitCost;

		public int removeCnt;

		public TroopsResult helperData;
	}

	/// <summary>
	/// 助っ人部隊の編成データ (戦闘終了時に送る)
	/// </summary>
	public struct HelperPartyData
	{
		public int cvr;

		public int GdgId;

		public int plvId;
	}

	public enum HitEffectType
	{
		Hit01,
		Hit02,
		Hit03
	}

	/// <summary>
	/// Scene state passed to GameSet. The coroutines below move the scene to Battle,
	/// TutorialExplain or WaitLoading.
	/// </summary>
	public enum GameStat
	{
		None,
		Start,
		StartProduction,
		Battle,
		WaitCallBack,
		SpecialAttack,
		Win,
		Lose,
		WinSeq,
		LoseSeq,
		Escape,
		WaitForEscape,
		TimeOver,
		GameOver,
		GameOverShowed,
		ClearTimeBonusCheck,
		ClearTimeBonus,
		LostPopulationBonusCheck,
		LostPopulationBonus,
		AllStageClearBonusCheck,
		AllStageClearBonus,
		OpenTechnicalQuestCheck,
		OpenTechnicalQuest,
		QuestClear,
		FriendPoint,
		PreviewResult,
		TutorialExplain,
		End,
		Pause,
		WaitLoading,
		BATTLE_INIT
	}

	/// <summary>
	/// 破壊エフェクト用
	/// </summary>
	private struct DestroyEffectStruct
	{
		/// <summary>
		/// 経過削除までの時間
		/// </summary>
		public float lifeTime;

		public GameObject obj;
	}

	private struct HitEffectList
	{
		public Vector3 position;

		public float destroyTimer;

		public int type;
	}

	/// <summary>
	/// ユニットごとの状態アイコン (複数ある場合は1秒ごとに切り替えて表示する)
	/// </summary>
	public class ShowSkillStatusIcon
	{
		/// <summary>
		/// ContinueBattle walks this list from last to first, calling RemoveSkillStatusIcon with
		/// each entry's type, so removals that shrink the list do not skip entries.
		/// </summary>
		public List<SkillStatusIconData> listData = new List<SkillStatusIconData>();

		public float IconChangeTimer;

		public int showIndex;
	}

	/// <summary>
	/// 戦闘終了時に送る部隊ごとの結果
	/// </summary>
	public class CharaResult
	{
		public int fm_trpId;

		public int fm_hp;

		public int fm_damage;
	}

	/// <summary>
	/// 戦闘終了時に送るウェーブごとの結果
	/// </summary>
	public class WaveResult
	{
		public CharaResult[] fm_chara;

		public int fm_castle_gauge;

		public int fm_time;

		public int fm_result;

		public int fm_rampart_vitality;

		public int SkillNum;

		public int SubSkillNum;

		public WaveResult()
		{
			// One CharaResult is made per party slot up front, so code can fill fm_chara[i] for
			// any i below PARTY_MAX without a null check.
			fm_chara = new CharaResult[PARTY_MAX];
			for (int i = 0; i < fm_chara.Length; i++)
			{
				fm_chara[i] = new CharaResult();
			}
		}
	}

	/// <summary>
	/// 戦闘終了時に送る部隊の状態
	/// </summary>
	public class TroopsResult
	{
		public int trpId;

		public int virId;

		public int vir;

		public int unitCost;

		public int lastHpRate;

		public int removeCnt;
	}

	/// <summary>
	/// クエスト戦闘の終了時に送るパラメータ
	/// </summary>
	public class BattleEndParam
	{
		public WaveResult[] fWaveCharaHp;

		/// <summary>
		/// Slots stay null until SetTroops fills them.
		/// </summary>
		public TroopsResult[] troops = new TroopsResult[PARTY_MAX];

		public int fm_clear_time;

		public int fm_result;

		public int gdgId;

		public int plvId;

		public int helpid;

		public int rest;

		public int vir;

		public int vm;

		public int lastHpRate;

		public BattleEndParam()
		{
			// WAVE_MAX waves times PARTY_MAX slots gives 10 × 6 = 60 CharaResult objects per
			// instance.
			fWaveCharaHp = new WaveResult[WAVE_MAX];
			for (int i = 0; i < fWaveCharaHp.Length; i++)
			{
				fWaveCharaHp[i] = new WaveResult();
			}
		}

		public void SetTroops(int index, int trpId, int virId, int vir, int unitCost, int lastHpRate, int removeCnt)
		{
			// Replaces the whole slot with a new object rather than editing the old one. An index
			// outside 0 to PARTY_MAX - 1 throws IndexOutOfRangeException.
			troops[index] = new TroopsResult { trpId = trpId, virId = virId, vir = vir, unitCost = unitCost, lastHpRate = lastHpRate, removeCnt = removeCnt };
		}
	}

	/// <summary>
	/// 対人戦の終了時に送るパラメータ
	/// </summary>
	public class PvPEndParam : BattleEndParam
	{
		/// <summary>
		/// Inherits the base constructor, so a PvP parameter set also gets the full wave and troop
		/// arrays.
		/// </summary>
		public int fm_castle_damage;

		public int fm_win_count;

		public int point;
	}

	/// <summary>
	/// クエスト戦闘の終了時の応答
	/// </summary>
	public class BattleEndResult
	{
		public int gold;		// 獲得ゴールド

		public int exp;			// 獲得した国家の経験値

		public int rank;		// 国家ランク

		public int friendPt;	// 獲得フレンドポイント

		public Dictionary<int, ShareBattleResult.TroopsResult> troops = new Dictionary<int, ShareBattleResult.TroopsResult>();	// 部隊のUIDごとの経験値とレベル
	}

	/// <summary>
	/// 対人戦の終了時の応答
	/// </summary>
	public class PvpEndResult : BattleEndResult
	{
		public int rankingPt;		// 獲得した対戦ポイント

		public int rankingPtTotal;	// 対戦ポイントの合計
	}

	/// <summary>
	/// 終了パラメータに記録するウェーブ数と部隊数の上限
	/// </summary>
	public const int WAVE_MAX = 10;

	public const int PARTY_MAX = 6;

	/// <summary>
	/// 戦闘終了時に送るパラメータ
	/// </summary>
	private BattleEndParam m_BattleEndParam = new BattleEndParam();

	/// <summary>
	/// Built together with m_BattleEndParam, so both parameter sets and their CharaResult objects
	/// exist whether or not the battle is PvP.
	/// </summary>
	private PvPEndParam m_PvPEndParam = new PvPEndParam();

	/// <summary>
	/// コンティニュー時のフェード
	/// </summary>
	public UIPanel mFadePanel;

	/// <summary>
	/// Incremented once for each pooled instance that CreatePreInstancedObjects creates.
	/// </summary>
	private int mPreInstancedCount;

	/// <summary>
	/// 人口(残り・出撃中・開始時・消費した分)
	/// </summary>
	private double mPopulation;

	/// <summary>
	/// Population allowed for sorties. SetLimitPopulation derives it from mPopulation and the stage
	/// cap.
	/// </summary>
	private double mSortiePopulation;

	private double mStartPopulation;

	/// <summary>
	/// ContinueBattle adds to this the population restored on each continue.
	/// </summary>
	private double mSpentPopulation;

	private int mResultStep;

	private bool mIsWin;

	private bool mIsLose;

	private int mContinueCount;

	private bool mIsReturnReady;

	/// <summary>
	/// チャージ状態
	/// </summary>
	private int mChargeCount;

	private float mChargeTime;

	private int mChargeLevel;

	private float mChargeValue;

	/// <summary>
	/// 対人戦か
	/// </summary>
	public bool IsPvP()
	{
		// Returns false when StayBarrier is null, so a scene without it counts as neither PvP nor
		// a boss battle.
		return StayBarrier != null && StayBarrier.GetBattleMode() == RexStayProc.RexBattleMode.PvP;
	}

	/// <summary>
	/// ボス戦のクエストか
	/// </summary>
	public bool IsBossBattle()
	{
		return StayBarrier != null && StayBarrier.GetBattleMode() == RexStayProc.RexBattleMode.Quest_Boss;
	}

	/// <summary>
	/// 出撃に使える人口を、人口とステージの上限人口の少ない方にする
	/// </summary>
	private void SetLimitPopulation()
	{
		mSortiePopulation = mPopulation;
		// A LimitPopulation of zero or less means no cap. For example, a population of 1200 with a
		// limit of 1000 gives 1000, and with a limit of 0 stays 1200.
		if (stageInfo != null && stageInfo.LimitPopulation > 0 && mSortiePopulation > stageInfo.LimitPopulation)
		{
			mSortiePopulation = stageInfo.LimitPopulation;
		}
		// The GUI value is rounded to the nearest whole number, so 999.6 is shown as 1000.
		GUI_Battle.totalSortieNum = (long)System.Math.Round(mSortiePopulation);
	}

	/// <summary>
	/// 戦場の環境音 (シーンで設定)
	/// </summary>
	public string EnvironmentalSoundName = string.Empty;

	private string GetEnvironmentalSoundName()
	{
		return EnvironmentalSoundName;
	}

	private IEnumerator WaitBattleStart(float waitTime)
	{
		// The GUI flag is set before the wait, but tactics power-up and the state change happen
		// after it. When a tutorial is present the scene goes to TutorialExplain instead of
		// Battle.
		GUI_Battle.isBattleStart = true;
		yield return new WaitForSeconds(waitTime);
		SetEnableTacticsPowerUp(true);
		GameSet(Tutorial != null ? GameStat.TutorialExplain : GameStat.Battle);
	}

	private IEnumerator WaitAfterSpecialAttack(float waitTime)
	{
		GUI_Battle.isSpecialAttackEnd = true;
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_109", false, true);
		yield return new WaitForSeconds(waitTime);
		SetEnableSPCharge(true);
		GameSet(GameStat.Battle);
	}

	private IEnumerator CreatePreInstancedObjects(bool isDivide)
	{
		// Counts creations only when isDivide is true, and is reset after each yield.
		int createCount = 0;
		for (int teamIndex = 0; teamIndex < preInstancedList.Count; teamIndex++)
		{
			if (preInstancedList[teamIndex].ObjectList == null)
			{
				preInstancedList[teamIndex].ObjectList = new List<PreInstancedObject>();
			}
			GameData.GeneralParameter generalParameter = preInstancedList[teamIndex].General;
			for (int i = 0; i < preInstancedList[teamIndex].Num; i++)
			{
				// Indices below the current list count already have an instance, so a second run
				// only tops the pool up to Num without duplicates.
				if (preInstancedList[teamIndex].ObjectList.Count > i)
				{
					continue;
				}
				PreInstancedObject preInstanced = default(PreInstancedObject);
				preInstanced.isFree = true;
				// Each instance is placed far above the field and then has its renderers, collider
				// and members turned off, so it stays hidden and inert until taken from the pool.
				preInstanced.instance = CreateTeamInstance(generalParameter, preInstancedList[teamIndex].Param, new Vector3(0f, 100000f, 0f), false);
				SkinnedMeshRenderer[] skinnedRenderers = preInstanced.instance.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int j = 0; j < skinnedRenderers.Length; j++)
				{
					skinnedRenderers[j].enabled = false;
				}
				MeshRenderer[] meshRenderers = preInstanced.instance.GetComponentsInChildren<MeshRenderer>();
				for (int j = 0; j < meshRenderers.Length; j++)
				{
					meshRenderers[j].enabled = false;
				}
				preInstanced.instance.GetComponent<SphereCollider>().enabled = false;
				preInstanced.instance.GetComponent<SwipeTeam>().MemberSetEnabled(false);
				preInstancedList[teamIndex].ObjectList.Add(preInstanced);
				mPreInstancedCount++;
				if (isDivide)
				{
					createCount++;
					// With PreInstanceCreateCount of 5, the coroutine yields one frame after the
					// 5th, 10th, 15th creation, and so on. A value of zero or less never matches
					// the count, so it never yields.
					if (createCount == PreInstanceCreateCount)
					{
						yield return 0;
						createCount = 0;
					}
				}
			}
		}
		// Set only after every team's pool is filled.
		GUI_Battle.isPreInstanceCreated = true;
		GUI_Battle.isLoading = false;
		yield return 0;
	}

	private IEnumerator ContinueBattle(float fadeTime)
	{
		Fade fade = ((Component)mFadePanel).GetComponent<Fade>();
		fade.Standby();
		fade.FadeIn(fadeTime);
		yield return new WaitForSeconds(fadeTime);

		// Extends the total time by the new limit minus the time that was left. With 90000 ms
		// total, 12.5 s remaining and a TimeLimit of 60, this gives 90000 - 12500 + 60000 =
		// 137500, and wave_ClearTimeLong grows by 47500. Each product is truncated to int on its
		// own.
		battleTime_MAXMilliSecond = battleTime_MAXMilliSecond - (int)(remainingDeadLineSecond * 1000d) + (int)(TimeLimit * 1000d);
		Debug.Log("lastwave time " + battleTime_MAXMilliSecond);
		wave_ClearTimeLong += (int)(TimeLimit * 1000d) - (int)(remainingDeadLineSecond * 1000d);
		Debug.Log("cont limit " + wave_ClearTimeLong);
		elapse_time = 0;
		remainingDeadLineSecond = (float)TimeLimit;
		GUI_Battle.battleTimeLimit = (float)remainingDeadLineSecond;
		GUI_Battle.battleTimeLimitColor = GetTimeLimitColor((float)remainingDeadLineSecond);
		SwipeKing king = GetKing();
		king.SetHPGauge();
		king.InitVitality(king.GetMaxVitality());
		// Counts population still waiting in sortieGauge as held. For example, a population of
		// 200, a gauge of 50 and a start population of 1000 add 750 to mSpentPopulation.
		double previousPopulation = mPopulation + sortieGauge;
		mPopulation = mStartPopulation;
		// Must run after mPopulation is restored, so the sortie cap is worked out from the
		// restored value.
		SetLimitPopulation();
		mSpentPopulation += mPopulation - previousPopulation;
		GUI_Battle.liveNum = (long)mPopulation;
		GUI_Battle.sortieMode = Share.SORTIE_MODE.NORMAL;
		SetSortie(0f);
		// Special attacks are force-ended and the list is replaced with a new list of the same
		// entries. Status icons are cleared only when at least one attack was active.
		if (UseSPAttacks.Count > 0)
		{
			List<UseSpecialAttack> endedSpecialAttacks = new List<UseSpecialAttack>();
			foreach (UseSpecialAttack specialAttack in UseSPAttacks)
			{
				specialAttack.ForceEnd();
				endedSpecialAttacks.Add(specialAttack);
			}
			UseSPAttacks = endedSpecialAttacks;
			UpdateSpecialAttackEffect();
			int iconCount = ShowIconList.Length;
			for (int i = 0; i < iconCount; i++)
			{
				ShowSkillStatusIcon statusIcon = ShowIconList[i];
				int dataCount = statusIcon.listData.Count;
				for (int j = dataCount - 1; j >= 0; j--)
				{
					RemoveSkillStatusIcon(i, statusIcon.listData[j].skillStatusIcon_type);
				}
			}
		}
		// Effect units are left out of the continue reset.
		List<UnitBase> units = GetUnitList(unit => !unit.IsEffectUnit());
		foreach (UnitBase unit in units)
		{
			unit.ResetForContinue();
		}
		Forbarrier.ChangeForbiddenPosition(Forbarrier.m_sortieTgtObj.position, null, true);
		fade.Standby();
		fade.FadeOut(fadeTime);
		SingletonMonoBehaviour<SoundPlayer>.Instance.StopBGM();
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(GetEnvironmentalSoundName(), true, true);
		GameSet(GameStat.Battle);
		mResultStep = 0;
		mIsWin = false;
		mIsLose = false;
		isFirstSwipe = true;
		isEscaped = false;
		GUI_Battle.isTimerVisible = true;
		// Charge state and its GUI copies are zeroed before EndCharge(0).
		mChargeCount = 0;
		GUI_Battle.chargeCount = mChargeCount;
		GUI_Battle.chargeGauge = 0f;
		mChargeTime = 0f;
		mChargeLevel = 0;
		mChargeValue = 0f;
		EndCharge(0);
		mContinueCount++;
		if (mSortiePopulation < MaxSortie)
		{
			GUI_Battle.sortieMode = Share.SORTIE_MODE.NORMAL;
		}
		yield return 0f;
	}

	private IEnumerator WaitReturnToCity()
	{
		// Checks once per frame. If mIsReturnReady is never set, the coroutine keeps waiting.
		while (!mIsReturnReady)
		{
			yield return null;
		}
		StayBarrier.ChangeScene(RexStayProc.SceneType.City, 0, null);
	}

	private IEnumerator DisableEffect(DestroyEffectStruct effect)
	{
		// A lifeTime of zero or less hides the object at once. WaitForSeconds uses scaled time and
		// ignores IsTimeProgress.
		if (effect.lifeTime > 0f)
		{
			yield return new WaitForSeconds(effect.lifeTime);
		}
		effect.obj.SetActive(false);
		if (effect.obj.collider)
		{
			effect.obj.collider.enabled = false;
		}
	}

	private IEnumerator DestroyEffect(DestroyEffectStruct effect)
	{
		float elapsedTime = 0f;
		// Only frames where IsTimeProgress returns true count toward lifeTime, so a pause delays
		// the Destroy call.
		while (elapsedTime < effect.lifeTime)
		{
			if (IsTimeProgress())
			{
				elapsedTime += Time.deltaTime;
			}
			yield return 0;
		}
		Destroy(effect.obj);
		yield return 0;
	}

	private IEnumerator HideBattleMessage(float showTime)
	{
		float elapsedTime = 0f;
		// Uses the same paused-time rule as DestroyEffect, so a paused battle keeps the message on
		// screen.
		while (elapsedTime < showTime)
		{
			if (IsTimeProgress())
			{
				elapsedTime += Time.deltaTime;
			}
			yield return 0;
		}
		GUI_Battle.isShowMessage = false;
		yield return 0;
	}

	private IEnumerator ReturnToCity(float waitTime)
	{
		if (waitTime > 0f)
		{
			yield return new WaitForSeconds(waitTime);
		}
		// Does nothing after the wait in development mode or without StayBarrier. Otherwise it
		// clears the retry and continue flags before changing scene.
		if (StayBarrier && !StayBarrier.IsDevelopmentMode())
		{
			GameDataHolder.Instance.isBattleRetry = false;
			GameDataHolder.Instance.isBattleContinue = false;
			SetEnableTacticsPowerUp(false);
			StayBarrier.ChangeScene(RexStayProc.SceneType.City, 0, null);
			GameSet(GameStat.WaitLoading);
		}
	}

	private IEnumerator LoadUnitModels()
	{
		List<string> modelPaths = new List<string>();
		// When pre-instanced objects are not used, the path list stays empty and no asset load is
		// started.
		if (isUsePreInstancedObject)
		{
			foreach (WaveManager waveManager in waveManagers)
			{
				for (int wave = 0; wave < waveManager.WaveParameters.Length; wave++)
				{
					// Wave numbers passed to GetSpawnPointList start at 1, while the loop index
					// starts at 0.
					List<SwipeSpawnPoint> spawnPoints = waveManager.GetSpawnPointList(wave + 1);
					foreach (SwipeSpawnPoint spawnPoint in spawnPoints)
					{
						foreach (SwipeSpawnPoint.SpawnParameter spawnParameter in spawnPoint.SpawnParameters)
						{
							if (spawnParameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.SOLDIER || spawnParameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.MIDDLE_BOSS)
							{
								bool isMiddleBoss = false;
								if (spawnParameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.MIDDLE_BOSS)
								{
									isMiddleBoss = true;
								}
								GameData.GeneralParameter generalParameter = gameData.GetGeneralParameter(spawnParameter.ParameterNo);
								GameData.SoldierParameter soldierParameter = gameData.GetSoldierParameter(generalParameter.UnitType, 1, isMiddleBoss, generalParameter.ModelType);
								if (!modelPaths.Contains("Models/2D/" + soldierParameter.GetModelName(generalParameter.ElementType)))
								{
									modelPaths.Add("Models/2D/" + soldierParameter.GetModelName(generalParameter.ElementType));
								}
							}
							else if (spawnParameter.UnitType == SwipeSpawnPoint.SPAWN_UNIT_TYPE.AMBUSH)
							{
								GameData.AmbushParameter ambushParameter = gameData.GetAmbushParameter(spawnParameter.ParameterNo);
								int generalNo = ambushParameter.GeneralNo;
								// An ambush parameter whose GeneralNo is 0 falls back to the spawn
								// point's ambushGeneralNo.
								if (generalNo == 0)
								{
									generalNo = spawnParameter.ambushGeneralNo;
								}
								GameData.GeneralParameter ambushGeneral = gameData.GetGeneralParameter(generalNo);
								GameData.SoldierParameter ambushSoldier = gameData.GetSoldierParameter(ambushGeneral.UnitType, 1, false, ambushGeneral.ModelType);
								if (!modelPaths.Contains("Models/2D/" + ambushSoldier.GetModelName(ambushGeneral.ElementType)))
								{
									modelPaths.Add("Models/2D/" + ambushSoldier.GetModelName(ambushGeneral.ElementType));
								}
							}
						}
					}
				}
			}
			foreach (ButtonParameter buttonParameter in ButtonParameters)
			{
				GameData.GeneralParameter buttonGeneral = gameData.GetGeneralParameter(buttonParameter.GeneralNo);
				// Button generals with no parameter are skipped. Spawn-point generals are not
				// null-checked.
				if (buttonGeneral != null)
				{
					GameData.SoldierParameter buttonSoldier = gameData.GetSoldierParameter(buttonGeneral.UnitType, 0, false, buttonGeneral.ModelType);
					if (!modelPaths.Contains("Models/2D/" + buttonSoldier.GetModelName(buttonGeneral.ElementType)))
					{
						modelPaths.Add("Models/2D/" + buttonSoldier.GetModelName(buttonGeneral.ElementType));
					}
				}
			}
			// This fixed model path is always added to the load while pre-instancing is on.
			if (!modelPaths.Contains("Models/2D/0201_Knight_Mu"))
			{
				modelPaths.Add("Models/2D/0201_Knight_Mu");
			}
		}
		if (modelPaths.Count > 0)
		{
			// All paths go in one batched request, and yielding on the started coroutine waits
			// until that load finishes.
			yield return SingletonMonoBehaviour<RexAssetBundle>.Instance.StartCoroutine(SingletonMonoBehaviour<RexAssetBundle>.Instance.LoadAsset(modelPaths.ToArray(), "2D", null, null, false, false));
		}
	}
}
