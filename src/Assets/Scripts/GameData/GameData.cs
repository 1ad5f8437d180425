/*
 * Holds the battle's master data as serialized arrays on one component, together with the enums
 * that give those rows meaning. Each Get method does a linear Array.Find on a number field and
 * returns the first match or null. The charge skill and general level types add small lookups that
 * turn a charge time or a level into a table row. Unity stores enum fields as their integer
 * values, and the charge skill types keep some enums as plain ints, so member order in these enums
 * is part of the saved data.
 */
using System;
using UnityEngine;

/// <summary>
/// バトルのマスターデータ (GameData/GameDataPrefab のコンポーネント)
/// </summary>
public class GameData : MonoBehaviour
{
	#region 定義

	/// <summary>
	/// Kind of skill of a general, held in GeneralParameter.SkillType.
	/// </summary>
	public enum SkillType
	{
		None,
		Offense,
		Defense,
	}

	/// <summary>
	/// GetSkillStatusIcon gives an icon only for POWER, ELEMENT_REVISION, COMBO_COUNT, SPEED,
	/// MOVEVELOCITY and DAMAGE_REDUCTION.
	/// </summary>
	public enum SPECIAL_ATTACK_TYPE
	{
		NONE,
		DAMAGE,
		POWER,
		SPEED,
		MOVEVELOCITY,
		DAMAGE_REDUCTION,
		ELEMENT_REVISION,
		ELEMENT_CHANGE,
		COMBO_COUNT,
		REPAIR,
		SORTIE_REPAIR,
		SORTIE_REPAIRSPEED,
		BLOWN,
		STUN,
	}

	/// <summary>
	/// Stored in SpecialAttackEffectParameter.Target.
	/// </summary>
	public enum SPECIAL_ATTACK_TARGET
	{
		NONE,
		ALL,
		PLAYER_ALL,
		PLAYER_NEAR_KING,
		ENEMY_ALL,
		ENEMY_NEAR_KING,
	}

	/// <summary>
	/// Stored in SpecialAttackEffectParameter.TargetUnitType.
	/// </summary>
	public enum TARGET_UNIT_TYPE
	{
		ALL_UNIT,
		SOLDIER,
		BATTERY,
		BOSS,
		RAMPART,
		OBSTACLE,
		KING,
		SOLDIER_BOSS,
		SOLDIER_BOSS_BATTERY,
	}

	/// <summary>
	/// Paired in OffenseSkillEffectParameter with an int TargetValue.
	/// </summary>
	public enum OFFENSE_SKILL_TARGET
	{
		MYSELF,
		ALL_GENERAL,
		NEAR_UNIT,
		FAR_UNIT,
		UNIT_TYPE,
		TYPE,
		ELEMENT,
	}

	public enum OFFENSE_SKILL_EFFECT_TYPE
	{
		NONE,
		POWER,
		VITALITY,
		SPEED,
		MOVEVELOCITY,
		ATTACK_RANGE,
		RANGEATTACK_SIZE,
		SORTIE_GAUGE_MAX,
		SORTIE_GAUGE_REPAIRSPEED,
	}

	public enum DEFENSE_SKILL_TARGET
	{
		FIELD,
		RAMPART,
	}

	/// <summary>
	/// Used by DefenseSkillEffectParameter; OBSTACLE through AMBUSH share their names with the
	/// parameter tables below.
	/// </summary>
	public enum DEFENSE_SKILL_EFFECT_TYPE
	{
		NONE,
		UNIT_POWER,
		UNIT_VITALITY,
		UNIT_SPEED,
		UNIT_ATTACKINTERVAL,
		RAMPART_VITALITY,
		STATION_UNIT,
		OBSTACLE,
		BATTERY,
		MARSHY,
		POISON_MARSHY,
		MINE,
		CAPTURE,
		AMBUSH,
	}

	/// <summary>
	/// Read from ChargeSkillParameter.SystemType, which is stored as a plain int.
	/// </summary>
	public enum CHARGE_SKILL_SYSTEM_TYPE
	{
		NONE,
		CHARGE_GENERAL,
	}

