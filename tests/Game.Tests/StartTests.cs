extern alias server;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The game from its start, as a user drives it through the host example's commands, one device start a process.</summary>
public class StartTests : IDisposable
{
	readonly server::GameServer.Server srv = new server::GameServer.Server();
	readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());

	public StartTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// Starts the game on this device, types the commands, and returns what the screen and the log showed. Two commands are
	// the test's own: "until TEXT" waits until the screen has shown the text (the game runs only in its waits), "server stop" stops the server stand-in.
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
				for (int i = 0; i < 600 && !Shown(screen).Contains(command.Substring(6)); i++) System.Threading.Thread.Sleep(100);
			else if (command == "server stop") srv.Stop();
			else game.StandardInput.WriteLine(command);
		game.StandardInput.Close();
		bool quit = game.WaitForExit(60000);
		if (!quit) game.Kill();
		game.WaitForExit();
		Assert.True(quit, "the game did not take its quit:\n" + Shown(screen) + log.Result);
		return Shown(screen) + log.Result;
	}

	static string Shown(StringBuilder screen) { lock (screen) return screen.ToString(); }

	// The title from a first start (terms) or a later one (caution) as far as the title screen.
	static readonly string[] FirstTitle = { "wait 4", "tap _btAgree", "wait 8" }, LaterTitle = { "wait 10" };

	static string[] Then(string[] first, params string[] more) => [.. first, .. more];

	// The screen after the last command: the text below the last "---- screen ----" line.
	static string LastScreen(string shown) => shown.Substring(shown.LastIndexOf("---- screen ----"));

	[Fact]
	public void TermsOnAFirstStartAreAgreedOnceAndALaterStartShowsTheCaution()
	{
		string shown = Play("wait 4", "tap _btAgreement", "wait 1", "tap _btClose", "wait 1", "tap _btAgree", "wait 2");
		Assert.Contains("[_btAgree]", shown);
		Assert.DoesNotContain("no button", shown);
		Assert.Contains("[_btSkip]", LastScreen(shown.Split("Load scene")[0]));

		shown = Play("wait 4");
		Assert.Contains("[_btSkip]", shown);
		Assert.DoesNotContain("[_btAgree]", shown);
	}

	[Fact]
	public void NewGameLogsInDownloadsTheDataAndGoesOnToThePrologue()
	{
		string shown = Play(Then(FirstTitle, "tap m_title", "wait 1", "tap _btNewGame", "wait 10", "tap m_buttonClose", "wait 20"));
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
		MonoBehaviour mb = WebApiTests.Start(srv.BaseUrl);
		Application.persistentDataPath = Path.Combine(dir, "persistent");
		PlayerPrefs.Reload();
		User.Login(mb);
		Wait(User.isDone);
		return mb;
	}

	// A new game on this device whose account is then set up beside the game (name, areas, first setup).
	void NewTownAccount()
	{
		MonoBehaviour mb = NewAccountLoggedInBeside();
		foreach (Action setup in new Action[] { () => User.setName(mb, "Alice"), () => User.setHomeTown(mb, 1), () => User.setlivingArea(mb, 2), () => User.makeUserInit(mb) })
		{
			setup();
			Wait(User.isDone);
		}
	}

	// An account set up beside the game that draws five troops at the gacha and makes them its party
	static void SetUpWithParty(MonoBehaviour mb, string name)
	{
		foreach (Action setup in new Action[] { () => User.setName(mb, name), () => User.setHomeTown(mb, 1), () => User.setlivingArea(mb, 2), () => User.makeUserInit(mb),
			() => RS.SelvaTec.WebAPI.turnGacha(mb, 1, 1, 5), () => RS.SelvaTec.WebAPI.setOffenseParty(mb, new() { new PartyListItem(1, 1, 2, 3, 4, 5).getDictionary() }, 0) })
		{
			setup();
			Wait(RS.SelvaTec.WebAPI.isDone);
		}
	}

	// Job 26: another account's leader is the helper; the world map refuses a stage that needs more population than the town has, and
	// sends the party with the helper into the battle of an open stage, whose HUD shows the time limit and the population
	[Fact]
	public void TheWorldMapSendsThePartyWithAHelperIntoAQuestBattle()
	{
		SetUpTwoParties();
		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap BattleButton", "wait 2", "tap Quest", "wait 5",
			"tap quest0", "wait 2", "tap stage0", "wait 2", "tap cancelButton", "wait 1", "tap quest1", "wait 2", "tap stage0", "wait 2", "tap selectButton", "wait 2",
			"tap sortieButton", "wait 10"));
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
		MonoBehaviour mb = WebApiTests.Start(srv.BaseUrl);
		Application.persistentDataPath = Path.Combine(dir, "helper");
		PlayerPrefs.Reload();
		User.Login(mb);
		Wait(User.isDone);
		SetUpWithParty(mb, "Bob");
		SetUpWithParty(NewAccountLoggedInBeside(), "Alice");
	}

	// From the town's world map into the battle of the second quest's first stage, with the helper
	static string[] ToTheBattle => Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap BattleButton", "wait 2", "tap Quest",
		"wait 5", "tap quest1", "wait 2", "tap stage0", "wait 2", "tap selectButton", "wait 2", "tap sortieButton", "wait 15");

	// Job 27: touches on the field send the chosen slots' units, which beat the two waves (drops fall as gold) in the time
	// limit; the result's bonus is shown, endBattle answered, and the town's world map lists the cleared stage's next one
	[Fact]
	public void TouchesSendUnitsThatWinTheQuestBattleAndTheTownListsTheNextStage()
	{
		SetUpTwoParties();
		string[] sorties = Enumerable.Range(0, 12).SelectMany(i => new[] { "tap unit" + i % 6, "touch " + (240 + 40 * (i % 4)) + " 700", "wait 4" }).ToArray();
		string shown = Play(Then(Then(ToTheBattle, sorties), "until クリアタイムボーナス", "tap okButton", "wait 2", "tap okButton", "wait 2", "tap okButton", "wait 15"));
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
		SetUpTwoParties();
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", srv.BaseUrl);
		GameHost host = new GameHost(dir);
		foreach (string command in ToTheBattle)
		{
			string[] c = command.Split(' ', 2);
			if (c[0] == "tap") host.Tap(c[1]);
			else if (c[0] == "wait") host.Wait(float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture));
			else for (int i = 0; i < 60 && !host.Screen().Contains(c[1]); i++) host.Wait(1f);
			if (command == "tap selectButton")
				foreach (Share.StageInformation stage in ShareQuestDB.Instance.GetStageInfos()) stage.LimitTime = 8;
		}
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

	// A touch on a building opens its menu, a footer button a content that back closes, a touch on the town's people makes them talk.
	[Fact]
	public void TapsInTheTownOpenAFacilityMenuAContentAndMakeAnNpcTalk()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap BG_TM_Brck_001_01", "wait 1",
			"tap Shop", "wait 2", "tap back", "wait 2", "tap CityNPC_01", "wait 1", "tap CityNPC_02", "wait 1", "tap CityNPC_03", "wait 1"));
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("兵舎") && s.Contains("[TroopsOrganize]"));
		Assert.Contains(screens, s => s.Contains("[_jewelButton]") && s.Contains("[back]"));
		Assert.DoesNotContain("[back]", LastScreen(shown));
		Assert.Matches("今日もいい天気ですね。|妖精を見かけたら|行商人が来たら", shown);   // one of them may be a visitor, who gives its bonus instead
		Assert.DoesNotContain("no button", shown);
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

	// The server gone while the town shows its notice: the town's bonus-visitor check, sent once the announcements close,
	// ends in the game's communication-error alert.
	[Fact]
	public void AServerErrorInTheTownShowsTheGamesAlert()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "server stop", "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 5"));
		Assert.Contains("通信エラーが発生しました", LastScreen(shown));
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

		string shown = Play(Then(LaterTitle, "tap m_title", "wait 10", "tap _btAccept", "wait 10", "tap 北海道", "wait 3", "tap 東京都", "wait 20"));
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
