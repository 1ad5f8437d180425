using System.Linq;
using Xunit;

public partial class StartTests
{
	// The game in this process's host, from the town's world map into the battle of the second quest's first stage, after the
	// commands given in the town, with the stage's time limit shortened where one is given
	GameHost IntoTheBattle(int limitTime = 0, params string[] inTheTown)
	{
		SetUpTwoParties();
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", srv.BaseUrl);
		GameHost host = new GameHost(dir);
		// The town's commands go in just before the tap on BattleButton.
		int battleButton = System.Array.IndexOf(ToTheBattle, "tap BattleButton");
		foreach (string command in ToTheBattle.Take(battleButton).Concat(inTheTown).Concat(ToTheBattle.Skip(battleButton)))
		{
			// Only the first space splits, so the rest of the command stays whole.
			string[] c = command.Split(' ', 2);
			// Wait times parse with the invariant culture, so "2.5" reads the same on any machine.
			if (c[0] == "tap") host.Tap(c[1]);
			else if (c[0] == "wait") host.Wait(float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture));
			else for (int i = 0; i < 60 && !host.Screen().Contains(c[1]); i++) host.Wait(1f);
			// The limit is set right after the stage is picked, on every stage the quest data
			// holds.
			if (limitTime > 0 && command == "tap selectButton")
				foreach (Share.StageInformation stage in ShareQuestDB.Instance.GetStageInfos()) stage.LimitTime = limitTime;
		}
		return host;
	}

	// Job 27, the boss: the first wave brings no boss, the second the boss of the boss data (its full life, carrying the server's drop of
	// that wave); the units the touches send beat it, and its fall ends the last wave and wins the battle; the HUD's gold counts each drop once
	[Fact]
	public void TheSecondWaveBringsTheBossWhoseFallWinsTheBattle()
	{
		GameHost host = IntoTheBattle();
		SwipeBattle battle = UnityEngine.Object.FindObjectOfType<SwipeBattle>();
		Assert.Empty(battle.GetUnitList(unit => unit.IsBoss()));
		UnitBase boss = null;
		Share.DropItemData drop = null;
		// At most 40 rounds, and none once the battle has left its Battle state.
		for (int i = 0; i < 40 && battle.GetGameStat() == SwipeBattle.GameStat.Battle; i++)
		{
			// Cycles the six slots and four touch points: x = 240, 280, 320, 360.
			host.Tap("unit" + i % 6);
			host.Touch(240 + 40 * (i % 4), 700, 2);
			host.Wait(2f);
			// The boss is caught the first time it shows up; its life and drop are checked then.
			if (boss == null && (boss = battle.GetUnitList(unit => unit.IsBoss()).FirstOrDefault()) != null)
			{
				Assert.Equal(200f, boss.GetMaxVitality());
				Assert.NotNull(drop = boss.ItemData);
			}
		}
		Assert.NotNull(boss);
		Assert.True(boss.IsDead());
		// Either state counts, since the win may still be playing its sequence.
		Assert.Contains(battle.GetGameStat(), new[] { SwipeBattle.GameStat.WinSeq, SwipeBattle.GameStat.Win });
		host.Wait(3f);
		Assert.Equal(100 + drop.dropGold, battle.GUI_Battle.getGold);   // the HUD's gold: the first wave's drop, which one soldier carries, and the boss's
	}

	// Job 27: units in reach of their target keep dealing damage, each shot fired from an attack motion played again (a heavy tank's
	// blast reaching the boss's body): the party's leader alone, sent again and again, ends the battle, won or lost, before the clock
	[Fact]
	public void ThePartysLeaderAloneEndsTheBattleBeforeTheClock()
	{
		GameHost host = IntoTheBattle();
		SwipeBattle battle = UnityEngine.Object.FindObjectOfType<SwipeBattle>();
		// At most 60 rounds of 3 seconds each.
		for (int i = 0; i < 60 && battle.GetGameStat() == SwipeBattle.GameStat.Battle; i++)
		{
			host.Tap("unit0");
			host.Touch(320, 700, 2);
			host.Wait(3f);
		}
		Assert.NotEqual(SwipeBattle.GameStat.Battle, battle.GetGameStat());
		// Time still left on the clock shows the battle ended before it ran out.
		Assert.True(battle.GUI_Battle.battleTimeLimit > 0f);
	}

	// A slot's skill button fires only when its special attack is ready: a chosen sub troop's (which has none to fire) and the
	// leader's before its combos fill it are ignored, the battle going on
	[Fact]
	public void ASkillButtonWithoutAReadySpecialAttackIsIgnored()
	{
		GameHost host = IntoTheBattle();
		SwipeBattle battle = UnityEngine.Object.FindObjectOfType<SwipeBattle>();
		host.Tap("unit1");
		// The sub troop's skill and then the leader's, neither of them ready yet.
		host.Tap("skill1");
		host.Tap("skill0");
		host.Wait(1f);
		// Still the slot chosen by tapping unit1, since the ignored skills changed nothing.
		Assert.Equal(1, battle.GUI_Battle.sortieUnit);
		Assert.True(battle.GUI_Battle.unitSlots[1].isUIButtonActive);
		Assert.False(battle.GUI_Battle.unitSlots[1].isVisibleEffect);
		Assert.Equal(SwipeBattle.GameStat.Battle, battle.GetGameStat());
	}
}
