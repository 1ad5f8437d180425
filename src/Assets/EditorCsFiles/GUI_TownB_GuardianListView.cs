/*
 * Fills a page of guardian cells from a data array and carries the default sort order list.
 * Subclasses call updateUi first and then override label and lock state for their own selection
 * screens.
 */
using System;
using UnityEngine;


public class GUI_TownB_GuardianListView : IDisposable, IGUI_TownB_GuardianListView
{
	Share.SORT_GUARDIAN_TYPE[] _sortTypes;
	public GUI_TownB_GuardianListView()
	{
		// Six sort types are offered, in this order.
		sortTypes = new[]{
			Share.SORT_GUARDIAN_TYPE.ELEMENT,
			Share.SORT_GUARDIAN_TYPE.TYPE,
			Share.SORT_GUARDIAN_TYPE.HP,
			Share.SORT_GUARDIAN_TYPE.ATTACK,
			Share.SORT_GUARDIAN_TYPE.SPEED,
			Share.SORT_GUARDIAN_TYPE.AVAILABILITY,
		};
	}

	public Share.SORT_GUARDIAN_TYPE[] sortTypes { get { return _sortTypes; } private set { _sortTypes = value; } }


	public virtual void updateUi(int viewIndex, Share.GuardianData[] dataArray, GUI_TownB_GuardianSimpleView[] viewArray)
	{
		// Only the shorter of the two arrays is walked. For example, 3 data items and 8 views fill
		// 3 views and leave the other 5 untouched.
		int count = Mathf.Min(dataArray.Length, viewArray.Length);
		for(int i = 0; i < count; i++) {
			GUI_TownB_GuardianSimpleView view = viewArray[i];
			Share.GuardianData data = dataArray[i];
			view.setDataFromGuardianData(data);
			view.isNew = ShareFlagDB.instance.IsNewGuardianData(data.UniqNo);
			// The exact runtime type is compared, so only the sell list skips copying the
			// guardian's lock state.
			if(GetType() != typeof(GUI_TownB_SelectSellGuardianListView)) {
				//売却は例外
				view.isLocked = data.IsLocked;
			}

		}

	}

	public virtual void Dispose()
	{
		
	}
}