	/// <summary>
	/// Stored as an int in ChargeSkillEffectParameter.EffectType and cast back in GetPopupIconType,
	/// so member order must not change.
	/// </summary>
	public enum CHARGE_SKILL_EFFECT_TYPE
	{
		NONE,
		POWER,
		VITALITY,
		SPEED,
		MOVEVELOCITY,
		ATTACK_RANGE,
		RANGEATTACK_SIZE,
		ACTION_COUNT,
		DAMAGE_REDUCTION,
		FIXED_DAMAGE,
	}

	/// <summary>
	/// Stored per stage as an int in ChargeSkillParameter.EffectColor; NONE is also what
	/// GetEffectColor returns for a stage outside that array.
	/// </summary>
	public enum CHARGE_COLOR_TYPE
	{
		NONE,
		YELLOW,
		ORANGE,
		LIGHTBLUE,
		BLUE,
		LIGHTWHITE,
		WHITE,
	}

	#endregion

	#region パラメータ

	/// <summary>
	/// 武将
	/// </summary>
	[Serializable]
	public class GeneralParameter
	{
		/// <summary>
		/// Key for GetGeneralParameter; with duplicates, only the first row is ever found.
		/// </summary>
		public int GeneralNo;
		/// <summary>
		/// Matched against GeneralLevelParameter.LevelType in GetGeneralLevelParameter.
		/// </summary>
		public Share.LEVEL_TYPE LevelType;
		public string GeneralName;
		public Share.UNIT_TYPE UnitType;
		public Share.SOLDIER_MODEL_TYPE ModelType;
		public Share.ELEMENT_TYPE ElementType;
		public Share.RARITY Rarity;
		public Share.TROOPS_TYPE Type;
		public SwipeTeam.TARGET_TYPE TargetType;
		public float MaxVitality;
		public float Attack;
		public float RangeAttack;
		public int DefenseSkillNo;
		public SkillType SkillType;			// 武将のスキルの種類 (攻撃/防衛)
		public int ChargeSkillNo;			// チャージスキル (0 ならなし)
	}

	/// <summary>
	/// 武将のレベル
	/// </summary>
	[Serializable]
	public class GeneralLevelParameter
	{
		/// <summary>
		/// Together with LevelType, this is the lookup key for GetGeneralLevelParameter.
		/// </summary>
		public int Level;
		public Share.LEVEL_TYPE LevelType;
		public int SoldierCount;
		public float AttackAdd;
		public float RangeAttackAdd;
		public float MaxVitalityAdd;
		public float DefenseMaxVitalityAdd;
	}

	/// <summary>
	/// 兵士 (兵種・陣営・モデルごと)
	/// </summary>
	[Serializable]
	public class SoldierParameter
	{
		/// <summary>
		/// UnitType, PlayerNumber, IsMiddleBoss and ModelType together form the key that
		/// GetSoldierParameter matches.
		/// </summary>
		public Share.UNIT_TYPE UnitType;
		public int PlayerNumber;
		public bool IsMiddleBoss;
		public Share.SOLDIER_MODEL_TYPE ModelType;
		public string ModelName;			// 属性ごとのモデル名の元 ("{0}" に属性番号が入る)
		public UnitBase.RANGE_TYPE RangeType;
		public float MaxMoveSpeed;
		public float MoveVelocity;
		public float DefenseMaxMoveSpeed;	// 対人戦の防衛チーム
		public float DefenseMoveVelocity;
		public float AttackDuration;
		public float AttackRadius;
		public float RangeAttackRadius;
		public int ActionCount;
		public float MoveInertiaDist;
		public float MoveSpeedPenalty;
		public float UnitRadius;
		public bool isPassObstacleAttack;
		public string AttackSEName;
		public string MoveSEName;
		public string ShoutSEName;
		public int PreInstanceTeamCount;	// 事前に生成しておくチーム数
		public string[] Object;			// 事前生成したオブジェクト (生成前に空にする)

