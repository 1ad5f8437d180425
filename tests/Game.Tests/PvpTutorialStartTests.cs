using System.Linq;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The versus introduction from the town at tutorial step 9: its start windows, the defense lines it asks for, and versus play after it.</summary>
public partial class StartTests
{
	// A new account made the tutorial's way on another device (a data folder of that name, the kingdom's name too): the tutorial battle,
	// the kingdom's name, the tutorial gacha, the rest's download and the town founded, which at step 9 asks to start the versus introduction
	string[] NewAccountToTheVersusIntroduction(string device)
	{
		// This also moves dir, so later paths built from dir point into this device's folder.
		dir = System.IO.Path.Combine(home, device);
		// Waits for the town's question, which opens the introduction's start windows.
		return Then(Then(ThroughTheTutorialBattle, TheName(device)), "tap Gacha", "wait 3", "tap singleButton", "wait 2", "tap okButton", "wait 3", "drag pull 300", "wait 12",
			"tap acceptButton", "wait 2", "tap btn_alertCross", "wait 2", "tap back", "wait 3", "tap acceptButton", "wait 2", "tap btn_alertCross",
			"wait 15", "tap background", "wait 5", "tap _btAccept", "wait 10", "tap 北海道", "wait 3", "tap 東京都", "wait 5", "tap background", "wait 20",
			"until VSバトルの準備を始めますか？");
	}

	// The versus introduction started: the defense facility, its editor, the first line's first slot given the list's first troop, applied
	static readonly string[] TheIntroductionsLines = { "tap _btAccept", "wait 2", "tap BG_TM_Dfns_001_01", "wait 2", "tap DefenseOrganize", "wait 3", "tap prefab0", "wait 3",
		"tap _widget1", "wait 3", "tap back", "wait 5" };

	// Jobs 6, 30, 33 the whole way: two new accounts made the tutorial's way; the first goes through the versus introduction, whose
	// lines end it (step 12, the defense facility open), its guardian on the last line, whose slot opens the guardian list, the
	// auto-setup kept with it and applied; the second too, and sends a campaign code, then at its next start (the day's
	// login bonus, the code's message and its inbox, then the peddler's sale shown) makes its parties of its one troop in the troop
	// editor, buys a VS medal with the fairy's jewels, and its search matches the first's line and wins; its ticker names its kingdom
	string home;

