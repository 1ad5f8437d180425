// Stand-in for the game's server: the shop (its catalogue is the client's own, Resources/GameData/ShopCatalogDataAsset), the
// birth month and the month's spending, the gacha list and its pools, and the campaign and invite codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		public int BirthYear;
		public int BirthMonth;
		// yen spent on jewels by month ("yyyyMM"), and the purchases begun: tranId -> productId
		public Dictionary<string, int> Charged = new Dictionary<string, int>();
		public Dictionary<long, int> Charges = new Dictionary<long, int>();
		// the VS medals purchases brought (the medals' recovery runs on the client)
		public int VsMedal;
		public HashSet<string> UsedCodes = new HashSet<string>();
		public int InvitedBy;
	}

	public partial class GameApi
	{
		private static readonly JsonElement Catalogue = Asset("ShopCatalogData");

		// the month's limit in yen below each age (CESA); the client's own numbers
		private static readonly int[][] CesaLimits = { new[] { 16, 5000 }, new[] { 20, 10000 } };

		// the VS medals a player holds at most, the slots a frame reaches at most (CommonData.LIMIT_STORE_*, by boxType) and the jewels held at most
		private const int MAX_VS_MEDAL = 3;
		private static readonly int[] MaxSlots = { 500, 500, 100 };
		private const int MAX_JEWEL = 999999;

		// the gachas: gachaType (0 friend, 1 rare), gachaNo, consumePtType (0 friend points, 1 jewels), the points of one draw and of
		// the multi draw (eleven), and the rarest of the base troops its pool holds (R; UR)
		private static readonly int[][] Gachas = { new[] { 0, 1, 0, 50, 500, 2 }, new[] { 1, 1001, 1, 50, 500, 4 } };

		// the campaign codes and the jewels each sends to the inbox
		private static readonly Dictionary<string, int> CampaignCodes = new Dictionary<string, int> { ["WELCOME2015"] = 500 };

		private static int Price(JsonElement product)
		{
			return Int(product, "Price");
		}

		// a frame's kind (FRAME_TYPE: troops, items, guardians) by its name, as the client's catalogue reads it
		private static int BoxType(JsonElement product)
		{
			string name = product.GetProperty("ProductName").GetString();
			return name.Contains("アイテム") ? 1 : name.Contains("ガーディアン") ? 2 : 0;
		}

		private static JsonElement[] Products(string list)
		{
			return Catalogue.GetProperty(list).EnumerateArray().ToArray();
		}

		private static JsonElement? Product(string list, Dictionary<string, JsonElement> p)
		{
			long id = Num(p, "productId") ?? (long.TryParse(Str(p, "productId"), out long n) ? n : -1);
			return Products(list).Where(product => Int(product, "ProductId") == id).Cast<JsonElement?>().FirstOrDefault();
		}

		private static int Charged(Account account)
		{
			account.Charged.TryGetValue(DateTime.Now.ToString("yyyyMM"), out int yen);
			return yen;
		}

		// the month's limit for the account's age, -1 for none
		private static int CesaLimit(Account account)
		{
			DateTime today = DateTime.Today;
			int age = today.Year - account.BirthYear - (today.Month <= account.BirthMonth ? 1 : 0);
			int[] limit = CesaLimits.FirstOrDefault(l => age < l[0]);
			return limit == null ? -1 : limit[1];
		}

		private static Dictionary<string, object> SetChargeRatingInfo(Account account, Dictionary<string, JsonElement> p)
		{
			int year = (int)(Num(p, "birthYear") ?? 0), month = (int)(Num(p, "birthMonth") ?? 0);
			if (year < 1900 || year > DateTime.Today.Year || month < 1 || month > 12)
			{
				return Answer(ERR_VALIDATION);
			}
			account.BirthYear = year;
			account.BirthMonth = month;
			return Answer(0);
		}

		// the jewel products (productId as a string, the title with its amounts), the month's spending and the limits by age
		private static Dictionary<string, object> GetProductList(Account account)
		{
			if (account.BirthYear == 0)
			{
				return Answer(200101);
			}
			List<object> list = Products("ShopJewelInfos").Select(j => (object)Obj("productId", Int(j, "ProductId").ToString(),
				"title", string.Format(j.GetProperty("ProductName").GetString(), Int(j, "Jewel"), Int(j, "FreeJewel")), "jewel", Int(j, "Jewel"), "jewelFree", Int(j, "FreeJewel"))).ToList();
			return Answer(0, "productListCnt", list.Count, "productList", list, "chargeMoneyTotal", Charged(account), "birthYear", account.BirthYear,
				"birthMonth", account.BirthMonth, "cesaLimitListCnt", CesaLimits.Length, "cesaLimitList", CesaLimits.Select(l => (object)Obj("age", l[0], "limit", l[1])).ToList());
		}

		// a purchase begins within the month's limit and the jewels held at most
		private Dictionary<string, object> ChargeBegin(Account account, Dictionary<string, JsonElement> p)
		{
			JsonElement? product = Product("ShopJewelInfos", p);
			int limit = CesaLimit(account);
			int code = account.BirthYear == 0 ? 200101 : product == null ? 200203 : limit >= 0 && Charged(account) + Price(product.Value) > limit ? 200201
				: account.Jewel + Int(product.Value, "Jewel") + Int(product.Value, "FreeJewel") > MAX_JEWEL ? 200205 : 0;
			if (code != 0)
			{
				return Answer(code);
			}
			long tranId = nextTranId++;
			account.Charges[tranId] = Int(product.Value, "ProductId");
			return Answer(0, "tranId", tranId);
		}

		// population, VS medals or a slot frame for jewels: list names the catalogue's list, overCode the refusal when it is past the most
		// held (and the next code when the jewels are too few)
		private static Dictionary<string, object> Buy(Account account, Dictionary<string, JsonElement> p, string list, int overCode)
		{
			JsonElement? product = Product(list, p);
			if (product == null)
			{
				return Answer(ERR_VALIDATION);
			}
			int value = Int(product.Value, "Value"), boxType = BoxType(product.Value);
			int[] slots = { account.TroopsMax, account.ItemMax, account.GuardianMax };
			bool over = list == "ShopVsMedalInfos" ? account.VsMedal + value > MAX_VS_MEDAL : list == "ShopExpansionStoreInfos" && slots[boxType] + value > MaxSlots[boxType];
			if (over || account.Jewel < Price(product.Value))
			{
				return Answer(over ? overCode : overCode + 1);
			}
			account.Jewel -= Price(product.Value);
			switch (list)
			{
			case "ShopPopulationInfos":
				// the town's population the client sends and the product's share (%) of the castle's maximum it sends, up to that maximum
				// (ShareShop.PopulationRateToJewel)
				long max = Num(p, "maxPopulation") ?? 0;
				return Answer(0, "jewelTotal", account.Jewel, "populationTotal", Math.Min(max, (Num(p, "population") ?? 0) + max * value / 100));
			case "ShopVsMedalInfos":
				account.VsMedal += value;
				return Answer(0, "jewelTotal", account.Jewel, "vsMedalTotal", account.VsMedal);
			}
			int cnt = slots[boxType] + value;
			if (boxType == 0)
			{
				account.TroopsMax = cnt;
			}
			else if (boxType == 1)
			{
				account.ItemMax = cnt;
			}
			else
			{
				account.GuardianMax = cnt;
			}
			return Answer(0, "jewelTotal", account.Jewel, "cnt", cnt, "boxType", boxType);
		}

		// population, VS medal and frame products: productId as a string, the value, its jewels and the frame's boxType
		private static Dictionary<string, object> ProductList(string list)
		{
			List<object> items = Products(list).Select(i => (object)Obj("productId", Int(i, "ProductId").ToString(), "title", i.GetProperty("ProductName").GetString(),
				"value", Int(i, "Value"), "jewel", Price(i), "boxType", BoxType(i))).ToList();
			return Answer(0, "productListCnt", items.Count, "productList", items);
		}

		private static Dictionary<string, object> GetGachaList()
		{
			return Answer(0, "gachaList", Gachas.Select(g => (object)Obj("gachaType", g[0], "gachaNo", g[1], "consumePtType", g[2], "pt1Draw", g[3], "pt10Draw", g[4],
				"linkName", "testGachaRate.html", "poolName", string.Empty)).ToList());
		}

		// a campaign code sends its jewels to the inbox once (its itemList names them: RECEIVED_ITEM_TYPE 7, the count in limitBreakCnt as
		// the client shows it); another player's public ID is the invitation, taken once
		private Dictionary<string, object> SetCampaignCode(Account account, Dictionary<string, JsonElement> p)
		{
			string code = Str(p, "campCode") ?? string.Empty;
			Account inviter = int.TryParse(code, out int id) ? ById(id) : null;
			if (!CampaignCodes.ContainsKey(code) && (inviter == null || inviter == account))
			{
				return Answer(190801);
			}
			if (inviter != null ? account.InvitedBy != 0 : !account.UsedCodes.Add(code))
			{
				return Answer(190802);
			}
			if (inviter != null)
			{
				account.InvitedBy = id;
				return Answer(0);
			}
			Post(account, "キャンペーンコード", "キャンペーンコード「" + code + "」の特典です。", 7, CampaignCodes[code]);
			return Answer(0, "itemList", new List<object> { Obj("itemType", 7, "itemNo", 0, "itemLvl", 0, "limitBreakCnt", CampaignCodes[code]) });
		}
	}
}
