extern alias server;
using System;
using System.Net.Http;
using RS;
using RS.SelvaTec;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>Purchases, the gacha's points and the campaign and invite codes as the game's WebAPI sends them, against the server stand-in.</summary>
public class ShopTests : IDisposable
{
	readonly server::GameServer.Server srv = new server::GameServer.Server();
	/// <summary>
	/// Set by NewAccount; Send and Jewel use it, so NewAccount must run first.
	/// </summary>
	MonoBehaviour mb;

	public ShopTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// a new device's account, logged in and set up
	void NewAccount()
	{
		mb = Start(srv.BaseUrl);
		User.Login(mb);
		Wait(User.isDone);
		User.makeUserInit(mb);
		Wait(User.isDone);
	}

	// one request of the game's WebAPI; its error code (0 when it went through)
	int Send(Action<MonoBehaviour> request)
	{
		request(mb);
		Wait(WebAPI.isDone);
		return WebAPI.getErrorCode();
	}

	long Jewel()
	{
		// Asks the server for the account's jewels and reads the count once the reply is in.
		Generic.check(mb, "jewel");
		Wait(Generic.isDone);
		return Generic.Jewel.castle_jewel;
	}

	[Fact]
	public void AnUnpaidPurchaseCreditsNothingAndAPaidReceiptCreditsOnceWithinTheMonthsLimit()
	{
		NewAccount();
		// Before any rating info is set, chargeBegin is refused with 200101; a birth year 13 years
		// back lets it through.
		Assert.Equal(200101, Send(m => WebAPI.chargeBegin(m, "2")));
		Send(m => WebAPI.setChargeRatingInfo(m, DateTime.Today.Year - 13, 1));
		Assert.Equal(0, Send(m => WebAPI.chargeBegin(m, "2")));
		int tranId = WebAPI.getResponseKeyInt("tranId");
		Assert.Equal(200302, Send(m => WebAPI.chargeEnd(m, tranId, "receipt-2", "purchase-2", "signature-2")));
		Assert.Equal(0, Jewel());
		// The receipt is marked paid for 55 jewels: the next chargeEnd credits them and a repeat
		// is refused with 200302, so they are credited once.
		srv.SetPaid("receipt-2", 55);
		Assert.Equal(0, Send(m => WebAPI.chargeEnd(m, tranId, "receipt-2", "purchase-2", "signature-2")));
		Assert.Equal(200302, Send(m => WebAPI.chargeEnd(m, tranId, "receipt-2", "purchase-2", "signature-2")));
		Assert.Equal(55, Jewel());
		Send(WebAPI.getProductList);
		Assert.Equal(600, Shop.getProductListResult().chargeMoneyTotal);
		Assert.Equal(200201, Send(m => WebAPI.chargeBegin(m, "4")));   // 600 and 4,800 yen, past a 13-year-old's 5,000
	}

	[Fact]
	public void TooFewPointsAreRefusedAndJewelsBuyElevenDrawsAndAFrame()
	{
		NewAccount();
		Assert.Equal(0, Send(m => WebAPI.turnGacha(m, 1001, 1, 1)));   // the tutorial's, free
		Assert.Equal(121101, Send(m => WebAPI.turnGacha(m, 1001, 1, 1)));
		Assert.Equal(180802, Send(m => WebAPI.buyBox(m, 301)));
		// The 510 jewels come as a staff message's attachment, received below before the eleven
		// draws and the box are bought.
		new HttpClient().PostAsync(srv.BaseUrl + "staff/post", new StringContent("{\"publicUserId\":100001,\"jewel\":510}")).Result.EnsureSuccessStatusCode();
		Message.check(mb);
		Wait(Message.isDone);
		Send(m => WebAPI.getMessageAppendData(m, Message.message.messageList(0).messageNo));
		Assert.Equal(0, Send(m => WebAPI.turnGacha(m, 1001, 1, 11)));
		Assert.Equal(11, WebAPI.getResponseKeyList("troopsList").Count);
		Assert.Equal(0, Send(m => WebAPI.buyBox(m, 301)));
		Assert.Equal(55, WebAPI.getResponseKeyInt("cnt"));
		Assert.Equal(180802, Send(m => WebAPI.buyBox(m, 301)));
	}

	[Fact]
	public void ACampaignCodeIsTakenOnceAWrongCodeIsRefusedAndAnInvitationNamesAnotherPlayer()
	{
		NewAccount();
		// The second account (100002) stays in mb, so "100001" names the first account as an
		// invitation.
		NewAccount();
		Assert.Equal(190801, Send(m => WebAPI.setCampaignCode(m, "NOSUCHCODE")));
		Assert.Equal(190801, Send(m => WebAPI.setCampaignCode(m, "100002")));   // the player's own ID
		Assert.Equal(0, Send(m => WebAPI.setCampaignCode(m, "WELCOME2015")));
		Assert.Equal(190802, Send(m => WebAPI.setCampaignCode(m, "WELCOME2015")));
		Assert.Equal(0, Send(m => WebAPI.setCampaignCode(m, "100001")));
		Assert.Equal(190802, Send(m => WebAPI.setCampaignCode(m, "100001")));
		Message.check(mb);
		Wait(Message.isDone);
		// The taken code's 500 shows as the attachment of the inbox's first message.
		Assert.Equal(500, Message.message.messageList(0).appendDataCnt);
	}
}
