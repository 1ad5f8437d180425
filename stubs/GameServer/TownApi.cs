// Stand-in for the game's server: the town's facilities, their level-ups and the plant's production, and the account's gold,
// timed and priced from the client's own town data (its Resources/GameData assets) and ShareShop's rates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		// the client starts from CommonData's default gold, none
		public long Gold;
		// the barracks, plant and defense by their name in the basic section
		public Dictionary<string, Facility> Facilities = GameApi.FacilityNames.ToDictionary(name => name, name => new Facility());
	}

	public class Facility
	{
		public int Lvl;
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

		private static readonly JsonElement TownData = ClientData("TownParameterDataAsset");

		private static JsonElement ClientData(string asset)
		{
			return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GameData", asset + ".asset"))).RootElement;
		}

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

		// chkGeneric's basic: each facility's level, whether a level-up runs ("Flg") and its end ("LvCost", "plantLvcost" as the client spells it)
		private static Dictionary<string, object> Basic(Account account)
		{
			Dictionary<string, object> basic = Obj("gold", account.Gold,
				"plantCrystal", 0, "plantCrystalFlg", 0L, "plantCoin", 0L, "plantCoinFlg", 0);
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
	}
}
