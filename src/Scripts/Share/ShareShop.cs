/*
 * Handles buying from the shops and selling troops, guardians and items, plus the jewel-price
 * helpers those flows use. Most request methods check RexOnlineProc.IsEnabled. When online, they
 * hand a RexOnlineProc coroutine to Run and return, so onComp fires later. When offline, they
 * check and change SharePlayerData directly and call onComp before returning. Gold purchases
 * always take the local path, and the special-sell purchase always starts a coroutine. The
 * instance is created lazily and kept until RemoveInstance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Share;

/// <summary>
/// ショップ(課金・人口・VSメダル・保有枠・ゴールド)と売却の窓口.
/// オンライン時は RexOnlineProc の Shop_* を通し、オフライン時はその場で計算する.
/// </summary>
public class ShareShop
{
	/// <summary>
	/// Each callback carries a shop- or castle-specific result plus a general server code. The
	/// offline paths here always pass SERVER_CODE.OK and signal failure only through the first
	/// code.
	/// </summary>
	public delegate void ShopCallback(SERVER_SHOP_CODE shopCode, SERVER_CODE serverCode);
	public delegate void SellCallback(SERVER_CASTLE_CODE castleCode, SERVER_CODE serverCode);

	/// <summary>サーバーから限度額が届かない時の年齢別の月の購入上限(16歳未満5千円、20歳未満1万円)</summary>
	private static readonly cesaLimitList[] DEFAULT_CESA_LIMIT = {
		new cesaLimitList(16, 5000),
		new cesaLimitList(20, 10000),
	};

	/// <summary>CESAランクごとの購入できる価格 (元の表はないので空)</summary>
	public class CesaRatePrices
	{
		public int[] prices;
	}
	public static CesaRatePrices[] inRangeProductMaxByCesaRate = new CesaRatePrices[0];

	/// <summary>時間短縮: 聖霊石1個で短縮できる分数</summary>
	public const int SHORTEN_MINUTES_PER_JEWEL = 10;
	/// <summary>不足ゴールド: 聖霊石1個で買えるゴールド</summary>
	public const int GOLD_PER_JEWEL = 100;
	/// <summary>兵士の売却: レベル1あたりのゴールド</summary>
	public const int SELL_GOLD_PER_TROOPS_LEVEL = 100;
	/// <summary>所持できる聖霊石・ゴールドの上限</summary>
	public const int MAX_JEWEL = 999999;
	public const int MAX_GOLD = 999999999;

	/// <summary>
	/// Both strings take the value of RexOnlineProc.payCardSalesURL when the singleton is
	/// constructed, so a later reassignment of that field is not seen here.
	/// </summary>
	public string paymentBaseUrl = RexOnlineProc.payCardSalesURL;
	public string specificCommercialDealLawBaseUrl = RexOnlineProc.payCardSalesURL;

	private static ShareShop m_Instance;

	public static ShareShop Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new ShareShop();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// The next Instance access builds a fresh object with an empty bonus NPC list and reads the
	/// URLs again.
	/// </summary>
	public static void RemoveInstance()
	{
		m_Instance = null;
	}

	private List<BonusNpcData> bonusNpcInfos = new List<BonusNpcData>();

	private ShareShop()
	{
	}

	/// <summary>
	/// Looked up anew on each access, so every use sees whatever SharePlayerDB currently returns.
	/// </summary>
	private static SharePlayerData player
	{
		get { return SharePlayerDB.instance.GetPlayerData(); }
	}

	/// <summary>
	/// The coroutine runs on the RexOnlineProc singleton, and the caller gets no handle to it.
	/// </summary>
	private static void Run(System.Collections.IEnumerator proc)
	{
		SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(proc);
	}

	#region 価格
	/// <summary>残り時間を聖霊石で短縮する時の必要数(始まった10分ごとに1個)</summary>
	public int GetFactoryLevelUpRequireJewel(TimeSpan remaining)
	{
		// Zero or negative time costs nothing. Otherwise each started block of
		// SHORTEN_MINUTES_PER_JEWEL minutes costs one jewel: 25 minutes gives ceil(2.5) = 3, and
		// exactly 10 minutes gives 1.
		if (remaining <= TimeSpan.Zero)
		{
			return 0;
		}
		return (int)Math.Ceiling(remaining.TotalMinutes / SHORTEN_MINUTES_PER_JEWEL);
	}

	/// <summary>生産の残り時間を短縮する必要数</summary>
	public int GetProductCompleteRequireJewel(TimeSpan remaining)
	{
		return GetFactoryLevelUpRequireJewel(remaining);
	}

	/// <summary>研究所の生産を今の残り時間で完了させる必要数</summary>
	public int GetProductCompleteRequireJewel(int level)
	{
		// The cost comes from the plant's current ProductionRemainingTime through the TimeSpan
		// overload.
		return GetProductCompleteRequireJewel(ShareFactoryDB.Instance.GetPlantData().ProductionRemainingTime);
	}

	/// <summary>不足ゴールドを買う聖霊石の数</summary>
	public int GoldToJewel(int gold)
	{
		// Ceiling division: 250 gold needs (250 + 99) / 100 = 3 jewels, 100 gold needs 1, and zero
		// or negative needs none.
		return gold <= 0 ? 0 : (gold + GOLD_PER_JEWEL - 1) / GOLD_PER_JEWEL;
	}

	/// <summary>最大人口の rate% の人数(100% は最大までの人数)</summary>
	public long GetPopulationNumByRate(int rate)
	{
		long max = ShareFactoryDB.Instance.GetCastleData().maxPopulation;
		// Below 100, the result is a share of the maximum; for example, max 300 at rate 50 gives
		// 150. At 100 or more, it is the room left (max minus current population), which is
		// negative when population exceeds the maximum.
		return rate < 100 ? max * rate / 100 : max - player.population;
	}

	/// <summary>人口 rate% 回復の値段(人口ショップの同じ割合の品の値段)と、増える人数(100% は空きまで)</summary>
	public void PopulationRateToJewel(int rate, out int jewel, out long value)
	{
		// The price comes from the catalog item whose addAmount equals the rate, and is 0 when no
		// item matches. The count is clamped at 0, so an over-full town never reports a negative
		// gain.
		ShopItemData item = ShopCatalogData.GetDummyShopPopulationInfos().FirstOrDefault(a => a.addAmount == rate);
		jewel = item != null ? item.price : 0;
		value = Math.Max(0, GetPopulationNumByRate(rate));
	}

	/// <summary>人口全回復の値段</summary>
	public int GetMaxPopulationPrice()
	{
		int jewel;
		long value;
		PopulationRateToJewel(100, out jewel, out value);
		return jewel;
	}

	public int GetGoldSellTroops(TroopsData data)
	{
		return data.Level * SELL_GOLD_PER_TROOPS_LEVEL;
	}

	public int GetGoldSellGuardian(GuardianData data)
	{
		return CrystalData.GetGoldSellGuardian(data.GuardianNo, data.GuardianInfo.RareList);
	}

	public int GetGoldSellItem(WeaponParameterInformation data)
	{
		return ItemData.GetGoldSellWeapon(data.id);
	}

	public int GetGoldSellItem(CrystalParameterInformation data)
	{
		return CrystalData.GetGoldSellCrystal(data.guardian, data.guardianInfo.RareList);
	}

	public int GetGoldSellItem(ItemMaterialParameterInformation data)
	{
		// Evolution materials have their own price table, and every other material type is priced
		// as a weapon material.
		if (data.type == ITEM_TYPE.EVOLUTION_MATERIAL)
		{
			return ItemData.GetGoldSellEvolutionMaterial(data.id);
		}
		return ItemData.GetGoldSellWeaponMaterial(data.id);
	}

	/// <summary>受け取ると聖霊石が上限を超えるか</summary>
	public bool IsOverJewel(int add)
	{
		// The long cast keeps the sum from wrapping past int.MaxValue before the comparison.
		return MAX_JEWEL < (long)player.jewel + add;
	}

	/// <summary>受け取るとゴールドが上限を超えるか</summary>
	public bool IsOverGold(int add)
	{
		return MAX_GOLD < (long)player.gold + add;
	}

	/// <summary>この年齢の月の購入上限(円). 0以下は無制限</summary>
	public int GetLimitPurchasedAmount(int age)
	{
		// Server limits are used whenever any were received. Each range is an exclusive upper age
		// bound: with the defaults, age 15 gives 5000, 17 gives 10000, and 20 or older matches
		// nothing and returns -1.
		cesaLimitList[] limits = RexOnlineProc._cesaLimit.Length > 0 ? RexOnlineProc._cesaLimit : DEFAULT_CESA_LIMIT;
		foreach (cesaLimitList limit in limits)
		{
			if (age < limit.range)
			{
				return limit.limit;
			}
		}
		return -1;
	}

	/// <summary>プレイヤーの月の購入上限(円). 0以下は無制限</summary>
	public int GetLimitPurchasedAmount()
	{
		return GetLimitPurchasedAmount(player.birth_age);
	}
	#endregion

	#region 商品リスト
	public void GetJewelItemListAsync(Action<ShopItemData[], SERVER_CHARGE_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_UpdateJewelInfos(onComp));
			return;
		}
		// When offline, the list is withheld until a birth date is registered, and UNREGIST_BIRTH
		// is reported with a null list.
		if (!player.is_registed_birth)
		{
			onComp(null, SERVER_CHARGE_CODE.UNREGIST_BIRTH, SERVER_CODE.OK);
			return;
		}
		onComp(ShopCatalogData.GetDummyShopJewelInfos(), SERVER_CHARGE_CODE.OK, SERVER_CODE.OK);
	}

	public void GetShopItemListAsync(SHOP_TYPE type, Action<ShopItemData[], SERVER_SHOP_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			// Types without an online request fall through to the local branch below, even when
			// online.
			switch (type)
			{
			case SHOP_TYPE.POPULATION:
				Run(RexOnlineProc.Shop_UpdatePopulationInfos(onComp));
				return;
			case SHOP_TYPE.VS_MEDAL:
				Run(RexOnlineProc.Shop_UpdateVsMedalInfos(onComp));
				return;
			case SHOP_TYPE.EXPANSION_STORE_FRAME:
				Run(RexOnlineProc.Shop_UpdateExpansionStoreFrameInfos(onComp));
				return;
			}
		}
		// Any other type yields an empty list with OK codes.
		ShopItemData[] items = new ShopItemData[0];
		switch (type)
		{
		case SHOP_TYPE.POPULATION:
			items = ShopCatalogData.GetDummyShopPopulationInfos();
			break;
		case SHOP_TYPE.VS_MEDAL:
			items = ShopCatalogData.GetDummyShopVsMedalInfos();
			break;
		case SHOP_TYPE.EXPANSION_STORE_FRAME:
			items = ShopCatalogData.GetDummyShopExpansionStoreInfos();
			break;
		}
		onComp(items, SERVER_SHOP_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>生年月を登録して聖霊石の商品リストを受け取る</summary>
	public void RegistBirthAsync(int year, int month, Action<ShopItemData[], SERVER_CHARGE_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_GetList(year, month, onComp));
			return;
		}
		// When offline, the birth date is stored on the player before the same local list that
		// GetJewelItemListAsync gives is returned.
		player.RegistBirth(year, month);
		onComp(ShopCatalogData.GetDummyShopJewelInfos(), SERVER_CHARGE_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>有償・無償の聖霊石の内訳</summary>
	public void GetJewelDetailAsync(Action<int, int, SERVER_CHARGE_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Others_JewelDetail(onComp));
			return;
		}
		// When offline, the first count is 0 and the second is the player's whole jewel total.
		onComp(0, player.jewel, SERVER_CHARGE_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>ボーナスNPC(住人、妖精、行商人)の一覧</summary>
	public BonusNpcData[] GetBonusNpcInfos()
	{
		return bonusNpcInfos.ToArray();
	}

	public void SetBonusNpcInfos(BonusNpcData[] infos)
	{
		// Copies into a new list, and GetBonusNpcInfos hands out a new array, so callers' arrays
		// are never tied to this list. A null array makes the List constructor throw
		// ArgumentNullException.
		bonusNpcInfos = new List<BonusNpcData>(infos);
	}
	#endregion

	#region 購入
	/// <summary>聖霊石の購入(課金). オフラインでは課金できない</summary>
	public void BuyJewelAsync(ShopItemData item, Action<SERVER_CHARGE_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_BuyJewel(item, onComp));
			return;
		}
		// When offline, real-money purchase is refused with NOT_SUPPORTED_ERROR.
		onComp(SERVER_CHARGE_CODE.NOT_SUPPORTED_ERROR, SERVER_CODE.OK);
	}

	public void BuyPopulationAsync(ShopItemData item, ShopCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_BuyPopulation(item, onComp));
			return;
		}
		int jewel;
		long value;
		// Checks run in order: no room to grow fails first, then too few jewels, and only after
		// both pass are jewels and population changed.
		PopulationRateToJewel(item.addAmount, out jewel, out value);
		if (value == 0)
		{
			onComp(SERVER_SHOP_CODE.BUY_POPULATION_OVER, SERVER_CODE.OK);
			return;
		}
		if (player.IsLackJewel(item.price))
		{
			onComp(SERVER_SHOP_CODE.BUY_POPULATION_LACK_JEWEL, SERVER_CODE.OK);
			return;
		}
		player.SetJewel(player.jewel - item.price);
		player.SetPopulation(player.population + value);
		onComp(SERVER_SHOP_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>人口の全回復</summary>
	public void BuyPopulationMaxAsync(ShopCallback onComp)
	{
		// The full-recovery item is always looked up in the local catalog, even when online, and
		// BuyPopulationAsync then picks the path. A catalog without a 100 item reports
		// BUY_MAX_POPULATION_LACK_JEWEL.
		ShopItemData item = ShopCatalogData.GetDummyShopPopulationInfos().FirstOrDefault(a => a.addAmount == 100);
		if (item == null)
		{
			onComp(SERVER_SHOP_CODE.BUY_MAX_POPULATION_LACK_JEWEL, SERVER_CODE.OK);
			return;
		}
		BuyPopulationAsync(item, onComp);
	}

	public void BuyVsMedalAsync(ShopItemData item, ShopCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_BuyVsMedal(item, onComp));
			return;
		}
		if (player.IsLackJewel(item.price))
		{
			onComp(SERVER_SHOP_CODE.BUY_VS_MEDAL_LACK_JEWEL, SERVER_CODE.OK);
			return;
		}
		player.SetJewel(player.jewel - item.price);
		player.SetVsMedal(player.vs_medal + item.addAmount);
		onComp(SERVER_SHOP_CODE.OK, SERVER_CODE.OK);
	}

	public void BuyExpansionStoreAsync(ShopStoreFrameData item, ShopCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_BuyStoreFrame(item, onComp));
			return;
		}
		// The jewel check comes before the capacity check, so a player short on both gets
		// BUY_BOX_LACK_JEWEL.
		if (player.IsLackJewel(item.price))
		{
			onComp(SERVER_SHOP_CODE.BUY_BOX_LACK_JEWEL, SERVER_CODE.OK);
			return;
		}
		switch (item.m_frameType)
		{
		case ShopStoreFrameData.FRAME_TYPE.TROOPS:
			// Fails when the new capacity would exceed item.limit. For example, limit 100, current
			// 95 and add 10 give 105, so BUY_BOX_OVER is reported and nothing is charged. Reaching
			// the limit exactly is allowed.
			if (item.limit < player.max_troops + item.addAmount) { onComp(SERVER_SHOP_CODE.BUY_BOX_OVER, SERVER_CODE.OK); return; }
			player.SetMaxTroopsStoreNum(player.max_troops + item.addAmount);
			break;
		case ShopStoreFrameData.FRAME_TYPE.ITEM:
			if (item.limit < player.max_item + item.addAmount) { onComp(SERVER_SHOP_CODE.BUY_BOX_OVER, SERVER_CODE.OK); return; }
			player.SetMaxItemStoreNum(player.max_item + item.addAmount);
			break;
		case ShopStoreFrameData.FRAME_TYPE.GUARDIAN:
			if (item.limit < player.max_guardian + item.addAmount) { onComp(SERVER_SHOP_CODE.BUY_BOX_OVER, SERVER_CODE.OK); return; }
			player.SetMaxGuardianStoreNum(player.max_guardian + item.addAmount);
			break;
		}
		// Jewels are taken only after the capacity change, since every failing case has already
		// returned.
		player.SetJewel(player.jewel - item.price);
		onComp(SERVER_SHOP_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>ゴールドの購入 (サーバーにゴールド購入のAPIは無いので手元で計算する)</summary>
	public void BuyGoldAsync(ShopItemData item, ShopCallback onComp)
	{
		// There is no online branch, so gold purchases always change the local player record.
		BuyGold(item.addAmount, item.price, SERVER_SHOP_CODE.BUY_GOLD_OVER, SERVER_SHOP_CODE.BUY_GOLD_LACK_JEWEL, onComp);
	}

	/// <summary>不足分のゴールドを聖霊石で買う</summary>
	public void BuyLackGoldAsync(int lackGold, ShopCallback onComp)
	{
		// The price is derived from the shortfall: 250 missing gold costs 3 jewels and grants the
		// full 250.
		BuyGold(lackGold, GoldToJewel(lackGold), SERVER_SHOP_CODE.BUY_GOLD_SHORTAGE_OVER, SERVER_SHOP_CODE.BUY_GOLD_SHORTAGE_LACK_JEWEL, onComp);
	}

	private void BuyGold(int gold, int jewel, SERVER_SHOP_CODE overCode, SERVER_SHOP_CODE lackJewelCode, ShopCallback onComp)
	{
		// The cap check runs before the jewel check, so a purchase that would pass MAX_GOLD
		// reports overCode even when jewels are also short. The two code parameters let the normal
		// and shortfall flows report separately.
		if (IsOverGold(gold))
		{
			onComp(overCode, SERVER_CODE.OK);
			return;
		}
		if (player.IsLackJewel(jewel))
		{
			onComp(lackJewelCode, SERVER_CODE.OK);
			return;
		}
		player.SetJewel(player.jewel - jewel);
		player.SetGold(player.gold + gold);
		onComp(SERVER_SHOP_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>行商人から素材を買う</summary>
	public void BuyFromSpecialSellAsync(BonusNpcData data, Action<SERVER_CASTLE_CODE, SERVER_CODE> onComp)
	{
		// サーバーに交換のAPIは無いので、オンラインでも手元で交換する
		Run(RexOnlineProc.Shop_BuyFromSpecialSell(data, onComp));
	}
	#endregion

	#region 売却
	public void SellTroopsAsync(TroopsData[] datas, SellCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_SellTroops(0, datas, onComp));
			return;
		}
		// The gold is summed from the passed array before the records are deleted; for example,
		// levels 2, 5 and 1 give 800.
		int gold = datas.Sum(a => GetGoldSellTroops(a));
		ShareTroopsDB.inst.DeleteTroopsData(datas);
		player.SetGold(player.gold + gold);
		onComp(SERVER_CASTLE_CODE.OK, SERVER_CODE.OK);
	}

	public void SellGuardianAsync(GuardianData[] datas, SellCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_SellGuardian(datas, onComp));
			return;
		}
		// Guardian prices come from CrystalData using the guardian number and rarity list, and the
		// rest follows SellTroopsAsync.
		int gold = datas.Sum(a => GetGoldSellGuardian(a));
		ShareDefenseDB.ins.DeleteGuardianData(datas);
		player.SetGold(player.gold + gold);
		onComp(SERVER_CASTLE_CODE.OK, SERVER_CODE.OK);
	}

	public void SellItemAsync(WeaponParameterInformation data, int count, SellCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_SellItem(data, count, onComp));
			return;
		}
		ShareItemDB.Instance.DecrementWeaponStore(data, count);
		player.SetGold(player.gold + GetGoldSellItem(data) * count);
		onComp(SERVER_CASTLE_CODE.OK, SERVER_CODE.OK);
	}

	public void SellItemAsync(CrystalParameterInformation data, SellCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_SellItem(data, onComp));
			return;
		}
		// A crystal is removed as a single record, so there is no count.
		ShareItemDB.Instance.DeleteCrystal(data);
		player.SetGold(player.gold + GetGoldSellItem(data));
		onComp(SERVER_CASTLE_CODE.OK, SERVER_CODE.OK);
	}

	public void SellItemAsync(ItemMaterialParameterInformation data, int count, SellCallback onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Shop_SellItem(data, count, onComp));
			return;
		}
		ShareItemDB.Instance.DecrementItemMaterialStore(data, count);
		player.SetGold(player.gold + GetGoldSellItem(data) * count);
		onComp(SERVER_CASTLE_CODE.OK, SERVER_CODE.OK);
	}
	#endregion
}