		/// <summary>
		/// 属性に合わせたモデル名
		/// </summary>
		public string GetModelName(Share.ELEMENT_TYPE elementType)
		{
			// Example: with "{0}" in ModelName and an element whose enum value is 2, "2" is put in
			// that place; a name without "{0}" comes back unchanged.
			return string.Format(ModelName, (int)elementType);
		}
	}

	/// <summary>
	/// 段階ごとの効果量
	/// </summary>
	[Serializable]
	public class SkillEffectStageParameter
	{
		public float AddValue;
		public float MulValue;
		public float Value;
	}

	[Serializable]
	public class ChargeSkillEffectParameter
	{
		public int EffectType;		// CHARGE_SKILL_EFFECT_TYPE
		public SkillEffectStageParameter[] StageParameter = new SkillEffectStageParameter[0];

		public SkillEffectStageParameter GetEffectStageParameter(int stageNo)
		{
			// Out-of-range stages clamp to the ends: with 3 entries, stage 5 reads index 2 and
			// stage -1 reads index 0. Expects at least one entry.
			return StageParameter[Mathf.Clamp(stageNo, 0, StageParameter.Length - 1)];
		}
	}

	/// <summary>
	/// チャージスキル (チャージ時間で段階が上がる)
	/// </summary>
	[Serializable]
	public class ChargeSkillParameter
	{
		public int ChargeSkillNo;
		public int SystemType;		// CHARGE_SKILL_SYSTEM_TYPE
		/// <summary>
		/// Must be ascending, because TimeToIndex stops at the first threshold not yet reached.
		/// </summary>
		public float[] StageTime = new float[0];	// 各段階に達するチャージ時間
		public int[] EffectColor = new int[0];		// 各段階の CHARGE_COLOR_TYPE
		public ChargeSkillEffectParameter[] EffectParameter = new ChargeSkillEffectParameter[0];

		/// <summary>
		/// チャージ時間が何段階目か
		/// </summary>
		public int TimeToIndex(float time)
		{
			int index = 0;
			// Counts the thresholds reached: with StageTime {1, 2.5, 4}, time 0.5 gives 0, time 3
			// gives 2 and time 5 gives 3, which equals the length.
			while (index < StageTime.Length && time >= StageTime[index]) {
				index++;
			}
			return index;
		}

		public bool IsChargeStageMax(int stageNo)
		{
			// A stage equal to the number of thresholds (3 in the example above) counts as max,
			// and so does any higher stage.
			return stageNo >= StageTime.Length;
		}

		public int GetEffectColor(int stageNo)
		{
			// Negative stages and stages past the array give NONE, for example the max stage when
			// EffectColor has no more entries than StageTime.
			if (stageNo < 0 || stageNo >= EffectColor.Length) {
				return (int)CHARGE_COLOR_TYPE.NONE;
			}
			return EffectColor[stageNo];
		}

