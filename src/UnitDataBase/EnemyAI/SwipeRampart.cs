/*
 * Runs a rampart unit that only takes damage while it is the active rampart and no living enemy
 * unit stands on its rampart number. The last rampart cannot fall while boss 1 lives, and hitting
 * a rampart at full vitality spawns the ambushes on its number. InitDefenseSkill builds station
 * units from the defense skill, spawns one-member soldier teams at the SoldierPoint children and
 * then applies the skill's stat effects. While IsActiveStationUnit is set, Update ticks each
 * station unit's timer and deals the summed power to enemy soldiers inside a strip in front of the
 * wall. Crash shows the break effects, disables the rampart and vanishes the station teams.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SwipeRampart : SwipeCharBase
{
	/// <summary>
	/// A value type, so list entries must be copied, changed and written back, as every loop below
	/// does.
	/// </summary>
	private struct StationUnitData
	{
		public int UnitId;

		public float Power;

		public float AttackInterval;

		public float AttackIntervalTime;

		public List<SwipeTeam> StationTeamList;
	}

	public const string RAMPART_EFFECT = "GamePrefab/BG_PvP_Gate_0002_01_Obj";

	public const string RAMPART_EFFECT_TOWN = "GamePrefab/BG_PvP_Gate_0001_01_Obj";

	private const int MAX_STATIONUNIT = 5;

	public GameObject StationUnitEffect;

	public GameObject RampartEffect;

	public GameObject CrashEffect;

	public SwipeBattle.BATTLE_TYPE battleType;

	public int DefenseSkillID;

	/// <summary>
	/// False until DefenseSkillUpdate has put the station teams into Attack on the first active
	/// frame.
	/// </summary>
	private bool IsInitStationUnitAI;

	/// <summary>
	/// Depth of the strip in front of the wall that station units hit, also used for the teams'
	/// throw position.
	/// </summary>
	public float TEST_RampartOffset = 10f;

	/// <summary>
	/// Filled by StationUnit and emptied by FinishDefenseSkill.
	/// </summary>
	private List<SwipeRampart.StationUnitData> stationUnitDataList = new List<SwipeRampart.StationUnitData>();

	private GameObject RampartEffectInstance;

	protected override void ChildAwake()
	{
		base.ChildAwake();
		// The rampart effect is spawned at once but parked far off at y = 10000 until Crash moves
		// it onto the rampart.
		this.RampartEffectInstance = (UnityEngine.Object.Instantiate(this.RampartEffect) as GameObject);
		this.RampartEffectInstance.transform.position = new Vector3(0f, 10000f, 0f);
		this.stationUnitDataList.Clear();
		base.UnitType = Share.UNIT_TYPE.RAMPART;
	}

	protected override void StartAfter()
	{
		base.CharStart();
	}

	private void Update()
	{
		base.CharUpdate();
		if (this.psbSwipeBattle.IsActiveStationUnit)
		{
			this.DefenseSkillUpdate();
		}
	}

	/// <summary>
	/// Returns the current vitality once the battle has ended, and 0 when this is not the active
	/// rampart, it is dead, or enemies still guard it.
	/// </summary>
	public override float AddDamage(UnitBase.DamageData DAMAGE)
	{
		if (this.psbSwipeBattle.IsBattleEnded())
		{
			return this.GetVitality();
		}
		if (!this.IsActiveRampartNo(this.psbSwipeBattle.ActiveRampartNo) || this.IsDead())
		{
			return 0f;
		}
		float remainVitality = 0f;
		List<UnitBase> enemyList;
		// With isCheckObstacle set, obstacles on this rampart count as guards; otherwise they are
		// filtered out and cannot block damage.
		if (this.psbSwipeBattle.isCheckObstacle)
		{
			enemyList = this.psbSwipeBattle.GetUnitList(delegate(UnitBase unit)
			{
				if (unit.RampartNo != base.RampartNo)
				{
					return false;
				}
				if (unit.IsRampart())
				{
					return false;
				}
				if (!unit.IsAliveEnemy(0))
				{
					return false;
				}
				return true;
			});
		}
		else
		{
			enemyList = this.psbSwipeBattle.GetUnitList(delegate(UnitBase unit)
			{
				if (unit.RampartNo != base.RampartNo)
				{
					return false;
				}
				if (unit.IsRampart())
				{
					return false;
				}
				if (!unit.IsAliveEnemy(0))
				{
					return false;
				}
				return !unit.IsObstacle();
			});
		}
		if (enemyList.Count == 0)
		{
			// Full vitality is checked before the hit, so ambushes spawn only on a hit taken from
			// full that does not crash the wall.
			bool isFullVitality = false;
			if (this.GetVitality() == this.GetMaxVitality())
			{
				isFullVitality = true;
			}
			// While boss 1 lives, the final rampart keeps at least 1 vitality, e.g. 50 vitality
			// and an 80 damage hit becomes 49 damage.
			if (this.psbSwipeBattle.LastRampart != null && this.psbSwipeBattle.LastRampartNo == base.RampartNo && this.psbSwipeBattle.LastRampart.IsLastRampartNotDie() && DAMAGE.addDamage >= this.GetVitality())
			{
				DAMAGE.addDamage = this.GetVitality() - 1f;
			}
			remainVitality = base.AddDamage(DAMAGE);
			this.UpdateHPGauge();
			if (remainVitality <= 0f)
			{
				this.Crash();
				this.psbSwipeBattle.CrashedRampart();
				isFullVitality = false;
			}
			if (isFullVitality)
			{
				List<UnitBase> unitList = this.psbSwipeBattle.GetUnitList((UnitBase unit) => unit.RampartNo == base.RampartNo && unit.IsAmbush());
				using (List<UnitBase>.Enumerator enumerator = unitList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SwipeAmbush swipeAmbush = (SwipeAmbush)enumerator.Current;
						swipeAmbush.SpawnAmbush();
					}
				}
			}
		}
		return remainVitality;
	}

	public override float GetHitEffectOffset()
	{
		return 8f;
	}

	/// <summary>
	/// A CrashEffect with a ParticleSystem emits one particle at the rampart and is destroyed after
	/// its start lifetime; otherwise the prefab is spawned and destroyed after 3 seconds.
	/// </summary>
	private void Crash()
	{
		ParticleSystem component = this.CrashEffect.GetComponent<ParticleSystem>();
		if (component)
		{
			ParticleSystem particleSystem = UnityEngine.Object.Instantiate(component) as ParticleSystem;
			particleSystem.Emit(base.baseTransform.position, Vector3.zero, particleSystem.startSize, particleSystem.startLifetime, particleSystem.startColor);
			this.psbSwipeBattle.DestroyEffectObject(particleSystem.gameObject, particleSystem.startLifetime);
		}
		else
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.CrashEffect, base.baseTransform.position, Quaternion.identity) as GameObject;
			this.psbSwipeBattle.DestroyEffectObject(gameObject, 3f);
		}
		this.RampartEffectInstance.transform.position = base.baseTransform.position;
		// Also clears targets aimed at this rampart, disables it and sends its station teams away.
		SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_160", false, true);
		this.psbSwipeBattle.CheckRemoveAllTarget(this);
		base.SetEnable(false);
		this.FinishDefenseSkill();
	}

	public override void SetHPGauge()
	{
		this.psbSwipeBattle.ShowBossLifeGauge(true, new Action(this.HPGaugeCallBack));
	}

	/// <summary>
	/// Fills the life gauge with the vitality ratio and a fixed label for the last rampart or a
	/// label with the rampart number for the others.
	/// </summary>
	private void HPGaugeCallBack()
	{
		this.psbSwipeBattle.GUI_Battle.lifeProgress = this.GetVitality() / this.MaxVitality;
		this.psbSwipeBattle.GUI_Battle.lifeGaugeType = GUI_BattleB_Properties.LifeGaugeType.NORMAL;
		this.psbSwipeBattle.GUI_Battle.lifeGaugeElementType = this.ElementType;
		if (this.psbSwipeBattle.LastRampartNo == this.RampartNo)
		{
			this.psbSwipeBattle.GUI_Battle.lifeGaugeUnitName = "最終城壁";
		}
		else
		{
			this.psbSwipeBattle.GUI_Battle.lifeGaugeUnitName = "第" + this.RampartNo + "城壁";
		}
		this.psbSwipeBattle.GUI_Battle.ShowLifeGauge(true, delegate
		{
		});
	}

	/// <summary>
	/// Only refreshes the shared gauge in team battles or when boss 1 is missing or dead.
	/// </summary>
	public override void UpdateHPGauge()
	{
		SwipeCharBase boss = this.psbSwipeBattle.GetBoss(1, false);
		if (this.psbSwipeBattle.IsTeamBattle() || boss == null || boss.IsDead())
		{
			this.psbSwipeBattle.GUI_Battle.lifeProgress = this.GetVitality() / this.MaxVitality;
		}
	}

	public override void DestroyHPGauge()
	{
	}

	public override bool IsFixPosition()
	{
		return true;
	}

	/// <summary>
	/// Applies add then mul, and a mul of 0 skips the multiply; e.g. MaxVitality 1000 with add 200
	/// and mul 1.5 becomes 1800, and vitality is refilled to it. Only effects targeting RAMPART are
	/// used.
	/// </summary>
	private void RefDefenseSkillEffect()
	{
		List<SwipeBattle.DefenseSkillEffect> defenseSkillEffectList = this.psbSwipeBattle.GetDefenseSkillEffectList(this.RampartNo);
		if (defenseSkillEffectList == null)
		{
			return;
		}
		using (List<SwipeBattle.DefenseSkillEffect>.Enumerator enumerator = defenseSkillEffectList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				SwipeBattle.DefenseSkillEffect current = enumerator.Current;
				if (current.target != GameData.DEFENSE_SKILL_TARGET.RAMPART)
				{
					continue;
				}
				switch (current.effectType)
				{
				case GameData.DEFENSE_SKILL_EFFECT_TYPE.RAMPART_VITALITY:
					this.MaxVitality += current.add;
					if (current.mul != 0f)
					{
						this.MaxVitality *= current.mul;
					}
					base.vitality = this.MaxVitality;
					break;
				case GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_POWER:
					for (int i = 0; i < this.stationUnitDataList.Count; i++)
					{
						SwipeRampart.StationUnitData stationUnitData = this.stationUnitDataList[i];
						stationUnitData.Power += current.add;
						if (current.mul != 0f)
						{
							stationUnitData.Power *= current.mul;
						}
						this.stationUnitDataList[i] = stationUnitData;
					}
					break;
				case GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_ATTACKINTERVAL:
					for (int j = 0; j < this.stationUnitDataList.Count; j++)
					{
						SwipeRampart.StationUnitData stationUnitData2 = this.stationUnitDataList[j];
						stationUnitData2.AttackInterval += current.add;
						if (current.mul != 0f)
						{
							stationUnitData2.AttackInterval *= current.mul;
						}
						// The timer restarts at the new interval so the change takes effect at
						// once.
						stationUnitData2.AttackIntervalTime = stationUnitData2.AttackInterval;
						this.stationUnitDataList[j] = stationUnitData2;
					}
					break;
				}
			}
		}
	}

	public void StationUnit(int UnitNo, float power, float interval)
	{
		this.stationUnitDataList.Add(new SwipeRampart.StationUnitData
		{
			UnitId = UnitNo,
			Power = power,
			AttackInterval = interval,
			AttackIntervalTime = interval,
			StationTeamList = new List<SwipeTeam>()
		});
	}

	/// <summary>
	/// Must run after the skill parameters are readable; RefDefenseSkillEffect runs last so power
	/// and interval effects reach the station units just created.
	/// </summary>
	public void InitDefenseSkill()
	{
		if (this.DefenseSkillID > 0)
		{
			GameData.DefenseSkillParameter defenseSkillParameter = this.psbSwipeBattle.gameData.GetDefenseSkillParameter(this.DefenseSkillID);
			foreach (GameData.DefenseSkillEffectParameter current in defenseSkillParameter.EffectParameter)
			{
				if (current.EffectType == GameData.DEFENSE_SKILL_EFFECT_TYPE.STATION_UNIT && current.Target == GameData.DEFENSE_SKILL_TARGET.RAMPART)
				{
					// ParameterNo is the general unit id, Value the power and Value2 the attack
					// interval.
					this.StationUnit(current.ParameterNo, current.Value, current.Value2);
				}
			}
		}
		// Every child component named SoldierPoint_1 to SoldierPoint_5 is grouped by its number,
		// so a point with several components is counted once per component.
		if (this.stationUnitDataList.Count > 0)
		{
			List<Component>[] soldierPoints = new List<Component>[5];
			for (int i = 0; i < 5; i++)
			{
				soldierPoints[i] = new List<Component>();
			}
			Component[] componentsInChildren = base.gameObject.GetComponentsInChildren<Component>();
			foreach (Component component in componentsInChildren)
			{
				string name = component.name;
				if (name != null)
				{
					switch (name)
					{
					case "SoldierPoint_1":
						soldierPoints[0].Add(component);
						break;
					case "SoldierPoint_2":
						soldierPoints[1].Add(component);
						break;
					case "SoldierPoint_3":
						soldierPoints[2].Add(component);
						break;
					case "SoldierPoint_4":
						soldierPoints[3].Add(component);
						break;
					case "SoldierPoint_5":
						soldierPoints[4].Add(component);
						break;
					}
				}
			}
			int[] unitIndexes = new int[5];
			int stationUnitCount = this.stationUnitDataList.Count;
			// Maps the five point slots to station units; e.g. with three units, slots 0 to 4 use
			// units 0, 1, 1, 2, 2.
			switch (stationUnitCount)
			{
			case 1:
				unitIndexes[3] = 0;
				unitIndexes[1] = 0;
				unitIndexes[0] = 0;
				unitIndexes[2] = 0;
				unitIndexes[4] = 0;
				break;
			case 2:
				unitIndexes[3] = 0;
				unitIndexes[1] = 1;
				unitIndexes[0] = 0;
				unitIndexes[2] = 1;
				unitIndexes[4] = 0;
				break;
			case 3:
				unitIndexes[3] = 2;
				unitIndexes[1] = 1;
				unitIndexes[0] = 0;
				unitIndexes[2] = 1;
				unitIndexes[4] = 2;
				break;
			case 4:
				unitIndexes[3] = 2;
				unitIndexes[1] = 0;
				unitIndexes[0] = 1;
				unitIndexes[2] = 0;
				unitIndexes[4] = 3;
				break;
			case 5:
				unitIndexes[3] = 3;
				unitIndexes[1] = 1;
				unitIndexes[0] = 0;
				unitIndexes[2] = 2;
				unitIndexes[4] = 4;
				break;
			}
			for (int k = 0; k < 5; k++)
			{
				SwipeRampart.StationUnitData stationUnitData = this.stationUnitDataList[unitIndexes[k]];
				GameData.GeneralParameter generalParameter = this.psbSwipeBattle.gameData.GetGeneralParameter(stationUnitData.UnitId);
				GameData.SoldierParameter soldierParameter = this.psbSwipeBattle.gameData.GetSoldierParameter(generalParameter.UnitType, base.PlayerNumber, false, generalParameter.ModelType);
				foreach (Component point in soldierPoints[k])
				{
					GameObject teamObject = this.psbSwipeBattle.CreateTeamInstance(generalParameter, soldierParameter, point.transform.position, false);
					teamObject.transform.parent = base.gameObject.transform;
					SwipeTeam team = teamObject.GetComponent<SwipeTeam>();
					team.Param = generalParameter;
					team.SetMemberCount(1);
					team.SetMemberPosition(0, new Vector3(0f, 0f, 0f));
					team.PlayerNumber = base.PlayerNumber;
					team.IsDefenseSoldier = true;
					team.DefenseTeamInitStat();
					// Throw target sits at the point's x on the front edge of the attack strip.
					team.ThrowPos = new Vector3(point.transform.position.x, 0f, base.baseTransform.position.z + this.TEST_RampartOffset);
					team.ThrowPosRange = this.TEST_RampartOffset;
					stationUnitData.StationTeamList.Add(team);
				}
				this.stationUnitDataList[unitIndexes[k]] = stationUnitData;
			}
			// Cleared so the new teams are switched to Attack on the next active update.
			this.IsInitStationUnitAI = false;
		}
		this.RefDefenseSkillEffect();
	}

	private void DefenseSkillUpdate()
	{
		// Only the first entry's team list is checked as the sign that teams were spawned.
		if (this.stationUnitDataList.Count == 0 || this.stationUnitDataList[0].StationTeamList.Count == 0)
		{
			return;
		}
		if (this.psbSwipeBattle.ActiveRampartNo != this.RampartNo)
		{
			return;
		}
		if (!this.IsInitStationUnitAI)
		{
			foreach (SwipeRampart.StationUnitData current in this.stationUnitDataList)
			{
				foreach (SwipeTeam current2 in current.StationTeamList)
				{
					current2.ChangeStat(SwipeTeam.TeamStat.Attack);
				}
			}
			this.IsInitStationUnitAI = true;
		}
		float damage = 0f;
		for (int i = 0; i < this.stationUnitDataList.Count; i++)
		{
			SwipeRampart.StationUnitData stationUnitData = this.stationUnitDataList[i];
			stationUnitData.AttackIntervalTime -= Time.deltaTime;
			if (stationUnitData.AttackIntervalTime <= 0f)
			{
				damage += stationUnitData.Power;
				foreach (SwipeTeam current3 in stationUnitData.StationTeamList)
				{
					current3.PlayAnimAgan();
				}
				// Adding the interval keeps the overshoot, e.g. interval 2 with the timer at -0.03
				// gives 1.97.
				stationUnitData.AttackIntervalTime += stationUnitData.AttackInterval;
			}
			this.stationUnitDataList[i] = stationUnitData;
		}
		if (damage > 0f)
		{
			Vector3 position = base.baseTransform.position;
			float attackLineZ = position.z + this.TEST_RampartOffset;
			List<UnitBase> unitList = this.psbSwipeBattle.GetUnitList((UnitBase unit) => unit.IsAliveEnemy(base.PlayerNumber) && unit.IsSoldier());
			foreach (UnitBase current4 in unitList)
			{
				// A soldier is hit when its extent overlaps the strip from the wall's z to z plus
				// the offset; e.g. wall z 0, offset 10, soldier z 11 radius 2 reaches 9 and is
				// hit.
				if (position.z <= current4.baseTransform.position.z + current4.UnitRadius)
				{
					if (current4.baseTransform.position.z - current4.UnitRadius <= attackLineZ)
					{
						UnitBase.DamageData DAMAGE = new UnitBase.DamageData(damage, 0f, Vector3.zero, this, Share.ELEMENT_TYPE.NONE, false, false, current4.IsShowDamagePop(), false);
						current4.AddDamage(DAMAGE);
					}
				}
			}
		}
	}

	private void FinishDefenseSkill()
	{
		foreach (SwipeRampart.StationUnitData current in this.stationUnitDataList)
		{
			foreach (SwipeTeam current2 in current.StationTeamList)
			{
				// Teams are detached from the rampart before Vanish, and clearing the list makes
				// DefenseSkillUpdate return early from then on.
				current2.gameObject.transform.parent = null;
				current2.ChangeStat(SwipeTeam.TeamStat.Vanish);
			}
		}
		this.stationUnitDataList.Clear();
	}

	/// <summary>
	/// True while boss 1 exists and is alive; AddDamage uses it to keep the last rampart standing.
	/// </summary>
	public bool IsLastRampartNotDie()
	{
		SwipeCharBase boss = this.psbSwipeBattle.GetBoss(1, false);
		return boss != null && !boss.IsDead();
	}

	public void SetStationUnitEnable(bool isEnable)
	{
		foreach (SwipeRampart.StationUnitData current in this.stationUnitDataList)
		{
			foreach (SwipeTeam current2 in current.StationTeamList)
			{
				current2.SetEnable(isEnable);
			}
		}
	}
}
