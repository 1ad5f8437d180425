using System;
using UnityEngine;

/// <summary>
/// バトルのマスターデータ (GameData/GameDataPrefab のコンポーネント)
/// </summary>
public class GameData : MonoBehaviour
{
	#region 定義

	public enum SkillType
	{
		None,
		Offense,
		Defense,
	}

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

	public enum SPECIAL_ATTACK_TARGET
	{
		NONE,
		ALL,
		PLAYER_ALL,
		PLAYER_NEAR_KING,
		ENEMY_ALL,
		ENEMY_NEAR_KING,
	}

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

	public enum CHARGE_SKILL_SYSTEM_TYPE
	{
		NONE,
		CHARGE_GENERAL,
	}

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
		public int GeneralNo;
		public string GeneralName;
		public Share.UNIT_TYPE UnitType;
		public Share.SOLDIER_MODEL_TYPE ModelType;
		public Share.ELEMENT_TYPE ElementType;
		public Share.RARITY Rarity;
		public int DefenseSkillNo;
	}

	/// <summary>
	/// 武将のレベル
	/// </summary>
	[Serializable]
	public class GeneralLevelParameter
	{
		public int Level;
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
		public Share.UNIT_TYPE UnitType;
		public int PlayerNumber;
		public bool IsMiddleBoss;
		public Share.SOLDIER_MODEL_TYPE ModelType;
	}

	/// <summary>
	/// 段階ごとの効果量
	/// </summary>
	[Serializable]
	public class SkillEffectStageParameter
	{
		public float AddValue;
		public float MulValue;
	}

	[Serializable]
	public class ChargeSkillParameter
	{
		public int SystemType;
	}

	[Serializable]
	public class OffenseSkillEffectParameter
	{
	}

	[Serializable]
	public class OffenseSkillParameter
	{
		public OffenseSkillEffectParameter[] EffectParameter = new OffenseSkillEffectParameter[0];
	}

	[Serializable]
	public class DefenseSkillEffectParameter
	{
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
	}

	[Serializable]
	public class SpecialAttackParameter
	{
		public float EffectTime;
		public SpecialAttackEffectParameter[] EffectParameter = new SpecialAttackEffectParameter[0];
	}

	[Serializable]
	public class PositionParameter
	{
		public int PositionNo;
		public Vector3 Position;
	}

	[Serializable]
	public class AmbushParameter
	{
		public int AmbushNo;
	}

	[Serializable]
	public class ObstacleParameter
	{
		public int ParameterNo;
	}

	[Serializable]
	public class BatteryParameter
	{
		public int ParameterNo;
	}

	[Serializable]
	public class MarshyParameter
	{
		public int ParameterNo;
	}

	[Serializable]
	public class PoisonMarshyParameter
	{
		public int ParameterNo;
	}

	[Serializable]
	public class MineParameter
	{
		public int ParameterNo;
	}

	[Serializable]
	public class CaptureParameter
	{
		public int ParameterNo;
	}

	/// <summary>
	/// クエストのカテゴリごとのモード
	/// </summary>
	[Serializable]
	public class CategoryModeData
	{
	}

	#endregion

	#region データ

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

	#endregion

	#region 取得

	public GeneralParameter GetGeneralParameter(int generalNo)
	{
		return Array.Find(generalParameters, p => p.GeneralNo == generalNo);
	}

	public SoldierParameter GetSoldierParameter(Share.UNIT_TYPE unitType, int playerNumber, bool isMiddleBoss, Share.SOLDIER_MODEL_TYPE modelType)
	{
		return Array.Find(soldierParameters, p => p.UnitType == unitType && p.PlayerNumber == playerNumber && p.IsMiddleBoss == isMiddleBoss && p.ModelType == modelType);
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

	#endregion
}
