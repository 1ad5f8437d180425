/*
 * Handles combining, evolving and equipping weapons on troops. Each *Async method hands the
 * request to a RexOnlineProc coroutine when online. Offline, it checks the request and applies it
 * on the spot against SharePlayerDB, ShareItemDB and ShareTroopsDB, and reports through the same
 * callback shape either way. The lazily built single instance also holds shared state: the chosen
 * combine materials, one flag set by EvolutionAsync and one flag read by CheckCostOver. Offline
 * evolution asks CheckCanEvolutionTroops first and only then calls ReplaceEvolvedTroops, which
 * spends materials and gold without checking.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Share;

/// <summary>
/// 武将の強化合成・進化合成と武具の装備の窓口.
/// オンライン時は RexOnlineProc の Troops_* を通し、オフライン時はその場で計算する.
/// </summary>
public class ShareCombine
{
	/// <summary>強化合成: 素材1体ごとに、強化する武将のレベル1あたりのゴールド</summary>
	public const int COMBINE_GOLD_PER_LEVEL = 100;

	private static ShareCombine m_Instance;

	public static ShareCombine Instance
	{
		get
		{
			// Built on first access. After RemoveInstance, the next access builds a fresh instance
			// with an empty material list and both flags false.
			if (m_Instance == null)
			{
				m_Instance = new ShareCombine();
			}
			return m_Instance;
		}
	}

	public static void RemoveInstance()
	{
		m_Instance = null;
	}

	/// <summary>強化合成の素材に選んだ武将</summary>
	public List<TroopsData> combinedTroopsLst = new List<TroopsData>();
	/// <summary>進化合成で武将が入れ替わり、一覧を作り直す必要がある</summary>
	public bool materialClass_isSee;
	/// <summary>防衛施設のコストオーバーで進化した武将がはずされた</summary>
	public bool defenseCostOverAlert;

	private ShareCombine()
	{
	}

	private static SharePlayerData player
	{
		// Read anew on each access, so every check and deduction works on the player data
		// SharePlayerDB returns at that moment.
		get { return SharePlayerDB.instance.GetPlayerData(); }
	}

	private static void Run(System.Collections.IEnumerator proc)
	{
		// ShareCombine is not a MonoBehaviour, so online coroutines are started on the
		// RexOnlineProc singleton component.
		SingletonMonoBehaviour<RexOnlineProc>.Instance.StartCoroutine(proc);
	}

	#region 強化合成
	/// <summary>素材1体あたりの強化合成の費用</summary>
	public int GetCombineRequireGold(TroopsData baseTroops)
	{
		// Cost per material is the base troop's level times 100, e.g. level 30 gives 3000; a null
		// base costs 0.
		return baseTroops == null ? 0 : baseTroops.Level * COMBINE_GOLD_PER_LEVEL;
	}

	/// <summary>選んだ素材の数と、強化合成に必要な金額</summary>
	public void GetCombineInfo(TroopsData baseTroops, out int sum, out int fee)
	{
		sum = combinedTroopsLst.Count;
		// The fee scales with the material count, e.g. four materials on a level 30 base cost 4 ×
		// 3000 = 12000; an empty list gives 0.
		fee = GetCombineRequireGold(baseTroops) * sum;
	}

	/// <summary>進化や装備でコストが最大を超えた編成(pos はその部隊の番号)</summary>
	public EDIT_TYPE CheckCostOver(out int pos)
	{
		pos = 0;
		// Flags are combined with |=, so the result can carry DEFENSE and PARTY together, or NONE
		// when neither applies.
		EDIT_TYPE type = defenseCostOverAlert ? EDIT_TYPE.DEFENSE : EDIT_TYPE.NONE;
		int maxCost = ShareFactoryDB.Instance.GetCastleData().SoldierProduction;
		// Only the first party whose cost exceeds the castle's SoldierProduction is reported. With
		// a limit of 50 and party costs 40, 60, 70, pos is the index of the 60 party; pos stays 0
		// when none exceeds.
		TroopsPartyInformation over = ShareTroopsDB.inst.GetParties().FirstOrDefault(p => maxCost < p.GetCost());
		if (over != null)
		{
			pos = over.PartyIndex;
			type |= EDIT_TYPE.PARTY;
		}
		return type;
	}
	#endregion

	#region 進化合成
	public EVOLUTION_TROOPS_STATE CheckCanEvolutionTroops(TroopsData troops)
	{
		TroopsInformation evolution = ShareTroopsDB.inst.GetEvolutionTroopsInfo(troops.No);
		if (evolution == null)
		{
			return EVOLUTION_TROOPS_STATE.NO_EVOLUTION;
		}
		// The checks run in a fixed order and only the first failing reason is returned, e.g. a
		// troop below max level reports LACK_LEVEL even if gold is also short.
		if (!troops.IsLevelMax)
		{
			return EVOLUTION_TROOPS_STATE.LACK_LEVEL;
		}
		ShareItemDB itemDB = ShareItemDB.Instance;
		// Required materials may repeat, so they are grouped by id and each group's size is
		// compared with the held count; a list of A, A, B with one A held gives LACK_MATERIAL.
		if (evolution.GetEvolutionMaterials().GroupBy(m => m.id).Any(g => itemDB.GetEvolutionMaterialStoreByNo(g.Key).holdCount < g.Count()))
		{
			return EVOLUTION_TROOPS_STATE.LACK_MATERIAL;
		}
		if (player.gold < evolution.DetailInfo.EvolutionGold)
		{
			return EVOLUTION_TROOPS_STATE.LACK_GOLD;
		}
		return EVOLUTION_TROOPS_STATE.OK;
	}

	/// <summary>武将を進化させる。結果は同じUIDの進化後の武将</summary>
	public void EvolutionAsync(TroopsData troops, TroopsInformation evolution, Action<TroopsData, SERVER_BARRACKS_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Troops_Evolution(troops, evolution, (result, barracksCode, serverCode) => {
				// The list-rebuild flag is raised only when both the barracks code and the server
				// code are OK.
				materialClass_isSee = barracksCode == SERVER_BARRACKS_CODE.OK && serverCode == SERVER_CODE.OK;
				onComp(result, barracksCode, serverCode);
			}));
			return;
		}
		// Offline failures come back with a null troop, the matching barracks code and
		// SERVER_CODE.OK.
		switch (CheckCanEvolutionTroops(troops))
		{
		case EVOLUTION_TROOPS_STATE.NO_EVOLUTION:
			onComp(null, SERVER_BARRACKS_CODE.EVOLUTION_NOT_EXIST_EVO_ID, SERVER_CODE.OK);
			return;
		case EVOLUTION_TROOPS_STATE.LACK_LEVEL:
			onComp(null, SERVER_BARRACKS_CODE.EVOLUTION_LACK_LEVEL, SERVER_CODE.OK);
			return;
		case EVOLUTION_TROOPS_STATE.LACK_MATERIAL:
			onComp(null, SERVER_BARRACKS_CODE.EVOLUTION_LACK_MATERIAL, SERVER_CODE.OK);
			return;
		case EVOLUTION_TROOPS_STATE.LACK_GOLD:
			onComp(null, SERVER_BARRACKS_CODE.EVOLUTION_LACK_GOLD, SERVER_CODE.OK);
			return;
		}
		TroopsData evolved = new TroopsData(evolution);
		ReplaceEvolvedTroops(troops, evolution, evolved);
		materialClass_isSee = true;
		onComp(evolved, SERVER_BARRACKS_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>素材とゴールドを使い、武将を同じUIDの進化後の武将 evolved に入れ替える</summary>
	public void ReplaceEvolvedTroops(TroopsData troops, TroopsInformation evolution, TroopsData evolved)
	{
		ShareItemDB itemDB = ShareItemDB.Instance;
		foreach (ItemMaterialParameterInformation material in evolution.GetEvolutionMaterials())
		{
			// Each listed material is removed once, so a material listed twice is removed twice,
			// matching the grouped count checked in CheckCanEvolutionTroops.
			itemDB.DecrementItemMaterialStore(material, 1);
		}
		// Gold is taken without a balance check, so callers must first pass
		// CheckCanEvolutionTroops, as EvolutionAsync does.
		player.SetGold(player.gold - evolution.DetailInfo.EvolutionGold);
		// Uid, lock state, acquisition date and equipped weapon carry over, so the evolved troop
		// keeps the old one's identity and weapon.
		evolved.Uid = troops.Uid;
		evolved.IsLocked = troops.IsLocked;
		evolved.AcquisitionDate = troops.AcquisitionDate;
		evolved.EquipWeapon(troops.TownWeaponParam);
		ShareTroopsDB db = ShareTroopsDB.inst;
		// A new array replaces the stored one, keeping the order and swapping only the entry with
		// the same Uid.
		db.dataSets = db.GetDataSet().Select(a => a.Uid == troops.Uid ? evolved : a).ToArray();
	}
	#endregion

	#region 装備
	/// <summary>武具を装備するのに必要なゴールド</summary>
	public int GetRequireGoldEquipWEapon(WeaponParameterInformation weapon)
	{
		// A null weapon, or an id with no parameter entry, costs 0.
		ItemData.WeaponParam param = weapon == null ? null : ItemData.GetWeaponParam(weapon.id);
		return param != null ? param.RequireGoldEquip : 0;
	}

	/// <summary>武具をはずすのに必要な聖霊石</summary>
	public int GetRequireJewelUnEquipWeapon(WeaponParameterInformation weapon)
	{
		ItemData.WeaponParam param = weapon == null ? null : ItemData.GetWeaponParam(weapon.id);
		return param != null ? param.RequireJewelUnEquip : 0;
	}

	/// <summary>武具を装備する。装備していた武具は上書きされてなくなる</summary>
	public void EquipWeaponAsync(TroopsData troops, WeaponParameterInformation weapon, Action<SERVER_BARRACKS_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			// Online, the server result goes straight to onComp and nothing local changes here.
			Run(RexOnlineProc.Troops_Equip(troops, weapon, onComp));
			return;
		}
		int gold = GetRequireGoldEquipWEapon(weapon);
		if (weapon == null)
		{
			onComp(SERVER_BARRACKS_CODE.SET_WEAPON_NO_EXIST_WEAPON_NO, SERVER_CODE.OK);
			return;
		}
		if (player.gold < gold)
		{
			onComp(SERVER_BARRACKS_CODE.SET_WEAPON_LACK_GOLD, SERVER_CODE.OK);
			return;
		}
		// On success the order is: pay gold, take one weapon out of storage, then equip it.
		player.SetGold(player.gold - gold);
		ShareItemDB.Instance.DecrementWeaponStore(weapon, 1);
		troops.EquipWeapon(weapon);
		onComp(SERVER_BARRACKS_CODE.OK, SERVER_CODE.OK);
	}

	/// <summary>武具をはずして倉庫に戻す</summary>
	public void UnEquipWeaponAsync(TroopsData troops, Action<SERVER_BARRACKS_CODE, SERVER_CODE> onComp)
	{
		if (RexOnlineProc.IsEnabled())
		{
			Run(RexOnlineProc.Troops_UnEquip(troops, onComp));
			return;
		}
		WeaponParameterInformation weapon = troops.TownWeaponParam;
		if (weapon == null)
		{
			onComp(SERVER_BARRACKS_CODE.UN_EQUIPMENT_NOT_EQUIPMENT, SERVER_CODE.OK);
			return;
		}
		// Unequipping costs jewels, not gold. The removed weapon goes back to storage as a count
		// of one.
		int jewel = GetRequireJewelUnEquipWeapon(weapon);
		if (player.IsLackJewel(jewel))
		{
			onComp(SERVER_BARRACKS_CODE.UN_EQUIPMENT_LACK_JEWEL, SERVER_CODE.OK);
			return;
		}
		player.SetJewel(player.jewel - jewel);
		ShareItemDB.Instance.IncrementWeaponStore(weapon, 1);
		// The null is cast so the call binds to the WeaponParameterInformation parameter type,
		// which empties the slot.
		troops.EquipWeapon((WeaponParameterInformation)null);
		onComp(SERVER_BARRACKS_CODE.OK, SERVER_CODE.OK);
	}
	#endregion
}
