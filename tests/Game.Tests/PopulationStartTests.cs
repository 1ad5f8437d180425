using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle's population is the town's, bought back with jewels; the boss's hit (jobs 26, 27).</summary>
public partial class StartTests
{
	// The battle takes the town's population (the scene's own is more), its sorties spend it; the lost battle's window shows
	// what was spent, and its give up leaves the town the rest
	[Fact]
	public void TheBattleSpendsTheTownsPopulationAndTheTownKeepsTheRest()
	{
		// A 5-second limit, so the battle ends lost and its window appears.
		GameHost host = IntoTheBattle(5);
		SwipeBattle battle = Object.FindObjectOfType<SwipeBattle>();
		long town = SharePlayerDB.instance.GetPlayerData().population;
		Assert.InRange(battle.GUI_Battle.liveNum, town - battle.MaxSortie - 1, town);   // (the HUD shows the population cut to a whole number)
		host.Tap("unit0");
		// Touching near the top sends the unit off.
		host.Touch(320, 50, 2);
		host.Wait(8f);
		Assert.True(host.Tap("giveupButton"));
		long spent = town - SharePlayerDB.instance.GetPlayerData().population;
		// Something was spent, but never the whole town.
		Assert.InRange(spent, 1, town - 1);
		// The window shows the amount with group separators, e.g. 1234 as "1,234".
		Assert.Contains("\n  " + spent.ToString("#,0") + "\n", host.Screen());
		host.Wait(10f);
		Assert.Contains("/10,000", host.Screen());   // the town's header
	}

	// Short of a stage's population, the world map's recovery for jewels fills the town's population to the castle's maximum
	// (the town's before it and the share of the maximum the product brings)
	[Fact]
	public void ARecoveryBoughtOnTheWorldMapAddsToTheTownsPopulation()
	{
		NewTownAccount();
		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap E_TM_Fairy01", "wait 2", "tap btn_alertCross",
			"wait 1", "tap BattleButton", "wait 2", "tap Quest", "wait 5", "tap quest0", "wait 2", "tap stage0", "wait 2", "tap okButton", "wait 3"));
		Assert.Contains("人口を全回復しますか？", shown);
		// After the recovery, the town is full.
		Assert.Contains("10,000/10,000", LastScreen(shown));
	}

	// The boss's hit reaches a unit its trigger touches while the hit is on: the unit takes the boss's attack power and is
	// knocked back as far as the attack says
	[Fact]
	public void TheBossesHitReachesTheUnitItTouches()
	{
		GameHost host = IntoTheBattle();
		SwipeBattle battle = Object.FindObjectOfType<SwipeBattle>();
		host.Tap("unit0");
		host.Touch(320, 50, 2);
		UnitBase unit = battle.GetUnitList(u => u.PlayerNumber == SwipeBattle.PLAYER_TEAM && u.IsSoldier()).Single();
		SwipeBossBase boss = battle.CreateBoss(101, Vector3.zero).GetComponent<SwipeBossBase>();   // the boss data's boss in the field's middle
		Collider hit = boss.attackHitObject.GetComponent<Collider>();
		// Waits up to 6 seconds, in 0.1-second steps, until the boss's hit is on.
		for (int i = 0; i < 60 && !hit.enabled; i++) host.Wait(0.1f);
		// One unit in front of the boss along z, inside its trigger.
		unit.transform.position = boss.transform.position + Vector3.forward;
		host.Wait(0.2f);
		// The boss's attack power is 50.
		Assert.Equal(unit.GetMaxVitality() - 50f, unit.GetVitality());
		Assert.InRange(unit.transform.position.z, 5f, 7f);   // knocked back by the attack's 5
	}
}
