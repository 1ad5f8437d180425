// Stand-in for the game's server: the account's troops, items, parties and gold, the gacha's draws kept, and the calls that sell,
// lock, power up, evolve, equip and produce, checked and priced from the client's own master data (its Resources/GameData assets).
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
		public long LastUIdx;
		public List<Troop> Troops = new List<Troop>();
		// the items held by kind (the chkGeneric section's name): item number -> count
		public Dictionary<string, Dictionary<int, int>> Items = ItemKinds.ToDictionary(kind => kind, kind => new Dictionary<int, int>());
		// the offense parties as setOffenseParty sent them: partyId, then the leader's and four subs' uIdx (0 for none)
		public List<long[]> OffenseParty = new List<long[]>();
		public int MainPartyNo;

		public static readonly string[] ItemKinds = { "weapon", "weaponMaterial", "evolutionMaterial" };
	}

	public class Troop
	{
		public long UIdx;
		public int No;
		public int Lvl = 1;
		public int SpAttackLvl;
		public int WeaponNo;
		public bool IsProtect;
		public long Date;
	}

	public partial class GameApi
	{
		// ShareCombine.COMBINE_GOLD_PER_LEVEL and ShareShop.SELL_GOLD_PER_TROOPS_LEVEL: gold per level of the troop powered up (per material) or sold
		private const int COMBINE_GOLD_PER_LEVEL = 100;
		private const int SELL_GOLD_PER_TROOPS_LEVEL = 100;

		// the client's master data: troops by number, and the item data's weapons and materials by kind
		private static readonly JsonElement[] TroopsInfo = Asset("TroopsInformationData").GetProperty("TroopsInformationList").EnumerateArray().ToArray();
		private static readonly JsonElement[] SpecialAttacks = Asset("TroopsInformationData").GetProperty("SpecialAttackList").EnumerateArray().ToArray();
		private static readonly JsonElement ItemData = Asset("ItemData");
		public static IEnumerable<int> TroopNos => TroopsInfo.Select(t => Int(t, "m_paramInfo", "m_no"));

		private static readonly Dictionary<string, JsonElement[]> ItemTables = new Dictionary<string, JsonElement[]> {
			["weapon"] = ItemData.GetProperty("equip_params").EnumerateArray().ToArray(),
			["weaponMaterial"] = ItemData.GetProperty("weapon_materials").EnumerateArray().ToArray(),
			["evolutionMaterial"] = ItemData.GetProperty("equip_evolutionmaterials").EnumerateArray().ToArray() };

		// the gacha's pools: the base troops (not an evolution's), and the items as their RECEIVED_ITEM_TYPE (WEAPON 3, WEAPON_MATERIAL 5,
		// EVOLUTION_MATERIAL 6, in the order of Account.ItemKinds) and number
		private static readonly int[] ReceivedItemTypes = { 3, 5, 6 };
		private static readonly JsonElement[] GachaTroops = TroopsInfo.Where(t => Int(t, "m_paramInfo", "m_level1No") == 0).ToArray();
		private static readonly int[][] GachaItems = Account.ItemKinds.SelectMany((kind, k) => ItemTables[kind].Select(i => new[] { k, ItemNo(kind, i) })).ToArray();

		// the account as others see it: its main party's leader, else its first troop
		private static Troop Leader(Account account)
		{
			long[] party = account.OffenseParty.Find(p => p[0] == account.MainPartyNo + 1) ?? account.OffenseParty.FirstOrDefault();
			return account.Troops.Find(t => party != null && t.UIdx == party[1]) ?? account.Troops.FirstOrDefault();
		}

		private static JsonElement Asset(string name)
		{
			return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GameData", name + "Asset.asset"))).RootElement;
		}

		// a number at that path of fields, 0 where a field is missing (as Unity leaves an unset field)
		private static int Int(JsonElement e, params string[] path)
		{
			foreach (string name in path)
			{
				if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out e))
				{
					return 0;
				}
			}
			return e.GetInt32();
		}

		private static JsonElement? TroopInfo(int no)
		{
			return TroopsInfo.Where(t => Int(t, "m_paramInfo", "m_no") == no).Cast<JsonElement?>().FirstOrDefault();
		}

		// the troop's special attack of the master data, none (Undefined) where it has none
		private static JsonElement SpecialAttack(int no)
		{
			return SpecialAttacks.FirstOrDefault(s => Int(s, "m_no") == Int(TroopInfo(no).Value, "m_detailInfo", "m_specialAttackNo"));
		}

		private static int ItemNo(string kind, JsonElement item)
		{
			return Int(item, kind == "weapon" ? "WeaponNo" : "MaterialNo");
		}

		private static JsonElement? Item(string kind, int no)
		{
			return ItemTables[kind].Where(i => ItemNo(kind, i) == no).Cast<JsonElement?>().FirstOrDefault();
		}

		private static int Held(Account account, string kind, int no)
		{
			int count;
			return account.Items[kind].TryGetValue(no, out count) ? count : 0;
		}

		private static void AddItem(Account account, string kind, int no, int count)
		{
			account.Items[kind][no] = Held(account, kind, no) + count;
			if (account.Items[kind][no] == 0)
			{
				account.Items[kind].Remove(no);
			}
		}

		private static Troop FindTroop(Account account, Dictionary<string, JsonElement> p, string key)
		{
			long uIdx = Num(p, key) ?? 0;
			return account.Troops.Find(t => t.UIdx == uIdx);
		}

		private static bool InParty(Account account, Troop troop)
		{
			return account.OffenseParty.Any(party => party.Skip(1).Contains(troop.UIdx));
		}

		// the town is founded with party 1 of the troops the first tutorial gave, the tutorial gacha's troop its leader, and each of the other
		// parties up to the client's five (CommonData.MaxPartyNum) led by that troop, as the account set-up gives them (none where it gave none)
		private static void FormFirstParty(Account account)
		{
			if (account.Troops.Count > 0)
			{
				account.OffenseParty.Add(new long[] { 1 }.Concat(account.Troops.Take(5).Select(t => t.UIdx)).Concat(new long[5]).Take(6).ToArray());
				account.OffenseParty.AddRange(Enumerable.Range(2, 4).Select(n => new long[] { n, account.Troops[0].UIdx, 0, 0, 0, 0 }));
			}
		}

		// turnCnt draws, each of a troop up to that rarity and an item (its count in limitBreakCnt, as the client shows it), kept by the account
		private Dictionary<string, object> Draw(Account account, long count, int maxRarity)
		{
			List<object> troops = new List<object>(), items = new List<object>();
			JsonElement[] pool = GachaTroops.Where(t => Int(t, "m_paramInfo", "m_rarity") <= maxRarity).ToArray();
			for (int i = 0; i < count; i++)
			{
				JsonElement troop = pool[random.Next(pool.Length)];
				int[] item = GachaItems[random.Next(GachaItems.Length)];
				account.Troops.Add(new Troop { UIdx = ++account.LastUIdx, No = Int(troop, "m_paramInfo", "m_no"), Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
				AddItem(account, Account.ItemKinds[item[0]], item[1], 1);
				troops.Add(Obj("troopsNo", Int(troop, "m_paramInfo", "m_no"), "rarity", Int(troop, "m_paramInfo", "m_rarity"), "isEquipWeapon", 0, "limitBreakCnt", 0));
				items.Add(Obj("itemType", ReceivedItemTypes[item[0]], "itemNo", item[1], "itemLvl", 1, "limitBreakCnt", 1));
			}
			return Answer(0, "troopsList", troops, "itemList", items);
		}

		// chkGeneric's troops, item and offenseParty sections from the account; null for an unknown section
		private static Dictionary<string, object> KeptSection(Account account, string section)
		{
			List<object> list;
			if (section == "troops")
			{
				list = account.Troops.ConvertAll(t => (object)Obj("uIdx", t.UIdx, "no", t.No, "lvl", t.Lvl, "spAttackLvl", t.SpAttackLvl, "weaponNo", t.WeaponNo,
					"isProtect", Flag(t.IsProtect), "exp", 0, "date", t.Date, "limitBreakCnt", 0));
			}
			else if (section == "offenseParty")
			{
				// the store keeps no castle rank, which sets the cost limit: no party is over it
				list = account.OffenseParty.ConvertAll(party => (object)Obj("partyId", party[0], "leaderUTroopsIdx", party[1],
					"subUTroopsIdx1", party[2], "subUTroopsIdx2", party[3], "subUTroopsIdx3", party[4], "subUTroopsIdx4", party[5], "isCostOver", 0));
				return Obj("mainPartyNo", account.MainPartyNo, "listCnt", list.Count, "list", list);
			}
			else if (account.Items.ContainsKey(section))
			{
				list = account.Items[section].Select(i => (object)Obj("no", i.Key, "cnt", i.Value)).ToList();
			}
			else
			{
				return null;
			}
			return Obj("listCnt", list.Count, "list", list);
		}

		// sellType 0: troops by uIdx; 1: guardians by uIdx, priced by their rarity (CrystalData's GuardianSellingPrice); 2, 4, 5: weapons, weapon materials, evolution materials by number and sellCnt; all or nothing is sold.
		// Answers the new gold total
		private static Dictionary<string, object> Sell(Account account, Dictionary<string, JsonElement> p)
		{
			long type = Num(p, "sellType") ?? -1;
			string kind = type == 2 ? "weapon" : type == 4 ? "weaponMaterial" : type == 5 ? "evolutionMaterial" : null;
			JsonElement list;
			if ((type > 1 && kind == null) || !p.TryGetValue("sellList", out list) || list.ValueKind != JsonValueKind.Array)
			{
				return Answer(ERR_VALIDATION);
			}
			List<Troop> troops = new List<Troop>();
			List<Guardian> guardians = new List<Guardian>();
			Dictionary<int, int> items = new Dictionary<int, int>();
			long gold = 0;
			foreach (JsonElement sold in list.EnumerateArray())
			{
				long no = sold.GetProperty("sellNo").GetInt64();
				if (type == 0)
				{
					Troop troop = account.Troops.Find(t => t.UIdx == no);
					if (troop == null || troops.Contains(troop))
					{
						return Answer(120102);
					}
					if (troop.IsProtect)
					{
						return Answer(120105);
					}
					if (InParty(account, troop))
					{
						return Answer(120108);
					}
					troops.Add(troop);
					gold += troop.Lvl * SELL_GOLD_PER_TROOPS_LEVEL;
					continue;
				}
				if (type == 1)
				{
					Guardian guardian = account.Guardians.Find(g => g.UIdx == no);
					if (guardian == null || guardians.Contains(guardian))
					{
						return Answer(120102);
					}
					if (guardian.IsProtect)
					{
						return Answer(120105);
					}
					guardians.Add(guardian);
					gold += GuardianPrice(guardian.No);
					continue;
				}
				int count = sold.GetProperty("sellCnt").GetInt32();
				JsonElement? item = Item(kind, (int)no);
				if (item == null || Held(account, kind, (int)no) == 0)
				{
					return Answer(120101);
				}
				items[(int)no] = (items.ContainsKey((int)no) ? items[(int)no] : 0) + count;
				if (count <= 0 || Held(account, kind, (int)no) < items[(int)no])
				{
					return Answer(120104);
				}
				gold += (long)Int(item.Value, "SellingPrice") * count;
			}
			account.Troops.RemoveAll(troops.Contains);
			account.Guardians.RemoveAll(guardians.Contains);
			foreach (KeyValuePair<int, int> item in items)
			{
				AddItem(account, kind, item.Key, -item.Value);
			}
			account.Gold += gold;
			return Answer(0, "gold", account.Gold);
		}

		// protectType 0 (uIdxType.TROOPS) or 1 (GUARDIAN): the troop's or guardian's lock is turned over
		private static Dictionary<string, object> Protect(Account account, Dictionary<string, JsonElement> p)
		{
			long type = Num(p, "protectType") ?? -1, uIdx = Num(p, "protectNo") ?? 0;
			Troop troop = type == 0 ? FindTroop(account, p, "protectNo") : null;
			Guardian guardian = type == 1 ? account.Guardians.Find(g => g.UIdx == uIdx) : null;
			if (troop == null && guardian == null)
			{
				return Answer(120102);
			}
			if (troop != null)
			{
				troop.IsProtect = !troop.IsProtect;
			}
			else
			{
				guardian.IsProtect = !guardian.IsProtect;
			}
			return Answer(0);
		}

		// partyList[{partyId, leaderUTroopsIdx, subUTroopsIdx1..4}] of the account's own troops, and the main party
		private static Dictionary<string, object> SetOffenseParty(Account account, Dictionary<string, JsonElement> p)
		{
			JsonElement list;
			if (!p.TryGetValue("partyList", out list) || list.ValueKind != JsonValueKind.Array)
			{
				return Answer(ERR_VALIDATION);
			}
			string[] keys = { "partyId", "leaderUTroopsIdx", "subUTroopsIdx1", "subUTroopsIdx2", "subUTroopsIdx3", "subUTroopsIdx4" };
			List<long[]> parties = list.EnumerateArray().Select(party => keys.Select(k => party.TryGetProperty(k, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0).ToArray()).ToList();
			if (parties.Any(party => party[0] <= 0 || party[0] > account.OffensePartyMax || party.Skip(1).Any(u => u != 0 && !account.Troops.Exists(t => t.UIdx == u))))
			{
				return Answer(130306);
			}
			account.OffenseParty = parties;
			account.MainPartyNo = (int)(Num(p, "mainPartyNo") ?? 0);
			return Answer(0);
		}

		// the materials (useUTroopsIdx1..5) are used up for the target's power-up: each raises it by its own level, up to the troop's
		// maximum; its gold is the target's level times COMBINE_GOLD_PER_LEVEL for each material
		private static Dictionary<string, object> SynthTroops(Account account, Dictionary<string, JsonElement> p)
		{
			Troop target = FindTroop(account, p, "targetUTroopsIdx");
			List<Troop> materials = Enumerable.Range(1, 5).Where(i => Num(p, "useUTroopsIdx" + i) != null).Select(i => FindTroop(account, p, "useUTroopsIdx" + i)).ToList();
			if (target == null || materials.Contains(null))
			{
				return Answer(130402);
			}
			int levelMax = Int(TroopInfo(target.No).Value, "m_paramInfo", "m_levelMax");
			long gold = (long)target.Lvl * COMBINE_GOLD_PER_LEVEL * materials.Count;
			int code = materials.Count == 0 ? 130404 : materials.Contains(target) || materials.Distinct().Count() < materials.Count ? 130403
				: materials.Any(m => InParty(account, m)) ? 130405 : target.Lvl >= levelMax ? 130406 : materials.Any(m => m.IsProtect) ? 130407
				: account.Gold < gold ? 130401 : 0;
			if (code != 0)
			{
				return Answer(code);
			}
			account.Gold -= gold;
			account.Troops.RemoveAll(materials.Contains);
			target.Lvl = Math.Min(levelMax, target.Lvl + materials.Sum(m => m.Lvl));
			// each material of the same special attack (its number, or one of the same kind) raises its level by one, up to its recast table's
			// length, as TroopsData.CanSkillLevelUp marks the row SPアップ
			JsonElement special = SpecialAttack(target.No);
			int no = Int(special, "m_no"), kind = Int(special, "m_specialType");
			target.SpAttackLvl = Math.Min(no != 0 ? special.GetProperty("m_recastComboCount").GetArrayLength() : 0, target.SpAttackLvl
				+ materials.Count(m => no != 0 && (no == Int(SpecialAttack(m.No), "m_no") || kind != 0 && kind == Int(SpecialAttack(m.No), "m_specialType"))));
			return Answer(0, "synthResult", 0, "troopsLvl", target.Lvl, "spAttackLvl", target.SpAttackLvl, "exp", 0, "expTotal", 0, "limitBreakCnt", 0, "limitBreakCntTotal", 0);
		}

		// the target at its maximum level becomes the troop whose level-1 form it is, at level 1, using that troop's evolution
		// materials and gold
		private static Dictionary<string, object> EvoTroops(Account account, Dictionary<string, JsonElement> p)
		{
			Troop target = FindTroop(account, p, "targetUTroopsIdx");
			if (target == null)
			{
				return Answer(130502);
			}
			JsonElement evolution = TroopsInfo.FirstOrDefault(t => Int(t, "m_paramInfo", "m_level1No") == target.No);
			if (evolution.ValueKind == JsonValueKind.Undefined)
			{
				return Answer(130505);
			}
			int[] materials = evolution.GetProperty("m_detailInfo").GetProperty("m_evolutionMateirals").EnumerateArray().Select(m => m.GetInt32()).ToArray();
			int gold = Int(evolution, "m_detailInfo", "m_evolutionGold");
			int code = target.Lvl < Int(TroopInfo(target.No).Value, "m_paramInfo", "m_levelMax") ? 130503
				: materials.GroupBy(m => m).Any(g => Held(account, "evolutionMaterial", g.Key) < g.Count()) ? 130504 : account.Gold < gold ? 130501 : 0;
			if (code != 0)
			{
				return Answer(code);
			}
			account.Gold -= gold;
			foreach (int material in materials)
			{
				AddItem(account, "evolutionMaterial", material, -1);
			}
			target.No = Int(evolution, "m_paramInfo", "m_no");
			target.Lvl = 1;
			return Answer(0, "troopsNo", target.No, "uTroopsIdx", target.UIdx, "troopsLvl", target.Lvl, "spAttackLvl", target.SpAttackLvl, "limitBreakCnt", 0, "isDefenseCostOver", 0);
		}

		// a held weapon is equipped for its RequireGoldEquip gold; the weapon the troop had is lost
		private static Dictionary<string, object> SetWeapon(Account account, Dictionary<string, JsonElement> p)
		{
			Troop troop = FindTroop(account, p, "uTroopsIdx");
			int no = (int)(Num(p, "weaponNo") ?? 0);
			JsonElement? weapon = Item("weapon", no);
			int code = troop == null ? 130702 : weapon == null ? 130703 : Held(account, "weapon", no) == 0 ? 130704
				: account.Gold < Int(weapon.Value, "RequireGoldEquip") ? 130701 : 0;
			if (code != 0)
			{
				return Answer(code);
			}
			account.Gold -= Int(weapon.Value, "RequireGoldEquip");
			AddItem(account, "weapon", no, -1);
			troop.WeaponNo = no;
			return Answer(0);
		}

		// the troop's weapon goes back to the store for its RequireJewelUnEquip jewels
		private static Dictionary<string, object> UnsetWeapon(Account account, Dictionary<string, JsonElement> p)
		{
			Troop troop = FindTroop(account, p, "uTroopsIdx");
			int jewel = troop == null || troop.WeaponNo == 0 ? 0 : Int(Item("weapon", troop.WeaponNo).Value, "RequireJewelUnEquip");
			int code = troop == null ? 130802 : troop.WeaponNo == 0 ? 130803 : account.Jewel < jewel ? 130801 : 0;
			if (code != 0)
			{
				return Answer(code);
			}
			account.Jewel -= jewel;
			AddItem(account, "weapon", troop.WeaponNo, 1);
			troop.WeaponNo = 0;
			return Answer(0);
		}

		// a base weapon whose recipe the barracks' level has (BarrackLevel) is made from its materials for its ProductGold
		private static Dictionary<string, object> GenWeapon(Account account, Dictionary<string, JsonElement> p)
		{
			int no = (int)(Num(p, "weaponNo") ?? 0);
			JsonElement? weapon = Item("weapon", no);
			if (weapon == null)
			{
				return Answer(130602);
			}
			int[] materials = weapon.Value.GetProperty("MaterialNos").EnumerateArray().Select(m => m.GetInt32()).Where(m => Item("weaponMaterial", m) != null).ToArray();
			int level = Int(weapon.Value, "BarrackLevel"), gold = Int(weapon.Value, "ProductGold");
			int code = level < 0 || level > account.Facilities["barracks"].Lvl || !new[] { 0, no }.Contains(Int(weapon.Value, "BaseWeaponNo")) ? 130604
				: materials.GroupBy(m => m).Any(g => Held(account, "weaponMaterial", g.Key) < g.Count()) ? 130603 : account.Gold < gold ? 130601 : 0;
			if (code != 0)
			{
				return Answer(code);
			}
			account.Gold -= gold;
			foreach (int material in materials)
			{
				AddItem(account, "weaponMaterial", material, -1);
			}
			AddItem(account, "weapon", no, 1);
			return Answer(0, "weaponNo", no, "successType", 0);
		}
	}
}
