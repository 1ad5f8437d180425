/// <summary>
/// 強制終了確認画面 (ボタンはSwipeBattleに繋がる)
/// </summary>
public class GUI_BattleB_EscapeWindow : GUI_BattleB_BaseWindow
{
}
