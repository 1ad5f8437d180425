/// <summary>
/// 画面をまたいで使う会社の情報.
/// </summary>
public static class ShareEntity
{
	/// <summary>最後に開いた会社ホームページのURL</summary>
	public static string corpHomePageUrl;
}
