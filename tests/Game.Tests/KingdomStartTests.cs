using System.Linq;
using System.Text.RegularExpressions;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

public partial class StartTests
{
	// The kingdom's info screen picks the living area and the home town from their drop-down lists (each change announced), and
	// keeps them as it closes: the server has them at the next login.
	[Fact]
	public void TheKingdomsAreasPickedFromTheirListsAreKeptForTheNextLogin()
	{
		MonoBehaviour mb = NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Cstl_001_03", "wait 1",
			"tap KingdomInfo", "wait 2", "tap livingArea", "wait 1", "tap area3", "wait 1", "tap btn_alertCross", "wait 1",
			"tap homeTownArea", "wait 1", "tap area5", "wait 1", "tap btn_alertCross", "wait 1", "tap back", "wait 2"));
		Assert.Contains("地域の設定を変更しました", shown);
		Assert.DoesNotContain("no button", shown);
		Assert.DoesNotContain("Exception", shown);

		// A fresh login reads back what the server stored when the info screen closed.
		User.Login(mb);
		Wait(User.isDone);
		Assert.Equal(new[] { 4, 3 }, new[] { User.HomeTownAreaNo(), User.LivingTownAreaNo() });   // 宮城県, 岩手県
	}

	// The header's population counts up by the castle's soldier production a second, to the castle rank's maximum population.
	[Fact]
	public void TheHeadersPopulationCountsUpToTheCastlesMaximum()
	{
		NewTownAccount();

		string shown = Play(Then(ToTheTown, "wait 2", "tap mCloseButton", "wait 2", "tap closeBtn", "wait 3"));
		// The header's "n/10,000" lines, commas dropped: "1,234" gives 1234.
		int[] counts = Regex.Matches(shown, @"\n  ([\d,]+)/10,000\n").Select(m => int.Parse(m.Groups[1].Value.Replace(",", ""))).ToArray();
		// It rose over the three seconds and stayed under the maximum.
		Assert.True(counts.Length > 1 && counts.Last() > counts.First() && counts.Last() < 10000, shown);
	}
}
