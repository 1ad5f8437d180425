/// <summary>
/// バトル結果 (リザルト画面に表示する内容)
/// </summary>
public class ShareBattleResult
{
	/// <summary>
	/// 兵ごとの結果
	/// </summary>
	public class TroopsResult
	{
		public LevelUpTroopsInfo levelUpTroopsInfo;	// レベルアップしなかった場合はnull
		public int troopsLevelUpResult;
		public int troopsExp;
		public float useExpRate;
	}

	/// <summary>
	/// レベルアップ前の兵の情報
	/// </summary>
	public class LevelUpTroopsInfo
	{
		/// <summary>
		/// All old* fields hold values from before the level-up.
		/// </summary>
		public int oldLv;
		public int oldSLv;
		public int oldSLv2;
		public int oldCombatPower;
		public int oldCost;
		public float expGauge;
	}

	/// <summary>
	/// 国家ランクアップ
	/// </summary>
	public class LevelUpKingdomRank
	{
		public string afterKingdomRank;
		/// <summary>
		/// Starts empty, so a rank-up that unlocks no buildings iterates zero times instead of
		/// hitting null.
		/// </summary>
		public string[] newBuildingNames = new string[0];
	}

	public class GetEvolutionMaterials
	{
		public Share.ItemMaterialParameterInformation data;
		public int counts;
	}

	public class GetWeapons
	{
		public Share.WeaponParameterInformation data;
		public Share.SUCCESS_GRADE grade;
		public int num;
		public bool isNew;
	}

	public class GetTroops
	{
		public Share.TroopsData data;
		public bool isNew;
	}

	public class GetCrystal
	{
		public Share.GuardianInformation guardian;
		public int num;
		public int level;
	}

	/// <summary>
	/// 対戦ポイントの変化
	/// </summary>
	public class GetVersusPoint
	{
		public string name;
		public Share.TroopsData troopsData;
		public int baseVersusPoint;
		public int getVersusBattlePoint;
		public int recordBonusId;
	}

	public int totalKingdomExp;
	public int totalPersonalRating;
	public float kingdomExpGauge;
	public int kingdomRank;
	public LevelUpKingdomRank levelUpKingdomRank;	// ランクアップしなかった場合はnull
	public int zeny;
	public int rp;
	/// <summary>
	/// All five reward arrays default to empty, so a battle with no rewards reads as zero entries.
	/// Only levelUpKingdomRank and versusPointInfo use null for absence.
	/// </summary>
	public TroopsResult[] troopResults = new TroopsResult[0];
	public GetEvolutionMaterials[] getEvolutionMaterials = new GetEvolutionMaterials[0];
	public GetWeapons[] getWeapons = new GetWeapons[0];
	public GetTroops[] getTroops = new GetTroops[0];
	public GetCrystal[] getCrystal = new GetCrystal[0];
	public GetVersusPoint versusPointInfo;	// 対戦でない場合はnull
}
