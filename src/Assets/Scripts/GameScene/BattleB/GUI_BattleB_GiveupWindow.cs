/// <summary>
/// ギブアップ確認画面 (ボタンはSwipeBattleに繋がる)
/// </summary>
public class GUI_BattleB_GiveupWindow : GUI_BattleB_BaseWindow
{
}
