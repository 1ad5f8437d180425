/*
 * Marks which troops in a list are already in a party being edited, and which cannot be picked
 * without going over the castle's cost limit. The constructor takes the party's current troop uids
 * and the cost figures from the party info and the castle data. Each updateUi pass flags every
 * visible row with a slot label or a select error. checkSelectTroops later turns that flag into a
 * yes/no answer with a title and message. selectedUnitView remembers which row view currently
 * shows each slot's label, so recycled views can be cleared and Dispose can reset them.
 */
using UnityEngine;
using System.Linq;
using evrovel.unity.linq;

public class GUI_TownB_SelectPartyTroopsListView : GUI_TownB_TroopsListView
{
	private GUI_TownB_TroopsList.SelectPartyInfo selectPartyInfo;

	/// <summary>
	/// Uids of the party's troops, indexed by slot; slot 0 is the leader slot.
	/// </summary>
	private int[] selectedTroopsUids;

	/// <summary>
	/// Parallel to selectedTroopsUids: the row view now showing that slot's label, or null.
	/// </summary>
	private GUI_TownB_UnitSimpleView[] selectedUnitView;

	/// <summary>
	/// True when the slot being edited is empty, so the leader row is given NO_LEADER.
	/// </summary>
	private bool noLeader;

	private int maxCost;

	private int slotCost;

	public int MaxCost
	{
		get
		{
			return maxCost;
		}
		private set
		{
			maxCost = value;
		}
	}

	public int SlotCost
	{
		get
		{
			return slotCost;
		}
		private set
		{
			slotCost = value;
		}
	}

	public GUI_TownB_SelectPartyTroopsListView(GUI_TownB_TroopsList.SelectPartyInfo info)
		: base(GUIEnum.UnitSimpleViewType.party)
	{
		sortTypes = new Share.SORT_TROOPS_TYPE[10]
		{
			Share.SORT_TROOPS_TYPE.RARITY,
			Share.SORT_TROOPS_TYPE.ELEMENT,
			Share.SORT_TROOPS_TYPE.UNIT,
			Share.SORT_TROOPS_TYPE.LEVEL,
			Share.SORT_TROOPS_TYPE.COST,
			Share.SORT_TROOPS_TYPE.ATTACK,
			Share.SORT_TROOPS_TYPE.SORTIE_GAUGE,
			Share.SORT_TROOPS_TYPE.OFFENSE_SKILL,
			Share.SORT_TROOPS_TYPE.AVAILABILITY,
			Share.SORT_TROOPS_TYPE.TROOPS_TYPE
		};
		selectPartyInfo = info;
		// Both arrays keep this fixed length for the life of the view, since slot indexes come
		// from this array.
		selectedTroopsUids = info.pInfo_.GetTroopsUids();
		selectedUnitView = new GUI_TownB_UnitSimpleView[selectedTroopsUids.Length];
		Share.CastleData castleData = ShareFactoryDB.Instance.GetCastleData();
		MaxCost = castleData.SoldierProduction;
		SlotCost = info.pInfo_.GetCost(info.pos_);
		noLeader = info.pInfo_.GetTroopsUid(info.pos_) == 0;
	}

	public override void Dispose()
	{
		GUI_TownB_UnitSimpleView[] array = selectedUnitView;
		foreach (GUI_TownB_UnitSimpleView gUI_TownB_UnitSimpleView in array)
		{
			if (gUI_TownB_UnitSimpleView != null)
			{
				gUI_TownB_UnitSimpleView.hideInfoLabel();
				gUI_TownB_UnitSimpleView.lvg = 0;
			}
		}
		base.Dispose();
	}

	public override void updateUi(int limit, Share.TroopsData[] newTroopsList, GUI_TownB_UnitSimpleView[] view)
	{
		base.updateUi(limit, newTroopsList, view);
		// Only pairs present in both arrays are updated; extra entries on either side are ignored.
		int val = newTroopsList.Length;
		int val2 = view.Length;
		int num = System.Math.Min(val, val2);
		for (int i = 0; i < num; i++)
		{
			GUI_TownB_UnitSimpleView gUI_TownB_UnitSimpleView = view[i];
			Share.TroopsData troopsData = newTroopsList[i];
			// The result is treated as not found when negative; otherwise it is the party slot
			// holding this troop.
			int num2 = selectedTroopsUids.kgIndexOf((int uid) => uid == troopsData.Uid);
			if (0 <= num2)
			{
				// The label text comes from infoText, so the edited slot, the leader and the sub
				// slots read differently.
				gUI_TownB_UnitSimpleView.showInfoLabelWithFrame(infoText(num2), Color.red, 120);
				gUI_TownB_UnitSimpleView.lvg = 1;
				selectedUnitView[num2] = gUI_TownB_UnitSimpleView;
				if (num2 == 0 && noLeader)
				{
					gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NO_LEADER;
				}
				else
				{
					gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NONE;
				}
				continue;
			}
			// A view that no longer shows a party troop may still be recorded for a slot from an
			// earlier pass, so its label is cleared and the record dropped.
			int num3 = selectedUnitView.kgIndexOf((GUI_TownB_UnitSimpleView v) => v == gUI_TownB_UnitSimpleView);
			if (0 <= num3)
			{
				gUI_TownB_UnitSimpleView.lvg = 0;
				selectedUnitView[num3] = null;
				gUI_TownB_UnitSimpleView.hideInfoLabel();
			}
			// Example: MaxCost 100, SlotCost 80 and LeaderPoint 25 give 100 - 80 - 25 = -5, so the
			// row is marked COST_OVER.
			if (MaxCost - SlotCost - troopsData.TroopsParam.LeaderPoint < 0)
			{
				gUI_TownB_UnitSimpleView.lvg = 1;
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.COST_OVER;
				gUI_TownB_UnitSimpleView.showInfoLabel("コスト\nオーバー");
			}
			else
			{
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NONE;
				gUI_TownB_UnitSimpleView.lvg = 0;
				gUI_TownB_UnitSimpleView.hideInfoLabel();
			}
		}
	}

	/// <summary>
	/// Only NONE allows the pick; each other listed error fills title and desc and returns false,
	/// and any unlisted error returns false with both strings empty.
	/// </summary>
	public override bool checkSelectTroops(GUI_TownB_UnitSimpleView uv, out string title, out string desc)
	{
		title = string.Empty;
		desc = string.Empty;
		switch (uv.selectError)
		{
		case Share.SELECT_ERROR.NONE:
			return true;
		case Share.SELECT_ERROR.COST_OVER:
			title = "コストオーバーです";
			desc = "上限コストをオーバーするため\nこの武将を入れることはできません。";
			break;
		case Share.SELECT_ERROR.NO_LEADER:
			title = "リーダーをはずせません";
			desc = "リーダー武将をはずすことはできません。";
			break;
		case Share.SELECT_ERROR.SAME_TROOPS:
			title = "編成済みの武将です";
			desc = "同じ武将を2体以上入れることはできません。";
			break;
		}
		return false;
	}

	public string infoText(int slotNumber)
	{
		// This test runs first, so the edited slot gets its own label even when it is slot 0.
		if (selectPartyInfo.pos_ == slotNumber)
		{
			return "選択中";
		}
		if (slotNumber == 0)
		{
			return "リーダー";
		}
		// Example: slot 2 gives the prefix followed by "2".
		return "サブ" + slotNumber;
	}
}
