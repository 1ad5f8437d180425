/*
 * Contract for one source of the item list. A source loads and unloads its data, fills a ring
 * scroll view for a tab, and refreshes the widgets for one index of a tab.
 */
using System;
using UnityEngine;

/// <summary>
/// アイテム一覧(GUI_TownB_ItemList)に表示するリストの中身
/// </summary>
public interface IGUI_TownB_ItemListView
{
	/// <summary>タブの名前と件数</summary>
	evrovel.Pair<string, int>[] tagData { get; }

	/// <summary>1項目の幅</summary>
	float collisionSize { get; }

	/// <summary>1項目の高さ</summary>
	float cellHeight { get; }

	/// <summary>今表示しているタブのデータ</summary>
	object[] currentParams { get; }

	void loadFromDB();

	void unload();

	void showList(int tag, kgRingScrollView ringScrollView);

	void updateUi(int tag, int index, GUI_TownB_ItemSimpleView[] widgets);
}