		/// <summary>
		/// チャージ段階で出すポップアップのアイコン (最初の効果の種類、最大段階なら MAX)
		/// </summary>
		public Share.CHARGE_STATUS_ICON_TYPE GetPopupIconType(int stageNo)
		{
			bool isMax = IsChargeStageMax(stageNo);
			// Only the first effect decides the icon; with no effects the POWER icons are used.
			CHARGE_SKILL_EFFECT_TYPE effectType = (EffectParameter.Length > 0) ? (CHARGE_SKILL_EFFECT_TYPE)EffectParameter[0].EffectType : CHARGE_SKILL_EFFECT_TYPE.POWER;
			switch (effectType) {
			case CHARGE_SKILL_EFFECT_TYPE.SPEED:
			case CHARGE_SKILL_EFFECT_TYPE.MOVEVELOCITY:
				return isMax ? Share.CHARGE_STATUS_ICON_TYPE.SPEED_MAX_UP : Share.CHARGE_STATUS_ICON_TYPE.SPEED_UP;
			case CHARGE_SKILL_EFFECT_TYPE.ATTACK_RANGE:
				return isMax ? Share.CHARGE_STATUS_ICON_TYPE.ATTACK_RANGE_MAX_UP : Share.CHARGE_STATUS_ICON_TYPE.ATTACK_RANGE_UP;
			case CHARGE_SKILL_EFFECT_TYPE.RANGEATTACK_SIZE:
				return isMax ? Share.CHARGE_STATUS_ICON_TYPE.BOW_RANGE_MAX_UP : Share.CHARGE_STATUS_ICON_TYPE.BOW_RANGE_UP;
			case CHARGE_SKILL_EFFECT_TYPE.ACTION_COUNT:
				return isMax ? Share.CHARGE_STATUS_ICON_TYPE.BULLET_MAX_UP : Share.CHARGE_STATUS_ICON_TYPE.BULLET_UP;
			// POWER, VITALITY, DAMAGE_REDUCTION, FIXED_DAMAGE, NONE and any unknown int all land
			// here.
			default:
				return isMax ? Share.CHARGE_STATUS_ICON_TYPE.POWER_MAX_UP : Share.CHARGE_STATUS_ICON_TYPE.POWER_UP;
			}
		}
	}

	[Serializable]
	public class OffenseSkillEffectParameter
	{
		public OFFENSE_SKILL_EFFECT_TYPE EffectType;
		public OFFENSE_SKILL_TARGET Target;
		public int TargetValue;
		public float AddValue;
		public float MulValue;
	}

	[Serializable]
	public class OffenseSkillParameter
	{
		public int OffenseSkillNo;
		public OffenseSkillEffectParameter[] EffectParameter = new OffenseSkillEffectParameter[0];
	}

	[Serializable]
	public class DefenseSkillEffectParameter
	{
		public DEFENSE_SKILL_EFFECT_TYPE EffectType;
		public DEFENSE_SKILL_TARGET Target;
		public int ParameterNo;		// 設置物や伏兵のパラメータ番号
		public int PositionNo;		// 設置位置 (PositionParameter)
		public float Value;
		public float Value2;
		public float AddValue;
		public float MulValue;
	}

	[Serializable]
	public class DefenseSkillParameter
	{
		public int DefenseSkillNo;
		public DefenseSkillEffectParameter[] EffectParameter = new DefenseSkillEffectParameter[0];
	}

	[Serializable]
	public class SpecialAttackEffectParameter
	{
		public SPECIAL_ATTACK_TYPE Type;
		public SPECIAL_ATTACK_TARGET Target;
		public TARGET_UNIT_TYPE TargetUnitType;
		public Share.ELEMENT_TYPE ElementType;
		public float EffectValue;
		public float EffectValue2;
		public float AddValue;
		public float MulValue;

		/// <summary>
		/// 効果を受けたユニットに表示するアイコン
		/// </summary>
		public Share.SKILL_STATUS_ICON_TYPE GetSkillStatusIcon()
		{
			switch (Type) {
			case SPECIAL_ATTACK_TYPE.POWER:
			case SPECIAL_ATTACK_TYPE.ELEMENT_REVISION:
			case SPECIAL_ATTACK_TYPE.COMBO_COUNT:
				return Share.SKILL_STATUS_ICON_TYPE.OFFENSE;
			case SPECIAL_ATTACK_TYPE.SPEED:
			case SPECIAL_ATTACK_TYPE.MOVEVELOCITY:
				return Share.SKILL_STATUS_ICON_TYPE.SPEED;
			case SPECIAL_ATTACK_TYPE.DAMAGE_REDUCTION:
				return Share.SKILL_STATUS_ICON_TYPE.UP;
			}
			// DAMAGE, REPAIR, BLOWN, STUN and every other type not listed above get NONE.
			return Share.SKILL_STATUS_ICON_TYPE.NONE;
		}
	}

