/*
 * Marks troops that cannot be chosen as power-up sources. The constructor records, once, the uids
 * of troops whose CanPowerUp is false. updateUi then blocks those rows with LIMIT_POWER_UP and a
 * label. Troops in _equipTroopsUid get an in-use label but stay selectable, and checkSelectTroops
 * accepts only rows whose error is NONE.
 */
using UnityEngine;
using System.Linq;

public class GUI_TownB_SelectPowerUpSrcListView : GUI_TownB_TroopsListView
{
	private int[] limitTroopsUids;

	public GUI_TownB_SelectPowerUpSrcListView(Share.TroopsData[] troopsList)
		: base(GUIEnum.UnitSimpleViewType.normal)
	{
		limitTroopsUids = troopsList.Where(t => !t.CanPowerUp()).Select(t => t.Uid).ToArray();
	}

	public override void updateUi(int limit, Share.TroopsData[] newTroopsList, GUI_TownB_UnitSimpleView[] view)
	{
		base.updateUi(limit, newTroopsList, view);
		int num = Mathf.Min(newTroopsList.Length, view.Length);
		for (int i = 0; i < num; i++)
		{
			GUI_TownB_UnitSimpleView gUI_TownB_UnitSimpleView = view[i];
			Share.TroopsData troopsData = newTroopsList[i];
			// The power-up limit is checked before the in-use state, so a troop that is both shows
			// only the limit label.
			if (limitTroopsUids.Any((int uid) => uid == troopsData.Uid))
			{
				gUI_TownB_UnitSimpleView.lvg = 1;
				gUI_TownB_UnitSimpleView.showInfoLabel("強化限界");
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.LIMIT_POWER_UP;
			}
			else if (_equipTroopsUid.Any((int uid) => uid == troopsData.Uid))
			{
				gUI_TownB_UnitSimpleView.lvg = 0;
				gUI_TownB_UnitSimpleView.showInfoLabelWithFrame("使用中", Color.red, 92);
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NONE;
			}
			else
			{
				gUI_TownB_UnitSimpleView.lvg = 0;
				gUI_TownB_UnitSimpleView.hideInfoLabel();
				gUI_TownB_UnitSimpleView.selectError = Share.SELECT_ERROR.NONE;
			}
		}
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override bool checkSelectTroops(GUI_TownB_UnitSimpleView uv, out string title, out string desc)
	{
		// The strings stay empty even on refusal; no message is given here.
		title = string.Empty;
		desc = string.Empty;
		if (uv.selectError == Share.SELECT_ERROR.NONE)
		{
			return true;
		}
		return false;
	}
}
