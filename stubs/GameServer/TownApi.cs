// Stand-in for the game's server: the town's facilities, their level-ups and the plant's production from the account's crystals,
// and the account's gold, timed and priced from the client's own data (its Resources/GameData assets) and ShareShop's rates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		// the barracks, plant and defense by their name in the basic section
		public Dictionary<string, Facility> Facilities = GameApi.FacilityNames.ToDictionary(name => name, name => new Facility());
		public long LastTownUIdx;
		public List<Crystal> Crystals = new List<Crystal>();
		// the plant's production, running or made and not yet taken; null when none
		public Production Product;
		public List<Guardian> Guardians = new List<Guardian>();
		// the resident's cut of the plant's time (%) for a production started before PlantTimeCutEnd
		public int PlantTimeCut;
		public long PlantTimeCutEnd;
	}

	public class Crystal
	{
		public long UIdx;
		public int No;
		public int Lvl;
	}

	public class Guardian
	{
		public long UIdx;
		public int No;
		public int Hp;
		public int Attack;
		// read as a real number: written with its decimal point
		public decimal Speed;
		public long Date;
		public bool IsProtect;
	}

	// what a crystal makes: a guardian (productType 2) or weapon materials (1), ready at End
	public class Production
	{
		public long CrystalUIdx;
		public int Type;
		public long End;
		public Guardian Guardian;
		public List<int> Materials;
	}

	public class Facility
	{
		public int Lvl = 1;   // a new account's facilities stand at level 1 (the tutorial's town runs before makeUserInit)
		// the running level-up's end (unix seconds), 0 when none
		public long LevelUpEnd;
	}

	public partial class GameApi
	{
		public static readonly string[] FacilityNames = { "barracks", "plant", "defense" };

		// each facility's level table in TownParameterDataAsset, and the first digits of its request's error codes (WebAPI._ErrorMapping)
		private static readonly string[] LevelTables = { "BarracksLevelInfoList", "PlantLevelInfoList", "DefenseLevelInfoList" };
		private static readonly int[] ErrorBases = { 130000, 140000, 150000 };

		// ShareShop.SHORTEN_MINUTES_PER_JEWEL: a jewel for each started ten minutes left
		private const int SHORTEN_MINUTES_PER_JEWEL = 10;

		private static readonly JsonElement TownData = Asset("TownParameterData");
		private static readonly JsonElement CrystalData = Asset("CrystalData");
		private static readonly JsonElement[] GuardianInfo = Asset("GuardianInformationData").GetProperty("GuardianInformationList").EnumerateArray().ToArray();

		// EQUIP_ITEM_TYPE: what startProduct makes
		private const int PRODUCT_MATERIALS = 1, PRODUCT_GUARDIAN = 2;

		private static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// the level's entry of a facility's table: what going up to that level costs and takes
		private static JsonElement? LevelInfo(int facility, int level)
		{
			foreach (JsonElement info in TownData.GetProperty(LevelTables[facility]).EnumerateArray())
			{
				if (info.GetProperty("_level").GetInt32() == level)
				{
					return info;
				}
			}
			return null;
		}

		// a level-up whose end has come is done
		private static Facility Settled(Account account, int facility)
		{
			Facility f = account.Facilities[FacilityNames[facility]];
			if (f.LevelUpEnd != 0 && f.LevelUpEnd <= Now())
			{
				f.Lvl++;
				f.LevelUpEnd = 0;
			}
			return f;
		}

		// startLvlUp*: the next level's gold is taken, and its time runs; answers the end
		private static Dictionary<string, object> StartLevelUp(Account account, int facility)
		{
			Facility f = Settled(account, facility);
			JsonElement? next = LevelInfo(facility, f.Lvl + 1);
			if (next == null)
			{
				return Answer(ErrorBases[facility] + 103);
			}
			if (f.LevelUpEnd != 0)
			{
				return Answer(ErrorBases[facility] + 104);
			}
			long gold = next.Value.GetProperty("_requireGold").GetInt64();
			if (account.Gold < gold)
			{
				return Answer(ErrorBases[facility] + 102);
			}
			account.Gold -= gold;
			f.LevelUpEnd = Now() + next.Value.GetProperty("_necessareyLevelUpTime").GetProperty("ticks").GetInt64() / TimeSpan.TicksPerSecond;
			return Answer(0, "compTime", f.LevelUpEnd);
		}

		// skipLvlUp*: the level-up ends now for a jewel per started ten minutes left; answers the new level
		private static Dictionary<string, object> SkipLevelUp(Account account, int facility)
		{
			Facility f = Settled(account, facility);
			if (f.LevelUpEnd == 0)
			{
				return Answer(ErrorBases[facility] + 201);
			}
			long jewel = RushPrice(f.LevelUpEnd);
			if (account.Jewel < jewel)
			{
				return Answer(ErrorBases[facility] + 202);
			}
			account.Jewel -= jewel;
			f.Lvl++;
			f.LevelUpEnd = 0;
			return Answer(0, "lvl", f.Lvl);
		}

		private static long RushPrice(long end)
		{
			long seconds = Math.Max(0, end - Now());
			return (seconds + SHORTEN_MINUTES_PER_JEWEL * 60 - 1) / (SHORTEN_MINUTES_PER_JEWEL * 60);
		}

		// chkGeneric's basic: each facility's level, whether a level-up runs ("Flg") and its end ("LvCost", "plantLvcost" as the client spells it);
		// the production's state (plantCrystal 1 running, 2 made), end, crystal and kind (Plant.InitProduct)
		private static Dictionary<string, object> Basic(Account account)
		{
			Production product = account.Product;
			Dictionary<string, object> basic = Obj("gold", account.Gold,
				"plantCrystal", product == null ? 0 : product.End <= Now() ? 2 : 1, "plantCrystalFlg", product?.End ?? 0L,
				"plantCoin", product?.CrystalUIdx ?? 0L, "plantCoinFlg", product?.Type ?? 0);
			for (int i = 0; i < FacilityNames.Length; i++)
			{
				Facility f = Settled(account, i);
				string name = FacilityNames[i];
				basic[name] = f.Lvl;
				basic[name + "Flg"] = f.LevelUpEnd != 0 ? 1 : 0;
				basic[name + (name == "plant" ? "Lvcost" : "LvCost")] = f.LevelUpEnd;
			}
			return basic;
		}
	
		// the town is founded with the crystal the first tutorial hands over (TutorialData.GetTutorialGetCrystalNo: the first crystal)
		private static void GiveFirstCrystal(Account account)
		{
			int no = CrystalData.GetProperty("crystallParams").EnumerateArray().Min(c => c.GetProperty("No").GetInt32());
			account.Crystals.Add(new Crystal { UIdx = ++account.LastTownUIdx, No = no, Lvl = 1 });
		}

		// startProduct: the crystal of that number and level is used up; what it makes and the time it takes are drawn from the crystal data
		private Dictionary<string, object> StartProduct(Account account, Dictionary<string, JsonElement> p)
		{
			int no = (int)(Num(p, "crystalNo") ?? 0), lvl = (int)(Num(p, "crystalLvl") ?? 0), type = (int)(Num(p, "productType") ?? 0);
			if (account.Product != null)
			{
				return Answer(account.Product.End > Now() ? 140305 : 140306);
			}
			Crystal crystal = account.Crystals.Find(c => c.No == no && c.Lvl == lvl);
			if (crystal == null || (type != PRODUCT_MATERIALS && type != PRODUCT_GUARDIAN))
			{
				return Answer(140301);
			}
			if (lvl > Settled(account, 1).Lvl)
			{
				return Answer(140302);
			}
			JsonElement param = CrystalData.GetProperty("crystallParams").EnumerateArray().First(c => c.GetProperty("No").GetInt32() == no);
			Production product = new Production { CrystalUIdx = crystal.UIdx, Type = type };
			long minutes = type == PRODUCT_GUARDIAN ? MakeGuardian(product, no, lvl, param.GetProperty("GuardianParameterId").GetInt32())
				: MakeMaterials(product, lvl, param.GetProperty("MaterialDropId").GetInt32());
			product.End = Now() + minutes * 60 * (100 - (Now() < account.PlantTimeCutEnd ? account.PlantTimeCut : 0)) / 100;
			account.Crystals.Remove(crystal);
			account.Product = product;
			return Answer(0, "compTime", product.End, "uCrystalIdx", crystal.UIdx);
		}

		// a guardian of the crystal's number: each of its values drawn from the guardian parameters of its level (or the nearest below), its
		// time the sum of each value's minutes (ShareProduction.SumGuradianProductTime; no skills)
		private long MakeGuardian(Production product, int no, int lvl, int parameterId)
		{
			JsonElement[] levels = CrystalData.GetProperty("GuadianParams").EnumerateArray().Where(g => g.GetProperty("ParameterId").GetInt32() == parameterId).ToArray();
			JsonElement param = levels.Where(g => g.GetProperty("Level").GetInt32() <= lvl).OrderBy(g => g.GetProperty("Level").GetInt32()).Last();
			int hp = (int)Drawn(param.GetProperty("VitarityParams")), attack = (int)Drawn(param.GetProperty("AttackParams"));
			decimal speed = Math.Round((decimal)Drawn(param.GetProperty("MoveSpeedParams")), 2) + 0.00m;
			product.Guardian = new Guardian { No = no, Hp = hp, Attack = attack, Speed = speed };
			return Minutes("VitarityProductTimeParams", hp) + Minutes("AttackProductTimeParams", attack) + Minutes("MoveSpeedProductTimeParams", (double)speed);
		}

		// a value in the range of one of the entries, chosen by their SelectRate
		private double Drawn(JsonElement ranges)
		{
			JsonElement range = Chosen(ranges.EnumerateArray().ToArray(), "SelectRate");
			double min = range.GetProperty("MinValue").GetDouble(), max = range.GetProperty("MaxValue").GetDouble();
			return min + random.NextDouble() * (max - min);
		}

		private JsonElement Chosen(JsonElement[] entries, string rate)
		{
			int roll = random.Next(entries.Sum(e => e.GetProperty(rate).GetInt32()));
			foreach (JsonElement e in entries)
			{
				roll -= e.GetProperty(rate).GetInt32();
				if (roll < 0)
				{
					return e;
				}
			}
			return entries.Last();
		}

		// the minutes of the last entry of the table whose key the value reaches (ShareProduction.GetGuradianProductTimeByHp ...)
		private static long Minutes(string table, double value)
		{
			long minutes = 0;
			foreach (JsonElement entry in CrystalData.GetProperty(table).EnumerateArray())
			{
				if (value < entry.GetProperty("Key").GetDouble())
				{
					break;
				}
				minutes = entry.GetProperty("Value").GetInt64();
			}
			return minutes;
		}

		// weapon materials: as many as the level's count, each drawn by Rate from the crystal's drop table, no more of one than its SelectCountLimt,
		// only those the client's item data lists; the time is each one's minutes by its rarity (ShareProduction.SumWeaponMaterialProductTime)
		private long MakeMaterials(Production product, int lvl, int dropId)
		{
			Dictionary<int, int> rarities = MaterialRarities();
			JsonElement[] counts = CrystalData.GetProperty("WeaponMaterialSelectParams").EnumerateArray().ToArray();
			JsonElement? count = counts.Where(c => c.GetProperty("Level").GetInt32() <= lvl).OrderBy(c => c.GetProperty("Level").GetInt32()).Cast<JsonElement?>().LastOrDefault() ?? counts.FirstOrDefault();
			List<JsonElement> drops = CrystalData.GetProperty("WeaponMaterialRateParams").EnumerateArray()
				.Where(d => d.GetProperty("MaterialDropId").GetInt32() == dropId && rarities.ContainsKey(d.GetProperty("WeaponMaterialNo").GetInt32())).ToList();
			product.Materials = new List<int>();
			for (int i = 0; count != null && i < count.Value.GetProperty("Count").GetInt32() && drops.Count > 0; i++)
			{
				JsonElement drop = Chosen(drops.ToArray(), "Rate");
				int no = drop.GetProperty("WeaponMaterialNo").GetInt32();
				product.Materials.Add(no);
				if (product.Materials.Count(m => m == no) >= drop.GetProperty("SelectCountLimt").GetInt32())
				{
					drops.Remove(drop);
				}
			}
			return product.Materials.Sum(no => CrystalData.GetProperty("RarityProductTimeParams").EnumerateArray()
				.Where(r => r.GetProperty("Key").GetInt32() == rarities[no]).Select(r => r.GetProperty("Value").GetInt64()).FirstOrDefault());
		}

		// the weapon materials of the client's item data, number -> rarity
		private static Dictionary<int, int> MaterialRarities()
		{
			return ItemTables["weaponMaterial"].ToDictionary(m => m.GetProperty("MaterialNo").GetInt32(), m => m.GetProperty("Rarity").GetInt32());
		}

		// the peddler comes with the first evolution material of the client's item data, three for ten jewels (getBonusNpc buys them)
		private static IEnumerable<BonusNpc> Peddlers(long start, long end)
		{
			foreach (JsonElement material in ItemTables["evolutionMaterial"].Take(1))
			{
				yield return new BonusNpc { Type = 1, ItemNo = material.GetProperty("MaterialNo").GetInt32(), Num = 3, Jewel = 10, StartTime = start, EndTime = end };
			}
		}

		// skipProduct: the production is made now for a jewel per started ten minutes left
		private static Dictionary<string, object> SkipProduct(Account account)
		{
			Production product = account.Product;
			if (product == null || product.End <= Now())
			{
				return Answer(140401);
			}
			long jewel = RushPrice(product.End);
			if (account.Jewel < jewel)
			{
				return Answer(140402);
			}
			account.Jewel -= jewel;
			product.End = Now();
			return Answer(0, "uCrystalIdx", product.CrystalUIdx, "productType", product.Type);
		}

		// getGuardianInfo / getWeaponMaterialInfo: what the crystal made is the account's, and the plant is free again
		private static Dictionary<string, object> TakeProduct(Account account, Dictionary<string, JsonElement> p, int type)
		{
			Production product = account.Product;
			int codes = type == PRODUCT_GUARDIAN ? 140500 : 140600;
			if (product == null || product.CrystalUIdx != (Num(p, "uCrystalIdx") ?? 0) || product.Type != type)
			{
				return Answer(codes + 1);
			}
			if (product.End > Now())
			{
				return Answer(codes + 2);
			}
			account.Product = null;
			if (type == PRODUCT_GUARDIAN)
			{
				Guardian g = product.Guardian;
				g.UIdx = ++account.LastTownUIdx;
				g.Date = Now();
				account.Guardians.Add(g);
				return Answer(0, "bossNo", g.No, "attack", g.Attack, "hp", g.Hp, "speed", g.Speed, "skillListCnt", 0, "skillList", new List<object>());
			}
			List<object> list = new List<object>();
			foreach (IGrouping<int, int> made in product.Materials.GroupBy(no => no))
			{
				AddItem(account, "weaponMaterial", made.Key, made.Count());
				list.Add(Obj("weaponMaterialNo", made.Key, "cnt", made.Count()));
			}
			return Answer(0, "listCnt", list.Count, "list", list);
		}

		// a guardian's sale price: its rarity's GuardianSellingPrice (CrystalData.GetGoldSellGuardian)
		private static int GuardianPrice(int no)
		{
			int rarity = Int(GuardianInfo.FirstOrDefault(g => Int(g, "no") == no), "rarity");
			return Int(CrystalData.GetProperty("CrystalSellParams").EnumerateArray().FirstOrDefault(c => Int(c, "Rarity") == rarity), "GuardianSellingPrice");
		}

		// chkGeneric's crystal and guardian sections from the account's
		private static Dictionary<string, object> Listed(IEnumerable<object> items)
		{
			List<object> list = items.ToList();
			return Obj("listCnt", list.Count, "list", list);
		}

		private static Dictionary<string, object> TownSection(Account account, string section)
		{
			switch (section)
			{
			case "crystal":
				return Listed(account.Crystals.Select(c => Obj("uIdx", c.UIdx, "no", c.No, "lvl", c.Lvl)));
			case "guardian":
				return Listed(account.Guardians.Select(g => Obj("uIdx", g.UIdx, "no", g.No, "hp", g.Hp, "attack", g.Attack, "speed", g.Speed,
					"skillListCnt", 0, "skillList", new List<object>(), "isProtect", Flag(g.IsProtect), "date", g.Date)));
			default:
				return null;
			}
		}
	}
}
