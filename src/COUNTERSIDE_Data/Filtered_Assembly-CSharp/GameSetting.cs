/// <summary>
/// ゲーム全体の設定値
/// </summary>
public class GameSetting
{
	private static GameSetting _instance;

	private GameSetting()
	{
	}

	public static GameSetting Instance
	{
		get {
			if (_instance == null)
			{
				_instance = new GameSetting();
			}
			return _instance;
		}
	}

	/// <summary>
	/// 一番上に出すパネルのdepth
	/// </summary>
	public int MaxDepth
	{
		get { return 1000; }
	}
}
