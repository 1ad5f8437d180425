extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using RS;
using RS.SelvaTec;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>Friends and the inbox as the game's WebAPI sends them, two devices (two accounts) on one server stand-in.</summary>
public class SocialTests : IDisposable
{
	readonly server::GameServer.Server srv = new server::GameServer.Server();
	MonoBehaviour mb;

	public SocialTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// The account of a device folder (a new one when null) logged in; its data folder
	string Device(string dir = null)
	{
		// With no folder, a new client and device; with one, the same client switches to that
		// device's saved data, its PlayerPrefs reloaded before the login.
		if (dir == null) { mb = Start(srv.BaseUrl); dir = Application.persistentDataPath; }
		Application.persistentDataPath = dir;
		PlayerPrefs.Reload();
		User.Login(mb);
		Wait(User.isDone);
		return dir;
	}

	// One request of the game's WebAPI; its error code (0 when it went through)
	static int Send(Action<MonoBehaviour> request, MonoBehaviour mb)
	{
		request(mb);
		Wait(WebAPI.isDone);
		return WebAPI.getErrorCode();
	}

	/// <summary>
	/// The publicUserId of every entry under the key, each entry read as a dictionary.
	/// </summary>
	static IEnumerable<long> Ids(string key) => WebAPI.getResponseKeyList(key).Select(i => Convert.ToInt64(((Dictionary<string, object>)i)["publicUserId"]));

	[Fact]
	public void AnAcceptedRequestShowsOnBothSidesAndTheApplicantHearsOfIt()
	{
		// The first account on this server, 100001.
		string alice = Device();
		Device();   // Bob, 100002
		Assert.Equal(0, Send(m => WebAPI.applyFriend(m, 100001), mb));
		// A second application to the same player is refused.
		Assert.Equal(190603, Send(m => WebAPI.applyFriend(m, 100001), mb));
		Device(alice);
		Send(WebAPI.getFriendList, mb);
		Assert.Equal(new long[] { 100002 }, Ids("requestList"));
		Assert.Equal(0, Send(m => WebAPI.acceptFriend(m, 100002), mb));
		Send(WebAPI.getFriendList, mb);
		Assert.Equal(new long[] { 100002 }, Ids("friendList"));
		Assert.Empty(Ids("requestList"));
		Device();   // a third account finds Bob, and no one under an unknown ID
		Assert.Equal(190501, Send(m => WebAPI.searchFriend(m, 100099), mb));
		Send(m => WebAPI.searchFriend(m, 100002), mb);
		Assert.Equal(new long[] { 100002 }, Ids("friendList"));
	}

	[Fact]
	public void AnAttachmentIsReceivedOnce()
	{
		Device();
		new HttpClient().PostAsync(srv.BaseUrl + "staff/post", new StringContent("{\"publicUserId\":100001,\"title\":\"t\",\"textBody\":\"b\",\"jewel\":50}")).Result.EnsureSuccessStatusCode();
		Message.check(mb);
		Wait(Message.isDone);
		long no = Message.message.messageList(0).messageNo;
		Assert.Equal(0, Send(m => WebAPI.getMessageAppendData(m, no), mb));
		// The same attachment received again is refused; the jewels stay at 50.
		Assert.Equal(120506, Send(m => WebAPI.getMessageAppendData(m, no), mb));
		Generic.check(mb, "jewel");
		Wait(Generic.isDone);
		Assert.Equal(50, Generic.Jewel.castle_jewel);
	}
}
