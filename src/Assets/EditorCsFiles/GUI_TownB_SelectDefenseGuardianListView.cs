/*
 * Defense-selection list that marks the guardian currently in use by the defense squad, captured
 * once in the constructor.
 */
using UnityEngine;

//防衛隊に選択できる物
public class GUI_TownB_SelectDefenseGuardianListView : GUI_TownB_GuardianListView
{
	private int uid;
	public GUI_TownB_SelectDefenseGuardianListView (GUI_TownB_GuardianList.SelectDefenseInfo info)
	{
		uid = info.selectingUid();
	}

	public override void updateUi(int index, Share.GuardianData[] dataArray, GUI_TownB_GuardianSimpleView[] viewArray)
	{
		base.updateUi(index,dataArray,viewArray);
		int count = Mathf.Min(dataArray.Length, viewArray.Length);
		for(int i = 0; i < count; i++) {
			GUI_TownB_GuardianSimpleView view = viewArray[i];
			Share.GuardianData data = dataArray[i];

			// This replaces the lock state from the base class. Only the in-use guardian is
			// locked, with a red "使用中" label (width argument 120), and every other cell is
			// unlocked with its label hidden.
			if(uid == data.UniqNo){
				view.showInfoLabelWithFrame("使用中", Color.red, 120 );
				view.isLocked=true;
			}else{
				view.isLocked=false;
				view.hideInfoLabel();
			}
		}
	}
}
