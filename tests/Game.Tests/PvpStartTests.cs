using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static WebApiTests;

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

	// Bob's account on another device (beside the game) with its party and its three defense lines (two troops on the first, one on each
	// of the others, as the editor sends the three), then Alice's on this
	// device, past both tutorials, with its party
	void SetUpDefenderAndAttacker()
	{
		MonoBehaviour mb = LoggedInBeside("defender");
		SetUpWithParty(mb, "Bob");
		RS.SelvaTec.WebAPI.setDefenseParty(mb, new() { new RS.PvPTutorialDoneWaveListParam(0, 1, 2, 0, 0, 0).getDictionary(), new RS.PvPTutorialDoneWaveListParam(0, 3, 0, 0, 0, 0).getDictionary(),
			new RS.PvPTutorialDoneWaveListParam(0, 4, 0, 0, 0, 0).getDictionary() });
		Wait(RS.SelvaTec.WebAPI.isDone);
		SetUpWithParty(NewAccountLoggedInBeside(), "Alice");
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
		Assert.Matches("\\[ffffff\\][1-9] / 14\\[-\\]", shown);
		Assert.DoesNotContain("[autoSetting]", LastScreen(shown));
		NoFault(shown);
	}

	// Job 33's preview: the lines applied, the preview battle (no VS medal) fights them behind their wall; its won end offers the
	// retry, which loads it again, and its end button goes back to the town
	[Fact]
	public void TheDefensePreviewFightsTheOwnLinesAndRetriesOrEnds()
	{
		SetUpTwoPartiesPastTheTutorials();
		string shown = InTown(Then(Then(EditDefense, "tap prefab0", "wait 3", "tap _widget1", "wait 3", "tap preview", "wait 20"),
			Sorties.Select(c => c == "tap unit5" ? "tap unit0" : c).Concat(new[] { "until [previewEndCancel]", "tap previewEndCancel", "wait 20", "tap previewEndButton", "wait 20" }).ToArray()));
		Assert.Contains("模擬戦ではＶＳメダルを消費しません", shown);
		Assert.Contains("[previewEndAccept]", shown);
		Assert.Equal(3, shown.Split("Load scene BattleBase").Length);
		Assert.Contains("Load scene City_RS", shown.Substring(shown.LastIndexOf("Load scene BattleBase")));
		NoFault(shown);
	}

	// Job 33's preview from the last line: its wall button before the first sortie scouts the lines as the versus scout does, and its end
	// button goes back to the editor on that line
	[Fact]
	public void TheDefensePreviewReturnsToTheLineItStartedFrom()
	{
		SetUpTwoPartiesPastTheTutorials();
		string shown = InTown(Then(EditDefense, "tap next", "wait 2", "tap next", "wait 2", "tap prefab0", "wait 3", "tap _widget1", "wait 3", "tap preview", "wait 20",
			"tap previewWallButton", "wait 3", "tap scoutLastLine", "wait 2", "tap scoutCompleteButton", "wait 2", "tap previewEndButton", "wait 20"));
		Assert.Contains("[scoutCompleteButton]\n  Lv.1\n", shown);   // the scout on the last line, its troop in the first slot
		Assert.Contains("Load scene City_RS", shown.Substring(shown.LastIndexOf("Load scene BattleBase")));
		Assert.Contains("最終防衛ライン", LastScreen(shown));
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

	// The fairy's jewels buy a VS medal from the versus hub's search (its confirm opens the medal shop), then back to the hub
	static string[] ToTheVersusHubWithAMedal => Then(Visitors, "tap E_TM_Fairy01", "wait 2", "tap btn_alertCross", "wait 1", "tap BattleButton", "wait 2",
		"tap Versus", "wait 3", "tap searchButton", "wait 2", "tap _btCancel", "wait 3", "tap _widget1", "wait 2", "tap okButton", "wait 3", "tap back", "wait 3");

	// Job 30: the search matches Bob, whose lines the versus battle fights; the next search matches again and the escape ends the
	// battle, back to the town
	[Fact]
	public void TheVersusSearchMatchesAnotherAccountsLinesSearchesNextAndEscapes()
	{
		SetUpDefenderAndAttacker();
		string shown = InTown(Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 20", "tap m_goNextSearchButton", "wait 1", "tap searchAccept", "wait 20",
			"tap m_goBattleCancelButton", "wait 1", "tap escapeAccept", "wait 20"));
		Assert.Contains("VSメダルを[0066ff]1[-]枚回復しますか？", shown);
		Assert.Contains("兵士を配置して今すぐバトルスタート！", shown);
		Assert.Equal(3, shown.Split("Load scene BattleBase").Length);
		Assert.Contains("Load scene City_RS", shown.Substring(shown.LastIndexOf("Load scene BattleBase")));
		NoFault(shown);
	}

	// Job 30's next search answered with no opponent (Bob's lines taken off meanwhile, its code 170101) ends the battle in the town
	[Fact]
	public void AVersusNextSearchWithNoOpponentLeftGoesBackToTheTown()
	{
		SetUpDefenderAndAttacker();
		beside = () => { RS.SelvaTec.WebAPI.setDefenseParty(LoggedInBeside("defender"), new()); Wait(RS.SelvaTec.WebAPI.isDone); };
		string shown = InTown(Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 20", "until 兵士を配置して今すぐバトルスタート！", "beside",
			"tap m_goNextSearchButton", "wait 1", "tap searchAccept", "wait 20"));
		Assert.Equal(2, shown.Split("Load scene BattleBase").Length);
		Assert.Contains("Load scene City_RS", shown.Substring(shown.LastIndexOf("Load scene BattleBase")));
		NoFault(shown);
	}

	// Job 30 to its end: all the tactics and the scout bought (the scout looking at the second and last lines), the sorties (five slots, no
	// helper in a versus battle) beat Bob's first line, its wall, his second line and wall, and his last line and its wall, the last to fall, each line's troops fought behind their wall; the win sends endPvpBattle with the three walls, whose answer the result shows (each troop's level up from the walls'
	// experience, the versus points won), then back to the town (its versus hub) with each wall's gold; the battle's detail in the history shows the walls
	// broken of the three lines, the king's life left, the tactics used, both sides' results and places and each line's time; the hub
	// after the start's first battle shows the rewards button
	[Fact]
	public void AVersusBattleWonPaysEachWallAndItsDetailShowsTheBattlesEnd()
	{
		SetUpDefenderAndAttacker();
		string shown = InTown(Then(Then(Then(Then(Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 20", "tap m_buttonTacticsAll", "wait 2", "tap m_buttonYes", "wait 5",
			"tap m_buttonTacticsScout", "wait 2", "tap m_buttonYes", "wait 5", "tap scoutSecondLine", "wait 2", "tap scoutLastLine", "wait 2", "tap scoutCompleteButton", "wait 3"),
			Sorties.Select(c => c == "tap unit5" ? "tap unit0" : c).ToArray()), "until 防衛ラインを突破しました！"), Enumerable.Repeat(new[] { "tap tapToNext", "wait 3" }, 9).SelectMany(t => t).ToArray()), "wait 15", "tap historyButton", "wait 3",
			"tap attackTab", "wait 2", "tap _widget1", "wait 3"));
		Assert.True(shown.IndexOf("最終城壁") > shown.IndexOf("第2城壁") && shown.IndexOf("第2城壁") > 0, shown);   // the second wall's gauge, then the last's
		foreach (string wall in new[] { "第2城壁", "最終城壁" })
		{
			Assert.Matches(wall + "\n  [0-9.]+\n  [0-9,]+\n  0\n(.|\n)*" + wall + "\n  [0-9.]+\n  [0-9,]+\n  [1-9]", shown);   // the line's troop hit (the combo counts) while its wall stands
		}
		Assert.Contains("Bobの防衛ラインを突破しました！", shown);
		Assert.Contains("対戦ポイント +10", shown);
		Assert.Contains("経験値:150", shown);
		Assert.Contains("Load scene City_RS", shown.Substring(shown.LastIndexOf("Load scene BattleBase")));
		Assert.Contains("2,300", LastScreen(shown));
		Assert.Contains("  ○\n  ○\n  ○\n", LastScreen(shown));
		Assert.Matches("秒\n  100%\n  [0-9]+%\n", LastScreen(shown));   // the three walls broken
		Assert.Contains("[ffff00]勝利[-]\n  Alice\n  1\n  1位\n  [80ff00]あと一歩[-]\n  Bob\n  1\n  2位\n", LastScreen(shown));
		Assert.Matches("[1-9][0-9]*秒\n  0回\n  第1防衛ライン\n  防衛失敗\n(.|\n)*[1-9][0-9]*秒\n  0回\n  第2防衛ライン\n  防衛失敗\n(.|\n)*秒\n  0回\n  最終防衛ライン\n  防衛失敗\n", LastScreen(shown));
		Assert.Contains("[ボタン]", shown.Substring(shown.LastIndexOf("対戦ポイント +10")));   // the rewards, the ranking not read before the battle
		NoFault(shown);
	}

	// With no other account's lines the search (its code 170101) ends in the game's own text, with no communication alert
	[Fact]
	public void AVersusSearchWithNoOpponentShowsTheGamesText()
	{
		SetUpTwoPartiesPastTheTutorials();
		string shown = InTown(Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 5"));
		Assert.DoesNotContain("エラーコード：170101", shown);
		Assert.Contains("対戦相手が見つかりませんでした", LastScreen(shown));
		Assert.DoesNotContain("Load scene BattleBase", shown);
		NoFault(shown);
	}

	// Job 31 and both sides' history: after a versus battle lost (one unit sent behind the king, who falls; or its time runs out, where the
	// unit and the line's last troop fall together) and given up, the game goes
	// straight to the town, its population kept less what the battle spent, its rewards' rows with their counts; the attacker's history lists the battle once (its tab seen,
	// setPvpStatus), its detail shows the party and the defender's success; the defender's account has it among its defenses, not yet seen
	[Fact]
	public void AVersusBattleIsInBothAccountsHistoryAndItsDetailShowsTheParty()
	{
		SetUpDefenderAndAttacker();
		string shown = InTown(Then(ToTheVersusHubWithAMedal, "tap searchButton", "wait 20", "tap unit0", "touch 320 50", "wait 190", "until [giveupButton]", "tap giveupButton", "wait 20",
			"tap ボタン", "wait 3", "tap back", "wait 2", "tap historyButton", "wait 3", "tap attackTab", "wait 2", "tap _widget1", "wait 3"));
		int lost = shown.IndexOf("[giveupButton]");
		static int Population(string text) => int.Parse(text.Replace(",", ""));
		Match window = Regex.Match(shown.Substring(lost), @"\[giveupButton\]\n  ([0-9.]+)\n  ([0-9,]+)\n");   // the battle's time and the population it spent
		Assert.InRange(float.Parse(window.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1f, 180f);   // lost within the time limit, or at its end
		Assert.InRange(Population(Regex.Match(shown.Substring(lost), @"\n  ([0-9,]+)/10,000\n").Groups[1].Value),
			Population(Regex.Matches(shown.Substring(0, lost), @"\n  ([0-9,]+)/10,000\n").Last().Groups[1].Value) - Population(window.Groups[2].Value), int.MaxValue);
		Assert.DoesNotContain("Load scene Title", shown.Substring(shown.LastIndexOf("Load scene BattleBase")));
		Assert.Contains("[_widget3]\n  ×1\n  ×1\n  Lv1\n  100～\n", shown.Substring(lost));   // the hub's rewards after the battle, each row's counts
		Assert.Contains("防衛 0", shown);
		Assert.Contains("攻撃 1", shown);
		Assert.Contains("[80ff00]敗北[-]", shown);
		Assert.Contains("Aliceの攻城戦", LastScreen(shown));
		Assert.Contains("防衛成功", LastScreen(shown));
		NoFault(shown);

		MonoBehaviour mb = LoggedInBeside("defender");
		RS.Battle.getPvpHist(mb);
		Wait(RS.Battle.isDone);
		RS.PvPHistory hist = RS.Battle.getPvpHistResult();
		Assert.Equal(new[] { 1, 0 }, new[] { hist.defenseHistListCnt, hist.offenseHistListCnt });
		Assert.Equal("Alice", hist.defenseHistList(0).userName);
		Assert.Equal(1, hist.defenseHistList(0).isNew);
	}

	// Five battles beside the game against Bob's lines, the last his introduction's guardian: the history's attack tab, switched to, lists them,
	// whose first row opens its detail with each of Bob's troop lines' power and the guardian's slot on his last line
	[Fact]
	public void TheHistorysAttackTabSwitchedToListsItsBattles()
	{
		SetUpDefenderAndAttacker();
		MonoBehaviour mb = LoggedInBeside("defender");
		RS.Generic.check(mb, "guardian");
		Wait(RS.Generic.isDone);
		RS.SelvaTec.WebAPI.setDefenseParty(mb, new() { new RS.PvPTutorialDoneWaveListParam(0, 1, 2, 0, 0, 0).getDictionary(), new RS.PvPTutorialDoneWaveListParam(0, 3, 0, 0, 0, 0).getDictionary(),
			new RS.PvPTutorialDoneWaveListParam(1, RS.Generic.Guardian.list(0).UIdx, 0, 0, 0, 0).getDictionary() });
		Wait(RS.SelvaTec.WebAPI.isDone);
		mb = LoggedInBeside("persistent");
		for (int i = 0; i < 5; i++)
		{
			RS.SelvaTec.WebAPI.matchPvpPlayer(mb);
			Wait(RS.SelvaTec.WebAPI.isDone);
			RS.SelvaTec.WebAPI.endPvpBattle(mb, new() { ["pvpId"] = RS.SelvaTec.WebAPI.ResponseData["pvpId"], ["pvpResult"] = 0,
				["troopsList"] = new System.Collections.Generic.List<object> { new System.Collections.Generic.Dictionary<string, object> { ["uTroopsIdx"] = 1 } } });
			Wait(RS.SelvaTec.WebAPI.isDone);
		}
		string shown = InTown("tap BattleButton", "wait 2", "tap Versus", "wait 3", "tap historyButton", "wait 3", "tap attackTab", "wait 2", "tap _widget1", "wait 3");
		Assert.Contains("[_widget5]", shown.Substring(shown.LastIndexOf("攻撃 5")));
		Assert.Contains("Aliceの攻城戦", LastScreen(shown));
		Assert.Matches("第1防衛ライン\n  防衛成功\n  [1-9][0-9]*\n(.|\n)*第2防衛ライン\n  防衛成功\n  [1-9][0-9]*\n", LastScreen(shown));   // each line's power
		Assert.Contains("最終防衛ライン\n  防衛成功\n  100\n  [troopInfo]\n  1000\n  100\n  120\n", LastScreen(shown));
		NoFault(shown);
	}

	// Job 32: the ranking of the season under way lists the accounts by their points, each row its place, the own row marked; the rewards show the period,
	// the points to the next reward and its rows; the ranking's rewards button shows the places' rewards, the server's page with the account's place
	[Fact]
	public void TheRankingListsTheAccountsAndTheRewardsTheSeason()
	{
		SetUpDefenderAndAttacker();
		string shown = InTown(Then(ToTheVersusHubWithAMedal, "tap ランキングボタン", "wait 3", "tap back", "wait 2", "tap ボタン", "wait 3", "tap back", "wait 2",
			"tap ランキングボタン", "wait 3", "tap _btReward", "wait 3"));
		string[] screens = shown.Split("---- screen ----");
		Assert.Contains(screens, s => s.Contains("ランキング期間：") && s.Contains("VSポイント") && s.Contains("[_widget1]\n  1位\n  0\n  Bob") && s.Contains("[_widget2]\n  2位\n  0\n  Alice")
			&& s.Contains("[_plusButton]"));
		Assert.Contains(screens, s => Regex.IsMatch(s, "[0-9]+/[0-9]+～[0-9]+/[0-9]+まで\n  0\n  10\n  2\n")
			&& s.Contains("[_widget1]\n  ×1,000\n  ×50\n  10～\n") && s.Contains("Lv1\n  100～\n"));   // the point rewards' rows: gold and friend points at 10 points, ...
		Assert.Matches("まで\n  0\n  10\n  2\n", LastScreen(shown));
		Assert.DoesNotContain("10～", LastScreen(shown));
		Assert.Contains("あなたの順位: 2位 (0pt)", new System.Net.Http.HttpClient().GetStringAsync(Regex.Match(shown, "LoadURL (http://[^\n]*)").Groups[1].Value).Result);
		NoFault(shown);
	}

	// The plant's crystal makes a guardian, finished with the fairy's jewels
	static string[] AGuardianMade => Then(Visitors, "tap E_TM_Fairy01", "wait 2", "tap btn_alertCross", "wait 1", "tap BG_TM_Fctr_001_01", "wait 2", "tap Dismantle", "wait 3",
		"tap _widget1", "wait 3", "tap btGuardian", "wait 3", "tap _productButton", "wait 3", "tap BG_TM_Fctr_001_01", "wait 2", "tap _rush", "wait 1", "tap okButton", "wait 3",
		"tap _okBtn", "wait 3", "tap btn_alertCross", "wait 2");

	// Job 34 (list, status, production): the plant's crystal makes a guardian, finished with the fairy's jewels, whose result shows it
	// alone after the campaign code's window; the guardian list holds it at once and a long press shows its status
	[Fact]
	public void TheCrystalMakesAGuardianThatTheGuardianListAndItsStatusShow()
	{
		SetUpTwoPartiesPastTheTutorials();
		string shown = InTown(Then(Then(new[] { "tap OtherButton", "wait 2", "tap 07_Campaign", "wait 2", "type WELCOME2015", "tap buttonSend", "wait 4", "tap btn_alertCross", "wait 1",
			"tap town", "wait 2" }, AGuardianMade), "tap BG_TM_Dfns_001_01", "wait 2", "tap Guardians", "wait 3", "hold _widget1 1", "wait 3"));
		Assert.Contains("3分 ~ 6分", shown);
		Assert.Contains("ミノタウロス\n  を獲得しました。", shown);
		Assert.Contains("× 500", shown);
		Assert.DoesNotContain(shown.Split("---- screen ----"), s => s.Contains("を獲得しました。") && s.Contains("× 500"));   // not the code's row
		Assert.Contains("所持数： [ffffff]2[-] / 20", shown);   // beside the versus introduction's
		Assert.Contains("ミノタウロス", LastScreen(shown));
		Assert.Contains("2体所持", LastScreen(shown));
		NoFault(shown);
		string values = System.Text.RegularExpressions.Regex.Matches(shown, @"\[_widget1\]\n  \d+\n  \d+\n").Last().Value;   // its row's life and attack
		shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap btn_alertCross", "wait 2", "tap town", "wait 2", "tap m_dummy", "wait 1",
			"tap BG_TM_Dfns_001_01", "wait 2", "tap Guardians", "wait 3"));   // the code's message announced first, its close opening the inbox
		Assert.Contains(values, LastScreen(shown));   // the same after a restart
	}

	// Job 34 (lock, sale): in the castle's sale list the guardian's status locks it, and the list refuses the locked one; unlocked, it is sold
	// for its rarity's price and the list no longer holds it
	[Fact]
	public void AGuardianLockedIsNotSoldAndUnlockedIsSold()
	{
		SetUpTwoPartiesPastTheTutorials();
		NoFault(InTown(AGuardianMade));
		string shown = Play(Then(LaterTitle, "tap m_title", "wait 15", "tap mCloseButton", "wait 2", "tap m_dummy", "wait 1", "tap BG_TM_Cstl_001_03", "wait 2", "tap Sale", "wait 3", "tap guardianButton", "wait 3",
			"hold _widget1 1", "wait 2", "tap ibq", "wait 1", "tap back", "wait 3", "tap _widget1", "wait 1", "hold _widget1 1", "wait 2", "tap ibq", "wait 1", "tap back", "wait 3",
			"tap _widget1", "wait 1", "tap _sellButton", "wait 2", "tap _decide", "wait 3"));
		int locked = shown.IndexOf("保護しました"), unlocked = shown.IndexOf("保護を解除しました");
		Assert.True(locked > 0 && unlocked > locked);
		Assert.DoesNotContain("1 / 4", shown.Substring(locked, unlocked - locked));   // the locked guardian is not picked
		Assert.Contains("200ゴールドでガーディアンを売却します。", shown);
		Assert.Contains("所持数： [ffffff]1[-] / 20", LastScreen(shown));   // the versus introduction's left
		Assert.Contains("2,200", LastScreen(shown));
		NoFault(shown);
	}
}
