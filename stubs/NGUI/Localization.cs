// Stand-in for NGUI's Localization: text by key from the loaded dictionary; a key with no text stands for itself.
using System.Collections.Generic;

public static class Localization
{
	public static Dictionary<string, string> dictionary = new Dictionary<string, string>();

	public static string Get(string key)
	{
		string val;
		return key != null && dictionary.TryGetValue(key, out val) ? val : key;
	}
}
