extern alias server;
using System;
using System.IO;
using System.Linq;
using RS;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The town's data: its assets and what its boot requests bring from the server stand-in.</summary>
public class TownDataTests : IDisposable
{
	readonly server::GameServer.Server srv = new server::GameServer.Server();

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own server on a free port.
	/// </summary>
	public TownDataTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// A new account logged in with its town founded, and the object the town's requests run on.
	internal static void LoggedIn(string baseUrl)
	{
		MonoBehaviour mb = Start(baseUrl);
		// The town's requests run on RexOnlineProc.Instance, so it is created and enabled before
		// the login.
		EngineLoop.CreateSceneObject<RexOnlineProc>();
		RexOnlineProc.EnableOnlineProc();
		User.Login(mb);
		Wait(User.isDone);
		// makeUserInit founds the town, and the tests below rely on that account state.
		User.makeUserInit(mb);
		Wait(User.isDone);
	}

	// The town's chkGeneric, as its first entry sends it
	internal static void CheckIn()
	{
		bool checkedIn = false;
		// Only an OK code sets the flag, so a failed check never satisfies the wait.
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.SetupPlayerProperties(code => checkedIn = code == Share.SERVER_CODE.OK));
		Wait(() => checkedIn);
	}

	// The town's NPC manager, its NPCs spawned from their data and the camera the bonus balloons are placed by.
	static CityNpcManager TownNpcs()
	{
		// A camera must exist before the NPCs are set up, since the bonus balloons are placed by
		// it.
		new GameObject("Main Camera").AddComponent<Camera>();
		EngineLoop.CreateSceneObject<RexAssetBundle>();
		EngineLoop.CreateSceneObject<GUI_TownB_Properties>();
		CityNpcManager npcs = EngineLoop.CreateSceneObject<CityNpcManager>();
		npcs.StartCoroutine(npcs.Init(new GameObject("NpcRoot")));
		// Init runs as a coroutine, so the wait lasts until its NPCs are listed.
		Wait(() => npcs.NpcList.Count > 0);
		return npcs;
	}

	[Fact]
	public void TownNpcsStandWhereTheirDataPutsThemAndTalkItsLines()
	{
		Device.NewStart();
		CityNpcManager npcs = TownNpcs();

		Assert.Equal(new[] { 1, 2, 3 }, npcs.NpcNos);
		Assert.Contains(npcs.NpcList[0].CheckTalkText(), NpcMessageData.GetNpcTextParams(1).Select(t => t.Text));
	}

	// The day's visitors as the server lists them, on a day the peddler stays away.
	[Fact]
	public void TheDaysVisitorsComeToTownWithoutAPeddler()
	{
		LoggedIn(srv.BaseUrl);
		CityNpcManager npcs = TownNpcs();
		bool listed = false;
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNPCList((castle, code) => listed = true));
		Wait(() => listed);
		// The peddler is dropped from the server's list before Setup, making this a day without
		// it.
		ShareShop.Instance.SetBonusNpcInfos(ShareShop.Instance.GetBonusNpcInfos().Where(b => b.bonusType != Share.BONUS_NPC_TYPE.PEDDLER).ToArray());
		npcs.Setup(false);

		Assert.Equal(100, ShareShop.Instance.GetBonusNpcInfos().Single(b => b.bonusType == Share.BONUS_NPC_TYPE.FAIRY).Value1);
		Assert.True(npcs.IsFairyEnabled);
		Assert.Equal(CityNpcBonus.NpcStat.None, npcs.CityPeddler.NpcStatus);
	}

	[Fact]
	public void TheFairysJewelsAreThePlayersOnTheServerToo()
	{
		LoggedIn(srv.BaseUrl);
		bool listed = false, taken = false;
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNPCList((castle, code) => listed = true));
		Wait(() => listed);
		Share.BonusNpcData fairy = ShareShop.Instance.GetBonusNpcInfos().Single(b => b.bonusType == Share.BONUS_NPC_TYPE.FAIRY);
		// The flag is set only on an OK castle code, so a refused bonus keeps the test waiting.
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNpcBonus(fairy, (castle, code, next) => taken = castle == Share.SERVER_CASTLE_CODE.OK, null));
		Wait(() => taken);
		// CheckIn reloads the player from the server, so the jewels checked below are the
		// server's.
		CheckIn();

		Assert.Equal(100, SharePlayerDB.instance.GetPlayerData().jewel);
	}

	[Fact]
	public void TheNoticeTheServerNamesIsAPageTheClientShips()
	{
		LoggedIn(srv.BaseUrl);
		CheckIn();
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "HTML"));
		new GameObject("_Html").AddComponent<HTMLView>().Open(RS.Generic.Info.URL, 0, 0, 100, 100, url => { });
		EngineLoop.Frame();

		Assert.Contains("おしらせ", File.ReadAllText(Path.Combine(Application.persistentDataPath, "HTML", RS.Generic.Info.URL)));
	}

	// The day's visitor of that kind gives its bonus (the resident its gold, the fairy its jewels).
	static void VisitorGives(Share.BONUS_NPC_TYPE type)
	{
		bool listed = false, taken = false;
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNPCList((castle, code) => listed = true));
		Wait(() => listed);
		Share.BonusNpcData visitor = ShareShop.Instance.GetBonusNpcInfos().Single(b => b.bonusType == type);
		// The flag is set whatever the code, so callers check the outcome themselves.
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNpcBonus(visitor, (castle, code, next) => taken = true, null));
		Wait(() => taken);
	}

	// A facility's level-up and its finish-now as the town sends them; the code the server answered.
	static int Sent(Action<Action<int>> send)
	{
		// -1 marks no answer yet, so the wait ends on any code of 0 or more.
		int result = -1;
		send(code => result = code);
		Wait(() => result >= 0);
		return result;
	}

	[Fact]
	public void ALevelUpNeedsItsGoldAndFinishingItNowTakesTheJewelsQuoted()
	{
		LoggedIn(srv.BaseUrl);
		ShareFactoryDB factories = ShareFactoryDB.Instance;
		Share.SharePlayerData player = SharePlayerDB.instance.GetPlayerData();

		// This refusal comes before any gold; the resident visitor's gold then lets the level-up
		// start.
		Assert.Equal(130102, Sent(done => factories.StartLevelUpBarracksAsync((code, result) => done((int)code))));   // no gold yet
		VisitorGives(Share.BONUS_NPC_TYPE.NORMAL);
		Assert.Equal(0, Sent(done => factories.StartLevelUpBarracksAsync((code, result) => done((int)code))));
		Share.BarracksData barracks = factories.GetBarracksData();
		int quoted = ShareShop.Instance.GetFactoryLevelUpRequireJewel(barracks.LevelUpEndTime);
		Assert.Equal(1, quoted);
		Assert.Equal(130202, Sent(done => factories.LevelUpBaracksUsingJewelAsync((code, result) => done((int)code))));   // no jewels yet
		VisitorGives(Share.BONUS_NPC_TYPE.FAIRY);
		Assert.Equal(0, Sent(done => factories.LevelUpBaracksUsingJewelAsync((code, result) => done((int)code))));

		Assert.Equal(2, barracks.Level);
		// With 1 jewel quoted, the fairy's 100 leaves 99.
		Assert.Equal(100 - quoted, player.jewel);
		Assert.Equal(1000, player.gold);
		CheckIn();
		// Both values stay the same after CheckIn, so the server took the same amounts.
		Assert.Equal(100 - quoted, player.jewel);   // what the server took
		Assert.Equal(1000, player.gold);
		Assert.False(barracks.IsLevelUp);
	}

	// The founded town's crystal makes a guardian: the crystal is used up, finishing now takes the jewels the progress button quotes (none
	// yet: refused), and the guardian made is the account's, its values from the crystal data's ranges.
	[Fact]
	public void TheCrystalMakesAGuardianFinishedForJewelsThatIsTheAccounts()
	{
		LoggedIn(srv.BaseUrl);
		CheckIn();
		Share.CrystalParameterInformation crystal = ShareItemDB.Instance.GetCrystalList().Single();
		Assert.Equal("ミノタウロス", crystal.guardianInfo.Name);

		Assert.Equal(0, Sent(done => RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PlantProduction_Defence(crystal.getID, (code, result) => done((int)code)))));
		Share.PlantData plant = ShareFactoryDB.Instance.GetPlantData();
		Assert.True(plant.IsProducing && plant.IsSpecialProduction);
		Assert.Empty(ShareItemDB.Instance.GetCrystalList());
		int quoted = ShareShop.Instance.GetProductCompleteRequireJewel(plant.ProductionCount);
		Assert.InRange(quoted, 1, 1);   // three to six minutes
		// No jewels are held yet, so finishing now is refused.
		Assert.Equal(140402, Sent(done => RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PlantProductionSkip((code, result) => done((int)code)))));
		VisitorGives(Share.BONUS_NPC_TYPE.FAIRY);
		Assert.Equal(0, Sent(done => RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.PlantProductionSkip((code, result) => done((int)code)))));
		Share.GuardianData made = null;
		// The guardian is stored before done is called, so it is set when the wait ends.
		Assert.Equal(0, Sent(done => RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Product_GetProductedGuardian((guardian, code, result) => { made = guardian; done((int)code); }))));

		Assert.Equal(1, made.GuardianInfo.guardianNo);
		Assert.InRange(made.ParamInfo.BaseHp, 800, 1200);
		Assert.InRange(made.ParamInfo.BaseAtk, 80, 120);
		CheckIn();
		Assert.Equal(100 - quoted, SharePlayerDB.instance.GetPlayerData().jewel);
		// The server's guardian has the same HP as the one made.
		Assert.Equal(made.ParamInfo.BaseHp, ShareDefenseDB.ins.GetGuardianDataSet().Single().ParamInfo.BaseHp);
		Assert.Empty(ShareItemDB.Instance.GetCrystalList());
		Assert.False(plant.IsProducing);
	}

	// The kingdom's name and areas as its info screen closes with them (Factory_UpdateCastleData), kept for the next login.
	[Fact]
	public void TheKingdomsNameAndAreasAreKeptForTheNextLogin()
	{
		LoggedIn(srv.BaseUrl);
		int code = -1;
		ShareFactoryDB.Instance.UpdateCastleDataAsync("Bob", (Share.AREA)13, (Share.AREA)47, (title, result) => code = (int)title);
		Wait(() => code >= 0);
		ShareFactoryDB.Instance.UpdateCastleDataAsync("", (Share.AREA)13, (Share.AREA)47, (title, result) => code = (int)title);
		// The first update answered 0, so this wait ends only when the empty name's answer
		// arrives.
		Wait(() => code != 0);
		Assert.Equal((int)Share.SERVER_TITLE_CODE.PROFILE_NOT_INPUT_USER_NAME, code);   // an empty name is refused

		// A second login on the town's object stands for the next login.
		User.Login(RexOnlineProc.Instance);
		Wait(User.isDone);
		CheckIn();
		Share.CastleData castle = ShareFactoryDB.Instance.GetCastleData();
		Assert.Equal(new object[] { "Bob", (Share.AREA)13, (Share.AREA)47 }, new object[] { castle.UserName, castle.Area, castle.Area2 });
	}

	[Fact]
	public void TheTownsCheckLeavesThePlayerAndTheFacilitiesAsTheServerHasThem()
	{
		LoggedIn(srv.BaseUrl);
		Share.BarracksData barracks = ShareFactoryDB.Instance.GetBarracksData();
		// This level-up is started only locally; CheckIn must replace it with the server's
		// barracks.
		barracks.StartLevelUp(DateTime.Now.AddHours(1));
		CheckIn();

		// The server's ids start at 100001.
		Assert.InRange(SharePlayerDB.instance.GetPlayerData().ID, 100001, int.MaxValue);   // the public id the server gave
		Assert.Equal(1, barracks.Level);
		Assert.False(barracks.IsLevelUp);
		Assert.Equal(1000, barracks.LevelUpCost);
	}
}
