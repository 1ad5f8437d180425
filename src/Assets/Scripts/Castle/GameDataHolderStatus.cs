using System;
using System.Linq;
using Share;

/// <summary>
/// GameDataHolder が持つ状態の入れ物
/// </summary>
public partial class GameDataHolder
{
	/// <summary>
	/// ゲーム開始時のルール違反シールド情報
	/// </summary>
	[Serializable]
	public class ShieldParameter
	{
	}

	/// <summary>
	/// 変更値反映状態
	/// </summary>
	public class ChangedValuesStatus
	{
		public bool isChangedPopulation;		// 人口が変わったか
	}

	/// <summary>
	/// ステータスラベルの更新が必要な値
	/// </summary>
	public class UpdateStatusLabelStatus
	{
		public bool lastUpdateResistant;		// 前回の更新を持ち越しているか
		public bool gold;						// 資金が変わったか
		public bool numOfGold;					// 資金の数が変わったか

		public void SetAll(bool value)
		{
			lastUpdateResistant = value;
			gold = value;
			numOfGold = value;
		}
	}

	/// <summary>
	/// 端末に保存しないプレイヤーの値
	/// </summary>
	public class DummyPlayerDB
	{
		public long currentExp;					// 次レベルまでの累積現在経験値
	}

	/// <summary>
	/// 開発後の値
	/// </summary>
	public class DevelopValuesStatus
	{
		public long totalPopulationNum;			// 総人口
		public int treasure;					// 拘束資金
		public int possessionTreasure;			// 所持資金
	}

	/// <summary>
	/// 貸与部隊に切り替える前の部隊の退避
	/// </summary>
	public class BackupTroopsPropeties
	{
		public TroopsData[] dataSet;
		public TroopsPartyInformation[] troopsPartyInfos;

		public BackupTroopsPropeties(TroopsData[] dataSet, TroopsPartyInformation[] troopsPartyInfos)
		{
			this.dataSet = dataSet;
			this.troopsPartyInfos = troopsPartyInfos.Select(party => new TroopsPartyInformation(party.PartyIndex, party.GetTroopsUids())).ToArray();
		}
	}
}
