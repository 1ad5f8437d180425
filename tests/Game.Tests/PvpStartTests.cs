using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Versus, its history and ranking, the defense lines and the guardians, from the town, as a user drives them; two accounts set up beside the game.</summary>
public partial class StartTests
{
	// Two accounts with their parties (SetUpTwoParties), this device's past both tutorials (the versus one ends at step 12)
	void SetUpTwoPartiesPastTheTutorials()
	{
		SetUpTwoParties();
		PlayerPrefs.SetInt("TutorialStep", 12);
		PlayerPrefs.Save();
	}

	// The defense facility's editor, its first line's first slot
	static readonly string[] EditDefense = { "tap BG_TM_Dfns_001_01", "wait 2", "tap DefenseOrganize", "wait 3" };

	// Job 33: a troop picked for the first line's first slot counts its cost against the castle's, and back applies the lines
	[Fact]
	public void DefenseLinesAreEditedAndAppliedFromTheDefenseFacility()
	{
		SetUpTwoPartiesPastTheTutorials();
		string shown = InTown(Then(EditDefense, "tap prefab0", "wait 3", "tap _widget1", "wait 3", "tap back", "wait 3"));
		Assert.Contains("防衛ライン1", shown);
		Assert.Contains("武将選択", shown);
		Assert.Contains("[ffffff]4 / 14[-]", shown);
		Assert.DoesNotContain("[autoSetting]", LastScreen(shown));
		NoFault(shown);
	}

	// The auto-setup fills the lines over the castle's cost: back is refused with the game's text, the editor stays
	[Fact]
	public void DefenseLinesOverTheirCostAreRefused()
	{
		SetUpTwoPartiesPastTheTutorials();
		string shown = InTown(Then(EditDefense, "tap autoSetting", "wait 2", "tap back", "wait 3"));
		Assert.Matches("\\[ff0000\\]\\d+\\[-\\] / 14", shown);
		Assert.Contains("コストオーバーです", LastScreen(shown));
		Assert.Contains("[autoSetting]", LastScreen(shown));
		NoFault(shown);
	}
}
