extern alias server;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The game from its start, as a user drives it through the host example's commands, one device start a process.</summary>
public partial class StartTests : IDisposable
{
	readonly server::GameServer.Server srv = new server::GameServer.Server();
	string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());   // the device played on

	public StartTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// Starts the game on this device, types the commands, and returns what the screen and the log showed. Four commands are
	// the test's own: "until TEXT" waits until the screen has shown the text (the game runs only in its waits), "sleep SECONDS"
	// lets real time pass (a level-up's end is on the clock), "server stop" stops the server stand-in, "beside" runs the test's
	// step beside the game (another device's) while the game waits.
	string Play(params string[] commands)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(GameHost).Assembly.Location + "\" \"" + dir + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		start.Environment["GAME_SERVER_URL"] = srv.BaseUrl;
		using Process game = Process.Start(start);
		StringBuilder screen = new StringBuilder();
		game.OutputDataReceived += (_, e) => { lock (screen) screen.AppendLine(e.Data); };
		game.BeginOutputReadLine();
		var log = game.StandardError.ReadToEndAsync();
		foreach (string command in commands.Append("quit"))
			if (command.StartsWith("until "))
				for (int i = 0; i < 1800 && !Shown(screen).Contains(command.Substring(6)); i++) System.Threading.Thread.Sleep(100);
			else if (command.StartsWith("sleep ")) System.Threading.Thread.Sleep(int.Parse(command.Substring(6)) * 1000);
			else if (command == "server stop") srv.Stop();
			else if (command == "beside") beside();
			else game.StandardInput.WriteLine(command);
		game.StandardInput.Close();
		bool quit = game.WaitForExit(180000);   // a won battle's commands run a few minutes of game time, slower than real time on a loaded machine
		if (!quit) game.Kill();
		game.WaitForExit();
		Assert.True(quit, "the game did not take its quit:\n" + Shown(screen) + log.Result);
		return Shown(screen) + log.Result;
	}

	Action beside;

	static string Shown(StringBuilder screen) { lock (screen) return screen.ToString(); }

	// The title from a first start (terms) or a later one (caution) as far as the title screen.
	static readonly string[] FirstTitle = { "wait 4", "tap _btAgree", "wait 8" }, LaterTitle = { "wait 10" };

	static string[] Then(string[] first, params string[] more) => [.. first, .. more];

	// The screen after the last command: the text below the last "---- screen ----" line.
	static string LastScreen(string shown) => shown.Substring(shown.LastIndexOf("---- screen ----"));

	// The terms page is written out on a first start too; a later start with no account shows the caution, then a title with no repair
	[Fact]
	public void TermsOnAFirstStartAreAgreedOnceAndALaterStartShowsTheCaution()
	{
		string shown = Play("wait 4", "tap _btAgreement", "wait 1", "tap _btClose", "wait 1", "tap _btAgree", "wait 2");
		Assert.Contains("[_btAgree]", shown);
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
		Assert.Contains("利用規約", File.ReadAllText(Path.Combine(dir, "persistent", "HTML", "TermsOfUse")));   // the terms page, shown from the device's copy
		Assert.Contains("LoadURL file://" + Path.Combine(dir, "persistent", "HTML", "TermsOfUse"), shown);
		Assert.Contains("[_btSkip]", LastScreen(shown.Split("Load scene")[0]));

		shown = Play("wait 4", "wait 6");
		Assert.Contains("[_btSkip]", shown);
		Assert.DoesNotContain("[_btAgree]", shown);
		Assert.Contains("[m_title]", LastScreen(shown));
		Assert.DoesNotContain("[_btDataRepair]", shown);   // a device with no data is offered no repair
	}

	// The terms confirm sends the browser to the device's terms page, written out on a first start; New game with no server to reach
	// shows the communication-error alert, whose close reboots the app to the title; with the server stand-in started as README starts
	// it, its own process, New game logs in, downloads the data and goes on to the prologue.
	[Fact]
	public void NewGameLogsInDownloadsTheDataAndGoesOnToThePrologue()
	{
		srv.Stop();
		string shown = Play(Then(new[] { "wait 4", "tap _btConfirm", "tap _btOk" }, Then(FirstTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 25", "tap m_buttonClose", "wait 10")));
		string terms = Path.Combine(dir, "persistent", "HTML", "TermsOfUse");
		Assert.Contains("OpenURL file://" + terms, shown);
		Assert.Contains("利用規約", File.ReadAllText(terms));
		Assert.True(shown.IndexOf("Load scene Title", shown.IndexOf("通信エラーが発生しました")) > 0, shown);
		Assert.Contains("[m_title]", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);

		using Process server = Process.Start(new ProcessStartInfo("dotnet", "run --project stubs/GameServer -- " + new Uri(srv.BaseUrl).Port)
			{ WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "../../../../.."), RedirectStandardOutput = true, UseShellExecute = false });
		try
		{
			Assert.StartsWith("game server on", server.StandardOutput.ReadLine());
			shown = Play(Then(LaterTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 10", "tap m_buttonClose", "wait 20"));
		}
		finally { server.Kill(true); }
		Assert.Contains("ダウンロードの確認", shown);
		Assert.Contains("データのダウンロード中", shown);
		Assert.Contains("Load scene DataDownload", shown);
		Assert.True(shown.IndexOf("Load scene Prologue") > shown.IndexOf("Load scene DataDownload"), shown);
		Assert.True(File.Exists(Path.Combine(dir, "persistent", "AssetBundle", "TroopsImages", "img_a_0001.dat")));
	}

	// A new game on this device, then the same account logged in beside the game (this process, the device's saved data).
	MonoBehaviour NewAccountLoggedInBeside()
	{
		Play(Then(FirstTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 10", "tap m_buttonClose", "wait 20"));
		return LoggedInBeside("persistent");
	}

	// The game's client in this process, logged in with the account of this test's device of that name (its data folder)
	MonoBehaviour LoggedInBeside(string device)
	{
		MonoBehaviour mb = WebApiTests.Start(srv.BaseUrl);
		Application.persistentDataPath = Path.Combine(dir, device);
		PlayerPrefs.Reload();
		User.Login(mb);
		Wait(User.isDone);
		return mb;
	}

	// A new game on this device whose account is then set up beside the game (name, areas, first setup), past the versus introduction
	// on another device (unless asked), which its server knows; an empty name is refused, the kingdom left nameless
	MonoBehaviour NewTownAccount(bool pastTheVersusIntroduction = true, string name = "Alice")
	{
		MonoBehaviour mb = NewAccountLoggedInBeside();
		foreach (Action setup in new Action[] { () => User.setName(mb, name), () => User.setHomeTown(mb, 1), () => User.setlivingArea(mb, 2), () => User.makeUserInit(mb) })
		{
			setup();
			Wait(User.isDone);
		}
		if (pastTheVersusIntroduction)
			PastTheVersusIntroduction(mb);
		return mb;
	}

	static void PastTheVersusIntroduction(MonoBehaviour mb)
	{
		RS.SelvaTec.WebAPI.setPvpTutorialDone(mb, new() { ["waveList"] = new System.Collections.Generic.List<object>() });
		Wait(RS.SelvaTec.WebAPI.isDone);
	}

	// An account set up beside the game that draws five troops at the gacha and makes them its party
	static void SetUpWithParty(MonoBehaviour mb, string name)
	{
		foreach (Action setup in new Action[] { () => User.setName(mb, name), () => User.setHomeTown(mb, 1), () => User.setlivingArea(mb, 2), () => User.makeUserInit(mb),
			() => RS.SelvaTec.WebAPI.turnGacha(mb, 1, 1, 5), () => RS.SelvaTec.WebAPI.setOffenseParty(mb, new() { new PartyListItem(1, 1, 2, 3, 4, 5).getDictionary() }, 0),
			() => PastTheVersusIntroduction(mb) })
		{
			setup();
			Wait(RS.SelvaTec.WebAPI.isDone);
		}
	}

	// Job 26: another account's leader is the helper; the world map refuses a stage that needs more population than the town has, and
	// sends the party with the helper into the battle of an open stage, whose HUD shows the time limit and the population; the helper
	// list and the sortie confirm each go back, and the map's close closes the map from the list
	[Fact]
	public void TheWorldMapSendsThePartyWithAHelperIntoAQuestBattle()
	{
		SetUpTwoParties();
		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap BattleButton", "wait 2", "tap Quest", "wait 5",
			"tap quest0", "wait 2", "tap stage0", "wait 2", "tap cancelButton", "wait 1", "tap quest1", "wait 2", "tap stage0", "wait 2", "tap cancelButton", "wait 1",
			"tap stage0", "wait 2", "tap selectButton", "wait 2", "tap cancelButton", "wait 1", "tap closeButton", "wait 2", "tap BG_TM_Brck_001_01", "wait 2",
			"tap BattleButton", "wait 2", "tap Quest", "wait 5", "tap stage0", "wait 2", "tap selectButton", "wait 2", "tap sortieButton", "wait 10"));
		string[] screens = shown.Split("---- screen ----");   // back from the confirm and the helper list, the map closed: the barracks' menu, and the map again with no list
		Assert.Contains(screens, s => s.Contains("[sortieButton]") && s.Contains("[cancelButton]"));
		Assert.Contains(screens, s => s.Contains("[BarracksLevelUp]") && s.Contains("[quest0]") && !s.Contains("[selectButton]"));
		Assert.Contains("人口を全回復しますか？", shown);
		Assert.Contains("平原の入口", shown);
		Assert.Contains("Bob", shown);
		Assert.Contains("パーティー1", shown);
		Assert.Contains("Load scene BattleBase", shown);
		Assert.Contains("兵士を配置してバトルスタート！", LastScreen(shown));
		Assert.Contains("180.00", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
	}

	// Two accounts with their parties, the second on this device: the first's leader is the helper
	void SetUpTwoParties()
	{
		SetUpWithParty(LoggedInBeside("helper"), "Bob");
		SetUpWithParty(NewAccountLoggedInBeside(), "Alice");
	}

	// From the town's world map into the battle of the second quest's first stage, with the helper
	static string[] ToTheBattle => Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap BattleButton", "wait 2", "tap Quest",
		"wait 5", "tap quest1", "wait 2", "tap stage0", "wait 2", "tap selectButton", "wait 2", "tap sortieButton", "wait 15");

	// Twenty-four sorties of the slots in turn across the field, enough for the party to beat the two waves and the boss
	static string[] Sorties => Enumerable.Range(0, 24).SelectMany(i => new[] { "tap unit" + i % 6, "touch " + (240 + 40 * (i % 4)) + " 700", "wait 4" }).ToArray();

	// The bonus window's OK, then the result's pages (more where something dropped) up to the helper's registration
	static string[] ThroughTheResult => Then(new[] { "tap okButton", "wait 3" }, Enumerable.Repeat(new[] { "tap tapToNext", "wait 3" }, 4).SelectMany(t => t).ToArray());

	// Job 27: touches on the field send the chosen slots' units, which beat the two waves and the boss (drops fall as gold) in the time
	// limit; the result's bonus and result screen are shown (the helper not registered), and the town's world map lists the cleared stage's next one
	[Fact]
	public void TouchesSendUnitsThatWinTheQuestBattleAndTheTownListsTheNextStage()
	{
		SetUpTwoParties();
		string shown = Play(Then(Then(Then(Then(ToTheBattle, Sorties), "wait 40", "until クリアタイムボーナス", "until クリアタイムボーナス"), ThroughTheResult), "tap m_Register_Cancel", "wait 15"));
		Assert.Contains("クリアタイムボーナス", shown);
		Assert.True(shown.IndexOf("Load scene City_RS", shown.IndexOf("Load scene BattleBase")) > 0, shown);
		Assert.Contains("[stage1]", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);
	}

	// The rules of the battle, in this process's host: a touch beyond the drop line before the nearest enemy sends nothing and
	// the clock waits for the first sortie; touches send units until the sortie gauge is short of a unit's cost, and the
	// gauge recovers; the stage's time limit (here shortened to 8 s) ends the battle lost
	[Fact]
	public void ADropBeyondTheLineSendsNothingTheSortieGaugeLimitsSortiesAndTheTimeLimitLoses()
	{
		GameHost host = IntoTheBattle(8);
		SwipeBattle battle = UnityEngine.Object.FindObjectOfType<SwipeBattle>();
		Func<int> units = () => battle.GetUnitList(unit => unit.PlayerNumber == SwipeBattle.PLAYER_TEAM && unit.IsSoldier()).Count;

		host.Touch(320, 1100, 2);
		host.Wait(1f);
		Assert.Equal(0, units());
		Assert.Equal(8f, battle.GUI_Battle.battleTimeLimit);

		for (int i = 0; i < 30; i++)
		{
			host.Tap("unit" + i % 6);
			host.Touch(320, 50, 2);   // behind the king, far from the enemies
		}
		int sent = units();
		Assert.InRange(sent, 1, 29);
		host.Wait(1.5f);
		host.Touch(320, 50, 2);
		Assert.Equal(sent + 1, units());

		host.Wait(5f);
		Assert.Equal(0f, battle.GUI_Battle.battleTimeLimit);
		Assert.Contains(battle.GetGameStat(), new[] { SwipeBattle.GameStat.GameOver, SwipeBattle.GameStat.GameOverShowed, SwipeBattle.GameStat.End });
	}

	// A set-up account's next start: the data repair download, then the title again and on to the town, up to its notice.
	static readonly string[] ToTheTown = Then(LaterTitle, "tap m_title", "wait 10", "tap m_buttonClose", "wait 30", "tap m_title", "wait 15", "until [mCloseButton]");

	[Fact]
	public void AnAccountThatIsSetUpGoesToTheTown()
	{
		NewTownAccount();

		string shown = Play(Then(LaterTitle, "tap m_title", "wait 10", "tap m_buttonClose", "wait 20", "wait 10", "tap m_title", "wait 15"));
		Assert.True(shown.Contains("Load scene City_RS"), shown);
	}

	// The day's first visit shows the notice, then the login bonus, each closed with its button; the headline ticker runs. A
	// later visit that day shows the notice but no login bonus, which the account's state no longer asks for.
	[Fact]
	public void TheTownShowsTheDaysAnnouncementsInTurnAndTheHeadline()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2"));
		Assert.Contains("フレンドポイント 50", shown);
		Assert.True(shown.IndexOf("[mCloseButton]") < shown.IndexOf("フレンドポイント 50"), shown);
		Assert.Contains("Aliceの王国 連続ログイン1日目", LastScreen(shown));
		Assert.DoesNotContain("[closeBtn]", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);

		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 3"));
		Assert.DoesNotContain("フレンドポイント", shown);
		Assert.DoesNotContain("[mCloseButton]", LastScreen(shown));
	}

	// A touch on a building opens its menu, a footer button a content that back closes (the headline ticker runs on), a touch on the
	// town's people makes them talk.
	[Fact]
	public void TapsInTheTownOpenAFacilityMenuAContentAndMakeAnNpcTalk()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Brck_001_01", "wait 1",
			"tap Shop", "wait 2", "tap back", "wait 2", "tap collision", "wait 1", "tap CityNPC_01", "wait 1", "tap _btBG", "tap CityNPC_02", "wait 1", "tap _btBG",
			"tap CityNPC_03", "wait 1"));
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("兵舎") && s.Contains("[TroopsOrganize]"));
		Assert.Contains(screens, s => s.Contains("[_jewelButton]") && s.Contains("[back]"));
		Assert.DoesNotContain("[back]", LastScreen(shown));
		Assert.DoesNotContain("no button collision", shown);
		Assert.Contains("Aliceの王国 連続ログイン1日目", LastScreen(shown));
		Assert.Matches("今日もいい天気ですね。|妖精を見かけたら|行商人が来たら", shown);   // one of them may be the visitor, whose bonus closes with _btBG
		Assert.DoesNotContain("Exception", shown);
	}

	// The app sent to the background in the town sets the local notifications, and back cancels them; on the title it sets none.
	[Fact]
	public void APauseInTheTownSetsTheLocalNotificationsAndAResumeCancelsThem()
	{
		NewTownAccount();

		string shown = Play(Then(LaterTitle, "pause", "resume", "tap m_title", "wait 10", "tap m_buttonClose", "wait 30", "tap m_title", "wait 15", "pause", "resume"));
		string town = shown.Substring(shown.IndexOf("Load scene City_RS"));
		Assert.DoesNotContain("setLocalNotification", shown.Substring(0, shown.IndexOf("Load scene City_RS")));
		Assert.Contains("setLocalNotification:", town);
		Assert.True(town.IndexOf("cancelLocalNotification") > town.IndexOf("setLocalNotification:"), town);
	}

	// The day's visitors: the resident among the town's people brings gold (its window closed), the fairy jewels.
	static readonly string[] Visitors = { "tap CityNPC_01", "wait 1", "tap CityNPC_02", "wait 1", "tap CityNPC_03", "wait 1", "tap btn_alertCross", "wait 1" };

	// Too little gold is refused; the resident's gold starts the barracks' level-up, which ends when its time runs out. The plant's
	// level-up is finished now with jewels: with none the confirmation offers only the shop, with the fairy's the level rises at once.
	// The peddler's sale shown at the start and the level-up window take a tap on the town under them.
	[Fact]
	public void AFacilityLevelsUpWhenItsTimeRunsOutOrAtOnceForJewels()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap BG_TM_Brck_001_01", "wait 1", "tap m_dummy", "wait 1",
			"tap BG_TM_Brck_001_01", "wait 1", "tap BarracksLevelUp", "wait 2", "tap yUpgradeButton", "wait 1", "tap btn_alertCross", "wait 1", "tap town", "wait 2"));
		Assert.Contains("ゴールドが足りません", shown);
		Assert.Contains("[m_dummy]", shown);   // the peddler's sale takes the tap on the barracks under it, and its background closes it
		Assert.DoesNotContain(shown.Split("---- screen ----"), s => s.Contains("[m_dummy]") && s.Contains("[BarracksLevelUp]"));

		shown = Play(Then(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap m_dummy", "wait 1"), Visitors)
			.Concat(new[] { "tap BG_TM_Brck_001_01", "wait 1", "tap BarracksLevelUp", "wait 2", "tap yUpgradeButton", "wait 2", "tap town", "wait 2",
				"tap BG_TM_Fctr_001_01", "wait 1", "tap PlantLevelUp", "wait 2", "tap yUpgradeButton", "wait 2", "tap _rush", "wait 1", "tap cancelButton", "wait 1",
				"tap E_TM_Fairy01", "wait 2", "tap btn_alertCross", "wait 1", "tap _rush", "wait 1", "tap okButton", "wait 2", "tap town", "wait 1",
				"until 研究所\n  レベル:2", "sleep 11", "wait 2", "tap BG_TM_Brck_001_01", "wait 1", "tap BarracksLevelUp", "wait 2",
				"tap CityNPC_01", "wait 1", "tap BG_TM_Cstl_001_03", "wait 1" }).ToArray());
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("兵舎") && s.Contains("[_rush]"));   // the barracks' progress button
		Assert.Contains(screens, s => s.Contains("聖霊石が足りません。") && s.Contains("[lackJewelButton]") && !s.Contains("[okButton]"));
		Assert.Contains(screens, s => s.Contains("研究所") && System.Text.RegularExpressions.Regex.IsMatch(s, @"\[_rush\]\n  ×\d+\n  \d+ (時間|分|秒)"));   // the plant's own time
		Assert.Contains(screens, s => s.Contains("研究所\n  レベル:2"));
		Assert.Contains("兵舎\n  レベル:2", LastScreen(shown));
		Assert.DoesNotContain("錬成できる結晶のレベル", LastScreen(shown));   // the barracks' level-up shows its own rows, not the plant's
		Assert.DoesNotContain("[KingdomInfo]", LastScreen(shown));   // the level-up window takes the taps on the town's people and the castle under it
		Assert.DoesNotMatch("今日もいい天気ですね。|妖精を見かけたら|行商人が来たら", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);
	}

	// The resident's gold and the fairy's jewels are the account's: the next start's header shows them.
	[Fact]
	public void TheTownsVisitorsGiveTheirBonusesWhichTheAccountKeeps()
	{
		NewTownAccount();

		string shown = Play(Then(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1"), Visitors)
			.Concat(new[] { "tap E_TM_Fairy01", "wait 2", "tap BG_TM_Cstl_001_03", "wait 1", "tap btn_alertCross", "wait 1", "sleep 2", "wait 1" }).ToArray());
		Assert.Contains("[0066ff]2,000[-]ゴールドを獲得しました。", shown);
		string Countdown(string screen) => System.Text.RegularExpressions.Regex.Match(screen, @"あと \d+:\d\d").Value;
		Assert.NotEqual(Countdown(shown.Split("---- screen ----").First(s => s.Contains("ゴールドを獲得しました"))), Countdown(LastScreen(shown)));   // the peddler's count goes on when the others' balloons close
		Assert.DoesNotContain("[KingdomInfo]", shown);   // the open window takes the tap on the castle under it
		Assert.Contains("聖霊石[0066ff]100[-]個を獲得しました。", shown);
		Assert.DoesNotContain("Exception", shown);

		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2"));
		Assert.Contains("  2,000\n  100\n", LastScreen(shown));   // the header's gold and jewels
	}

	// The resident's bonus is the day's kind: the next day the weapons' production grade rate, the day after a cut of the plant's time, each
	// shown in the town's bonus information, counting down from its hour and shown again after a restart, its window without the fairy's
	// count; the crystal's guardian (3 to 6 whole minutes) started then takes a tenth less
	[Fact]
	public void TheResidentsBonusIsTheDaysKindWhoseInformationAndEffectShow()
	{
		NewTownAccount();
		srv.PassDay();
		string shown = Play(Then(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap E_TM_Fairy01", "wait 2", "tap btn_alertCross", "wait 1"), Visitors));
		Assert.Contains("大成功、超成功の確率が[0066ff]1.2[-]倍", shown);
		Assert.DoesNotContain(shown.Split("---- screen ----"), s => s.Contains("×100") && s.Contains("確率が"));   // the fairy's count not in the resident's window
		Assert.Matches(@"生産成功率 1.2倍\n  残り時間 59:[0-5]\d", LastScreen(shown));
		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2"));
		Assert.Matches(@"生産成功率 1.2倍\n  残り時間 5\d:[0-5]\d", LastScreen(shown));

		srv.PassDay();
		shown = Play(Then(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1"), Visitors)
			.Concat(new[] { "tap BG_TM_Fctr_001_01", "wait 2", "tap Dismantle", "wait 3", "tap _widget1", "wait 3", "tap btGuardian", "wait 3", "tap _productButton", "wait 3",
				"tap BG_TM_Fctr_001_01", "wait 2" }).ToArray());
		Assert.Contains("錬成時間が[0066ff]10[-]％短くなります。", shown);
		Assert.Contains("錬成時間 - 10%", LastScreen(shown));
		Assert.Matches(@"\[_rush\]\n  ×1\n  [2-5] 分 [2-4]\d 秒", LastScreen(shown));   // 2:42, 3:36, 4:30 or 5:24, not whole minutes
		NoFault(shown);
	}

	// The kingdom's info screen of a nameless kingdom refuses to close with its own text; it takes a name typed (an empty one is the
	// game's default name instead) and keeps it as it closes; the next start's screen, opened after the world map is closed, shows it in its field.
	[Fact]
	public void TheKingdomsNameTypedIsKeptForTheNextStart()
	{
		NewTownAccount(name: "");

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Cstl_001_03", "wait 1",
			"tap KingdomInfo", "wait 2", "tap back", "wait 2", "tap btn_alertCross", "wait 1", "tap ibd", "type 運営の国", "wait 1", "tap back", "wait 2", "tap btn_alertCross", "wait 1",
			"tap ibd", "type ", "wait 1", "tap ibd", "type Bob", "wait 1", "tap back", "wait 2"));
		Assert.Contains("名前が入力されていません。", shown);
		Assert.Contains("使えない文字がありました", shown);   // a name the game's check refuses
		Assert.DoesNotContain("通信エラー", shown);
		Assert.Contains("ムゲンナイツ", shown);
		Assert.DoesNotContain("Exception", shown);

		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap BattleButton", "wait 2", "tap Quest", "wait 5", "tap closeButton",
			"wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Cstl_001_03", "wait 2", "tap KingdomInfo", "wait 2"));
		Assert.Contains("Bobの王国", shown);
		Assert.Contains("[ibc]\n  Bob\n", LastScreen(shown));   // after the world map's close, the name field holds the name
		Assert.DoesNotContain("no button", shown);
	}

	// The other menu's options set the SE volume, kept at the next start; its help page is written out and shown, the terms and the
	// bridge's sign-up page open in the browser, which is sent them as pages; once the account is registered there, the next
	// start's data move shows it backed up, and a second device's Continue opens the bridge's transfer page, which moves the account
	// there: that device's next start downloads the data at the first title tap and goes to its town, with its name and troops, at the second.
	[Fact]
	public void TheOtherMenuOpensItsPagesAndTheDataMoveWhoseAccountContinuesOnASecondDevice()
	{
		SetUpWithParty(NewAccountLoggedInBeside(), "Alice");

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap OtherButton", "wait 2",
			"tap 10_Option", "wait 2", "tap m_seVol/bakUp", "wait 1", "tap back", "wait 1",   // the SE slider's, not the BGM's of the same name
			"tap 08_Help", "wait 2", "tap mCloseButton", "wait 1", "tap 03_Agreement", "wait 2", "tap _btCancel", "wait 1", "tap 05_Inquiry", "wait 2", "tap _btCancel", "wait 1",
			"tap btDataMove", "wait 1", "tap m_RegistButton", "wait 1"));
		Assert.Contains("ヘルプ", File.ReadAllText(Path.Combine(dir, "persistent", "HTML", "help.html")));
		Assert.Contains("利用規約のページをブラウザで開きます。", shown);
		Assert.Contains("OpenURL " + srv.BaseUrl + "support/terms", shown);
		Assert.Contains("OpenURL " + srv.BaseUrl + "support/\n", shown);
		string signUp = System.Text.RegularExpressions.Regex.Match(shown, "OpenURL (" + System.Text.RegularExpressions.Regex.Escape(srv.BaseUrl) + "native/regist\\?uuid=[0-9a-f]+)").Groups[1].Value;
		Assert.NotEmpty(signUp);
		Assert.DoesNotContain("Exception", shown);

		using (System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient())
		{
			Assert.Contains("BRIDGEに登録しました", browser.GetStringAsync(signUp).Result);
			Assert.Contains("利用規約", browser.GetStringAsync(srv.BaseUrl + "support/terms").Result);   // the terms and the support page are served where they open
			Assert.Contains("ヘルプ", browser.GetStringAsync(srv.BaseUrl + "support/").Result);
			Assert.Equal("text/html", browser.GetAsync(srv.BaseUrl + "support/terms").Result.Content.Headers.ContentType.MediaType);   // shown, not saved
		}
		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap OtherButton", "wait 2", "tap btDataMove", "wait 1"));
		Assert.Contains("バックアップ済", shown);
		Assert.Contains("BRIDGEに登録済みです。", LastScreen(shown));
		PlayerPrefs.Reload();
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("SEVol"), 3);   // kept after the restart

		dir = Path.Combine(dir, "second");
		shown = Play(Then(FirstTitle, "tap m_title", "wait 1", "tap _btContinue", "wait 1", "tap _btLogin", "wait 5"));
		string transfer = System.Text.RegularExpressions.Regex.Match(shown, "OpenURL (" + System.Text.RegularExpressions.Regex.Escape(srv.BaseUrl) + "native/transfer\\?uuid=[0-9a-f]+)").Groups[1].Value;
		using (System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient())
			Assert.Contains("データを引き継ぎました", browser.GetStringAsync(transfer + "&id=100001").Result);
		shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Brck_001_01", "wait 1", "tap Troops", "wait 3"));
		Assert.Contains("Aliceの王国", shown);
		Assert.Contains("所持数： [ffffff]5[-] / 50", LastScreen(shown));
		Assert.DoesNotContain("データの引き継ぎが完了しておりません", shown);
	}

	// The server gone while the town shows its notice: the town's bonus-visitor check, sent once the announcements close,
	// ends in the game's communication-error alert.
	[Fact]
	public void AServerErrorInTheTownShowsTheGamesAlert()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "server stop", "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 5"));
		Assert.Contains("通信エラーが発生しました", LastScreen(shown));
	}

	// Two devices: the second finds the first's ID and applies, the first accepts, and both count a friend; letters typed into
	// the ID are dropped, and an ID no one has is refused, each with the game's text; the own ID is copied.
	[Fact]
	public void FriendsApplyAndAcceptAcrossTwoDevicesAndAnUnknownIdIsRefused()
	{
		foreach (string device in new[] { dir, dir += "-b" })   // each account shows its main troop to the other
		{
			dir = device;
			RS.SelvaTec.WebAPI.turnGacha(NewTownAccount(), 1, 1, 1);
			Wait(RS.SelvaTec.WebAPI.isDone);
		}

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap Friend", "wait 3", "tap _search", "wait 1",
			"type abc", "tap searchButton", "wait 2", "tap _btBG", "wait 1", "type 100999", "tap searchButton", "wait 3", "tap _btBG", "wait 1",
			"type 100001", "tap searchButton", "wait 3", "tap rButton", "wait 3", "tap _btBG", "wait 1", "tap copyButton", "wait 1"));
		Assert.Contains("ユーザーIDが入力されていません。", shown);   // letters can't be typed into the ID
		Assert.Contains("有効なユーザーIDではありません。", shown);
		Assert.Contains("フレンド申請が完了しました。", shown);
		Assert.Contains("ユーザーIDをコピーしました。", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);

		dir = dir.Substring(0, dir.Length - 2);
		shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap Friend", "wait 3", "tap yApprovalButton", "wait 2",
			"tap rButton", "wait 3", "tap _view", "wait 3"));
		Assert.Contains("このユーザーからのフレンド申請を承認して", shown);
		Assert.Contains("フレンド人数： [ffffff]1[-] / 100", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	// A message the staff post with jewels is announced at the town's first visit, the inbox opens, the message is read, its
	// jewels received (the header shows them), then it is deleted; the shop's 50% population pack bought with them shows its own share
	// once it would pass the castle's maximum, and the 100% pack fills the town to that maximum.
	[Fact]
	public void AMessageIsAnnouncedReadItsJewelsReceivedAndItIsDeleted()
	{
		NewTownAccount();
		new HttpClient().PostAsync(srv.BaseUrl + "staff/post", new StringContent("{\"publicUserId\":100001,\"title\":\"運営からのプレゼント\",\"jewel\":50}")).Result.EnsureSuccessStatusCode();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 3", "tap _btBG", "wait 3", "tap _widget1", "wait 3",
			"tap m_deleteButton", "wait 3", "tap btn_alertCross", "wait 2", "tap m_deleteButton", "wait 2", "tap _btCancel", "wait 3",
			"tap Shop", "wait 2", "tap _populationButton", "wait 3", "tap _widget2", "wait 2", "tap okButton", "wait 3", "tap _widget3", "wait 2", "tap okButton", "wait 3"));
		Assert.Contains("1件のメッセージを受信しました。", shown);
		Assert.Contains("運営からのプレゼント", shown);
		Assert.Contains("聖霊石 50個", shown);
		Assert.Contains(shown.Split("---- screen ----"), s => s.Contains("聖霊石 50個") && s.Contains("\n  0\n  50\n"));   // the header's gold and jewels at once
		Assert.Contains(shown.Split("---- screen ----"), s => s.Contains("[_widget1]\n  運営からのプレゼント\n") && s.Contains("削除する"));   // the list redrawn after the receive
		Assert.Contains("受信数： [ffffff]0[-] / 60", shown);
		Assert.Matches("人口50%　5,000\n  ×8個\n  \\[_widget3\\]\n  100%\n  人口100%　[1-4],", shown);   // past the maximum, not its room left
		Assert.Contains("10,000/10,000", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	// The app closed after the tutorial gacha, at tutorial step 8: the next start downloads the rest, takes both areas and founds the town.
	[Fact]
	public void AnInterruptedFirstSetupDownloadsTheRestTakesTheAreasAndGoesToTheTown()
	{
		MonoBehaviour mb = NewAccountLoggedInBeside();
		RS.SelvaTec.WebAPI.turnGacha(mb, 1, 1, 1);
		Wait(RS.SelvaTec.WebAPI.isDone);
		PlayerPrefs.SetInt("TutorialStep", 8);
		PlayerPrefs.Save();

		string shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap background", "wait 5", "tap _btAccept", "wait 10", "tap 北海道", "wait 3", "tap 東京都", "wait 5", "tap background", "wait 20"));
		Assert.Contains("更新データのダウンロード中", shown);
		Assert.Matches("できることが増えていきます。|さらに強くなります。|部隊を出撃させましょう。", shown);
		Assert.Contains("[沖縄県]", shown);
		Assert.True(File.Exists(Path.Combine(dir, "persistent", "AssetBundle", "TroopsImages", "img_b_0001.dat")));
		Assert.Contains("Load scene City_RS", shown);
		User.Login(mb);
		Wait(User.isDone);
		Assert.True(User.isMakeUserInit());
		Assert.Equal(new[] { 1, 13 }, new[] { User.HomeTownAreaNo(), User.LivingTownAreaNo() });
	}

	// The jewel shop takes the birth month first (a 13-year-old: 5,000 yen a month; the month tapped after a first あとで), lists the
	// packs within it, and a purchase ends in the game's error for the unpaid store: the jewels stay as they were.
	[Fact]
	public void TheJewelShopTakesTheBirthMonthListsWithinItsLimitAndAPurchaseEndsUnpaid()
	{
		MonoBehaviour mb = NewTownAccount();
		int year = DateTime.Today.Year - 13;

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap Shop", "wait 2", "tap _jewelButton", "wait 3", "tap _back_BT",
			"wait 3", "tap _jewelButton", "wait 3", "tap _ok_BT", "wait 1", "tap year" + (year - 1999), "tap month5", "tap _ok_BT", "wait 1", "tap _btRegist", "wait 3",
			"tap _widget2", "wait 1", "tap _btNext", "wait 5"));
		Assert.Contains(year + "年　5月生まれ", shown);
		Assert.Contains("聖霊石 50個＋おまけ5個", shown);
		Assert.Contains("5,000円", shown);
		Assert.DoesNotContain("￥9800", shown);
		Assert.Contains("エラーコード：200302", LastScreen(shown));
		Assert.DoesNotContain("Exception", shown);
		User.Login(mb);
		Wait(User.isDone);
		Generic.check(mb, "jewel");
		Wait(Generic.isDone);
		Assert.Equal(0, Generic.Jewel.castle_jewel);
	}

	// The rare gacha's contents page is shown and closed; the friend gacha: eleven draws want more than the day's 50 points; one draw
	// is pulled up, its result and bonus shown, and the troop stands in the troop list.
	[Fact]
	public void TheGachaRefusesTooFewPointsAndADrawPulledUpJoinsTheTroopList()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap Gacha", "wait 3",
			"tap provideButton", "wait 3", "tap _back", "wait 1", "tap friendTab", "wait 1", "tap continuousButton", "wait 1", "tap closeButton", "wait 1",
			"tap singleButton", "wait 1", "tap okButton", "wait 3", "drag pull 300", "wait 12",
			"tap acceptButton", "wait 2", "tap btn_alertCross", "wait 2", "tap town", "wait 2", "tap BG_TM_Brck_001_01", "wait 1", "tap Troops", "wait 3"));
		Assert.Contains("レアガチャの内容", shown);
		Assert.Contains("レアガチャ", File.ReadAllText(Path.Combine(dir, "persistent", "HTML", "testGachaRate.html")));   // the page, shown from the device's copy
		Assert.DoesNotContain("レアガチャの内容", shown.Substring(shown.IndexOf("フレンドポイントが足りません。")));   // closed with _back
		Assert.Contains("フレンドポイントが足りません。", shown);
		Assert.Contains("フレンドガチャ結果", shown);
		Assert.Contains("所持数： [ffffff]1[-] / 50", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("no object", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	// A wrong campaign code ends in the game's text for it, with no communication alert; the right one sends its jewels to the inbox,
	// and sent again it is refused with the game's text for a code taken.
	[Fact]
	public void AWrongCampaignCodeShowsTheGamesTextAndTheRightOneItsJewels()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap OtherButton", "wait 2", "tap 07_Campaign", "wait 2",
			"type NOSUCHCODE", "tap buttonSend", "wait 3", "tap btn_alertCross", "wait 1", "type WELCOME2015", "tap buttonSend", "wait 4", "tap btn_alertCross", "wait 1",
			"type WELCOME2015", "tap buttonSend", "wait 3"));
		Assert.Contains("受付できないコードです。", shown);
		Assert.DoesNotContain("通信エラー", shown);
		Assert.Contains("× 500", shown);
		Assert.Contains("あなたの受信ボックスに届いています！", shown);
		Assert.Contains("このコードはすでに受付済みです。", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	[Fact]
	public void ContinueOpensTheAccountTransferPageForANewUuid()
	{
		string shown = Play(Then(FirstTitle, "tap m_title", "wait 1", "tap _btContinue", "wait 1", "tap _btLogin", "wait 5"));
		Application.persistentDataPath = Path.Combine(dir, "persistent");
		PlayerPrefs.Reload();
		Assert.Contains("OpenURL " + srv.BaseUrl + "native/transfer?uuid=" + Save.getUUID(), shown);
		Assert.Equal("1", PlayerPrefs.GetString("UserTransfer"));
	}

	[Fact]
	public void WithTheServerDownTheTapShowsTheGamesErrorAlert()
	{
		srv.Stop();
		string shown = Play(Then(FirstTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 10"));
		Assert.Contains("エラーコード：5", LastScreen(shown));
		Assert.DoesNotContain("Load scene DataDownload", shown);
	}
}
