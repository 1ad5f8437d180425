using Xunit;

/// <summary>What the town's peddler sells and the jewel shop registers is the account's: the next start shows it.</summary>
public partial class StartTests
{
	// The peddler's goods, bought with the fairy's jewels, and the birth month registered at the jewel shop are kept: the next start
	// shows the goods and the jewels left, no peddler, and the jewel list without asking the birth month again
	[Fact]
	public void ThePeddlersSaleAndTheRegisteredBirthMonthAreKeptForTheNextStart()
	{
		NewTownAccount();
		string shown = InTown(Then(Visitors, "tap E_TM_Fairy01", "wait 2", "tap btn_alertCross", "wait 1", "tap E_TM_Peddler01", "wait 2", "tap m_buyButton", "wait 2",
			"tap okButton", "wait 3", "tap Shop", "wait 2", "tap _jewelButton", "wait 3", "tap _ok_BT", "wait 1", "tap year1", "tap month5", "tap _ok_BT", "wait 1",
			"tap _btRegist", "wait 3"));
		// The peddler's confirmation for three of its goods.
		Assert.Contains("炎の魂 [0066ff]3[-]個を購入しますか？", shown);
		// The registered birth month, shown after registration.
		Assert.Contains("2000年　5月生まれ", shown);
		NoFault(shown);

		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap BG_TM_Cstl_001_03", "wait 2", "tap Items", "wait 3",
			"tap TabButton3", "wait 2", "tap town", "wait 2", "tap Shop", "wait 2", "tap _jewelButton", "wait 3"));
		// After the restart, the peddler's goods are listed with their count of 3.
		Assert.Contains("  2,000\n  90\n", shown);   // the header's gold and jewels
		Assert.Contains("炎の魂\n  3\n", shown);
		// Neither the peddler's buy button nor the birth month prompt shows up on the next start.
		Assert.DoesNotContain("[m_buyButton]", shown);
		Assert.DoesNotContain("[_ok_BT]", shown);
		// The jewel list is the last screen, opened directly with no prompt first.
		Assert.Contains("聖霊石 50個＋おまけ5個", LastScreen(shown));
		NoFault(shown);
	}
}
