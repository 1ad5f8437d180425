/// <summary>
/// 模擬戦のポーズ画面 (ボタンはSwipeBattleに繋がる)
/// </summary>
public class GUI_BattleB_PreviewPauseWindow : GUI_BattleB_BaseWindow
{
}