	[Fact]
	public void TwoNewAccountsGoThroughTheVersusIntroductionAndOnesSearchMatchesTheOthersLine()
	{
		// Keeps the starting folder, since each new device's folder is built from home while dir
		// moves to it.
		home = dir;
		string shown = Play(Then(Then(NewAccountToTheVersusIntroduction("bob"), TheIntroductionsLines), "tap DefenseOrganize", "wait 3", "tap next", "wait 2", "tap next", "wait 2",
			"tap guardianSimpleViewPrefab", "wait 3", "tap back", "wait 3", "tap autoSetting", "wait 2", "tap back", "wait 5"));
		Assert.Matches("\\[ffffff\\][1-9] / 14\\[-\\]", shown);   // the tutorial gacha's troop in the first line
		Assert.Contains("最終防衛ライン\n  100+", shown);   // the guardian's slot, its life added to the wall's
		Assert.Contains("ガーディアン選択", shown);
		Assert.DoesNotContain("コストオーバーです", shown);
		Assert.Contains("[DefenseOrganize]", LastScreen(shown));
		Assert.Contains("[Guardians]", LastScreen(shown));
		NoFault(shown.Substring(shown.IndexOf("VSバトルの準備を始めますか？")));   // the tutorial's own way shows pages with fewer taps
		Assert.DoesNotContain("Exception", shown);
		// dir is still bob's folder here, so this reloads his own prefs.
		Application.persistentDataPath = System.IO.Path.Combine(dir, "persistent");
		PlayerPrefs.Reload();
		Assert.Equal(12, PlayerPrefs.GetInt("TutorialStep"));

		// dir now moves to alice's folder, and the second account plays from there.
		shown = Play(Then(Then(NewAccountToTheVersusIntroduction("alice"), TheIntroductionsLines), "tap OtherButton", "wait 2", "tap 07_Campaign", "wait 2", "type WELCOME2015", "tap buttonSend", "wait 4"));
		NoFault(shown.Substring(shown.IndexOf("VSバトルの準備を始めますか？")));
		shown = Play(Then(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap btn_alertCross", "wait 2",
			"tap town", "wait 2", "tap m_closeButton", "wait 2"), Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 20", "tap unit0", "touch 320 700", "wait 4")));
		Assert.True(shown.IndexOf("フレンドポイント 50") > shown.IndexOf("[mCloseButton]"), shown);   // the first day's login bonus, at the first visit that shows it
		Assert.Contains("aliceの王国", shown);
		// A battle load must come after the last town load, so the search's battle began in this
		// run.
		Assert.True(shown.IndexOf("Load scene BattleBase", shown.LastIndexOf("Load scene City_RS")) > 0, shown);
		Assert.Contains("兵士を配置して今すぐバトルスタート！", shown);
		NoFault(shown);
	}

	// Job 8 after the versus introduction, skipped, or ended at the next start with its lines applied: the first tap on a building opens its menu
	[Fact]
	public void AfterTheVersusIntroductionSkippedOrEndedABuildingsFirstTapOpensItsMenu()
	{
		// Waited on before Play, so the troop exists at the game's login.
		RS.SelvaTec.WebAPI.turnGacha(NewTownAccount(false), 1, 1, 1);   // a troop for the lines
		Wait(RS.SelvaTec.WebAPI.isDone);
		// The first window is declined and the introduction skipped; the barracks' first tap must
		// then open its menu.
		string shown = Play(Then(LaterTitle, "tap m_title", "wait 10", "tap m_buttonClose", "wait 30", "tap m_title", "wait 15", "until VSバトルの準備を始めますか？",
			"tap _btCancel", "wait 1", "tap _btAccept", "wait 1", "tap _btAccept", "wait 1", "tap BG_TM_Brck_001_01", "wait 1"));
		Assert.Contains("[TroopsOrganize]", LastScreen(shown));
		NoFault(shown);

		shown = Play(Then(Then(LaterTitle, "tap m_title", "wait 15", "until VSバトルの準備を始めますか？"), Then(TheIntroductionsLines, "tap Guardians", "wait 3", "tap back", "wait 3",
			"tap BG_TM_Brck_001_01", "wait 1")));
		Assert.Contains("[TroopsOrganize]", LastScreen(shown));
		NoFault(shown);
		// Kept for comparison after the next restart.
		string values = System.Text.RegularExpressions.Regex.Matches(shown, @"\[_widget1\]\n  \d+\n  \d+\n").Last().Value;   // the introduction's guardian's life and attack

		// accepted at this restart, the introduction kept the account's one troop, whose line the next start shows, and its guardian on the last line
		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Dfns_001_01", "wait 2", "tap DefenseOrganize", "wait 3",
			"tap next", "wait 2", "tap next", "wait 2", "tap back", "wait 3", "tap BG_TM_Dfns_001_01", "wait 2", "tap Guardians", "wait 3"));
		Assert.Matches("\\[ffffff\\][1-9] / 14\\[-\\]", shown);
		Assert.Contains("[guardianSimpleViewPrefab]", shown);   // the guardian's slot on the last line
		Assert.Contains("最終防衛ライン\n  100+", shown);
		Assert.Contains("所持数： [ffffff]1[-] / 20", LastScreen(shown));   // the introduction's guardian, which the server gave
		Assert.Contains(values, LastScreen(shown));   // the same after a restart
		NoFault(shown);
	}

	// Job 30 (VS medals): three medals bought, each of two searches (the next start's the second) takes one on the server, and the next
	// start reads the two left back at login: its search needs no purchase
	[Fact]
	public void ASearchSpendsAVsMedalThatTheNextStartReadsBack()
	{
		SetUpDefenderAndAttacker();
		// Written as one string and split at the commas, so it can be appended to the first
		// search.
		string escape = "tap m_goBattleCancelButton,wait 1,tap escapeAccept,wait 20";
		// Three medals bought, and this search and the next start's each take one. That leaves 3 −
		// 2 = 1, as the last assertion reads.
		string first = InTown(Then(ToTheVersusHubWithAMedal.Select(c => c == "tap _widget1" ? "tap _widget2" : c).ToArray(), Then(new[] { "tap searchButton", "wait 20" }, escape.Split(','))));
		NoFault(first);
		string shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap BattleButton", "wait 2", "tap Versus", "wait 3", "tap searchButton", "wait 20"));
		Assert.DoesNotContain("VSメダルが足りません", shown);
		Assert.Contains("Load scene BattleBase", shown);
		NoFault(shown);
		// Read from the server, not the game's screen, so the count is the one the next login
		// gets.
		MonoBehaviour mb = LoggedInBeside("persistent");
		RS.Generic.check(mb, "ticket");
		Wait(RS.Generic.isDone);
		Assert.Equal(1, RS.Generic.Ticket.list(0).Cnt);
	}
}
