/// <summary>
/// 対戦から撤退する確認画面 (次の対戦相手を探す確認画面と同じ作り)
/// </summary>
public class GUI_BattleB_EscapePvPWindow : GUI_BattleB_NextSearchWindow
{
}
