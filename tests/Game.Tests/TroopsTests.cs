extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using RS;
using RS.SelvaTec;
using Share;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>Troops and items the town's screens change through the game's own calls, against the server stand-in's account.</summary>
public class TroopsTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each fact, so each fact gets its own server on a free port,
	/// stopped in Dispose.
	/// </summary>
	readonly server::GameServer.Server srv = new server::GameServer.Server();

	public TroopsTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// Turns the gacha beside the game, ten draws a time (for the jewels the staff post and the inbox gives), until what was drawn
	// (troop numbers; items as type and number) is enough.
	internal static void DrawUntil(MonoBehaviour mb, Func<List<int>, List<int[]>, bool> enough)
	{
		// The profile comes first, because the staff post needs its PublicUserId.
		Generic.check(mb, "profile");
		Wait(Generic.isDone);
		// The post lands in the inbox. A failed post throws here and fails the test.
		// GAME_SERVER_URL is the one Start set.
		new HttpClient().PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "staff/post",
			new StringContent("{\"publicUserId\":" + Generic.Profile.PublicUserId + ",\"jewel\":100000}")).Result.EnsureSuccessStatusCode();
		Message.check(mb);
		Wait(Message.isDone);
		// Takes the attachment of the first message, which has to be that post for the jewels to
		// arrive.
		WebAPI.getMessageAppendData(mb, Message.message.messageList(0).messageNo);
		Wait(WebAPI.isDone);
		List<int> troops = new List<int>();
		List<int[]> items = new List<int[]>();
		// Checked before each turn, so a predicate already true on empty lists draws nothing.
		while (!enough(troops, items))
		{
			WebAPI.turnGacha(mb, 1001, 1, 10);
			Wait(WebAPI.isDone);
			troops.AddRange(WebAPI.getResponseKeyList("troopsList").Select(t => JSONSupport.getInt((Dictionary<string, object>)t, "troopsNo")));
			// Each item is kept as { itemType, itemNo }, the i[0] and i[1] the predicates test.
			items.AddRange(WebAPI.getResponseKeyList("itemList").Cast<Dictionary<string, object>>().Select(i => new[] { JSONSupport.getInt(i, "itemType"), JSONSupport.getInt(i, "itemNo") }));
		}
	}

	// A new account with its town founded and what it drew, as the town's chkGeneric brings it to the client.
	void TownWith(Func<List<int>, List<int[]>, bool> enough)
	{
		TownDataTests.LoggedIn(srv.BaseUrl);
		DrawUntil(RexOnlineProc.Instance, enough);
		// The check-in after the draws brings them into the client's data.
		TownDataTests.CheckIn();
	}

	/// <summary>
	/// Ends when the callback gives a non-null result; a null result, or no call at all, fails in
	/// Wait after its frames. Value types come through boxed as object.
	/// </summary>
	static T Run<T>(Func<Action<T>, System.Collections.IEnumerator> call) where T : class
	{
		T result = null;
		RexOnlineProc.Instance.StartCoroutine(call(r => result = r));
		Wait(() => result != null);
		return result;
	}

	/// <summary>
	/// Read again on every use, so after CheckIn it gives the reloaded troops.
	/// </summary>
	static TroopsData[] Troops => ShareTroopsDB.inst.GetDataSet();

	static SERVER_CASTLE_CODE Sell(TroopsData[] troops)
	{
		// Nullable, so a reply not yet given is told apart from every enum value.
		SERVER_CASTLE_CODE? sold = null;
		ShareShop.Instance.SellTroopsAsync(troops, (castle, code) => sold = castle);
		Wait(() => sold != null);
		return sold.Value;
	}

	[Fact]
	public void ALockedTroopIsNotSoldByTheServerEither()
	{
		TownWith((troops, items) => troops.Count > 0);
		TroopsData troop = Troops[0];
		Assert.Equal(true, Run<object>(done => RexOnlineProc.Troops_LockTroops(troop.Uid, true, (locked, code) => done(locked))));
		Assert.Equal(120105, (int)Sell(new[] { troop }));   // 保護指定されている武将
		TownDataTests.CheckIn();
		// After reloading, the troop is still locked, so the refused sale kept the lock.
		Assert.True(Troops.Single(t => t.Uid == troop.Uid).IsLocked);
	}

	[Fact]
	public void APowerUpWithTooLittleGoldIsRefused()
	{
		TownWith((troops, items) => troops.Count > 0);   // ten troops and no gold
		Assert.Equal(SERVER_BARRACKS_CODE.POWERUP_LACK_GOLD, Run<object>(done => RexOnlineProc.Troops_PowerUp(Troops[0], Troops.Skip(1).Take(1).ToList(),
			(materials, grade, skill, levelUp, limit, barracks, code) => done(barracks))));
		TownDataTests.CheckIn();
		// All ten troops are still there, so the refused power-up spent no material.
		Assert.Equal(10, Troops.Length);
	}

	[Fact]
	public void ThePartiesAppliedAreReadBackAfterANewLogin()
	{
		TownWith((troops, items) => troops.Count > 0);
		ShareTroopsDB.inst.RandomEditPartyInfo(0);
		int[] party = ShareTroopsDB.inst.GetPartyByIndex(0).GetTroopsUids();
		Assert.NotEqual(0, party[0]);
		Assert.Equal(SERVER_BARRACKS_CODE.OK, Run<object>(done => RexOnlineProc.Troops_ApplyParty((barracks, code) => done(barracks))));

		// Dropping the cached DB and logging in again makes the parties come from the server.
		ShareTroopsDB.RemoveInstance();
		User.Login(RexOnlineProc.Instance);
		Wait(User.isDone);
		TownDataTests.CheckIn();
		Assert.Equal(party, ShareTroopsDB.inst.GetPartyByIndex(0).GetTroopsUids());
	}

	// Online production pays the recipe's gold and stores the weapon, as the server does
	[Fact]
	public void AProducedWeaponIsPaidForAndStored()
	{
		TownWith((troops, items) => troops.Count >= 2 && new[] { 201, 202 }.All(no => items.Any(i => i[0] == 5 && i[1] == no)));
		Func<int> held = () => ShareItemDB.Instance.GetWeaponStoreList().Where(w => w.no == 101).Sum(w => w.holdCount);
		int before = held();
		Assert.Equal(SERVER_CASTLE_CODE.OK, Sell(Troops.Take(2).ToArray()));   // the recipe's 200 gold
		Assert.Equal(101, Run<WeaponParameterInformation>(done => RexOnlineProc.Product_ProduceWeapon(101, (weapon, grade, barracks, code) => done(weapon))).id);
		// 200 gold from the sale less the recipe's 200 leaves 0. The weapon is counted both before
		// and after the check-in.
		Assert.Equal(new[] { 0, before + 1 }, new[] { SharePlayerDB.instance.GetPlayerData().gold, held() });
		TownDataTests.CheckIn();
		Assert.Equal(before + 1, held());
	}

	// Job 16: a troop powered up to its maximum level with four others evolves into the troop whose level-1 form it is,
	// paying its materials and gold (the gold from selling seven others); the materials marked SPアップ raise its special attack's level
	[Fact]
	public void APowerUpToTheMaximumLevelThenTheEvolutionMakeTheEvolvedTroop()
	{
		// At least 12 troops are needed: the one kept, seven sold and four used.
		TownWith((troops, items) => troops.Contains(1) && troops.Count(no => no == 1 || no == 6) >= 2 && troops.Count >= 12 && new[] { 1, 2 }.All(no => items.Any(i => i[0] == 6 && i[1] == no)));
		TroopsData troop = Troops.First(t => t.No == 1);
		// false sorts first, so the seven sold are those that cannot raise its skill.
		Assert.Equal(SERVER_CASTLE_CODE.OK, Sell(Troops.Where(t => t != troop).OrderBy(t => troop.CanSkillLevelUp(t.TroopsInfo)).Take(7).ToArray()));
		// The reverse order puts those that can raise its skill first. Troops no longer holds the
		// seven sold.
		List<TroopsData> used = Troops.Where(t => t != troop).OrderBy(t => !troop.CanSkillLevelUp(t.TroopsInfo)).Take(4).ToList();
		int spUp = Math.Min(3, used.Count(t => troop.CanSkillLevelUp(t.TroopsInfo)));   // 鬨の声's three levels
		Assert.Equal(SERVER_BARRACKS_CODE.OK, Run<object>(done => RexOnlineProc.Troops_PowerUp(troop, used,
			(materials, grade, skill, levelUp, limit, barracks, code) => done(barracks))));
		Assert.True(troop.IsLevelMax);
		Assert.True(spUp > 0);
		Assert.Equal(spUp, troop.SkillLevel);
		int evolutionMaterials = ShareItemDB.Instance.GetEvolutionMaterialStoreByNo(1).holdCount;

		TroopsData evolved = Run<TroopsData>(done => RexOnlineProc.Troops_Evolution(troop, ShareTroopsDB.inst.GetEvolutionTroopsInfo(1), (result, barracks, code) => done(result)));
		Assert.Equal(8, evolved.No);
		Assert.Equal(evolutionMaterials - 1, ShareItemDB.Instance.GetEvolutionMaterialStoreByNo(1).holdCount);
		TownDataTests.CheckIn();
		// After reloading, the evolved troop is back at level 1 and keeps its skill level.
		Assert.Equal(new[] { 8, 1, spUp }, Troops.Where(t => t.Uid == troop.Uid).Select(t => new[] { t.No, t.Level, t.SkillLevel }).Single());
	}

	// Job 16: a combine whose troop has no image on the device (not downloaded, none in the app) still ends, and gives the frame rate back
	[Fact]
	public void ACombineWhoseTroopImageIsMissingEndsAndGivesTheFrameRateBack()
	{
		Device.NewStart();
		GUI_TownB_TroopsCombineAnimation anim = EngineLoop.CreateSceneObject<GUI_TownB_TroopsCombineAnimation>();
		EngineLoop.Frame();
		// Set after the first frame, so the value checked is the one in place when Play starts.
		Application.targetFrameRate = 30;
		bool ended = false;
		// No materials, and troop number 1 with no image to show. ended flips only in the end
		// callback.
		anim.Play(new TroopsData[0], new TroopsData(1), SUCCESS_GRADE.NORMAL, 1, new GUI_TownB_TroopsCombineResult.TroopsLevelUpData[0], 0, null, () => ended = true);
		EngineLoop.Run(3f);
		Assert.True(ended);
		Assert.Equal(30, Application.targetFrameRate);
	}
}
