// Stand-in for NGUI's Localization: no language file is loaded here, so a key stands for itself.
public static class Localization
{
	public static string Get(string key)
	{
		return key;
	}
}
