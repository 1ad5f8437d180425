using System.Linq;
using System.Text.RegularExpressions;
using RS.SelvaTec;
using UnityEngine;
using Xunit;

/// <summary>The troop and item screens from the town, as a user drives them; the troops and items drawn from the gacha beside the game.</summary>
public partial class StartTests
{
	// The town after the day's notice and login bonus, then the commands.
	string InTown(params string[] commands) => Play(Then(Then(ToTheTown, "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1"), commands));

	// The first two rows of the troops' sale, sold for the gold a test spends.
	static readonly string[] SellTwo = { "tap BG_TM_Cstl_001_03", "wait 2", "tap Sale", "wait 3", "tap troopsButton", "wait 3", "tap _widget1", "wait 1", "tap _widget2",
		"wait 1", "tap _sellButton", "wait 2", "tap close", "wait 3", "tap town", "wait 3" };

	/// <summary>
	/// Fails the test on either text anywhere in the record, whatever the checks before it passed.
	/// </summary>
	static void NoFault(string shown)
	{
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);
	}

	// Job 14
	[Fact]
	public void TroopsAreListedSortedLockedFromTheirStatusAndSoldButNotALockedOne()
	{
		// The draws go to the account before the town is played, so the troops are there when it
		// loads. One turn of ten draws already meets Count > 0.
		TroopsTests.DrawUntil(NewTownAccount(), (troops, items) => troops.Count > 0);
		string shown = InTown("tap BG_TM_Brck_001_01", "wait 2", "tap Troops", "wait 3", "tap button", "wait 1", "tap SortButton3", "wait 1", "tap town", "wait 3",
			"tap BG_TM_Cstl_001_03", "wait 2", "tap Sale", "wait 3", "tap troopsButton", "wait 3", "hold _widget1 1", "wait 2", "tap ibq", "wait 1", "tap back", "wait 3",
			"tap _widget1", "wait 1", "tap _widget2", "wait 1", "tap _sellButton", "wait 2", "tap close", "wait 3");
		// Ten troops, from that one turn of ten draws.
		Assert.Contains("所持数： [ffffff]10[-] / 50", shown);
		Assert.DoesNotContain("[_sellButton]", shown.Split("[troopsButton]")[0]);   // the side panel's sale and combine parts only in their modes
		Assert.DoesNotContain("[_backButton]", shown.Split("[troopsButton]")[0]);
		Assert.Contains("1 / 10", shown);
		Assert.Matches("No\\.000[1-7]", shown);
		Assert.Contains("保護しました", shown);
		Assert.Contains("100ゴールドで", shown);   // the second troop only
		// Of the two picked, the first was locked by the hold, so only one is sold: 10 - 1 = 9.
		Assert.Contains("所持数： [ffffff]9[-] / 50", LastScreen(shown));
		NoFault(shown);
	}

	// Job 15
	[Fact]
	public void PartiesAreEditedAndAppliedOnlyWhenEachHasItsLeader()
	{
		TroopsTests.DrawUntil(NewTownAccount(), (troops, items) => troops.Count > 0);
		// The first back, with no leader set, brings the leaderless alert, which its cross closes.
		// Then four rounds of next and random fill step through the parties.
		string shown = InTown(new[] { "tap BG_TM_Brck_001_01", "wait 2", "tap TroopsOrganize", "wait 3", "tap back", "wait 2", "tap btn_alertCross", "wait 1",
			"tap unitSimpleViewPrefab", "wait 3", "tap _widget1", "wait 3", "tap btSkillInfo", "wait 1", "tap btClose", "wait 1" }
			.Concat(Enumerable.Repeat(new[] { "tap btNext", "wait 1", "tap btRandom", "wait 1" }, 4).SelectMany(c => c)).Append("tap back").Append("wait 3").ToArray());
		Assert.Contains("リーダー武将がいません", shown);
		// Four taps of btNext from the first party reach the fifth.
		Assert.Contains("パーティー5", shown);
		// The last back leaves the edit screen, which it does only when every party has its
		// leader.
		Assert.DoesNotContain("[btRandom]", LastScreen(shown));
		NoFault(shown);
	}

	// Job 16: the power-up; the evolution in TroopsTests. Then with no material, and with too little gold for the next, its own alerts
	[Fact]
	public void ATroopIsPoweredUpWithAnotherAndTheResultShown()
	{
		TroopsTests.DrawUntil(NewTownAccount(), (troops, items) => troops.Count > 0);
		// SellTwo comes first, for the gold. The three _nextTrigger taps step through the result.
		// The combine with no material brings the material alert, which its cross closes before
		// the second try.
		string shown = InTown(Then(SellTwo, "tap BG_TM_Brck_001_01", "wait 2", "tap TroopsMix", "wait 3", "tap bt_powerup", "wait 3", "tap _widget1", "wait 3",
			"tap selectMaterialButton", "wait 3", "tap _widget1", "wait 1", "tap _backButton", "wait 3", "tap combineButton", "wait 10",
			"tap _nextTrigger", "wait 3", "tap _nextTrigger", "wait 3", "tap _nextTrigger", "wait 3", "tap combineButton", "wait 3", "tap btn_alertCross", "wait 1",
			"tap selectMaterialButton", "wait 3", "tap _widget1", "wait 1", "tap _backButton", "wait 3", "tap combineButton", "wait 3"));
		Assert.Contains("[504020]1→[0066FF]2[-]", shown);
		Assert.DoesNotContain("[_itemSimpleViewPrefab]", shown);   // no weapon production's view on the result
		Assert.Contains("素材が足りません", shown);
		Assert.Contains("ゴールドが足りません", LastScreen(shown));   // 200 gold for the troop at level 2, 100 left
		Assert.DoesNotContain("通信エラー", shown);
		NoFault(shown);
	}

	// Job 17: the fairy's jewels, taken beside the game, pay for the unequipping
	[Fact]
	public void AWeaponIsEquippedAndUnequipped()
	{
		MonoBehaviour mb = NewTownAccount();
		TroopsTests.DrawUntil(mb, (troops, items) => items.Any(i => i[0] == 3 && i[1] == 103));
		WebAPI.getBonusNpc(mb, 2);
		WebApiTests.Wait(WebAPI.isDone);
		string shown = InTown(Then(SellTwo, "tap BG_TM_Brck_001_01", "wait 2", "tap WeaponCreate", "wait 3", "tap EquipmentButton", "wait 3", "tap _widget1", "wait 3",
			"tap itemViewsRoot", "wait 3", "tap TabButton3", "wait 1", "tap _widget1", "wait 3", "tap buttonEquipWeapon", "wait 3",
			"tap buttonUnEquipWeapon", "wait 2", "tap okButton", "wait 5"));
		// The equip preview's value before and after; only the first match is read.
		Match preview = Regex.Match(shown, @"\[ffffff\](\d+)　→　\[0066ff\](\d+)\[-\]");
		Assert.Equal(int.Parse(preview.Groups[1].Value) + 5, int.Parse(preview.Groups[2].Value));   // 軍旗: the sortie gauge +5
		Assert.Contains("レベル：1\n  軍旗", shown);
		Assert.Contains("レベル：1\n  装備なし", LastScreen(shown));
		NoFault(shown);
	}

	// Job 18: a third troop sold for the gold of a later power-up, whose result shows none of the production's
	[Fact]
	public void AWeaponIsProducedFromItsRecipesMaterials()
	{
		TroopsTests.DrawUntil(NewTownAccount(), (troops, items) => new[] { 201, 202 }.All(no => items.Any(i => i[0] == 5 && i[1] == no)));
		// Take(10) stops before _sellButton, so _widget3 is picked too and three troops are sold.
		string shown = InTown(Then([.. SellTwo.Take(10), "tap _widget3", "wait 1", .. SellTwo.Skip(10)], "tap BG_TM_Brck_001_01", "wait 2", "tap WeaponCreate", "wait 3",
			"tap ProductionButton", "wait 3", "tap _widget1", "wait 3", "tap produceButton", "wait 5", "tap _evtTrigger", "wait 3", "tap TroopsMix", "wait 3",
			"tap bt_powerup", "wait 3", "tap _widget1", "wait 3", "tap selectMaterialButton", "wait 3", "tap _widget1", "wait 1", "tap _backButton", "wait 3", "tap combineButton", "wait 10"));
		int[] ore = Regex.Matches(shown, "鉄鉱石\n  (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		// The production spends one 鉄鉱石, so the count on the last screen showing it is one below
		// the first.
		Assert.Equal(ore.First() - 1, ore.Last());
		// The last screen before the power-up's own screens must still be production's, so closing
		// the production's result comes back there.
		Assert.Contains("[produceButton]", shown.Split("---- screen ----").TakeWhile(s => !s.Contains("[bt_powerup]")).Last());
		Assert.Contains("[_nextTrigger]", LastScreen(shown));
		Assert.DoesNotContain("[_evtTrigger]", LastScreen(shown));
		NoFault(shown);
	}

	// Job 19: a weapon drawn too, as the sale opens on the weapons, whose rows the materials' list then takes over (an empty list drops its rows,
	// and the rows made again are named on from the last)
	[Fact]
	public void ItemsAreListedByKindAndSold()
	{
		// Type 3 items for the weapons the sale opens on, and type 5 for the materials' tab.
		TroopsTests.DrawUntil(NewTownAccount(), (troops, items) => items.Any(i => i[0] == 3) && items.Any(i => i[0] == 5));
		string shown = InTown("tap BG_TM_Cstl_001_03", "wait 2", "tap Items", "wait 3", "tap TabButton2", "wait 2", "tap town", "wait 3",
			"tap BG_TM_Cstl_001_03", "wait 2", "tap Sale", "wait 3", "tap itemButton", "wait 3", "tap TabButton2", "wait 2", "tap _widget1", "wait 2",
			"tap btSellNumOk", "wait 2", "tap btSell", "wait 3");
		Assert.Contains("武具素材", shown);
		// Which material comes first depends on the draws.
		Assert.Matches("(鉄鉱石|木材|魔石) 1個を売却します。", shown);
		Assert.DoesNotContain("Exception", shown);
	}
}
