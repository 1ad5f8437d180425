//! 端末(ネイティブプラグイン)の呼び出し
//! stand-in: エンジンが OS に渡す呼び出しの代わりで、端末がないので何もしない
public static class Native
{
	//! キャッシュを全て消す
	public static void CleanAllCache()
	{
	}

	//! 端末の通貨の種類 (CurrencySymbol.Symbols)。取得できないので -1
	public static int GetCurrencySymbol()
	{
		return -1;
	}

	//! 代理店接続のログアウト要求
	public static void AgencyConnectLogoutRequest()
	{
	}
}