	[Serializable]
	public class SpecialAttackParameter
	{
		public int SpecialAttackNo;
		public float EffectTime;
		public SpecialAttackEffectParameter[] EffectParameter = new SpecialAttackEffectParameter[0];
	}

	[Serializable]
	public class PositionParameter
	{
		public int PositionNo;
		/// <summary>
		/// Starts as an empty array, like the other arrays here, so an unset entry has no positions
		/// rather than null.
		/// </summary>
		public Vector3[] Position = new Vector3[0];
	}

	[Serializable]
	public class AmbushParameter
	{
		public int AmbushNo;
		public int GeneralNo;			// 0 の場合は出現地点の武将
		public SwipeTeam.TARGET_TYPE TargetType;
		public int ColliderType;
		/// <summary>
		/// The multipliers start at 1 instead of the float default of 0.
		/// </summary>
		public float AttackMulValue = 1f;
		public float SpeedMulValue = 1f;
		public float VitalityMulValue = 1f;
	}

	[Serializable]
	public class ObstacleParameter
	{
		public int ParameterNo;
		public float MaxVitality;
	}

	[Serializable]
	public class BatteryParameter
	{
		public int ParameterNo;
		public Share.ELEMENT_TYPE ElementType;
		public float MaxVitality;
		public float AttackRadius;
		public float AttackInvalidRadius;
		public float AttackDuration;
		public float Attack;
		public float ExplosionRadius;
		public float RangeAttack;
		public float BulletSpeed;
		public SwipeBattery.TARGET_TYPE TargetType;
		public Vector3[] TargetAreaList = new Vector3[0];
		public bool isTargetAreaRandom;
		public bool isBulletHitCheck;
		public bool isGroundHitCheck;
		public SwipeBattery.BALLISTIC_TYPE BallisticType;
		public float ArchArrivalTime;
	}

	[Serializable]
	public class MarshyParameter
	{
		public int ParameterNo;
		public float MulSpeed;
	}

	[Serializable]
	public class PoisonMarshyParameter
	{
		public int ParameterNo;
		public float Damage;
		public float DamageInterval;
	}

	[Serializable]
	public class MineParameter
	{
		public int ParameterNo;
		public float Damage;
		public float ExplosionRange;
	}

	[Serializable]
	public class CaptureParameter
	{
		public int ParameterNo;
		public float EffectTime;
		public float ExplosionRange;
	}

	#endregion

	#region データ

	// 属性相性による補正
	public float ElementRevisionGood = 1.5f;
	/// <summary>
	/// These are public serialized fields, so values set on the prefab override these initializers.
	/// </summary>
	public float ElementRevisionBad = 0.5f;
	public float ElementRevisionNormal = 1.0f;

	/// <summary>
	/// Each table starts empty, so a lookup on an unfilled component returns null instead of
	/// throwing.
	/// </summary>
	public GeneralParameter[] generalParameters = new GeneralParameter[0];
	public SoldierParameter[] soldierParameters = new SoldierParameter[0];
	public DefenseSkillParameter[] defenseSkillParameters = new DefenseSkillParameter[0];
	public PositionParameter[] positionParameters = new PositionParameter[0];
	public AmbushParameter[] ambushParameters = new AmbushParameter[0];
	public ObstacleParameter[] obstacleParameters = new ObstacleParameter[0];
	public BatteryParameter[] batteryParameters = new BatteryParameter[0];
	public MarshyParameter[] marshyParameters = new MarshyParameter[0];
	public PoisonMarshyParameter[] poisonMarshyParameters = new PoisonMarshyParameter[0];
	public MineParameter[] mineParameters = new MineParameter[0];
	public CaptureParameter[] captureParameters = new CaptureParameter[0];
	public GeneralLevelParameter[] generalLevelParameters = new GeneralLevelParameter[0];
	public ChargeSkillParameter[] chargeSkillParameters = new ChargeSkillParameter[0];
	public OffenseSkillParameter[] offenseSkillParameters = new OffenseSkillParameter[0];
	public SpecialAttackParameter[] specialAttackParameters = new SpecialAttackParameter[0];

