/*
 * Handles picking up to 10 troops to sell. Each picked troop shows its 1-based position in
 * sellTroopsList, and troops in use or locked are blocked. The constructor fills _equipTroopsUid
 * from every party and every non-guardian castle wall. selectTroops adds or removes a troop and
 * then repaints the affected rows through the private updateUi. cursorViewList maps list positions
 * to the row views that show their numbers, so later rows can be renumbered after a removal.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using evrovel.unity.linq;

public class GUI_TownB_SelectSellTroopsListView : GUI_TownB_TroopsListView
{
	private List<Share.TroopsData> sellTroopsList;

	/// <summary>
	/// Indexed like sellTroopsList; its 10 entries match the cap in selectTroops.
	/// </summary>
	private GUI_TownB_UnitSimpleView[] cursorViewList;

	public GUI_TownB_SelectSellTroopsListView(List<Share.TroopsData> sellList)
		: base(GUIEnum.UnitSimpleViewType.withWeapon)
	{
		sellTroopsList = sellList;
		cursorViewList = new GUI_TownB_UnitSimpleView[10];
		Share.TroopsPartyInformation[] parties = ShareTroopsDB.inst.GetParties();
		// Uid 0 stands for an empty slot and is dropped, so it never marks a row as in use.
		IEnumerable<int> enumerable = parties.SelectMany((Share.TroopsPartyInformation party) => party.GetTroopsUids())
			.Distinct()
			.Where((int uid) => uid != 0);
		Share.DefenseInformation defenseInfo = ShareDefenseDB.ins.GetDefenseInfo();
		IEnumerable<int> enumerable2 = defenseInfo.Where((Share.CastleWallInformation wall) => wall != null && !wall.isGuardian)
			.SelectMany((Share.CastleWallInformation wall) => wall.GetTroopsUids())
			.Distinct()
			.Where((int uid) => uid != 0);
		_equipTroopsUid = enumerable.Concat(enumerable2).Distinct().ToArray();
	}

	public override void updateUi(int limit, Share.TroopsData[] newTroopsList, GUI_TownB_UnitSimpleView[] view)
	{
		base.updateUi(limit, newTroopsList, view);
		updateUi(newTroopsList, view);
	}

	/// <summary>
	/// Returns true only when the troop was removed; adding it, or ignoring it because the list is
	/// full, returns false.
	/// </summary>
	public bool selectTroops(Share.TroopsData troopsData, GUI_TownB_UnitSimpleView uv)
	{
		int num = sellTroopsList.IndexOf(troopsData);
		if (num < 0)
		{
			if (sellTroopsList.Count < 10)
			{
				sellTroopsList.Add(troopsData);
				updateUi(new Share.TroopsData[1] { troopsData }, new GUI_TownB_UnitSimpleView[1] { uv });
			}
		}
		else
		{
			uv.lvg = 0;
			sellTroopsList.RemoveAt(num);
			updateUi(new Share.TroopsData[1] { troopsData }, new GUI_TownB_UnitSimpleView[1] { uv });
			// Removal shifts later entries down by one, so their rows are repainted. Example:
			// removing index 1 from [A, B, C] moves C to index 1, and its label changes from 3 to
			// 2.
			for (int i = num; i < sellTroopsList.Count; i++)
			{
				Share.TroopsData data = sellTroopsList[i];
				GUI_TownB_UnitSimpleView gUI_TownB_UnitSimpleView = cursorViewList.FirstOrDefault((GUI_TownB_UnitSimpleView v) => v != null && v.data != null && v.data == data);
				if (data != null && gUI_TownB_UnitSimpleView != null)
				{
					updateUi(new Share.TroopsData[1] { data }, new GUI_TownB_UnitSimpleView[1] { gUI_TownB_UnitSimpleView });
				}
			}
			return true;
		}
		return false;
	}

	private void updateUi(Share.TroopsData[] newTroopsList, GUI_TownB_UnitSimpleView[] view)
	{
		int num = Mathf.Min(newTroopsList.Length, view.Length);
		for (int i = 0; i < num; i++)
		{
			GUI_TownB_UnitSimpleView gUI_TownB_UnitSimpleView = view[i];
			Share.TroopsData troopsData = newTroopsList[i];
			int num2 = sellTroopsList.IndexOf(troopsData);
			// A troop already in the sell list shows its number and is checked before the in-use
			// and locked states.
			if (0 <= num2)
			{
				gUI_TownB_UnitSimpleView.showInfoLabelWithFrame((num2 + 1).ToString(), 46);
				gUI_TownB_UnitSimpleView.lvg = 1;
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NONE;
				cursorViewList[num2] = gUI_TownB_UnitSimpleView;
				continue;
			}
			int num3 = cursorViewList.kgIndexOf((GUI_TownB_UnitSimpleView v) => v == gUI_TownB_UnitSimpleView);
			if (0 <= num3)
			{
				gUI_TownB_UnitSimpleView.lvg = 0;
				gUI_TownB_UnitSimpleView.hideInfoLabel();
				cursorViewList[num3] = null;
			}
			// Every row not in the list is reset first, so a row recycled from a blocked troop
			// keeps no stale error.
			gUI_TownB_UnitSimpleView.hideInfoLabel();
			gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NONE;
			gUI_TownB_UnitSimpleView.lvg = 0;
			// The in-use check comes before the lock check, so a troop that is both gets USED.
			if (_equipTroopsUid.Any((int uid) => uid == troopsData.Uid))
			{
				gUI_TownB_UnitSimpleView.lvg = 1;
				gUI_TownB_UnitSimpleView.showInfoLabelWithFrame("使用中", Color.red, 92);
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.USED;
			}
			else if (troopsData.IsLocked)
			{
				gUI_TownB_UnitSimpleView.lvg = 1;
				gUI_TownB_UnitSimpleView.showInfoLabel("保護");
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.LOCKED;
			}
		}
	}
}
