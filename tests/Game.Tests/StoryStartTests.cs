using System.IO;
using System.Linq;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>A new account's story from New game: the prologue's pages, the tutorial battle, the town's tutorial to the town.</summary>
public partial class StartTests
{
	// New game as far as the prologue's first page
	static readonly string[] ToThePrologue = Then(FirstTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 10", "tap m_buttonClose", "wait 20", "until ようこそ、新しい王様。");

	// Job 5: the prologue's pages show one by one, a tap on the background turning each, and then the tutorial battle's scene loads
	[Fact]
	public void TheProloguesPagesAdvanceByTapsThenTheTutorialBattleLoads()
	{
		// Three background taps turn the prologue's pages, and the last wait lets the battle's
		// scene load.
		string shown = Play(Then(ToThePrologue, "wait 3", "tap background", "wait 3", "tap background", "wait 3", "tap background", "wait 5"));
		// IndexOf gives -1 for a text never shown, so a missing page breaks the chain of
		// comparisons below.
		int first = shown.IndexOf("ようこそ、新しい王様。"), second = shown.IndexOf("どうか兵を率いて\n  国を守ってください！"), stage = shown.IndexOf("平原の入口に敵が来ました。");
		// 0 < first proves the first page was shown, and each later < keeps the pages, the stage's
		// page and the battle's load in that order.
		Assert.True(0 < first && first < second && second < stage && stage < shown.IndexOf("Load scene BattleBase"), shown);
	}

	// A story skipped goes on as one read to its end: the prologue's skip goes on to the stage's page, whose skip goes on to the battle
	[Fact]
	public void ASkippedStoryGoesOn()
	{
		// The first skip ends the prologue and the second ends the stage's page.
		string shown = Play(Then(ToThePrologue, "wait 1", "tap _skipButton", "wait 3", "tap _skipButton", "wait 5"));
		// The prologue's second page is never reached once its skip is taken.
		Assert.DoesNotContain("どうか兵を率いて", shown);
		Assert.True(shown.IndexOf("平原の入口に敵が来ました。") < shown.IndexOf("Load scene BattleBase"), shown);
	}

	// The prologue skipped, the tutorial battle explained (a tap on the screen starts it), its rental party's sorties win it and the
	// tutorial goes on in the town
	static readonly string[] ThroughTheTutorialBattle = Then(Then(ToThePrologue, "wait 1", "tap _skipButton", "wait 3", "tap _skipButton", "wait 18", "tap _touchCollider", "wait 3"),
		Enumerable.Range(0, 24).SelectMany(i => new[] { "tap unit" + i % 5, "touch " + (240 + 40 * (i % 4)) + " 700", "wait 4" }).ToArray())
		.Concat(new[] { "wait 40", "until クリアタイムボーナス" }).Concat(ThroughTheResult).Concat(new[] { "tap m_Register_Cancel", "wait 20" }).ToArray();

	// The kingdom's name the town's tutorial asks before the tutorial gacha
	static string[] TheName(string name) => new[] { "until 王国の名前を決めてください。", "type " + name, "tap _btAccept", "wait 3" };

	// Job 6: the tutorial battle explains the king's life before it starts, is won with the tutorial's party, and the town takes the
	// tutorial on at its first rest point, where it asks the kingdom's name: an empty one and one the server's check refuses are
	// refused with the tutorial's text and asked again, the next is the account's
	[Fact]
	public void TheTutorialBattleExplainsTheKingIsWonAndTheTownTakesTheTutorialOnWithTheKingdomsName()
	{
		// The empty name and the server-refused name are each followed by a second _btAccept,
		// which closes the refusal before the name is asked again.
		string shown = Play(Then(Then(ThroughTheTutorialBattle, "until 王国の名前を決めてください。", "type ", "tap _btAccept", "wait 2", "tap _btAccept", "wait 1",
			"type 運営の国", "tap _btAccept", "wait 2", "tap _btAccept", "wait 1"), TheName("Carol")));
		Assert.Contains("キングのHPが0になると負けです。", shown);
		Assert.Contains("クリアタイムボーナス", shown);
		Assert.True(shown.IndexOf("Load scene City_RS") > shown.IndexOf("Load scene BattleBase"), shown);
		Assert.Contains("その名前は使えません。", shown);
		// The prompt is gone from the last screen only once a name has been taken.
		Assert.DoesNotContain("王国の名前を決めてください。", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);
		LoggedInBeside("persistent");
		// Step 3 is the step saved once the kingdom's name is accepted.
		Assert.Equal(3, PlayerPrefs.GetInt("TutorialStep"));
		Assert.True(User.isSetUserName());
		Assert.Equal("Carol", User.UserName());
	}

	// Job 6: the town's tutorial guides the tutorial gacha (the menu, the single draw and its confirm, each touched where the town's own
	// touch check finds it), whose draw and result take touches as the gacha's own; then step 8: the rest's download, the two areas,
	// makeUserInit, and the town, which at its castle's rank offers the versus introduction; skipped, the town is played as usual but
	// the battle menu's Versus button stays grey and takes no tap; job 26: the founded town's party 1, the tutorial gacha's troop its
	// leader, sorties with another account's leader as the helper
	[Fact]
	public void TheTownTutorialGuidesTheGachaThenTheRestIsDownloadedAndTheFoundedTownsPartySorties()
	{
		// The helper account is set up first, in its own data directory, so its prefs stay apart
		// from the game's.
		MonoBehaviour mb = WebApiTests.Start(srv.BaseUrl);   // the helper's account, on another device
		Application.persistentDataPath = Path.Combine(dir, "helper");
		// The prefs are read again from the directory just set, not kept from the previous one.
		PlayerPrefs.Reload();
		User.Login(mb);
		Wait(User.isDone);
		SetUpWithParty(mb, "Bob");
		string shown = Play(Then(Then(ThroughTheTutorialBattle, TheName("Alice")), "tap Gacha", "wait 3", "tap singleButton", "wait 2", "tap okButton", "wait 3", "drag pull 300", "wait 12",
			"tap acceptButton", "wait 2", "tap btn_alertCross", "wait 2", "tap back", "wait 3", "tap acceptButton", "wait 2", "tap btn_alertCross",   // an SR first shows its status
			"wait 15", "tap background", "wait 5", "tap _btAccept", "wait 10", "tap 北海道", "wait 3", "tap 東京都", "wait 5", "tap background", "wait 20",
			"until VSバトルの準備を始めますか？", "tap _btCancel", "wait 1", "tap _btAccept", "wait 1", "tap _btAccept", "wait 1", "tap BattleButton", "wait 2", "tap Versus", "wait 2",
			"tap Quest", "wait 5", "tap quest1", "wait 2", "tap stage0", "wait 2", "tap selectButton", "wait 2", "tap sortieButton", "wait 15", "tap unit0", "touch 320 700", "wait 5"));
		Assert.Contains("シングルガチャをまわしますか？", shown);
		Assert.True(shown.IndexOf("更新データのダウンロード中") > shown.IndexOf("レアガチャ結果"), shown);
		Assert.Contains("[沖縄県]", shown);
		Assert.Contains("VSバトルの準備を始めますか？", shown);
		Assert.Contains("準備をせずに進めますか？", shown);
		Assert.Contains("準備は次に街に来た時に始められます。", shown);
		// This is what the tap shows when no Versus button takes it.
		Assert.Contains("no button Versus", shown);
		Assert.Contains("パーティー1", shown);
		// The search starts at the town's last load, so only a battle loaded after the founded
		// town's sortie counts.
		Assert.True(shown.IndexOf("Load scene BattleBase", shown.LastIndexOf("Load scene City_RS")) > 0, shown);
		Assert.Contains("兵士を配置してバトルスタート！", shown);
		Assert.DoesNotContain("Exception", shown);
		// Switching back to the game's own directory lets its saved tutorial step be read.
		mb = WebApiTests.Start(srv.BaseUrl);
		Application.persistentDataPath = Path.Combine(dir, "persistent");
		PlayerPrefs.Reload();
		// Step 9 is saved once the tutorial is finished past the download.
		Assert.Equal(9, PlayerPrefs.GetInt("TutorialStep"));
		User.Login(mb);
		Wait(User.isDone);
		Assert.True(User.isTurnGacha() && User.isMakeUserInit());
	}

	// The app closed after the tutorial gacha, on its draw's result (3) or at a later rest point (5): the town takes the tutorial on there,
	// has nothing left to guide (the login says the gacha is drawn) and goes on to step 8, the rest's download with its page and confirm
	[Theory]
	[InlineData(3)]
	[InlineData(5)]
	public void AnAppClosedAfterTheTutorialGachaResumesInTheTownAndGoesOnToTheDownload(int step)
	{
		// The account is founded beside the game, and its tutorial gacha is drawn on the server.
		MonoBehaviour mb = NewAccountLoggedInBeside();
		RS.SelvaTec.WebAPI.turnGacha(mb, 1, 1, 1);
		Wait(RS.SelvaTec.WebAPI.isDone);
		// The saved step makes the next start behave as if the app closed at that step.
		PlayerPrefs.SetInt("TutorialStep", step);
		PlayerPrefs.Save();

		string shown = Play(Then(LaterTitle, "tap m_title", "wait 20", "tap background", "wait 3"));
		// The download's load must come after the town's load, not instead of it.
		Assert.True(shown.IndexOf("Load scene DataDownload", shown.IndexOf("Load scene City_RS")) > 0, shown);
		Assert.Contains("[_btAccept]", LastScreen(shown));
		Application.persistentDataPath = Path.Combine(dir, "persistent");
		PlayerPrefs.Reload();
		// Step 8 is the step saved at the download.
		Assert.Equal(8, PlayerPrefs.GetInt("TutorialStep"));
	}

	// The app closed in the tutorial battle, before the tutorial gacha: the next start's title tap goes back to the prologue's
	// checkpoint, its first page, and the prologue skipped leads to the tutorial battle again
	[Fact]
	public void AnAppClosedInTheTutorialBattleResumesAtThePrologue()
	{
		// This play ends 18 seconds into the tutorial battle, standing for the app closed there.
		Play(Then(ToThePrologue, "wait 1", "tap _skipButton", "wait 3", "tap _skipButton", "wait 18"));

		string shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "until ようこそ、新しい王様。", "tap _skipButton", "wait 3", "tap _skipButton", "wait 18"));
		Assert.True(shown.IndexOf("Load scene Prologue") > 0 && shown.IndexOf("Load scene BattleBase") > shown.IndexOf("ようこそ、新しい王様。"), shown);
		Assert.Contains("キングのHPが0になると負けです。", LastScreen(shown));
	}
}
