/*
 * Shared UI enums for the town screens: ids of the main contents, button colors and sizes, and how
 * a unit icon is shown.
 */
namespace GUIEnum
{
	// 街のメインコンテンツ (番号はプレハブのスクリプト名と同じ)
	public enum MainContents
	{
		/// <summary>
		/// None sits below the real contents, which start at 0.
		/// </summary>
		None = -1,
		EditParty = 0,
		TroopsList = 1,
		TroopsStatus = 2,
		EditDefense = 3,
		GuardianList = 4,
		GuardianStatus = 5,
		PreviewDefense = 6,
		ItemList = 7,
		WeaponCombine = 8,
		EquipmentWeapon = 9,
		ProductWeapon = 10,
		TroopsCombine = 11,
		ConfirmTroopsCombine = 12,
		ConfirmTroopsEvolutionMaterial = 13,
		/// <summary>
		/// Values skip numbers, for example 14 between ConfirmTroopsEvolutionMaterial and
		/// ProductGuardian, so an int cast to this enum can match no named member.
		/// </summary>
		ProductGuardian = 15,
		ProductWeaponMaterial = 16,
		Versus = 20,
		VersusHistory = 21,
		VersusHistoryDetail = 22,
		Ranking = 23,
		Reward = 24,
		Privilege = 32,
		JewelCheck = 34,
		Inbox = 35,
		Infomation = 36,
		Option = 37,
		Shop = 40,
		ShopList = 41,
		CashOut = 50,
		Friend = 51,
		KingdomInfo = 52,
		FactoryLevelUp = 53,
		Gacha = 54,
	}

	// ボタンの色
	public enum ButtonColor
	{
		/// <summary>
		/// Implicit values run from 0 for blue to 4 for deepRed.
		/// </summary>
		blue,
		red,
		yellow,
		green,
		deepRed,
	}

	// ボタンの大きさ
	public enum ButtonSize
	{
		L,
		M,
		S,
	}

	// 武将アイコンの表示種類
	public enum UnitSimpleViewType
	{
		normal,
		withWeapon,
		lvOnly,
		merc,
		helper,
		party,
		defense,
		pvpAttack,
		pvpDefense,
	}
}
