/// <summary>
/// バトル画面のレイアウト値 (GUI_BattleB_Properties が起動時に設定する)
/// </summary>
public static class GameScene
{
	/// <summary>
	/// 出撃ゲージの幅(ピクセル)
	/// </summary>
	public static int sortieGaugeWidth;
}
