using Xunit;

/// <summary>The versus battle's tactics, bought with jewels before the first sortie; two accounts set up beside the game.</summary>
public partial class StartTests
{
	// the versus battle against Bob's lines, Alice holding 95 jewels
	static string[] ToTheVersusBattle => Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 20");

	// Job 30 (tactics): the tactics buttons show the jewels the match names; all of them, confirmed, take 30 of the 95 jewels, play their
	// cut-in and leave only the scout to buy
	[Fact]
	public void TheVersusBattlesTacticsAreBoughtWithJewels()
	{
		SetUpDefenderAndAttacker();
		string shown = InTown(Then(ToTheVersusBattle, "tap m_buttonTacticsAll", "wait 2", "tap m_buttonYes", "wait 5"));
		Assert.Contains("[0066FF]聖霊石30個[-]で全ての軍略を発動しますか？", shown);
		Assert.Contains("聖霊石を[0066FF]95[-]個所持しています。", shown);
		Assert.Contains("自軍強化 / SPチャージ", shown);
		// 95 jewels less the 30 taken leaves 65.
		Assert.Contains("SwipeBattle\n  65\n  ×30\n  ×10\n  ×10\n  ×10\n", LastScreen(shown));
		Assert.Contains("[m_buttonTacticsScout]", LastScreen(shown));
		Assert.DoesNotContain("[m_buttonTacticsPowerUp]", LastScreen(shown));
		NoFault(shown);
	}

	// The scout, bought, shows the opponent's lines (the first, then each picked on its map: the second, the first, the last, the first
	// again) until its end, back to the battle's start
	[Fact]
	public void TheScoutShowsTheOpponentsLinesUntilItsEnd()
	{
		SetUpDefenderAndAttacker();
		string shown = InTown(Then(ToTheVersusBattle, "tap m_buttonTacticsScout", "wait 2", "tap m_buttonYes", "wait 5", "tap scoutSecondLine", "wait 2", "tap scoutFirstLine", "wait 2",
			"tap scoutLastLine", "wait 2", "tap scoutFirstLine", "wait 2", "tap scoutCompleteButton", "wait 3"));
		// Split yields one more piece than there are matches, so 3 means the first line's troops
		// were shown three times.
		Assert.Equal(3, shown.Split("[scoutCompleteButton]\n  Lv.1\n  Lv.1\n").Length - 1);   // the first line's two troops, each time after the one of another line
		// 85 left from 95 means the scout took 10 jewels.
		Assert.Contains("SwipeBattle\n  85\n", LastScreen(shown));
		Assert.Contains("[m_goNextSearchButton]", LastScreen(shown));
		NoFault(shown);
	}

	// Three battles (a next search after each) buy all the tactics, down to 5 jewels: the fourth's power-up is refused with the game's text
	// and only an OK
	[Fact]
	public void ATacticWithTooFewJewelsIsRefused()
	{
		SetUpDefenderAndAttacker();
		string[] allThenNext = { "tap m_buttonTacticsAll", "wait 2", "tap m_buttonYes", "wait 5", "tap m_goNextSearchButton", "wait 1", "tap searchAccept", "wait 20" };
		// Three rounds of all the tactics at 30 each leave 95 - 90 = 5 jewels.
		string shown = InTown(Then(Then(Then(Then(ToTheVersusBattle, allThenNext), allThenNext), allThenNext), "tap m_buttonTacticsPowerUp", "wait 2"));
		Assert.Contains("聖霊石を[0066FF]5[-]個所持しています。", LastScreen(shown));
		Assert.Contains("聖霊石が足りません。", LastScreen(shown));
		Assert.Contains("[m_buttonOk]", LastScreen(shown));
		// A refusal offers only OK, with no confirm.
		Assert.DoesNotContain("[m_buttonYes]", LastScreen(shown));
		NoFault(shown);
	}
}
