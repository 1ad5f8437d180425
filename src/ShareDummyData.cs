/*
 * Holds data for offline play and provides static builders for it. An instance holds player, item,
 * flag, facility, troop, guardian, PvP and message data. Its collection fields start empty, while
 * several master-data references start null until assigned. The Gen* methods build data from asset
 * tables (ItemData, ShareTroopsDB) or at random through UnityEngine.Random, so results differ
 * between calls. The GetDummyShop* methods allocate a fixed catalog on each call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Share;

/// <summary>
/// オフライン(サーバー無し)用のダミーデータ.
/// 各 Share*DB に設定されると、サーバーの代わりにここの値を返す.
/// </summary>
public class ShareDummyData
{
	/// <summary>アイテム所持情報</summary>
	public class ItemStore
	{
		public List<ItemStoreData> weaponStoreList = new List<ItemStoreData>();
		public List<CrystalParameterInformation> crystalList = new List<CrystalParameterInformation>();
		public List<ItemStoreData> weaponMaterialStoreList = new List<ItemStoreData>();
		public List<ItemStoreData> evolutionMaterialStoreList = new List<ItemStoreData>();
	}

	/// <summary>アイテムのマスター情報</summary>
	public class ItemTable
	{
		public WeaponParameterInformation[] weaponParamList;
		public ItemMaterialParameterInformation[] weaponMaterialParamList;
		public ItemMaterialParameterInformation[] evolutionMaterialParamList;
		public WeaponRecipeParameterInformation[] weaponRecipeList;
	}

	/// <summary>NEWフラグ</summary>
	public class Flag
	{
		public List<int> gotTroopsInfoIds = new List<int>();
		public List<int> newTroopsUidList = new List<int>();
		public List<int> newGuardianUidList = new List<int>();
		public List<int> newRecipeNoList = new List<int>();
	}

	/// <summary>施設情報</summary>
	public class Factory
	{
		public CastleData castleData;
		public BarracksData barracksData;
		public PlantData plantData;
		public DefenseData defenseData;
	}

	/// <summary>対戦履歴</summary>
	public class Pvp
	{
		public PvpHistoryData[] historiesAcquired = new PvpHistoryData[0];
		public PvpHistoryData[] historiesDefensed = new PvpHistoryData[0];
	}

	/// <summary>
	/// Each instance starts with its own fresh player record from GenDummyPlayerData.
	/// </summary>
	public SharePlayerData playerData = GenDummyPlayerData();
	public bool hasBridgeMask;
	public int MaxStoreNum = CommonData.BASE_MAX_ITEM_STORE_NUM;
	public ItemStore PlayerItemStore = new ItemStore();
	public ItemTable PlayerItemTable = new ItemTable();
	public Flag flag = new Flag();
	public Factory factoryData = new Factory();

	/// <summary>
	/// These arrays, like defenseInfo, the guardian sets and the PvP tutorial and ranking fields,
	/// start null rather than empty, so readers must check them before use.
	/// </summary>
	public TroopsInformation[] troopsInformationAll;
	public TroopsData[] troopsDataAll;
	public TroopsPartyInformation[] troopsPartyInformationAll;
	public HelperTroopsData[] dummyHelperTroopsDataAll;

	public DefenseInformation defenseInfo;
	public GuardianInformation[] guardianInfoSet;
	public GuardianData[] guardianDataSet;

	public PvpTutorialData PvpTutorialData;
	public MessageData[] messageData = new MessageData[0];
	public GachaData[] GachaData = new GachaData[0];
	public Pvp pvpData = new Pvp();
	public PvpRankingData[] pvpRankingData = new PvpRankingData[0];
	public PvpRankingInformation pvpRankingInformation;

	private static readonly string[] DUMMY_NAMES = { "Alan", "Bianca", "Cedric", "Dora", "Emil", "Fiona" };

	/// <summary>初期状態のプレイヤー</summary>
	public static SharePlayerData GenDummyPlayerData()
	{
		// Starting amounts and capacities come from CommonData, and the remaining numeric and flag
		// arguments start at zero or false.
		return new SharePlayerData(0, 0, CommonData.Gold, CommonData.Jewel, 0,
			CommonData.MaxTroopsNum, CommonData.MaxItemyStoreNum, CommonData.MaxGuardianNum,
			CommonData.FriendPoint, false, 0, 0, 0);
	}

	/// <summary>武器のマスター情報(アイテムデータのアセットから)</summary>
	public static WeaponParameterInformation[] GenDummyWeaponParamInfos()
	{
		// Each asset entry maps to one parameter object. The grade is fixed at NORMAL, only the
		// first advantage type and value are taken, and the type, unit and element conditions are
		// packed into a three-element array.
		return ItemData.GetWeaponParams().Select(x => new WeaponParameterInformation(
			x.WeaponNo, x.WeaponName, x.InfomationText, x.WeaponType, x.Rarity,
			x.AdvantageParam.Type1, SUCCESS_GRADE.NORMAL, x.AdvantageParam.Value1, 0, x.baseWeaponNo,
			new WeaponEquipmentCondition[] { x.ConditionType, x.ConditionUnit, x.ConditionElement })).ToArray();
	}

	/// <summary>生産素材のマスター情報</summary>
	public static ItemMaterialParameterInformation[] GenDummyWeaponMaterialParamInfos()
	{
		return ItemData.LoadWeaponMaterialInfos();
	}

	/// <summary>進化素材のマスター情報</summary>
	public static ItemMaterialParameterInformation[] GenDummyEvolutionMaterialParamInfos()
	{
		return ItemData.LoadEvolutionMaterialInfos();
	}

	/// <summary>武器ごとのレシピ(生成に必要な素材のうち、素材表にあるもの)</summary>
	public static WeaponRecipeParameterInformation[] GenDummyRecipeParamInfos(WeaponParameterInformation[] weapons, ItemMaterialParameterInformation[] materials)
	{
		// Null weapons give an empty result, and weapons with no asset entry or no hasProductId
		// are skipped. A material number is kept only if some material has that id: MaterialNos
		// {3, 7, 9} against materials {3, 9} keeps {3, 9}. Null materials leave every recipe with
		// none.
		return (
			from w in weapons ?? new WeaponParameterInformation[0]
			let p = ItemData.GetWeaponParam(w.id)
			where p != null && p.hasProductId
			select new WeaponRecipeParameterInformation(w.id,
				p.MaterialNos.Where(no => materials != null && materials.Any(m => m.id == no)).ToArray(),
				p.ProductGold, p.BarrackLevel)
		).ToArray();
	}

	/// <summary>ランダムな入手アイテム</summary>
	public static ReceivedItemInformation GenDummyReceivedItemInfo(TroopsInformation[] troops, GuardianInformation[] guardians,
		WeaponParameterInformation[] weapons, ItemMaterialParameterInformation[] weaponMaterials, ItemMaterialParameterInformation[] evolutionMaterials)
	{
		// Each non-empty source adds one randomly chosen entry, and gold is always added, so the
		// list is never empty. The final pick is uniform over categories, not over items: with
		// only weapons given, a weapon and gold each come up half the time.
		var candidates = new List<ReceivedItemInformation>();
		if (troops != null && troops.Length > 0) {
			candidates.Add(new ReceivedItemInformation(RECEIVED_ITEM_TYPE.TROOPS, troops[UnityEngine.Random.Range(0, troops.Length)].ParamInfo.No, 1, 0));
		}
		if (weapons != null && weapons.Length > 0) {
			candidates.Add(new ReceivedItemInformation(RECEIVED_ITEM_TYPE.WEAPON, weapons[UnityEngine.Random.Range(0, weapons.Length)].id, 1, 0));
		}
		if (weaponMaterials != null && weaponMaterials.Length > 0) {
			candidates.Add(new ReceivedItemInformation(RECEIVED_ITEM_TYPE.WEAPON_MATERIAL, weaponMaterials[UnityEngine.Random.Range(0, weaponMaterials.Length)].id, 1, 0));
		}
		if (evolutionMaterials != null && evolutionMaterials.Length > 0) {
			candidates.Add(new ReceivedItemInformation(RECEIVED_ITEM_TYPE.EVOLUTION_MATERIAL, evolutionMaterials[UnityEngine.Random.Range(0, evolutionMaterials.Length)].id, 1, 0));
		}
		candidates.Add(new ReceivedItemInformation(RECEIVED_ITEM_TYPE.GOLD, 0, 1, 0));
		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	/// <summary>部隊のマスター情報</summary>
	public static TroopsInformation[] GenDummyTroopsInfos()
	{
		return ShareTroopsDB.inst.GetInfos();
	}

	/// <summary>ランダムな部隊を num 件</summary>
	public static TroopsData[] GenDummyTroopsData(TroopsInformation[] infos, int num, WeaponParameterInformation[] weapons = null, TroopsLevelParameterInformation[] levels = null)
	{
		// Null or empty infos return an empty array whatever num is, and a negative num makes
		// Enumerable.Range throw.
		if (infos == null || infos.Length == 0) {
			return new TroopsData[0];
		}
		return Enumerable.Range(0, num).Select(i => {
			TroopsData data = new TroopsData(infos[UnityEngine.Random.Range(0, infos.Length)]);
			// Uids run from 1 to num in order.
			data.Uid = i + 1;
			if (levels != null && levels.Length > 0) {
				// The int overload of Random.Range excludes its maximum, hence the +1: five level
				// entries give levels 1 to 5. Without levels, the level set by the TroopsData
				// constructor stays.
				data.Level = UnityEngine.Random.Range(1, levels.Length + 1);
			}
			return data;
		}).ToArray();
	}

	/// <summary>全部隊のレベル1のデータ</summary>
	public static TroopsData[] GenDummyTroopsLevel1Data(TroopsInformation[] infos)
	{
		// Builds one fresh TroopsData per info in input order, and null gives an empty array.
		return (infos ?? new TroopsInformation[0]).Select(x => new TroopsData(x)).ToArray();
	}

	/// <summary>レベル 1..maxLevel のレベルテーブル</summary>
	public static TroopsLevelParameterInformation[] GenDummyTroopsLevelParameterInfos(int maxLevel)
	{
		return Enumerable.Range(1, maxLevel).Select(lv => {
			TroopsLevelParameterInformation info = new TroopsLevelParameterInformation();
			info.Level = lv;
			// Points grow by one per level from 0 at level 1, so level 4 has 3 of each. A maxLevel
			// of 0 gives an empty table, and a negative value throws.
			info.LeaderPoint = lv - 1;
			info.SupportPoint = lv - 1;
			info.SortieGauge = lv - 1;
			return info;
		}).ToArray();
	}

	/// <summary>ランダムなフレンド</summary>
	public static FriendData GenDummyFriendData(TroopsInformation[] troops, WeaponParameterInformation[] weapons)
	{
		if (troops == null || troops.Length == 0) {
			// With no troops to pick from, null is returned instead of a friend.
			return null;
		}
		TroopsInformation troop = troops[UnityEngine.Random.Range(0, troops.Length)];
		int weaponId = (weapons != null && weapons.Length > 0) ? weapons[UnityEngine.Random.Range(0, weapons.Length)].id : 0;
		DateTime now = DateTime.Now;
		// Integer ranges exclude their maximum, so the first value has six digits, the third and
		// sixth are 1 to 99, and the last flag is true half the time. The date falls between
		// January 1 of this year and today.
		return new FriendData(UnityEngine.Random.Range(100000, 1000000), DUMMY_NAMES[UnityEngine.Random.Range(0, DUMMY_NAMES.Length)],
			UnityEngine.Random.Range(1, 100), GenDummyDateTime(now.Year, 1, 1, now.Year, now.Month, now.Day),
			troop.ParamInfo.No, UnityEngine.Random.Range(1, 100), 0, 0, UnityEngine.Random.Range(0, 2) == 1, weaponId);
	}

	/// <summary>二つの日付の間のランダムな日時</summary>
	public static DateTime GenDummyDateTime(int fromYear, int fromMonth, int fromDay, int toYear, int toMonth, int toDay)
	{
		// Each date is built as the first of the month plus day - 1, so a day past the month's end
		// rolls forward instead of throwing: February with day 30 lands in early March.
		DateTime from = new DateTime(fromYear, fromMonth, 1).AddDays(fromDay - 1);
		DateTime to = new DateTime(toYear, toMonth, 1).AddDays(toDay - 1);
		// A reversed range returns the start date instead of going backwards.
		if (to < from) {
			return from;
		}
		// The float overload of Random.Range includes both ends, so the result can equal either
		// bound.
		return from.AddSeconds(UnityEngine.Random.Range(0f, 1f) * (to - from).TotalSeconds);
	}

	/// <summary>聖霊石の商品(ショップのデータが読めない時の見本)</summary>
	public static ShopItemData[] GetDummyShopJewelInfos()
	{
		return new ShopItemData[] {
			new ShopItemData("1", "聖霊石 10個", 10, 120),
			new ShopItemData("2", "聖霊石 55個", 55, 600),
			new ShopItemData("3", "聖霊石 115個", 115, 1200),
		};
	}

	/// <summary>人口回復の商品(最大人口の何%か)</summary>
	public static ShopItemData[] GetDummyShopPopulationInfos()
	{
		return new ShopItemData[] {
			new ShopItemData("1", "", 10, 1),
			new ShopItemData("2", "", 50, 5),
			new ShopItemData("3", "", 100, 10),
		};
	}

	/// <summary>VSメダルの商品</summary>
	public static ShopItemData[] GetDummyShopVsMedalInfos()
	{
		return new ShopItemData[] {
			new ShopItemData("1", "", 1, 5),
			new ShopItemData("2", "", 3, 15),
		};
	}

	/// <summary>保有枠拡張の商品</summary>
	public static ShopStoreFrameData[] GetDummyShopExpansionStoreInfos()
	{
		return new ShopStoreFrameData[] {
			new ShopStoreFrameData("1", "兵士の保有枠", ShopStoreFrameData.FRAME_TYPE.TROOPS, 5, 10),
			new ShopStoreFrameData("2", "アイテムの保有枠", ShopStoreFrameData.FRAME_TYPE.ITEM, 5, 10),
			new ShopStoreFrameData("3", "ガーディアンの保有枠", ShopStoreFrameData.FRAME_TYPE.GUARDIAN, 5, 10),
		};
	}
}
