using System.IO;
using Xunit;

/// <summary>A new account's story from New game: the prologue's pages, the tutorial battle, the town's tutorial to the town.</summary>
public partial class StartTests
{
	// New game as far as the prologue's first page
	static readonly string[] ToThePrologue = Then(FirstTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 10", "tap m_buttonClose", "wait 20", "until ようこそ、新しい王様。");

	// Job 5: the prologue's pages show one by one, a tap on the background turning each, and then the tutorial battle's scene loads
	[Fact]
	public void TheProloguesPagesAdvanceByTapsThenTheTutorialBattleLoads()
	{
		string shown = Play(Then(ToThePrologue, "wait 3", "tap background", "wait 3", "tap background", "wait 3", "tap background", "wait 5"));
		int first = shown.IndexOf("ようこそ、新しい王様。"), second = shown.IndexOf("どうか兵を率いて\n  国を守ってください！"), stage = shown.IndexOf("平原の入口に敵が来ました。");
		Assert.True(0 < first && first < second && second < stage && stage < shown.IndexOf("Load scene BattleBase"), shown);
	}

	// A story skipped goes on as one read to its end: the prologue's skip goes on to the stage's page, whose skip goes on to the battle
	[Fact]
	public void ASkippedStoryGoesOn()
	{
		string shown = Play(Then(ToThePrologue, "wait 1", "tap _skipButton", "wait 3", "tap _skipButton", "wait 5"));
		Assert.DoesNotContain("どうか兵を率いて", shown);
		Assert.True(shown.IndexOf("平原の入口に敵が来ました。") < shown.IndexOf("Load scene BattleBase"), shown);
	}
}
