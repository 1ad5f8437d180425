/// <summary>
/// ゲーム全体の設定値
/// </summary>
public class GameSetting
{
	public static readonly GameSetting Instance = new GameSetting();

	/// <summary>
	/// 一番上に出すパネルのdepth
	/// </summary>
	public int MaxDepth
	{
		get { return 1000; }
	}
}
