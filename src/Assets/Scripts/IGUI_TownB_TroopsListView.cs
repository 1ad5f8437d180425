using System;
using Share;

/// <summary>
/// 町内B 部隊一覧の表示モードごとのリスト処理.
/// </summary>
public interface IGUI_TownB_TroopsListView : IDisposable {

	/// <summary>
	/// ソート種類.
	/// </summary>
	SORT_TROOPS_TYPE[] sortTypes { get; }

	/// <summary>
	/// リスト更新用コールバック関数.
	/// </summary>
	void updateUi( int listIndex , TroopsData[] troopsInfo , GUI_TownB_UnitSimpleView[] guiBoxes );

	/// <summary>
	/// 部隊の編成後にそぐわない場合を弾く.
	/// </summary>
	bool checkSelectTroops( GUI_TownB_UnitSimpleView box , out string brokenImageStr , out string messageText );
}
