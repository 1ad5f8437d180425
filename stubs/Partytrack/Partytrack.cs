// Stand-in for the PartyTrack ad-tracking plug-in: no tracking service; it sends nothing.
public static class Partytrack
{
	public static void start(int id, string key) { }
	public static void sendPayment(string itemName, int itemNum, string currency, double price) { }
}
