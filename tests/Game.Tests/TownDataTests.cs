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

	public TownDataTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// A new account logged in with its town founded, and the object the town's requests run on.
	internal static void LoggedIn(string baseUrl)
	{
		MonoBehaviour mb = Start(baseUrl);
		EngineLoop.CreateSceneObject<RexOnlineProc>();
		RexOnlineProc.EnableOnlineProc();
		User.Login(mb);
		Wait(User.isDone);
		User.makeUserInit(mb);
		Wait(User.isDone);
	}

	// The town's chkGeneric, as its first entry sends it
	internal static void CheckIn()
	{
		bool checkedIn = false;
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.SetupPlayerProperties(code => checkedIn = code == Share.SERVER_CODE.OK));
		Wait(() => checkedIn);
	}

	// The town's NPC manager, its NPCs spawned from their data and the camera the bonus balloons are placed by.
	static CityNpcManager TownNpcs()
	{
		new GameObject("Main Camera").AddComponent<Camera>();
		EngineLoop.CreateSceneObject<RexAssetBundle>();
		EngineLoop.CreateSceneObject<GUI_TownB_Properties>();
		CityNpcManager npcs = EngineLoop.CreateSceneObject<CityNpcManager>();
		npcs.StartCoroutine(npcs.Init(new GameObject("NpcRoot")));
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

	[Fact]
	public void TheDaysVisitorsComeToTownWithoutAPeddler()
	{
		LoggedIn(srv.BaseUrl);
		CityNpcManager npcs = TownNpcs();
		bool listed = false;
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNPCList((castle, code) => listed = true));
		Wait(() => listed);
		npcs.Setup(false);

		Assert.Equal(100, ShareShop.Instance.GetBonusNpcInfos().Single(b => b.bonusType == Share.BONUS_NPC_TYPE.FAIRY).Value1);
		Assert.True(npcs.IsFairyEnabled);
		Assert.Equal(CityNpcBonus.NpcStat.None, npcs.CityPeddler.bonusNpcStat);
	}

	[Fact]
	public void TheFairysJewelsAreThePlayersOnTheServerToo()
	{
		LoggedIn(srv.BaseUrl);
		bool listed = false, taken = false;
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNPCList((castle, code) => listed = true));
		Wait(() => listed);
		Share.BonusNpcData fairy = ShareShop.Instance.GetBonusNpcInfos().Single(b => b.bonusType == Share.BONUS_NPC_TYPE.FAIRY);
		RexOnlineProc.Instance.StartCoroutine(RexOnlineProc.Shop_GetBonusNpcBonus(fairy, (castle, code, next) => taken = castle == Share.SERVER_CASTLE_CODE.OK, null));
		Wait(() => taken);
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

	[Fact]
	public void TheTownsCheckLeavesThePlayerAndTheFacilitiesAsTheServerHasThem()
	{
		LoggedIn(srv.BaseUrl);
		Share.BarracksData barracks = ShareFactoryDB.Instance.GetBarracksData();
		barracks.StartLevelUp(DateTime.Now.AddHours(1));
		CheckIn();

		Assert.InRange(SharePlayerDB.instance.GetPlayerData().ID, 100001, int.MaxValue);   // the public id the server gave
		Assert.Equal(1, barracks.Level);
		Assert.False(barracks.IsLevelUp);
		Assert.Equal(1000, barracks.LevelUpCost);
	}
}
