// Stand-in for the game's server: versus play. The account's defense lines (setDefenseParty) are what another account fights:
// the matching picks another account of the store that set its lines, the battle's end pays and writes both sides' history.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		// the defense lines, each {type (0: troops, 1: a guardian), uIdx1 ... uIdx5}
		public List<long[]> DefenseParty = new List<long[]>();
	}

	public partial class GameApi
	{
		private const int LINE_TROOPS = 0, LINE_GUARDIAN = 1;

		private Dictionary<string, object> PvpCall(Account account, string name, Dictionary<string, JsonElement> p)
		{
			switch (name)
			{
			case "setDefenseParty":
				return SetDefenseParty(account, p);
			default:
				return Answer(ERR_SYSTEM);
			}
		}

		// the lines are kept when each names the account's own troops (or guardian); the answer is the defense's level
		private static Dictionary<string, object> SetDefenseParty(Account account, Dictionary<string, JsonElement> p)
		{
			JsonElement waves;
			if (!p.TryGetValue("waveList", out waves) || waves.ValueKind != JsonValueKind.Array)
			{
				return Answer(ERR_VALIDATION);
			}
			List<long[]> lines = waves.EnumerateArray().Select(w => new[] { "type", "uIdx1", "uIdx2", "uIdx3", "uIdx4", "uIdx5" }
				.Select(k => w.TryGetProperty(k, out JsonElement v) ? v.GetInt64() : 0L).ToArray()).ToList();
			if (lines.Any(l => l.Skip(1).Any(u => u != 0 && (l[0] == LINE_GUARDIAN ? account.Guardians.All(g => g.UIdx != u) : account.Troops.All(t => t.UIdx != u)))))
			{
				return Answer(ERR_VALIDATION);
			}
			account.DefenseParty = lines;
			return Answer(0, "lvl", account.Facilities["defense"].Lvl);
		}
	}
}
