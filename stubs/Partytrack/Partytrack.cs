// Stand-in for the PartyTrack ad-tracking plug-in: no tracking service; it keeps the app it was started with and the payments it was told of.
using System.Collections.Generic;

public static class Partytrack
{
	public static int appId;
	public static string appKey;
	public static readonly List<string> payments = new List<string>();

	public static void start(int id, string key) { appId = id; appKey = key; }
	public static void sendPayment(string itemName, int itemNum, string currency, double price) { payments.Add(itemName + "," + itemNum + "," + currency + "," + price); }
}
