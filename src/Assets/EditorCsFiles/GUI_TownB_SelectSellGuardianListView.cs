/*
 * Tracks up to four guardians chosen for sale and numbers their cells by selection order.
 * Guardians that are in use on defense or protected get labels and a select error. _selectedViews
 * maps a selection slot to its visible cell so that renumbering can reach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using evrovel.unity.linq;

//売却したい守護獣選択
public class GUI_TownB_SelectSellGuardianListView : GUI_TownB_GuardianListView
{
	public List<Share.GuardianData> selectedGuardians;
	//保護か使用中かを表示するために色々保持する　画面外に出たときは消えてOK
	GUI_TownB_GuardianSimpleView[] _selectedViews;
	int _usedUid;

	public GUI_TownB_SelectSellGuardianListView(List<Share.GuardianData> guardianArray)
	{
		// The caller's list is stored as the same reference, so selections change the caller's
		// list too.
		selectedGuardians = guardianArray;
		_selectedViews = new GUI_TownB_GuardianSimpleView[4];
		var info = ShareDefenseDB.ins.GetDefenseInfo();
		// The defense guardian's uid is read once, when the list is built.
		_usedUid = info.GetGuardianUid();
	}

	public override void updateUi(int index, Share.GuardianData[] dataArray, GUI_TownB_GuardianSimpleView[] viewArray)
	{
		base.updateUi(index,dataArray,viewArray);
		updateUi(dataArray, viewArray);
	}

	public void selectGuardian(Share.GuardianData data, GUI_TownB_GuardianSimpleView view)
	{
		int index = selectedGuardians.IndexOf(data);
		// An unselected guardian is added only while fewer than four are chosen. A fifth pick is
		// ignored.
		if(index<0) {
			if(selectedGuardians.Count < 4) {
				selectedGuardians.Add(data);
				updateUi(new[] {data}, new[]{view});
			}
			return;
		} else {
			view.isLocked = true;
			selectedGuardians.RemoveAt(index);
			updateUi(new[] {data}, new[]{view});
			// Later entries shift down one place and need renumbering. For example, removing A
			// from [A,B,C] relabels B to 1 and C to 2. Only cells still held in _selectedViews are
			// redrawn.
			for(int i=index; i < selectedGuardians.Count; i++) {
				var current = selectedGuardians[i];
				var view2 = _selectedViews.FirstOrDefault(r => r != null && r.data == current);
				if(current != null && view2!=null) {
					updateUi(new[]{current}, new[]{view2});
				}
			}
		}
	}

	void updateUi(Share.GuardianData[] datas, GUI_TownB_GuardianSimpleView[] views)
	{
		int count = Mathf.Min(datas.Length, views.Length);
		for(int i = 0; i < count; i++) {
			GUI_TownB_GuardianSimpleView view = views[i];
			Share.GuardianData data = datas[i];
			int v_index = selectedGuardians.IndexOf(data);
			if(0 <= v_index) {
				// The label is the 1-based selection position, and the cell is recorded in that
				// slot.
				view.showInfoLabelWithFrame((v_index + 1).ToString(), 46);
				view.isLocked = true;
				view.selectError = Share.SELECT_ERROR.NONE;
				_selectedViews[v_index] = view;
			} else {
				// An unselected cell gives up any slot it held.
				int s_index = _selectedViews.kgIndexOf(v => v == view);
				if(0 <= s_index) {
					_selectedViews[s_index] = null;
				}
				view.hideInfoLabel();
				view.selectError = Share.SELECT_ERROR.NONE;
				view.isLocked = false;
				// The in-use check comes first, so a guardian that is both in use and protected
				// shows USED.
				if(_usedUid==data.UniqNo) {
					view.isLocked = true;
					view.showInfoLabelWithFrame("使用中", Color.red, 92);
					view.selectError = Share.SELECT_ERROR.USED;
				} else if( data.IsLocked ) {
					view.isLocked = true;
					view.showInfoLabel("保護" );
					view.selectError = Share.SELECT_ERROR.LOCKED;
				}
			}
		}
	}
    
}
