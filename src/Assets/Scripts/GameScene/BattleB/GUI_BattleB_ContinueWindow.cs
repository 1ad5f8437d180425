/// <summary>
/// コンティニュー確認画面 (ボタンはSwipeBattleに繋がる)
/// </summary>
public class GUI_BattleB_ContinueWindow : GUI_BattleB_BaseWindow
{
}
