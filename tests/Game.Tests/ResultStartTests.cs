using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The quest battle's pause, escape, continue and give up, and its result (jobs 28, 29), from the town's sortie.</summary>
public partial class StartTests
{
	// Job 28: the app's pause stops the battle, whose pause window shows as the app comes back and resumes it; paused again by the pause
	// button, its escape asks first and then ends the battle (endBattle sent) and goes back to the town, which takes touches again
	[Fact]
	public void ThePauseResumesTheBattleAndItsEscapeGoesBackToTheTown()
	{
		SetUpTwoParties();
		// pause and resume act on the app, not a button, and must come up as the pause window.
		string shown = Play(Then(ToTheBattle, "tap unit0", "touch 320 700", "wait 2", "pause", "resume", "wait 1", "tap resumeButton", "wait 1",
			"tap PauseButton", "wait 1", "tap escapeButton", "wait 1", "tap yesButton", "wait 15", "tap Shop", "wait 2"));
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("[resumeButton]") && s.Contains("[escapeButton]"));
		Assert.Contains(screens, s => s.Contains("[yesButton]") && s.Contains("[noButton]"));
		Assert.True(shown.IndexOf("Load scene City_RS", shown.IndexOf("Load scene BattleBase")) > 0, shown);
		Assert.Contains("[_jewelButton]", LastScreen(shown));   // the town takes touches again: its shop opens
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	// (The battle's 90 s of game time may take longer than one "until" waits on a busy machine: two wait up to twice as long.)

	// Job 29: a won battle's result shows the experience and levels of the party's troops, the kingdom's rank and the gold got, then
	// the helper, not a friend yet, is offered for friend registration, which applies to it, and the game goes back to the town, which takes
	// touches again: its shop opens
	[Fact]
	public void AWonBattleShowsItsResultAndOffersTheHelperForFriendRegistration()
	{
		SetUpTwoParties();
		// Two untils, since one may time out before the 90 s battle ends on a busy machine.
		string shown = Play(Then(Then(Then(Then(ToTheBattle, Sorties), "wait 40", "until クリアタイムボーナス", "until クリアタイムボーナス"), ThroughTheResult), "tap m_Register_Accept", "wait 10",
			"tap Shop", "wait 2"));
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("平原の入口をクリアしました！") && s.Contains("[tapToNext]") && s.Contains("レベル:1\n  経験値:50"));
		Assert.Contains(screens, s => s.Contains("今回協力してくれたユーザー") && s.Contains("[m_Register_Accept]") && s.Contains("フレンドポイント [0066FF]10[-]を獲得しました！"));
		Assert.True(shown.IndexOf("Load scene City_RS", shown.IndexOf("Load scene BattleBase")) > 0, shown);
		Assert.Contains("[_jewelButton]", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);

		// Bob's own folder, so the friend list read is the helper's.
		UnityEngine.MonoBehaviour bob = LoggedInBeside("helper");   // the helper has Alice's request
		RS.SelvaTec.WebAPI.getFriendList(bob);
		WebApiTests.Wait(RS.SelvaTec.WebAPI.isDone);
		Assert.Single(RS.SelvaTec.WebAPI.getResponseKeyList("requestList"));
	}

	// A helper who is a friend already (as the helper list marks it, the friend screen not opened since the start) isn't offered for
	// registration: its window only thanks the friend
	[Fact]
	public void AHelperWhoIsAFriendIsNotOfferedForRegistration()
	{
		SetUpTwoParties();
		UnityEngine.MonoBehaviour mb = WebApiTests.Start(srv.BaseUrl);
		// The order matters: Alice must apply before Bob can accept.
		foreach (string device in new[] { "persistent", "helper" })   // Alice applies, Bob (the helper) accepts
		{
			UnityEngine.Application.persistentDataPath = Path.Combine(dir, device);
			UnityEngine.PlayerPrefs.Reload();
			RS.User.Login(mb);
			WebApiTests.Wait(RS.User.isDone);
			if (device == "persistent") RS.SelvaTec.WebAPI.applyFriend(mb, 100001);
			else RS.SelvaTec.WebAPI.acceptFriend(mb, 100002);
			WebApiTests.Wait(RS.SelvaTec.WebAPI.isDone);
		}
		// Run after the friendship is set up, so the helper list marks Bob as a friend.
		string shown = Play(Then(ToTheBattle, Then(Then(Then(Sorties, "wait 40", "until クリアタイムボーナス", "until クリアタイムボーナス"), ThroughTheResult), "tap m_Non_Register", "wait 10")));
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("今回協力してくれたフレンド") && s.Contains("[m_Non_Register]"));
		Assert.DoesNotContain("[m_Register_Accept]", shown);
		Assert.Contains("[BattleButton]", LastScreen(shown));
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	// A battle lost by its time limit (here shortened to 5 s, in this process's host) offers a continue for jewels: with too few the game's
	// alert says so and its OK brings the continue window back, whose give up ends the battle (endBattle lost) and goes back to the town,
	// which takes touches again
	[Fact]
	public void ALostBattlesContinueWithTooFewJewelsShowsTheAlertAndGiveUpGoesBackToTheTown()
	{
		GameHost host = LostBattle();
		Assert.Contains("[continueButton]", host.Screen());
		Assert.True(host.Tap("continueButton"));
		// One second for the jewel alert to replace the continue window.
		host.Wait(1f);
		Assert.Contains("聖霊石が足りないためコンティニューできません。", host.Screen());
		Assert.DoesNotContain("[continueButton]", host.Screen());
		Assert.True(host.Tap("okButton"));
		host.Wait(1f);
		Assert.Contains("[giveupButton]", host.Screen());
		Assert.True(host.Tap("giveupButton"));
		// Ten seconds for the town to load before its button is tapped.
		host.Wait(10f);
		Assert.True(host.Tap("BattleButton"));   // the town takes touches again
	}

	// A lost battle continued for the fairy's jewels: the time limit and the king's life start again and the battle goes on
	[Fact]
	public void ALostBattleContinuesForJewels()
	{
		// Jewels are collected in the town before the sortie, so the continue can be paid for.
		GameHost host = LostBattle("tap m_dummy", "wait 1", "tap E_TM_Fairy01", "wait 2", "tap btn_alertCross", "wait 1");
		SwipeBattle battle = UnityEngine.Object.FindObjectOfType<SwipeBattle>();
		Assert.True(host.Tap("continueButton"));
		host.Wait(3f);
		Assert.Equal(SwipeBattle.GameStat.Battle, battle.GetGameStat());
		Assert.InRange(battle.GUI_Battle.battleTimeLimit, 2f, 4.9f);   // the 5 s again, running since the fade (1 s)
		Assert.Equal(90, SharePlayerDB.instance.GetPlayerData().jewel);
		Assert.DoesNotContain("[continueButton]", host.Screen());
	}

	// From the town's sortie into the battle in this process's host, its time limit shortened to 5 s, one unit sent behind the king
	// and the time run out
	GameHost LostBattle(params string[] inTheTown)
	{
		// The 5 s limit keeps the lost battle short.
		GameHost host = IntoTheBattle(5, inTheTown);
		host.Tap("unit0");
		host.Touch(320, 50, 2);
		// Eight seconds outlasts the 5 s limit, so the continue window is up on return.
		host.Wait(8f);
		return host;
	}
}
