// Stand-in for the game's server: versus play. The account's defense lines (setDefenseParty) are what another account fights:
// matchPvpPlayer(Next) picks another account of the store that set its lines, endPvpBattle pays the attacker and writes both sides'
// history (getPvpHist; setPvpStatus marks a side's as seen), whose ranking points make the ranking (getPvpRanking, getPvpRankingDetail).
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
		// the opponent of each battle matched (pvpId -> public ID), the ranking points, and the history of each side (PVP_TYPE 0: defense, 1: attack)
		public Dictionary<long, int> PvpMatches = new Dictionary<long, int>();
		// the answer of each battle ended (pvpId -> endPvpBattle's answer), which its end sent again gets
		public Dictionary<long, Dictionary<string, object>> PvpEnded = new Dictionary<long, Dictionary<string, object>>();
		public int RankingPt;
		// the tactics bought in the battle matched last (their productType)
		public List<int> PvpPlans = new List<int>();
		// the versus introduction ended (setPvpTutorialDone)
		public bool IsPvpTutorialDone;
		public List<Dictionary<string, object>>[] PvpHist = { new List<Dictionary<string, object>>(), new List<Dictionary<string, object>>() };
	}

	public partial class GameApi
	{
		private const int LINE_TROOPS = 0, LINE_GUARDIAN = 1, PVP_DEFENSE = 0, PVP_ATTACK = 1;
		// SERVER_BATTLE_CODE.MATCH_PVP_NONE; the battle's time, as the client's own default (SwipeBattle.TimeLimit)
		private const int ERR_MATCH_PVP_NONE = 170101, PVP_LIMIT_TIME = 180;
		// the VS medals' ticket number (the client's SHOP_TYPE.VS_MEDAL)
		private const int TICKET_VS_MEDAL = 3;
		// a broken line pays PVP_GOLD_PER_LINE gold for each of the defense's levels and each troop sent PVP_EXP_PER_LINE experience;
		// a win brings PVP_WIN_PT ranking points, which the defender loses; the store keeps no castle rank, every town is at NATION_RANK
		private const int PVP_GOLD_PER_LINE = 100, PVP_EXP_PER_LINE = 50, PVP_WIN_PT = 10, NATION_RANK = 1;
		// the ranking of the season under way, and its one type and filter (the whole country)
		private const int RANKING_ID = 1, RANKING_TYPE = 1, RANKING_FILTER = 1;

		private long nextPvpId = 1;
		// the ranking's point rewards, its own table as the client names none: the points, and each reward's kind (PVP_REWARD_TYPE: 1 a troop,
		// 2 a crystal, 3 a weapon, 4 gold, 5 friend points, 7 jewels), number, count and a crystal's level
		private static readonly (int Point, int[][] Rewards)[] PointRewards = { (10, new[] { new[] { 4, 0, 1000, 0 }, new[] { 5, 0, 50, 0 } }),
			(50, new[] { new[] { 7, 0, 30, 0 }, new[] { 3, 101, 1, 0 } }), (100, new[] { new[] { 1, 1, 1, 0 }, new[] { 2, 1, 1, 1 } }) };
		// the places' rewards at the season's end, the page of getPvpRanking's rankingRewardUrl: each row's places and what they earn
		private static readonly string[] PlaceRewards = { "1位: 聖霊石 100個", "2～10位: 聖霊石 50個", "11～100位: 聖霊石 10個" };

		private Dictionary<string, object> PvpCall(Account account, string name, Dictionary<string, JsonElement> p)
		{
			switch (name)
			{
			case "setDefenseParty":
				return SetDefenseParty(account, p);
			case "setPvpTutorialDone":
				Dictionary<string, object> done = SetDefenseParty(account, p);
				account.IsPvpTutorialDone |= (int)done["result"] == 0;
				// the introduction's guardian (GameDataHolder.AddTutorialGetGaurdian): the first of the guardian data at its base values, while the account has none,
				// standing on the last of the lines sent (最終防衛ライン)
				if (account.IsPvpTutorialDone && account.Guardians.Count == 0)
				{
					JsonElement first = GuardianInfo[0];
					account.Guardians.Add(new Guardian { UIdx = ++account.LastTownUIdx, No = Int(first, "no"), Hp = Int(first, "baseHp"),
						Attack = Int(first, "baseAtk"), Speed = first.GetProperty("baseRun").GetDecimal(), Date = Now() });
					if (account.DefenseParty.Count > 0)
					{
						account.DefenseParty[^1] = new long[] { LINE_GUARDIAN, account.LastTownUIdx, 0, 0, 0, 0 };
					}
				}
				return done;
			case "matchPvpPlayer":
				return MatchPvpPlayer(account, null);
			case "matchPvpPlayerNext":
				int last;
				return MatchPvpPlayer(account, account.PvpMatches.TryGetValue(Num(p, "pvpId") ?? 0, out last) ? last : (int?)null);
			case "endPvpBattle":
				return EndPvpBattle(account, p);
			case "getPvpHist":
				return Answer(0, "offenseHistListCnt", account.PvpHist[PVP_ATTACK].Count, "offenseHistList", account.PvpHist[PVP_ATTACK],
					"defenseHistListCnt", account.PvpHist[PVP_DEFENSE].Count, "defenseHistList", account.PvpHist[PVP_DEFENSE]);
			case "setPvpStatus":
				long type = Num(p, "pvpType") ?? -1;
				if (type != PVP_DEFENSE && type != PVP_ATTACK)
				{
					return Answer(ERR_VALIDATION);
				}
				account.PvpHist[type].ForEach(h => h["isNew"] = 0);
				return Answer(0);
			case "getPvpRanking":
				return GetPvpRanking(account);
			case "getPvpRankingDetail":
				return GetPvpRankingDetail(account, p);
			default:
				return Answer(ERR_SYSTEM);
			}
		}

		// chkGeneric's pvp section: the defenses not yet seen and the introduction's end; its ticket section: the VS medals; its defenseParty: the lines kept
		private static Dictionary<string, object> PvpSection(Account account, string section = "pvp")
		{
			if (section == "ticket")
			{
				return Obj("listCnt", 1, "list", new List<object> { Obj("no", TICKET_VS_MEDAL, "cnt", account.VsMedal) });
			}
			if (section == "defenseParty")
			{
				return Obj("listCnt", account.DefenseParty.Count, "list", account.DefenseParty.Select(l => (object)Obj("type", l[0], "uIdx1", l[1], "uIdx2", l[2],
					"uIdx3", l[3], "uIdx4", l[4], "uIdx5", l[5])).ToList());
			}
			return Obj("lastRankingURL", string.Empty, "defenseNewCnt", account.PvpHist[PVP_DEFENSE].Count(h => (int)h["isNew"] != 0), "isTutorialDone", Flag(account.IsPvpTutorialDone));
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

		// an account's defense line as the battle and the history read it: its troops' numbers, levels and weapons, its type 2 for troops;
		// a guardian's line its slots as they were set, the guardian's uIdx first
		private static Dictionary<string, object> WaveItem(Account owner, long[] line)
		{
			Dictionary<string, object> wave = Obj("type", line[0] == LINE_GUARDIAN ? LINE_GUARDIAN : 2);
			for (int i = 1; i <= 5; i++)
			{
				Troop troop = line[0] == LINE_GUARDIAN ? null : owner.Troops.Find(t => t.UIdx == line[i]);
				foreach (var (key, value) in new[] { ("troopsNo", troop?.No ?? (line[0] == LINE_GUARDIAN ? (int)line[i] : 0)), ("troopsLvl", troop?.Lvl ?? 0), ("weaponNo", troop?.WeaponNo ?? 0),
					("spAttackLvl", 0), ("troopsLimitBreakCnt", 0) })
				{
					wave[key + i] = value;
				}
			}
			return wave;
		}

		// the first account after the last opponent (by public ID, round) that set lines holding a troop or a guardian; 170101 when none
		private Dictionary<string, object> MatchPvpPlayer(Account account, int? last)
		{
			List<Account> defenders = byUuid.Values.Where(a => a != account && a.DefenseParty.Any(l => l.Skip(1).Any(u => u != 0))).OrderBy(a => a.PublicUserId).ToList();
			if (defenders.Count == 0)
			{
				return Answer(ERR_MATCH_PVP_NONE);
			}
			Account enemy = defenders.FirstOrDefault(a => last != null && a.PublicUserId > last) ?? defenders[0];
			account.PvpPlans.Clear();
			if (last == null)
			{
				account.VsMedal = Math.Max(0, account.VsMedal - 1);   // a search takes a VS medal, its next search none
			}
			long pvpId = nextPvpId++;
			account.PvpMatches[pvpId] = enemy.PublicUserId;
			List<object> waves = enemy.DefenseParty.Select(l => (object)WaveItem(enemy, l)).ToList();
			Dictionary<string, object> answer = Answer(0, "pvpId", pvpId, "limitTime", PVP_LIMIT_TIME, "publicUserId", enemy.PublicUserId, "userName", enemy.UserName, "rank", NATION_RANK,
				"lastPlayDate", new DateTimeOffset(enemy.LastLogin).ToUnixTimeSeconds(), "defenseLvl", enemy.Facilities["defense"].Lvl, "waveListCnt", waves.Count, "waveList", waves,
				"vsMedal", account.VsMedal, "ranking", 0, "rankingSelf", 0, "planProductListCnt", Tactics.Length,
				"planProductList", Tactics.Select((t, i) => (object)Obj("productType", i + 1, "productId", i + 1, "productName", t.name, "jewel", t.jewel)).ToList());
			return AddGuardian(answer, enemy);
		}

		// the guardian on the defender's guardian line (its kind and values), as the matching and the history carry it; 0s when it has none
		private static Dictionary<string, object> AddGuardian(Dictionary<string, object> item, Account defender)
		{
			long[] guardianLine = defender.DefenseParty.Find(l => l[0] == LINE_GUARDIAN);
			Guardian guardian = guardianLine == null ? null : defender.Guardians.Find(g => g.UIdx == guardianLine[1]);
			foreach (var (key, value) in new (string, object)[] { ("guardianBossNo", guardian?.No ?? 0), ("guardianAttack", guardian?.Attack ?? 0), ("guardianHp", guardian?.Hp ?? 0),
				("guardianSpeed", guardian?.Speed ?? 0.0m), ("guardianSkillListCnt", 0), ("guardianSkillList", new List<object>()) })
			{
				item[key] = value;
			}
			return item;
		}

		// the matched battle ends: each line broken pays gold and experience to the troops sent, a win moves ranking points, and both
		// accounts' history gets the battle (the attacker's party, the lines and how each went)
		private Dictionary<string, object> EndPvpBattle(Account account, Dictionary<string, JsonElement> p)
		{
			int enemyId;
			Account enemy;
			JsonElement sent;
			Dictionary<string, object> ended;
			long pvpId = Num(p, "pvpId") ?? 0;
			if (account.PvpEnded.TryGetValue(pvpId, out ended))
			{
				return ended;   // the end sent again (a lost battle's give-up after the king's fall): the battle's result, nothing paid again
			}
			if (!account.PvpMatches.TryGetValue(pvpId, out enemyId) || (enemy = ById(enemyId)) == null
				|| !p.TryGetValue("troopsList", out sent) || sent.ValueKind != JsonValueKind.Array)
			{
				return Answer(ERR_VALIDATION);
			}
			account.PvpMatches.Remove(pvpId);
			bool win = (Num(p, "pvpResult") ?? 0) == 1;
			int broken = (int)Math.Min(Num(p, "destructWallCnt") ?? 0, enemy.DefenseParty.Count);
			account.Gold += broken * PVP_GOLD_PER_LINE * Math.Max(1, enemy.Facilities["defense"].Lvl);
			List<Troop> troops = sent.EnumerateArray().Select(t => account.Troops.Find(a => a.UIdx == t.GetProperty("uTroopsIdx").GetInt64())).Where(t => t != null).Distinct().ToList();
			List<object> troopsList = new List<object>();
			foreach (Troop troop in troops)
			{
				int exp = account.TroopsExp.TryGetValue(troop.UIdx, out exp) ? exp : 0;
				account.TroopsExp[troop.UIdx] = exp + broken * PVP_EXP_PER_LINE;
				troop.Lvl = Math.Min(Int(TroopInfo(troop.No).Value, "m_paramInfo", "m_levelMax"), troop.Lvl + account.TroopsExp[troop.UIdx] / EXP_PER_LEVEL - exp / EXP_PER_LEVEL);
				troopsList.Add(Obj("uTroopsIdx", troop.UIdx, "exp", broken * PVP_EXP_PER_LINE, "expTotal", account.TroopsExp[troop.UIdx], "lvl", troop.Lvl));
			}
			int pt = win ? PVP_WIN_PT : 0;
			account.RankingPt += pt;
			enemy.RankingPt = Math.Max(0, enemy.RankingPt - pt);
			// each line's time and the special attacks it took, as the battle sent them (wavePlayDataList, one a line fought)
			JsonElement played = p.TryGetValue("wavePlayDataList", out played) && played.ValueKind == JsonValueKind.Array ? played : default;
			Func<int, string, long> play = (i, key) => played.ValueKind == JsonValueKind.Array && i < played.GetArrayLength() && played[i].TryGetProperty(key, out JsonElement v) ? v.GetInt64() : 0;
			List<object> waves = enemy.DefenseParty.Select((l, i) => { Dictionary<string, object> w = WaveItem(enemy, l); w["waveResult"] = Flag(i < broken);
				w["wallBreakTime"] = play(i, "waveTime"); w["spSkillCnt"] = play(i, "spAttackCnt");
				w["unitAttackRatioListCnt"] = 0; w["unitAttackRatioList"] = new List<object>(); return (object)w; }).ToList();
			long date = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			foreach (var (owner, other, side) in new[] { (account, enemy, PVP_ATTACK), (enemy, account, PVP_DEFENSE) })
			{
				Dictionary<string, object> hist = Obj("pvpId", pvpId, "publicUserId", other.PublicUserId, "userName", other.UserName, "offPvpResult", Flag(win), "offPvpResultDetail", 0,
					"offNationRank", NATION_RANK, "offRankingRank", Place(account), "defPvpResult", Flag(!win), "defPvpResultDetail", 0, "defNationRank", NATION_RANK, "defRankingRank", Place(enemy),
					"rankingId", RANKING_ID, "isExecRankingId", 1, "rankingPt", side == PVP_ATTACK ? pt : -pt, "date", date, "elapseTime", Num(p, "clearTime") ?? 0,
					"population", Num(p, "consumePopulation") ?? 0, "kingHp", Num(p, "kingHpTotal") ?? 0, "isNew", 1, "waveListCnt", waves.Count, "waveList", waves,
					"usePlanListCnt", account.PvpPlans.Count, "usePlanList", account.PvpPlans.Select(k => (object)Obj("planNo", k)).ToList());
				AddGuardian(hist, enemy);
				for (int i = 0; i < 5; i++)
				{
					Troop troop = i < troops.Count ? troops[i] : null;
					foreach (var (part, value) in new[] { ("No", troop?.No ?? 0), ("Lvl", troop?.Lvl ?? 0), ("WeaponNo", troop?.WeaponNo ?? 0), ("SpAttackLvl", 0), ("LimitBreakCnt", 0) })
					{
						hist[(i == 0 ? "leaderTroops" : "troops") + part + (i == 0 ? string.Empty : i.ToString())] = value;
					}
				}
				owner.PvpHist[side].Insert(0, hist);
			}
			return account.PvpEnded[pvpId] = Answer(0, "pvpResult", Flag(win), "fameExp", 0, "fameExpTotal", 0, "rank", NATION_RANK, "gold", broken * PVP_GOLD_PER_LINE, "goldTotal", account.Gold,
				"rankingPtAchieve", pt, "rankingPt", pt, "rankingPtTotal", account.RankingPt, "troopsListCnt", troopsList.Count, "troopsList", troopsList);
		}

		// the season under way: the account's points and place, one ranking type over the whole country
		private Dictionary<string, object> GetPvpRanking(Account account)
		{
			List<object> filters = new List<object> { Obj("type", 0, "id", RANKING_FILTER, "dispName", "全国") };
			List<object> types = new List<object> { Obj("rankingType", RANKING_TYPE, "rankingTypeName", "VSポイント", "rank", Place(account), "defaultFilter", 0,
				"defaultFilterId", RANKING_FILTER, "rankFilterListCnt", filters.Count, "rankFilterList", filters, "filterList1Cnt", 0, "filterList1", new List<object>(),
				"filterList2Cnt", 0, "filterList2", new List<object>(), "filterList3Cnt", 0, "filterList3", new List<object>()) };
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return Answer(0, "rankingId", RANKING_ID, "isExec", 1, "startDate", now - 86400, "endDate", now + 6 * 86400, "rankingPoint", account.RankingPt,
				"lastResultUrl", string.Empty, "pointRewardListCnt", PointRewards.Length,
				"pointRewardList", PointRewards.Select(r => (object)Obj("point", r.Point, "rewardListCnt", r.Rewards.Length,
					"rewardList", r.Rewards.Select(i => (object)Obj("type", i[0], "no", i[1], "cnt", i[2], "lvl", i[3])).ToList())).ToList(), "rankingRewardUrl", baseUrl + "pvp/rankingReward?id=" + account.PublicUserId,
				"rankingTypeListCnt", types.Count, "rankingTypeList", types, "defaultRankingType", RANKING_TYPE, "rank", Place(account));
		}

		// the ranking rewards' page, opened with the account's public ID: what the places earn, and the account's own place and points
		public string RankingRewardPage(string id)
		{
			lock (sync)
			{
				Account account = int.TryParse(id, out int publicUserId) ? ById(publicUserId) : null;
				if (account == null)
				{
					return null;
				}
				return "<html><body><h1>ランキング報酬</h1><p>" + string.Join("</p><p>", PlaceRewards) + "</p><p>あなたの順位: " + Place(account) + "位 (" + account.RankingPt + "pt)</p></body></html>";
			}
		}

		// the accounts set up, by their points (then their public ID)
		private List<Account> Ranked()
		{
			return byUuid.Values.Where(a => a.IsMakeUserInit).OrderByDescending(a => a.RankingPt).ThenBy(a => a.PublicUserId).ToList();
		}

		private int Place(Account account)
		{
			return Ranked().IndexOf(account) + 1;
		}

		// a page of the ranking: from startIdx (fetchType 1), or around the account itself (fetchType 0); each the leader of its main party
		private Dictionary<string, object> GetPvpRankingDetail(Account account, Dictionary<string, JsonElement> p)
		{
			List<Account> ranked = Ranked();
			int paging = (int)Math.Max(1, Num(p, "paging") ?? 100);
			int start = (Num(p, "fetchType") ?? 0) == 0 ? Math.Max(0, ranked.IndexOf(account) - paging / 2) : (int)Math.Max(0, Num(p, "startIdx") ?? 0);
			List<object> list = ranked.Skip(start).Take(paging).Select((a, i) =>
			{
				long[] party = a.OffenseParty.Find(o => o[0] == a.MainPartyNo + 1) ?? a.OffenseParty.FirstOrDefault();
				Troop leader = party == null ? null : a.Troops.Find(t => t.UIdx == party[1]);
				return (object)Obj("ranking", start + i + 1, "rankingPoint", a.RankingPt, "publicUserId", a.PublicUserId, "userName", a.UserName, "nationRank", NATION_RANK,
					"leaderTroopsNo", leader?.No ?? 0, "isSelf", Flag(a == account));
			}).ToList();
			return Answer(0, "countedDate", DateTimeOffset.UtcNow.ToUnixTimeSeconds(), "rankingListCnt", list.Count, "rankingList", list, "startIdx", start);
		}
	}
}
