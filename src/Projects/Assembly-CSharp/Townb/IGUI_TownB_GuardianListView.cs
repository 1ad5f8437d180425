/*
 * Disposable guardian list mode that supplies its sort types and fills view widgets from
 * viewIndex.
 */
using System;

/// <summary>
/// ガーディアン一覧の表示方法（一覧・防衛選択・売却選択）
/// </summary>
public interface IGUI_TownB_GuardianListView : IDisposable
{
	Share.SORT_GUARDIAN_TYPE[] sortTypes { get; }

	void updateUi(int viewIndex, Share.GuardianData[] dataArray, GUI_TownB_GuardianSimpleView[] viewArray);
}
