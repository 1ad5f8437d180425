/*
 * Runs the skill side of the swipe battle: timed special attack effects and their particles,
 * rotating buff and debuff icons on unit slots, swipe charge stages, offense passive traits, PvP
 * defensive traits that place units and traps around ramparts, field trap gauge rates, and the
 * bonus popups after a clear. UpdateSpecialAttackEffect ticks the effects in UseSPAttacks and
 * undoes each one when it ends. The sortie gauge add and mul fields are shared by special attacks,
 * passive traits and traps, and CalcSortieRepair or CalcMaxSortie is called after each change. A
 * charge runs StartCharge, then UpdateCharge every frame, then EndCharge, sharing
 * chargeSkillParam, mChargeTime and mChargeLevel. Each bonus popup's OK handler calls GameSet with
 * the next GameStat, so the popups appear one after another.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SwipeBattle : MonoBehaviour
{
	// Charge started from this unit slot
	private int new_charge_Sideid = 0;

	// Special attack recast (combos) of the leader slot and of the last slot
	private int new_special_attack_recast_time = 0;
	/// <summary>
	/// Reset to 0 when a special attack effect that is not the leader's ends;
	/// new_special_attack_recast_time is reset for the leader's.
	/// </summary>
	private int new_generalindex_spawn_recast_time = 0;

	// Sortie gauge: passive trait add/mul on the max and on the recovery
	private float sortieGaugeMax = 0f;
	/// <summary>
	/// Multipliers start at 1 and each trait adds its MulValue minus 1, so they stack by adding
	/// rather than multiplying: two traits of 1.2 give 1.4, not 1.44.
	/// </summary>
	private float sortieGaugeMaxMul = 1f;
	private float sortieGaugeRepair = 0f;
	private float sortieGaugeRepairMul = 1f;

	// Sortie gauge recovery while a special attack lasts
	private float specialAttackSortieRepairAdd = 0f;
	/// <summary>
	/// When a SORTIE_REPAIRSPEED effect ends, UpdateSpecialAttackEffect subtracts its AddValue and
	/// its MulValue minus 1 from this pair. When the pair is back to exactly 0 and 1,
	/// GUI_Battle.isStop is cleared.
	/// </summary>
	private float specialAttackSortieRepairMul = 1f;

	// Sortie gauge recovery rate set by a field trap, and its remaining time
	private float trapSortieRepairRate = 1f;
	/// <summary>
	/// Seconds left on the trap rate, counted down by UpdateTrap. Zero means no trap is active, and
	/// the rate then stays at the neutral 1.
	/// </summary>
	private float trapSortieRepairRateTimer = 0f;

	/// <summary>
	/// Called every frame. Effects that are still running are copied into a new list that replaces
	/// UseSPAttacks, because removing entries from a list inside its own foreach would throw.
	/// </summary>
	private void UpdateSpecialAttackEffect()
	{
		if (UseSPAttacks.Count > 0)
		{
			// Effects that are still running are carried over
			List<UseSpecialAttack> new_list = new List<UseSpecialAttack>();

			foreach (UseSpecialAttack effect in UseSPAttacks)
			{
				// Timer control
				if (IsTimeProgress())
				{
					// Effect time moves only while battle time progresses. During a pause the slot
					// progress bar is still refreshed, but no effect can expire.
					effect.Update();
				}

				// Progress of the effect
				GUI_BattleB_UnitSlots[effect.SkillIndex].buttonCollTimeProgress = 1f - effect.Time / effect.SpecialAttack.EffectTime;

				// If the special attack is over, change to the previous state, otherwise keep it
				if (effect.IsEnd())
				{
					// Every parameter of the ended attack is reverted. Targets are fetched again
					// with GetSpecialAttackTargetList at the moment the effect ends.
					foreach (GameData.SpecialAttackEffectParameter param in effect.SpecialAttack.EffectParameter)
					{
						// Target identification
						List<UnitBase> list = GetSpecialAttackTargetList(param);

						// Processing according to the effect
						switch (param.Type)
						{
							// These stat types are undone on each unit through
							// EndSpecialAttackEffect. Types not listed in this switch, such as
							// REPAIR, have nothing reverted here.
							case GameData.SPECIAL_ATTACK_TYPE.POWER:				// Strength reflects this special attack.
							case GameData.SPECIAL_ATTACK_TYPE.SPEED:				// Taking into account the maneuverability of this special attack.
							case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:		// Taking into account the special attack of affinity
							case GameData.SPECIAL_ATTACK_TYPE.COMBO_COUNT:			// Increase attack count
							case GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION:		// Reduce received damage
							case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_CHANGE:		// Change affinity
							case GameData.SPECIAL_ATTACK_TYPE.MOVEVELOCITY:			// Changed movement speed
								foreach (UnitBase target in list)
								{
									target.EndSpecialAttackEffect(param);
								}
								break;
							case GameData.SPECIAL_ATTACK_TYPE.SORTIE_REPAIRSPEED:	// Changing the chance gauge recovery rate
								// Worked example: an effect with AddValue 0.5 and MulValue 1.5
								// lowers the add by 0.5 and the mul by 0.5. A MulValue of 0 means
								// the effect has no multiplier part, so the mul is left alone.
								specialAttackSortieRepairAdd -= param.AddValue;
								if (param.MulValue != 0)
								{
									specialAttackSortieRepairMul -= param.MulValue - 1f;
								}
								// Exact float comparison: the flag clears only when every addition
								// has been subtracted back to 0 and 1.
								if ((specialAttackSortieRepairAdd == 0) && (specialAttackSortieRepairMul == 1f))
								{
									GUI_Battle.isStop = false;
								}
								// Re-sum rush gauge recovery magnification
								CalcSortieRepair();
								break;
						}
					}

					// End of time measurement
					GUI_BattleB_UnitSlots[effect.SkillIndex].buttonCollTimeProgress = 0f;
					GUI_BattleB_UnitSlots[effect.SkillIndex].isVisibleEffect = false;

					// A leader effect resets the special attack cooldown. Any other effect resets
					// the spawn standby wait.
					if (effect.IsLeader())
					{
						new_special_attack_recast_time = 0;	// Reset cooldown time
					}
					else
					{
						new_generalindex_spawn_recast_time = 0;	// Reset waiting time from production standby to production
					}
				}
				else
				{
					new_list.Add(effect);
				}
			}
			// Ended effects are dropped by swapping in the list of effects that are still running.
			UseSPAttacks = new_list;
		}
	}

	// End of special attack presentation
	private void SpecialAttackSequenceFinished()
	{

	}

	// Add special attack effect particles
	public void AddSpecialAttackParticle(UnitBase unit, UseSpecialAttack effect, GameData.SpecialAttackEffectParameter param, float wait, int index)
	{
		// PlayerData is indexed by the attacking slot. index picks the per-parameter prefab from
		// mBossParticle or mParticle, and a null entry falls back to the default effects below.
		PlayerGeneralData p = PlayerData[effect.SkillIndex];

		// A boss gets its own instance, parented to it and handed to DestroyEffectObject. A normal
		// soldier instead emits one particle from a ParticleSystem at its position.
		if (unit.IsBoss())
		{
			GameObject particle = null;

			// Boss particles display processing
			GameObject go = p.mBossParticle[index];
			if (go != null)
			{
				particle = Object.Instantiate(go) as GameObject;
			}
			else
			{
				switch (param.Type)
				{
					case GameData.SPECIAL_ATTACK_TYPE.POWER:
					case GameData.SPECIAL_ATTACK_TYPE.SPEED:
					case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
					case GameData.SPECIAL_ATTACK_TYPE.COMBO_COUNT:
					case GameData.SPECIAL_ATTACK_TYPE.MOVEVELOCITY:
						// Buff or debuff is chosen by sign, and the add test comes first. AddValue
						// 10 or MulValue 1.2 picks the up effect; AddValue -5 or MulValue 0.8
						// picks the down effect. AddValue 5 with MulValue 0.5 still counts as up.
						if (param.AddValue > 0 || param.MulValue > 1f)
						{
							particle = Object.Instantiate(SPStateUpBossEffect) as GameObject;
						}
						else if (param.AddValue < 0 || param.MulValue < 1f)
						{
							particle = Object.Instantiate(SPStateDownBossEffect) as GameObject;
						}
						break;
					// DAMAGE_REDUCTION has no boss default, so a boss shows nothing for it unless
					// a prefab is set.
					case GameData.SPECIAL_ATTACK_TYPE.REPAIR:
						particle = Object.Instantiate(HealBossEffect) as GameObject;
						break;
					case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_CHANGE:
						particle = Object.Instantiate(SPStateUpBossEffect) as GameObject;
						break;
				}
			}

			// UnityEngine.Object converts to false when null, so a type with no matching effect
			// creates nothing.
			if (particle)
			{
				if (param.Type == GameData.SPECIAL_ATTACK_TYPE.REPAIR)
				{
					wait = 3.0f;	// 回復エフェクトは 回復の処理が動くので、一律3秒出しておく
				}
				// parent the child of the boss and set it to its center
				particle.transform.parent = unit.baseTransform;
				particle.transform.localPosition = Vector3.zero;

				// The delay is the wait plus one second. A REPAIR particle, forced to a wait of 3,
				// gets 4.
				DestroyEffectObject(particle, wait + 1f);
			}
		}
		else
		{
			ParticleSystem particle = null;

			// Particle display processing for normal soldiers
			GameObject go = p.mParticle[index];
			if (go != null)
			{
				ParticleSystem ps = go.GetComponent<ParticleSystem>();
				if (ps != null)
				{
					// Only a prefab that carries a ParticleSystem is cloned. Otherwise the shared
					// effect fields below are used directly, without creating an instance.
					particle = Object.Instantiate(ps) as ParticleSystem;
				}
			}
			else
			{
				switch (param.Type)
				{
					case GameData.SPECIAL_ATTACK_TYPE.POWER:
					case GameData.SPECIAL_ATTACK_TYPE.SPEED:
					case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
					case GameData.SPECIAL_ATTACK_TYPE.COMBO_COUNT:
					case GameData.SPECIAL_ATTACK_TYPE.MOVEVELOCITY:
						if (param.AddValue > 0 || param.MulValue > 1f)
						{
							particle = SPStateUpEffect;
						}
						else if (param.AddValue < 0 || param.MulValue < 1f)
						{
							particle = SPStateDownEffect;
						}
						break;
					case GameData.SPECIAL_ATTACK_TYPE.REPAIR:
						particle = HealEffect;
						break;
					case GameData.SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION:
						particle = ShieldEffect;
						break;
					case GameData.SPECIAL_ATTACK_TYPE.ELEMENT_CHANGE:
						particle = SPStateUpEffect;
						break;
				}
			}

			if (particle)
			{
				// DeleteAllSpecialAttackParticle finds these objects by this name prefix. It
				// searches with IndexOf, so the prefix matches anywhere in the name.
				particle.gameObject.name = "SPEffect_" + particle.gameObject.name;
				// Emits one particle at the unit's position, heading along its forward vector,
				// with the system's own start size, lifetime and color.
				particle.Emit(unit.baseTransform.position, unit.baseTransform.forward, particle.startSize, particle.startLifetime, particle.startColor);
			}
		}
	}

	// Remove the special attack effect particles from the soldiers on the field.
	public void DeleteAllSpecialAttackParticle(GameObject obj)
	{
		Transform t = obj.transform;
		// Object.Destroy takes effect at the end of the frame, so childCount and the child indices
		// stay stable while this loop runs.
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject m_child = t.GetChild(i).gameObject;
			ParticleSystem p = m_child.GetComponent<ParticleSystem>();
			if (p)
			{
				// A child is removed only if it has a ParticleSystem and its name contains the
				// prefix; other particle children stay.
				if (m_child.name.IndexOf("SPEffect_") != -1)
				{
					Object.Destroy(m_child);
				}
			}
		}
	}

	// skill icon management start
	// Adding Buff/Debuff Icons
	private void AddSkillStatusIcon(int uniqueID, Share.SKILL_STATUS_ICON_TYPE type, float time)
	{
		// duplicate additions will be updated
		for (int i = 0; i < ShowIconList[uniqueID].listData.Count; ++i)
		{
			// The list holds at most one entry per icon type. A repeated type keeps the longer
			// lifetime: an entry with 5 s left stays at 5 s when 3 is added and becomes 8 s when 8
			// is added. The changed entry is written back into the list.
			SkillStatusIconData data = ShowIconList[uniqueID].listData[i];
			if (data.skillStatusIcon_type == type)
			{
 				if (data.lifeTime < time)
				{
					data.lifeTime = time;
					ShowIconList[uniqueID].listData[i] = data;
				}
				return;
			}
		}

		SkillStatusIconData newData = new SkillStatusIconData();
		newData.skillStatusIcon_type = type;
		newData.lifeTime = time;
		ShowIconList[uniqueID].listData.Add(newData);

		// A newly added icon is shown at once only when the slot shows nothing. Otherwise the
		// one-second rotation in UpdateSkillStatusIcon brings it up later.
		if (GUI_BattleB_UnitSlots[uniqueID].skillStatusIconType == Share.SKILL_STATUS_ICON_TYPE.NONE)
		{
			GUI_BattleB_UnitSlots[uniqueID].skillStatusIconType = type;
		}
	}
	// Buff/Debuff icon manipulation
	private void UpdateSkillStatusIcon()
	{
		// ShowIconList and GUI_BattleB_UnitSlots share the same slot index.
		for (int i = 0; i < ShowIconList.Length; ++i)
		{
			ShowSkillStatusIcon iconData = ShowIconList[i];

			if (IsTimeProgress())
			{
				// IconChangeTimer and the icon lifetimes both advance only while battle time
				// progresses.
				iconData.IconChangeTimer += Time.deltaTime;
				// The loop runs backwards because RemoveSkillStatusIcon deletes entries during it.
				// Going from the end keeps the indices of entries not yet visited valid.
				for (int j = iconData.listData.Count - 1; j >= 0; --j)
				{
					SkillStatusIconData data = iconData.listData[j];
					data.lifeTime -= Time.deltaTime;
					// Removal goes by type, which works because AddSkillStatusIcon keeps one entry
					// per type.
					if (data.lifeTime <= 0.0f)
					{
						RemoveSkillStatusIcon(i, data.skillStatusIcon_type);

					}
					else
					{
						iconData.listData[j] = data;
					}
				}
			}
			// Subtracting 1 instead of zeroing keeps the leftover time, so a timer at 1.02
			// continues from 0.02.
			if (iconData.IconChangeTimer >= 1.0f)
			{
				// With fewer than two icons there is nothing to rotate. With three icons,
				// showIndex 2 wraps back to 0.
				if (iconData.listData.Count >= 2)
				{
					iconData.showIndex++;
					if (iconData.showIndex >= iconData.listData.Count)
					{
						iconData.showIndex = 0;
					}
					GUI_BattleB_UnitSlots[i].skillStatusIconType = iconData.listData[iconData.showIndex].skillStatusIcon_type;
				}
				iconData.IconChangeTimer -= 1.0f;
			}
		}
	}
	/// <summary>
	/// Removes the entry of the given type. If showIndex now points past the end it goes back to 0,
	/// and the slot shows the entry at showIndex, or NONE when the list is empty.
	/// </summary>
	private void RemoveSkillStatusIcon(int uniqueID, Share.SKILL_STATUS_ICON_TYPE type)
	{
		ShowSkillStatusIcon iconData = ShowIconList[uniqueID];

		int removeIndex = 0;
		for (int i = 0; i < iconData.listData.Count; ++i)
		{
			if (iconData.listData[i].skillStatusIcon_type == type)
			{
				removeIndex = i;
				break;
			}
		}
		iconData.listData.RemoveAt(removeIndex);

		if (iconData.listData.Count > 0)
		{
			if (iconData.showIndex >= iconData.listData.Count)
			{
				iconData.showIndex = 0;
			}
			GUI_BattleB_UnitSlots[uniqueID].skillStatusIconType = iconData.listData[iconData.showIndex].skillStatusIcon_type;
		}
		else
		{
			GUI_BattleB_UnitSlots[uniqueID].skillStatusIconType = Share.SKILL_STATUS_ICON_TYPE.NONE;
		}
	}
	// skill icon management end

	// Charging process start
	// Charging start
	private void StartCharge(PlayerGeneralData side)
	{
		// The level comes from mChargeTime through TimeToIndex. The selected slot is stored in
		// new_charge_Sideid so that EndCharge can look up that soldier's shout SE.
		if (chargeSkillParam != side.chargeSkillParameter)
		{
			chargeSkillParam = side.chargeSkillParameter;
		}
		if (chargeSkillParam != null)
		{
			int index = chargeSkillParam.TimeToIndex(mChargeTime);

			ChargeSPColorType = (GameData.CHARGE_COLOR_TYPE)chargeSkillParam.GetEffectColor(index);
			new_charge_Sideid = GUI_Battle.selectedSkillIndex;
			mChargeLevel = index;
		}
		else
		{
			// Without a charge skill, only the color is reset; mChargeLevel and new_charge_Sideid
			// keep their earlier values.
			ChargeSPColorType = GameData.CHARGE_COLOR_TYPE.NONE;
		}
	}
	// Point where the ray hits the ground (spawn position)
	private bool calcSpawnPos(Ray ray, out RaycastHit hit, out Vector3 spawnPos)
	{
		// The ray is tested only against the Ground layer, with no distance limit. On a miss the
		// spawn position is the zero vector.
		bool isHit = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Ground"));
		spawnPos = isHit ? hit.point : Vector3.zero;
		return isHit;
	}
	// Charging during update
	private void UpdateCharge()
	{
		// Runs every frame while a charge is active. Effects and sounds fire only when TimeToIndex
		// returns a new stage.
		if (chargeSkillParam != null)
		{
			mChargeTime += Time.deltaTime;

			int index = chargeSkillParam.TimeToIndex(mChargeTime);

			if (mChargeLevel != index)
			{
				// Update the particle color of the trail too.
				Ray ray = mBattleCamera.ScreenPointToRay(LastTouchPos);
				RaycastHit hit;
				Vector3 spawnPos = Vector3.zero;
				calcSpawnPos(ray, out hit, out spawnPos);	// Raycast
				// The popup uses hit.point. On a miss Physics.Raycast leaves the hit at its
				// default, so the popup goes to the world origin.
				GUI_Battle.AddChargePopup(chargeSkillParam.GetPopupIconType(index), hit.point);

				mChargeLevel = index;
				ChargeSPColorType = (GameData.CHARGE_COLOR_TYPE)chargeSkillParam.GetEffectColor(index);
				SetVisibleSwipeChargeEffect(ChargeSPColorType);

				// The stage count comes from the first effect parameter. With 3 stages, reaching
				// index 2 plays SE_107 and reaching index 1 plays SE_106.
				if ((index + 1) == chargeSkillParam.EffectParameter[0].StageParameter.Length)
				{
					SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_107", false, true);
				}
				else
				{
					SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE("SE_106", false, true);
				}
			}
		}
	}

	// Charging end
	public void EndCharge(int flick = 0)
	{
		// flick defaults to 0, and ending a charge that way plays no shout. A shout also needs
		// index above 0, which means at least one stage past the first.
		if (chargeSkillParam != null)
		{
			int index = chargeSkillParam.TimeToIndex(mChargeTime);

			if ((index > 0) && (flick > 0))	// a charge stage was reached
			{
				string se_name = GetChargeShoutSEName(index);
				if (se_name != string.Empty)
				{
					SingletonMonoBehaviour<SoundPlayer>.Instance.PlaySE(se_name, false, true);
				}
			}

			// The charge loop sound is stopped whether or not there was a shout. Clearing
			// chargeSkillParam also stops UpdateCharge.
			SingletonMonoBehaviour<SoundPlayer>.Instance.StopSE("unit_charge", true);

			mChargeTime = 0;
			chargeSkillParam = null;
		}
	}

	// Get the shout SE to be used after charging
	private string GetChargeShoutSEName(int chargeIndex)
	{
		// The soldier is taken from the slot saved by StartCharge.
		GameData.SoldierParameter param = PlayerData[new_charge_Sideid].soldierParameter;

		return param.ShoutSEName;	// Currently not dependent on the charge index
	}
	// Charging process end
	// Passive trait effect start
	// Check for passive trait effects
	public bool IsPassiveSkillTarget(GameData.GeneralParameter general, GameData.SoldierParameter param, PassiveSkillEffect effect, int index)
	{
		// Targets not listed in this switch return false.
		bool result = false;

		switch (effect.target)
		{
			case GameData.OFFENSE_SKILL_TARGET.NEAR_UNIT:		// Target: adjacent soldiers
				if (param.RangeType == UnitBase.RANGE_TYPE.NEAR)
				{
					result = true;
				}
				break;

			case GameData.OFFENSE_SKILL_TARGET.FAR_UNIT:		// Target: distant soldiers
				if (param.RangeType == UnitBase.RANGE_TYPE.FAR)
				{
					result = true;
				}
				break;

			case GameData.OFFENSE_SKILL_TARGET.TYPE:			// Target: type
				// targetValue is one-based and the enum is zero-based, so targetValue 3 matches
				// the enum value 2; the ELEMENT and UNIT_TYPE cases work the same way. A
				// targetValue of 0 matches nothing.
				if ((int)general.Type == (effect.targetValue - 1))
				{
					result = true;
				}
				break;

			case GameData.OFFENSE_SKILL_TARGET.ALL_GENERAL:		// Target: all generals
				result = true;
				break;

			case GameData.OFFENSE_SKILL_TARGET.ELEMENT:			// Target: Attribute
				if ((int)general.ElementType == (effect.targetValue - 1))
				{
					result = true;
				}
				break;

			case GameData.OFFENSE_SKILL_TARGET.UNIT_TYPE:		// Target: Soldier type
				if ((int)general.UnitType == (effect.targetValue - 1))
				{
					result = true;
				}
				break;

			case GameData.OFFENSE_SKILL_TARGET.MYSELF:			// Target: Applies only to self
				if (effect.oldIndex == index)
				{
					result = true;
				}
				break;
		}

		return result;
	}
	// Check for passive trait effects
	private void CheckPassiveSkill()
	{
		// Clear the list
		PassiveSkills.Clear();

		// Strength Calculation
		foreach (PlayerGeneralData player in PlayerData)
		{
			// Only generals that have offense skill data and an Offense skill type add traits.
			if (player.offenseSkillParameter == null)
			{
				continue;
			}
			if (player.generalParameter.SkillType != GameData.SkillType.Offense)
			{
				continue;
			}

			foreach (GameData.OffenseSkillEffectParameter effect in player.offenseSkillParameter.EffectParameter)
			{
				// If the passive trait target and effect type match, merge them into the existing entry.
				bool new_check = false;
				// Effects merge when target, targetValue and effectType all match. MYSELF effects
				// also need the same owning slot, so two generals' self traits stay apart.
				for (int i = 0; i < PassiveSkills.Count; ++i)
				{
					PassiveSkillEffect data = PassiveSkills[i];
					if (data.target != effect.Target)
					{
						continue;
					}
					if (data.targetValue != effect.TargetValue)
					{
						continue;
					}
					if (data.effectType != effect.EffectType)
					{
						continue;
					}
					if ((data.target == GameData.OFFENSE_SKILL_TARGET.MYSELF) && (data.oldIndex != player.Index))
					{
						continue;
					}
					// Update
					data.add += effect.AddValue;
					// A mul of 0 means no multiplier, so it becomes 1 before anything is added.
					// Example: an entry with mul 0 gains MulValue 1.3 and becomes 1.3; a further
					// 1.2 makes it 1.5.
					if (effect.MulValue != 0f)
					{
						if (data.mul == 0f)
						{
							data.mul = 1f;
						}
						data.mul += effect.MulValue - 1f;
					}
					PassiveSkills[i] = data;
					new_check = true;
					break;
				}
				// Add
				if (new_check == false)
				{
					PassiveSkillEffect data;
					data = new PassiveSkillEffect();
					data.oldIndex = player.Index;
					data.target = effect.Target;
					data.targetValue = effect.TargetValue;
					data.effectType = effect.EffectType;
					data.add = effect.AddValue;
					// The raw MulValue is stored, 0 included, and the merge step above depends on
					// that.
					data.mul = effect.MulValue;
					PassiveSkills.Add(data);
				}
			}
		}

		// Check for passive trait effects on sorties and apply them
		foreach (PassiveSkillEffect data in PassiveSkills)
		{
			// Sortie traits go into the shared gauge fields the same additive way: a merged mul of
			// 1.5 moves sortieGaugeMaxMul from 1 to 1.5. The gauge is recomputed after each one.
			if (data.effectType == GameData.OFFENSE_SKILL_EFFECT_TYPE.SORTIE_GAUGE_MAX)
			{
				sortieGaugeMax += data.add;
				if (data.mul != 0f)
				{
					sortieGaugeMaxMul += data.mul - 1.0f;
				}
				CalcMaxSortie();
				CalcSortieRepair();
			}
			if (data.effectType == GameData.OFFENSE_SKILL_EFFECT_TYPE.SORTIE_GAUGE_REPAIRSPEED)
			{
				sortieGaugeRepair += data.add;
				if (data.mul != 0f)
				{
					sortieGaugeRepairMul += data.mul - 1.0f;
				}
				CalcSortieRepair();
			}
		}
	}

	// Get the list of passive skill effects
	public List<PassiveSkillEffect> GetPassiveSkillEffectList()
	{
		// Returns the live list, not a copy, so callers see later Clear and merge changes.
		return PassiveSkills;
	}
	// Passive trait effect end
	// Defense passive trait effects start
	// Inspecting Defensive Skills Perks Effect
	private void CheckDefenseSkill()
	{
		// Defensive traits are applied only in PvP.
		if (IsPvP() == false)
		{
			return;
		}

		// Get the defensive passive skills of the castle owner
		for (int j = 0; j < PvPEnemyParameters.Length; ++j)	// Number of layers
		{
			// One list per enemy layer, so the index j is shared between PvPEnemyParameters and
			// DefSkills. This first pass keeps only the stat types; the placement types are
			// handled in the layout pass below.
			DefSkills[j] = new List<DefenseSkillEffect>();
			foreach (ButtonParameter ban in PvPEnemyParameters[j].RampartGenerals)
			{
				GameData.GeneralParameter mGeneral = gameData.GetGeneralParameter(ban.GeneralNo);
				if (mGeneral == null)
				{
					continue;
				}
				GameData.DefenseSkillParameter mSkill = gameData.GetDefenseSkillParameter(mGeneral.DefenseSkillNo);
				if (mSkill == null)
				{
					continue;
				}
				foreach (GameData.DefenseSkillEffectParameter param in mSkill.EffectParameter)
				{
					if (param.EffectType == GameData.DEFENSE_SKILL_EFFECT_TYPE.NONE ||
						 param.EffectType == GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_VITALITY ||
						 param.EffectType == GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_POWER ||
						 param.EffectType == GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_SPEED ||
						 param.EffectType == GameData.DEFENSE_SKILL_EFFECT_TYPE.UNIT_ATTACKINTERVAL)
					{
						bool newData = false;
						// Merging here matches on target and effect type only; there is no target
						// value.
						for (int i = 0; i < DefSkills[j].Count; ++i)
						{
							DefenseSkillEffect data = DefSkills[j][i];
							if (data.target != param.Target)
							{
								continue;
							}
							if (data.effectType != param.EffectType)
							{
								continue;
							}
							// Update
							data.add += param.AddValue;
							// This uses the same rule as the offense traits: a mul of 0 means no
							// multiplier and becomes 1 before MulValue minus 1 is added.
							if (param.MulValue != 0)
							{
								if (data.mul == 0f)
								{
									data.mul = 1f;
								}
								data.mul += param.MulValue - 1f;
							}
							DefSkills[j][i] = data;
							newData = true;
							break;
						}
						// Add
						if (newData == false)
						{
							DefenseSkillEffect data = new DefenseSkillEffect();
							data.target = param.Target;
							data.effectType = param.EffectType;
							data.add = param.AddValue;
							data.mul = param.MulValue;
							DefSkills[j].Add(data);
						}
					}
				}
			}
		}
		// Layout processing
		for (int i = 0; i < PvPEnemyParameters.Length; ++i)
		{
			// The rampart and the wave manager are matched by one-based RampartNo, so layer 0 uses
			// rampart 1.
			SwipeRampart rampart = null;
			List<SwipeRampart> rampartList = GetRampartList();
			foreach (SwipeRampart ram in rampartList)
			{
				if (ram.RampartNo == (i + 1))	// One start
				{
					rampart = ram;
					break;
				}
			}
			WaveManager waveManager = null;
			foreach (WaveManager man in waveManagers)
			{
				if (man.RampartNo == (i + 1))	// One start
				{
					waveManager = man;
					break;
				}
			}
			for (int j = 0; j < PvPEnemyParameters[i].RampartGenerals.Length; ++j)
			{
				ButtonParameter ban = PvPEnemyParameters[i].RampartGenerals[j];
				GameData.GeneralParameter mGeneral = gameData.GetGeneralParameter(ban.GeneralNo);
				if (mGeneral == null)
				{
					continue;
				}
				GameData.DefenseSkillParameter mSkill = gameData.GetDefenseSkillParameter(mGeneral.DefenseSkillNo);
				if (mSkill == null)
				{
					continue;
				}
				// Each general gets its own z offset from the rampart: general 0 gets +10 and
				// general 2 gets +30. Positions from the position table are added on top of it.
				Vector3 offset = rampart.transform.position; offset.z += GetRampartOffset(j);
				foreach (GameData.DefenseSkillEffectParameter param in mSkill.EffectParameter)
				{
					switch (param.EffectType)
					{
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.STATION_UNIT:
							// FIELD creates one spawn point for each listed position and registers
							// it with the layer's wave manager. Any other target stations units on
							// the rampart itself, using Value and Value2.
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									// The index returned by AddSpawnPointList is passed to
									// StationInit as the point's list index.
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.SOLDIER, mGeneral.GeneralNo, ban.Level, 0);
								}
							}
							else
							{
								rampart.StationUnit(mGeneral.GeneralNo, param.Value, param.Value2);
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.BATTERY:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.BATTERY, param.ParameterNo, ban.Level, 0);
								}
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.OBSTACLE:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.OBSTACLE, param.ParameterNo, ban.Level, 0);
								}
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.MARSHY:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.MARSHY, param.ParameterNo, ban.Level, 0);
								}
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.POISON_MARSHY:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.POISON_MARSHY, param.ParameterNo, ban.Level, 0);
								}
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.MINE:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.MINE, param.ParameterNo, ban.Level, 0);
								}
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.CAPTURE:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.CAPTURE, param.ParameterNo, ban.Level, 0);
								}
							}
							break;
						case GameData.DEFENSE_SKILL_EFFECT_TYPE.AMBUSH:
							if (param.Target == GameData.DEFENSE_SKILL_TARGET.FIELD)
							{
								GameData.PositionParameter pos = gameData.GetPositionParameter(param.PositionNo);
								foreach (Vector3 v in pos.Position)
								{
									SwipeSpawnPoint sp = CreateSpawnPoint(v + offset, waveManager);
									int listIndex = waveManager.AddSpawnPointList(sp);
									// Unlike the other placement types, AMBUSH passes the general
									// number as its last argument instead of 0.
									sp.StationInit(listIndex, SwipeSpawnPoint.SPAWN_UNIT_TYPE.AMBUSH, param.ParameterNo, ban.Level, mGeneral.GeneralNo);
								}
							}
							break;
					}
				}
			}
		}
	}
	// Creating spawn points for defensive passive skill perks
	private SwipeSpawnPoint CreateSpawnPoint(Vector3 pos, WaveManager manager)
	{
		// The prefab is loaded through RexAssetBundle and instantiated on every call.
		GameObject obj = Object.Instantiate(RexAssetBundle.Load("GamePrefab/SpawnPoint/SpawnPoint_Obj")) as GameObject;

		// The position is set in world space, and assigning transform.parent afterwards keeps the
		// world position.
		obj.transform.position = pos;

		SwipeSpawnPoint spawnPoint = obj.GetComponent<SwipeSpawnPoint>();
		spawnPoint.rampartNo = manager.RampartNo;

		// Can only be a child of the wave manager
		spawnPoint.transform.parent = manager.transform;

		return spawnPoint;
	}

	// Acquiring defensive passive skill perks
	public List<DefenseSkillEffect> GetDefenseSkillEffectList(int rampart)
	{
		// rampart is one-based: rampart 1 returns DefSkills[0], and a number above the layer count
		// returns null.
		if (DefSkills.Length >= rampart)
		{
			return DefSkills[(rampart - 1)];
		}
		else
		{
			return null;
		}
	}

	// The position of the soldiers coming out of the rampart
	public float GetRampartOffset(int index)
	{
		// Indexes 0 to 4 map to (index + 1) × 10, so 0 gives 10 and 4 gives 50. Any other index
		// gives 0.
		switch (index)
		{
			case 0:
				return 10f;
			case 1:
				return 20f;
			case 2:
				return 30f;
			case 3:
				return 40f;
			case 4:
				return 50f;
			default:
				return 0f;
		}
	}
	// Defensive passive trait effects end

	// Update of field trap special attack soldier
	public void SetTrapSortieRepairRate(float rate, float time)
	{
		// A new trap replaces both the rate and the time of any earlier trap instead of stacking.
		// The gauge is recalculated right away.
		trapSortieRepairRate = rate;
		trapSortieRepairRateTimer = time;
		CalcSortieRepair();
	}

	private void UpdateTrap()	// During trap update
	{
		// The timer counts down with Time.deltaTime and does not check IsTimeProgress. When it
		// expires, the rate returns to 1 and the gauge is recalculated.
		if (trapSortieRepairRateTimer > 0f)
		{
			trapSortieRepairRateTimer -= Time.deltaTime;
			if (trapSortieRepairRateTimer <= 0f)
			{
				trapSortieRepairRate = 1f;
				trapSortieRepairRateTimer = 0f;
				CalcSortieRepair();
			}
		}
	}

	// Bonus goods
	// Process related to clear time bonus
	private bool CheckClearTimeBonus()
	{
		if ((IsPvP() == false))
		{
			// Clear only in quest mode if there is no field trap
			int time = (int)(GetElapsedTime() * 1000);
			int target_time = stageInfo.TargetTime * 1000;
			if (time <= target_time)
			{
				return true;
			}
		}
		return false;
	}

	// Clear time bonus notification
	private void ShowClearTimeBonus()
	{
		// The friend point reward is stored in BindFriendPoint. The message shows it and the
		// current total, formatted with "#,0", so 12345 appears as 12,345.
		int bonus_fp = stageInfo.ClearReward.RewardCatfoodCommon;
		GameDataHolder.Instance.BindFriendPoint = bonus_fp;
		int all_fp = GameDataHolder.Instance.PossessionFriendPoint;

		string message = "目標タイム以下のタイムでクリアしました！";
		message += "\nフレンドポイント [0066FF]" + bonus_fp.ToString("#,0") + "[-] 獲得しました。";
		message += "\n現在のフレンドポイント [0066FF]" + all_fp.ToString("#,0") + "[-]";

		// The interface is switched to result mode before the alert opens.
		if (GUI_Battle.interfaceMode != GUI_BattleB_Properties.INTERFACE_MODE.RESULT)
		{
			GUI_Battle.interfaceMode = GUI_BattleB_Properties.INTERFACE_MODE.RESULT;
		}

		GUI_Battle.ShowAlertWindow("クリアタイムボーナス", message, OnPushClearTimeBonusOKButton);
	}

	// Clear time bonus notification window processing
	private void OnPushClearTimeBonusOKButton()
	{
		GUI_Battle.HideAlertWindow();
		// Closing the window moves the game state to the surviving population bonus check.
		GameSet(GameStat.LostPopulationBonusCheck);
	}

	// Determining if there is a bonus for the return of the surviving population
	private bool CheckLostPopulationBonus()
	{
		// Needs a non-PvP stage, population left unspent and a positive percentage in
		// RewardMasterLevel.
		if ((IsPvP() == false) && (mSpentPopulation < stageInfo.Population) && (stageInfo.ClearReward.RewardMasterLevel > 0))
		{
			return true;
		}
		return false;
	}

	// Notify return bonus for survivors
	private void ShowLostPopulationBonus()
	{
		// The cap is the ceiling of RewardMasterLevel percent of the stage population. Population
		// 250 at level 10 gives 25, so with 200 spent the 50 unspent are cut to 25.
		long bonus_pop = (long)(System.Math.Ceiling((double)((float)stageInfo.Population * (float)stageInfo.ClearReward.RewardMasterLevel * 0.01f)));
		long return_pop = stageInfo.Population - (long)mSpentPopulation;
		if (return_pop > bonus_pop)
		{
			return_pop = bonus_pop;
		}

		// Determining the number of owned people
		long current_pop = GameDataHolder.Instance.PopulationNum;
		// The stake is taken from the current population and the returned part is added back.
		// Example: 1000 current, 250 staked, 25 returned gives 775.
		long hit_pop = stageInfo.Population;
		long after_pop = current_pop - hit_pop;
		GameDataHolder.Instance.BonusPopulation = after_pop + return_pop;
		
		string message = "[0066FF]" + return_pop.ToString("#,0") + "[-] 人が帰還しました！";
		message += "\n現在の人口 [0066FF]" + GameDataHolder.Instance.BonusPopulation.ToString("#,0") + "[-] 人";

		if (GUI_Battle.interfaceMode != GUI_BattleB_Properties.INTERFACE_MODE.RESULT)
		{
			GUI_Battle.interfaceMode = GUI_BattleB_Properties.INTERFACE_MODE.RESULT;
		}

		GUI_Battle.ShowAlertWindow("人口を温存しました", message, OnPushLostPopulationBonusOKButton);
	}
	
	// Delivery bonus notification window processing for survivor population
	private void OnPushLostPopulationBonusOKButton()
	{
		GUI_Battle.HideAlertWindow();
		// Closing the window moves the game state to the quest clear bonus.
		GameSet(GameStat.AllStageClearBonusCheck);
	}

	// Show bonus presented by quest
	private void ShowAllStageClearBonus()
	{
		// PreQuestNo serves as the jewel count or as the general or weapon number, depending on
		// ClearBonus.
		Share.SharePlayerData playerdata = SharePlayerDB.instance.GetPlayerData();
		string message = string.Empty;

		// Get the quest information
		Share.QuestInformation qinfo = ShareQuestDB.Instance.GetQuestInfo(stageInfo.QuestType, stageInfo.QuestNo);

		if (qinfo.ClearBonus == Share.CLEAR_BONUS_TYPE.JEWEL)
		{
			// Jewels are granted here through SetJewel. Generals and weapons are only announced,
			// and the message sends the player to the inbox.
			playerdata.SetJewel(playerdata.jewel + qinfo.PreQuestNo);
			message = "[0066FF]" + qinfo.Name + "[-] をクリアしました！";
			message += "\n[0066FF]聖霊石 " + qinfo.PreQuestNo.ToString() + " 個[-]を獲得しました。";
			message += "\n現在の聖霊石 [0066FF]" + playerdata.jewel.ToString("#,0") + "[-] 個";
		}
		else if (qinfo.ClearBonus == Share.CLEAR_BONUS_TYPE.GENERAL)
		{
			GameData.GeneralParameter param = gameData.GetGeneralParameter(qinfo.PreQuestNo);
			message = "[0066FF]" + qinfo.Name + "[-] をクリアしました！";
			message += "\n[0066FF]" + param.Rarity + " " + param.GeneralName + "[-]";
			message += "\nを獲得しました。";
			message += "\n受信ボックスより報酬を受け取ってください。";
		}
		else if (qinfo.ClearBonus == Share.CLEAR_BONUS_TYPE.WEAPON)
		{
			ItemData.WeaponParam param = ItemData.GetWeaponParam(qinfo.PreQuestNo);
			message = "[0066FF]" + qinfo.Name + "[-] をクリアしました！";
			message += "\n[0066FF]" + param.WeaponName + "[-]";
			message += "\nを獲得しました。";
			message += "\n受信ボックスより報酬を受け取ってください。";
		}
		else
		{
			// With no bonus type there is no popup, and the state goes straight to the technical
			// quest check.
			GameSet(GameStat.OpenTechnicalQuestCheck);
		}

		if(message != string.Empty)
		{
			if (GUI_Battle.interfaceMode != GUI_BattleB_Properties.INTERFACE_MODE.RESULT)
			{
				GUI_Battle.interfaceMode = GUI_BattleB_Properties.INTERFACE_MODE.RESULT;
			}
		
			GUI_Battle.ShowAlertWindow("クエストクリアボーナス", message, OnPushAllStageClearBonusOKButton);
			// The state stays at AllStageClearBonus while the window is open; its OK handler moves
			// on to OpenTechnicalQuestCheck.
			GameSet(GameStat.AllStageClearBonus);
		}
	}

	// Quest clear bonus notification window processing
	private void OnPushAllStageClearBonusOKButton()
	{
		GUI_Battle.HideAlertWindow();
		GameSet(GameStat.OpenTechnicalQuestCheck);
	}
}
