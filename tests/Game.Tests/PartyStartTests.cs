using System.IO;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>A party of fewer than five troops in a battle, from the town, as a user drives it; two accounts set up beside the game.</summary>
public partial class StartTests
{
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
		foreach (string command in Then(Then(ToTheTown, "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2"), Then(EditDefense, "tap prefab0", "wait 3", "tap _widget1", "wait 3", "tap preview", "wait 20")))
		{
			string[] c = command.Split(' ', 2);
			if (c[0] == "tap") host.Tap(c[1]);
			else if (c[0] == "wait") host.Wait(float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture));
			else for (int i = 0; i < 60 && !host.Screen().Contains(c[1]); i++) host.Wait(1f);
		}
		SwipeBattle battle = Object.FindObjectOfType<SwipeBattle>();
		StringWriter log = new StringWriter();
		Debug.log = log;
		int combos = 0;
		for (int i = 0; i < 20 && combos == 0; i++)
		{
			host.Tap("unit" + i % 2);
			host.Touch(320, 700, 2);
			host.Wait(2f);
			combos = battle.GUI_Battle.comboCount;
		}
		Debug.log = System.Console.Error;
		Assert.True(combos > 0);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
