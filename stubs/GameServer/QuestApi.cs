// Stand-in for the game's server: the quests and their battles, from the client's own quest data (its QuestParameterDataAsset): the
// quest list as the account has played it, the other accounts' leaders as helpers, a battle's drops at its start, its continue and
// tactics for jewels and its rewards at its end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		// the stages started and cleared, the stage of the battle under way (0 for none) and each troop's experience
		public HashSet<int> StagesPlayed = new HashSet<int>();
		public HashSet<int> StagesCleared = new HashSet<int>();
		public int BattleStage;
		public Dictionary<long, int> TroopsExp = new Dictionary<long, int>();
		// the drops drawn for the battle under way: their DropType and DropValue1
		public List<int[]> BattleDrops = new List<int[]>();
	}

	public partial class GameApi
	{
		// a troop goes up a level for each EXP_PER_LEVEL of its experience; a helper's leader brings HELPER_FRIEND_PT friend points; a
		// continue costs the client's own offline price (SwipeBattle.ShowContinueWindow)
		private const int EXP_PER_LEVEL = 100;
		private const int HELPER_FRIEND_PT = 10;
		private const int CONTINUE_JEWEL = 10;

		private static readonly JsonElement QuestData = Asset("QuestParameterData");
		private static readonly JsonElement[] Stages = QuestData.GetProperty("NormalStageParams").EnumerateArray().ToArray();

		private static JsonElement? Stage(int no)
		{
			return Stages.Where(s => Int(s, "No") == no).Cast<JsonElement?>().FirstOrDefault();
		}

		// the first stage of each quest is open, and each stage a cleared stage names as its next
		private static bool IsOpen(Account account, int stageNo)
		{
			return Stages.First(s => Int(s, "QuestNo") == Int(Stage(stageNo).Value, "QuestNo")).GetProperty("No").GetInt32() == stageNo
				|| account.StagesCleared.Any(s => Int(Stage(s).Value, "NextStegeNo") == stageNo);
		}

		// the normal quests with an open stage, each with its open stages
		private static Dictionary<string, object> GetQuestList(Account account)
		{
			List<object> quests = new List<object>();
			foreach (JsonElement quest in QuestData.GetProperty("NormalQuestParams").EnumerateArray())
			{
				List<object> stages = quest.GetProperty("StageNos").EnumerateArray().Select(s => s.GetInt32()).Where(s => IsOpen(account, s))
					.Select(s => (object)Obj("stageNo", s, "isClear", Flag(account.StagesCleared.Contains(s)), "isNew", Flag(!account.StagesPlayed.Contains(s)))).ToList();
				if (stages.Count > 0)
				{
					quests.Add(Obj("questNo", Int(quest, "No"), "isBonus", 0, "bonusType", 0, "bonusRate", 1.0m, "bonusEndDate", 0L, "questEndDate", 0L, "stageListCnt", stages.Count, "stageList", stages));
				}
			}
			return Answer(0, "normalQuestListCnt", quests.Count, "normalQuestList", quests, "technicalQuestListCnt", 0, "technicalQuestList", new List<object>(),
				"specialQuestListCnt", 0, "specialQuestList", new List<object>());
		}

		// the other accounts' main party leaders, each marked if it is the account's friend
		private Dictionary<string, object> GetHelperList(Account account)
		{
			List<object> helpers = new List<object>();
			foreach (Account other in byUuid.Values.Where(a => a != account && a.IsMakeUserInit))
			{
				long[] party = other.OffenseParty.Find(p => p[0] == other.MainPartyNo + 1) ?? other.OffenseParty.FirstOrDefault();
				Troop leader = party == null ? null : other.Troops.Find(t => t.UIdx == party[1]);
				if (leader != null)
				{
					helpers.Add(Obj("publicUserId", other.PublicUserId, "uTroopsIdx", leader.UIdx, "troopsNo", leader.No, "troopsLvl", leader.Lvl, "troopsSpSkillLvl", 0,
						"troopsWeaponNo", leader.WeaponNo, "limitBreakCnt", 0, "userName", other.UserName, "nationRank", 1, "friendPt", HELPER_FRIEND_PT,
						"isFriend", Flag(account.Friends.Contains(other.PublicUserId)), "lastPlayDate", new DateTimeOffset(other.LastLogin).ToUnixTimeSeconds()));
				}
			}
			return Answer(0, "helperListCnt", helpers.Count, "helperList", helpers);
		}

		// an open stage's battle starts: each of its waves drops what its drop table gives the wave's kind of unit, drawn by rate
		private Dictionary<string, object> StartBattle(Account account, Dictionary<string, JsonElement> p)
		{
			int stageNo = (int)(Num(p, "stageNo") ?? 0);
			JsonElement? stage = Stage(stageNo);
			if (stage == null || !IsOpen(account, stageNo))
			{
				return Answer(ERR_VALIDATION);
			}
			account.BattleStage = stageNo;
			account.StagesPlayed.Add(stageNo);
			List<object> drops = new List<object>();
			account.BattleDrops.Clear();
			foreach (JsonElement drop in QuestData.GetProperty("DropParams").EnumerateArray().Where(d => Int(d, "TableNo") == Int(stage.Value, "DropTableNo")))
			{
				int roll = random.Next(100);
				JsonElement rate = drop.GetProperty("RateParams").EnumerateArray().FirstOrDefault(r => (roll -= Int(r, "Rate")) < 0);
				if (rate.ValueKind != JsonValueKind.Undefined)
				{
					account.BattleDrops.Add(new[] { Int(rate, "DropType"), Int(rate, "DropValue1") });
					drops.Add(Obj("wave", Int(drop, "WaveNo"), "unitType", Int(drop, "DropUnitType"), "dropType", Int(rate, "DropType"),
						"dropValue1", Int(rate, "DropValue1"), "dropValue2", Int(rate, "DropValue2")));
				}
			}
			return Answer(0, "dropItemListCnt", drops.Count, "dropItemList", drops, "continueJewel", CONTINUE_JEWEL);
		}

		// the battle under way ends: a win (endType 0) clears its stage and pays its gold and experience (the kingdom's too) and its drops
		// (DropItemData's types: 1 gold, 2 an evolution material, 3 a troop, 4 a weapon, 6 a weapon material), each troop sent gets its
		// experience, a helper brings its friend points and a clear within the stage's target time its clear-time bonus
		private static Dictionary<string, object> EndBattle(Account account, Dictionary<string, JsonElement> p)
		{
			JsonElement? stage = Stage(account.BattleStage);
			JsonElement sent;
			if (stage == null || !p.TryGetValue("troopsList", out sent) || sent.ValueKind != JsonValueKind.Array)
			{
				return Answer(ERR_VALIDATION);
			}
			bool win = (Num(p, "endType") ?? -1) == 0;
			account.BattleStage = 0;
			List<object> troops = new List<object>();
			int gold = 0, friendPt = 0;
			if (win)
			{
				account.StagesCleared.Add(Int(stage.Value, "No"));
				gold = Int(stage.Value, "GetGold") + account.BattleDrops.Where(d => d[0] == 1).Sum(d => d[1]);
				account.Gold += gold;
				foreach (int[] drop in account.BattleDrops.Where(d => d[0] != 1))
				{
					if (drop[0] == 3)
					{
						account.Troops.Add(new Troop { UIdx = ++account.LastUIdx, No = drop[1], Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
					}
					else if (drop[0] != 5)
					{
						AddItem(account, drop[0] == 2 ? "evolutionMaterial" : drop[0] == 4 ? "weapon" : "weaponMaterial", drop[1], 1);
					}
				}
				friendPt = (Num(p, "helperPublicUserId") ?? 0) != 0 ? HELPER_FRIEND_PT : 0;
				account.FriendPt += friendPt;
				if ((Num(p, "clearTime") ?? long.MaxValue) <= Int(stage.Value, "TargetTime") * 1000L)   // cleared within the target time (ms): the clear-time bonus
				{
					account.FriendPt += Int(stage.Value, "CleraTimeBonus");
				}
				foreach (Troop troop in sent.EnumerateArray().Select(t => account.Troops.Find(a => a.UIdx == t.GetProperty("uTroopsIdx").GetInt64())).Where(t => t != null).Distinct())
				{
					int exp = account.TroopsExp.TryGetValue(troop.UIdx, out exp) ? exp : 0;
					account.TroopsExp[troop.UIdx] = exp + Int(stage.Value, "GetExp");
					troop.Lvl = Math.Min(Int(TroopInfo(troop.No).Value, "m_paramInfo", "m_levelMax"), troop.Lvl + account.TroopsExp[troop.UIdx] / EXP_PER_LEVEL - exp / EXP_PER_LEVEL);
					troops.Add(Obj("uTroopsIdx", troop.UIdx, "troopsNo", troop.No, "exp", Int(stage.Value, "GetExp"), "expTotal", account.TroopsExp[troop.UIdx], "lvl", troop.Lvl));
				}
			}
			account.BattleDrops.Clear();
			return Answer(0, "gold", gold, "goldTotal", account.Gold, "fameExp", win ? Int(stage.Value, "GetExp") : 0, "rank", 1, "friendPt", friendPt,
				"troopsListCnt", troops.Count, "troopsList", troops);
		}

		// the lost battle under way goes on for CONTINUE_JEWEL jewels: refused with none under way (160702) or too few jewels (160701)
		private static Dictionary<string, object> ContinueBattle(Account account, Dictionary<string, JsonElement> p)
		{
			if (account.BattleStage == 0 || account.Jewel < CONTINUE_JEWEL)
			{
				return Answer(account.BattleStage == 0 ? 160702 : 160701);
			}
			account.Jewel -= CONTINUE_JEWEL;
			return Answer(0, "jewel", account.Jewel, "continueNum", (int)(Num(p, "continueNum") ?? 0) + 1);
		}

		// the battle's tactics, the products a versus match names (planProductList; productType and productId their kind: 1 all three, 2 scout,
		// 3 power-up, 4 SP charge) with their jewels: the client names no price, so each takes the battle's other price, the continue's,
		// and all three their sum
		private static readonly (string name, int jewel)[] Tactics = { ("全ての軍略", 30), ("偵察", 10), ("自軍強化", 10), ("SPチャージ", 10) };

		// a tactic bought in a battle under way (a quest's or a versus match's) takes its jewels: too few refused (181301)
		private static Dictionary<string, object> BuyStrategy(Account account, Dictionary<string, JsonElement> p)
		{
			long kind = Num(p, "productType") ?? 0;
			if ((account.BattleStage == 0 && account.PvpMatches.Count == 0) || kind < 1 || kind > Tactics.Length)
			{
				return Answer(ERR_VALIDATION);
			}
			if (account.Jewel < Tactics[kind - 1].jewel)
			{
				return Answer(181301);
			}
			account.Jewel -= Tactics[kind - 1].jewel;
			account.PvpPlans.Add((int)kind);
			return Answer(0, "jewel", account.Jewel);
		}
	}
}
