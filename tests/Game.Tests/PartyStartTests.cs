using System.IO;
using System.Linq;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>A party of fewer than five troops in a battle, from the town, as a user drives it; two accounts set up beside the game.</summary>
public partial class StartTests
{
	// Jobs 15, 26: a town founded with the tutorial gacha's troops holds five parties, each with its leader: party 1's new leader applies at
	// once and is kept for the next start, as is party 2 made the main one, on which the editor and the sortie confirm open; the confirm
	// turns to パーティー3 and back, and sends party 2's troops into the battle
	[Fact]
	public void ANewTownsPartyEditIsKeptAndItsSecondPartySorties()
	{
		SetUpWithParty(LoggedInBeside("helper"), "Bob");
		MonoBehaviour mb = NewAccountLoggedInBeside();
		// Each step waits for its reply before the next: name, home town, living area, the
		// tutorial gacha, setup, then the versus introduction.
		foreach (System.Action setup in new System.Action[] { () => User.setName(mb, "Alice"), () => User.setHomeTown(mb, 1), () => User.setlivingArea(mb, 2),
			() => RS.SelvaTec.WebAPI.turnGacha(mb, 1, 1, 2), () => User.makeUserInit(mb), () => PastTheVersusIntroduction(mb) })
		{
			setup();
			Wait(RS.SelvaTec.WebAPI.isDone);
		}
		string[] leaderList = { "tap BG_TM_Brck_001_01", "wait 2", "tap TroopsOrganize", "wait 3", "tap unitSimpleViewPrefab", "wait 3" };
		string other = InTown(leaderList).Contains("[_widget1]\n  選択中") ? "_widget2" : "_widget1";   // a troop other than the leader
		// A later start that makes the other troop party 1's leader and goes back to the barracks'
		// menu.
		string shown = Play(Then(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap m_dummy", "wait 1"), Then(leaderList, "tap " + other, "wait 3", "tap btNext", "wait 2", "tap btLeader", "wait 2", "tap back", "wait 3")));
		Assert.DoesNotContain("リーダー武将がいません", shown);
		Assert.Contains("[TroopsOrganize]", LastScreen(shown));   // applied: back at the barracks' menu

		// Only the first four commands, so the barracks' party view opens without picking a troop;
		// btPrevious goes to party 2.
		shown = Play(Then(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap m_dummy", "wait 1"), Then(leaderList.Take(4).ToArray(), "tap btPrevious", "wait 2", "tap unitSimpleViewPrefab", "wait 3", "tap town", "wait 3", "tap BattleButton", "wait 2",
			"tap Quest", "wait 5", "tap quest1", "wait 2", "tap stage0", "wait 2", "tap selectButton", "wait 2", "tap nextPartyButton", "wait 2", "tap prevPartyButton", "wait 2", "tap sortieButton", "wait 15",
			"tap unit0", "touch 320 700", "wait 3", "tap unit1", "touch 320 700", "wait 3")));
		Assert.Contains("[" + other + "]\n  選択中", shown);
		// The editor shows party 2 of 5.
		Assert.Contains("2/5", shown.Split("---- screen ----").First(s => s.Contains("[btNext]")));
		// The sortie confirm moved on to party 3, then came back before the sortie.
		Assert.Contains(shown.Split("---- screen ----"), s => s.Contains("パーティー3\n  [sortieButton]") && s.Contains("[prevPartyButton]"));
		// The population, which is the third number under SwipeBattle on each battle screen.
		int[] population = System.Text.RegularExpressions.Regex.Matches(shown, @"SwipeBattle\n  \d+\n  [\d.]+\n  (\d+)\n").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(2, population.Distinct().Count());   // party 2's one troop sent, its empty second slot sends none
		NoFault(shown);
	}

	// A party of two in a battle with no helper (the defense preview), its last slot empty: the hits on the enemies count as combos
	// and throw nothing
	[Fact]
	public void APartyUnderFivesHitsCountWithItsLastSlotEmpty()
	{
		SetUpTwoPartiesPastTheTutorials();
		MonoBehaviour mb = LoggedInBeside("persistent");   // Alice keeps two troops in party 1
		RS.SelvaTec.WebAPI.setOffenseParty(mb, new() { new PartyListItem(1, 1, 2, 0, 0, 0).getDictionary() }, 0);
		Wait(RS.SelvaTec.WebAPI.isDone);
		GameHost host = new GameHost(dir);
		// The same command loop as IntoTheBattle, ending in the defense preview's battle.
		foreach (string command in Then(Then(ToTheTown, "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1"), Then(EditDefense, "tap prefab0", "wait 3", "tap _widget1", "wait 3", "tap preview", "wait 20")))
		{
			string[] c = command.Split(' ', 2);
			if (c[0] == "tap") host.Tap(c[1]);
			else if (c[0] == "wait") host.Wait(float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture));
			else for (int i = 0; i < 60 && !host.Screen().Contains(c[1]); i++) host.Wait(1f);
		}
		SwipeBattle battle = Object.FindObjectOfType<SwipeBattle>();
		StringWriter log = new StringWriter();
		// The log is captured so any exception thrown during the hits can be found afterwards.
		Debug.log = log;
		int combos = 0;
		// At most 20 rounds, stopping at the first combo.
		for (int i = 0; i < 20 && combos == 0; i++)
		{
			// Alternates the party's two slots.
			host.Tap("unit" + i % 2);
			host.Touch(320, 700, 2);
			host.Wait(2f);
			combos = battle.GUI_Battle.comboCount;
		}
		// The log goes back to stderr before the asserts, so a failure does not leave it captured.
		Debug.log = System.Console.Error;
		Assert.True(combos > 0);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
