using System.Linq;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The versus introduction from the town at tutorial step 9: its start windows, the defense lines it asks for, and versus play after it.</summary>
public partial class StartTests
{
	// Job 6 (versus introduction): the castle's rank opens it at the town's start; cancelled (its skip confirmed), the town is played as
	// usual, but the battle menu's Versus button stays grey and takes no tap
	[Fact]
	public void ACancelledVersusIntroductionLeavesTheTownUsableAndVersusGrey()
	{
		NewTownAccount(false);
		string shown = Play(Then(LaterTitle, "tap m_title", "wait 10", "tap m_buttonClose", "wait 30", "tap m_title", "wait 20", "tap _btCancel", "wait 1", "tap _btAccept", "wait 1", "tap _btAccept", "wait 1",
			"tap BattleButton", "wait 2", "tap Versus", "wait 3"));
		Assert.Contains("VSバトルの準備を始めますか？", shown);
		Assert.Contains("準備をせずに進めますか？", shown);
		Assert.Contains("準備は次に街に来た時に始められます。", shown);
		Assert.Contains("[Quest]", LastScreen(shown));
		Assert.DoesNotContain("[Versus]", LastScreen(shown));
		Assert.Contains("no button Versus", shown);
		Assert.DoesNotContain("Exception", shown);
	}
}