	#endregion

	#region 取得

	public GeneralParameter GetGeneralParameter(int generalNo)
	{
		// Array.Find returns the first row whose number matches, or null; the other Get methods
		// below work the same way.
		return Array.Find(generalParameters, p => p.GeneralNo == generalNo);
	}

	public SoldierParameter GetSoldierParameter(Share.UNIT_TYPE unitType, int playerNumber, bool isMiddleBoss, Share.SOLDIER_MODEL_TYPE modelType)
	{
		// All four keys must match; for example, the same unit and model for the other player is a
		// separate row.
		return Array.Find(soldierParameters, p => p.UnitType == unitType && p.PlayerNumber == playerNumber && p.IsMiddleBoss == isMiddleBoss && p.ModelType == modelType);
	}

	public ChargeSkillParameter GetChargeSkillParameter(int chargeSkillNo)
	{
		return Array.Find(chargeSkillParameters, p => p.ChargeSkillNo == chargeSkillNo);
	}

	public OffenseSkillParameter GetOffenseSkillParameter(int offenseSkillNo)
	{
		return Array.Find(offenseSkillParameters, p => p.OffenseSkillNo == offenseSkillNo);
	}

	public SpecialAttackParameter GetSpecialAttackParameter(int specialAttackNo)
	{
		return Array.Find(specialAttackParameters, p => p.SpecialAttackNo == specialAttackNo);
	}

	public DefenseSkillParameter GetDefenseSkillParameter(int defenseSkillNo)
	{
		return Array.Find(defenseSkillParameters, p => p.DefenseSkillNo == defenseSkillNo);
	}

	public PositionParameter GetPositionParameter(int positionNo)
	{
		return Array.Find(positionParameters, p => p.PositionNo == positionNo);
	}

	public AmbushParameter GetAmbushParameter(int ambushNo)
	{
		return Array.Find(ambushParameters, p => p.AmbushNo == ambushNo);
	}

	public ObstacleParameter GetObstacleParameter(int parameterNo)
	{
		return Array.Find(obstacleParameters, p => p.ParameterNo == parameterNo);
	}

	public BatteryParameter GetBatteryParameter(int parameterNo)
	{
		return Array.Find(batteryParameters, p => p.ParameterNo == parameterNo);
	}

	public MarshyParameter GetMarshyParameter(int parameterNo)
	{
		return Array.Find(marshyParameters, p => p.ParameterNo == parameterNo);
	}

	public PoisonMarshyParameter GetPoisonMarshyParameter(int parameterNo)
	{
		return Array.Find(poisonMarshyParameters, p => p.ParameterNo == parameterNo);
	}

	public MineParameter GetMineParameter(int parameterNo)
	{
		return Array.Find(mineParameters, p => p.ParameterNo == parameterNo);
	}

	public CaptureParameter GetCaptureParameter(int parameterNo)
	{
		return Array.Find(captureParameters, p => p.ParameterNo == parameterNo);
	}

	/// <summary>
	/// 武将のレベルパラメータを取得する. isClamp なら表にある一番近い下のレベルを使う
	/// </summary>
	public bool GetGeneralLevelParameter(Share.LEVEL_TYPE levelType, int level, out GeneralLevelParameter levelParameter, bool isClamp)
	{
		// The out value is null whenever false is returned.
		levelParameter = null;
		foreach (GeneralLevelParameter p in generalLevelParameters)
		{
			if (p.LevelType != levelType) continue;
			// An exact level wins; with isClamp, the highest level below the request is kept in
			// the meantime. Example with levels 1, 5 and 10: a request for 7 gives 5 with isClamp
			// and false without it; a request for 0 gives false either way.
			if (p.Level == level || (isClamp && p.Level < level && (levelParameter == null || p.Level > levelParameter.Level)))
			{
				levelParameter = p;
				// An exact match ends the search and replaces any lower candidate found before it.
				if (p.Level == level) break;
			}
		}
		return levelParameter != null;
	}

	#endregion
}
