/*
 * Each test gets its own game server, started on a free port in the constructor and stopped in
 * Dispose, because xUnit builds a new class instance for each test. A test gets its MonoBehaviour
 * from WebApiTests.Start with the server's base URL. It then makes the game's static request calls
 * (User, Shop, RS.Resource) and waits on each isDone before asserting. Login, billing setup and
 * resource fetching are checked across device restarts, which keep saved data.
 */
extern alias server;
using System;
using System.IO;
using RS;
using RS.SelvaTec;
using UnityEngine;
using Xunit;
using static WebApiTests;

/// <summary>The title's login chain, a purchase left unsent, and the data download, against the game-server stand-in.</summary>
public class LoginTests : IDisposable
{
	readonly server::GameServer.Server srv = new server::GameServer.Server();

	public LoginTests() => srv.Start(FreePort());

	public void Dispose() => srv.Stop();

	// GameTitle.UserLogin: notification, login, then the in-app billing
	static void TitleLogin(MonoBehaviour mb)
	{
		// Each request is waited out before the next one starts, and billing begins only after a
		// login without error.
		RS.Notification.Init(mb);
		Wait(RS.Notification.isDone);
		User.Login(mb);
		Wait(User.isDone);
		Assert.False(User.isError());
		Shop.initPurchase(mb, "YOUR_GOOGLE_PLAY_LICENSE_KEY");
		Wait(Shop.isDone);
	}

	[Fact]
	public void FirstSetupIsReadBackTrueOnTheNextLogin()
	{
		MonoBehaviour mb = Start(srv.BaseUrl);
		TitleLogin(mb);
		Assert.False(Shop.isError());
		// Restart resets the engine loop but keeps PlayerPrefs, so a new object with a Host
		// carries the second login.
		Device.Restart();
		mb = new GameObject("online").AddComponent<Host>();
		TitleLogin(mb);
		Assert.False(User.isSetUserName());
		Assert.False(User.isMakeUserInit());

		User.setName(mb, "Alice");
		Wait(User.isDone);
		User.setHomeTown(mb, 3);
		Wait(User.isDone);
		User.setlivingArea(mb, 5);
		Wait(User.isDone);
		User.makeUserInit(mb);
		Wait(User.isDone);
		Assert.False(User.isError());

		TitleLogin(mb);
		Assert.True(User.isSetUserName());
		Assert.Equal("Alice", User.UserName());
		Assert.True(User.isSetHomeTownAre());
		Assert.True(User.isSetLivingArea());
		Assert.True(User.isMakeUserInit());
	}

	[Fact]
	public void PurchaseLeftUnsentIsRefusedUntilTheStoreIsPaid()
	{
		MonoBehaviour mb = Start(srv.BaseUrl);
		GUI_AlertBasic alert = EngineLoop.CreateSceneObject<GUI_AlertBasic>();
		TitleLogin(mb);
		// An unsent purchase with receipt-1 is saved before billing starts again. Until the server
		// has that receipt as paid, billing fails with 200302 and the saved purchase stays.
		Save.setPurchasesInfo("1", "receipt-1", "purchase-1", "signature-1");

		Shop.initPurchase(mb, "YOUR_GOOGLE_PLAY_LICENSE_KEY");
		Wait(Shop.isDone);
		Assert.True(Shop.isError());
		Assert.Equal(200302, Shop.getErrorCode());
		Assert.NotEqual("トランザクションなしエラー", alert.transform.Find("labelMessage").GetComponent<UILabel>().text);   // the caller shows the refusal: WebAPI's alert is for system results
		Assert.True(Save.chkPurchasesInfo());

		// Once receipt-1 is paid for 100 jewels, the retry succeeds, the total reports 100 and the
		// saved purchase is gone.
		srv.SetPaid("receipt-1", 100);
		Shop.initPurchase(mb, "YOUR_GOOGLE_PLAY_LICENSE_KEY");
		Wait(Shop.isDone);
		Assert.False(Shop.isError());
		Assert.Equal(100, WebAPI.getResponseKeyInt("jewelTotal"));
		Assert.False(Save.chkPurchasesInfo());
	}

	[Fact]
	public void ResourcesAreFetchedByMd5AndACorruptedFileAgain()
	{
		MonoBehaviour mb = Start(srv.BaseUrl);
		RS.Resource.Initialize();
		RS.Resource.getResList(mb);
		Wait(RS.Resource.isDone);
		Assert.False(RS.Resource.isError());
		Assert.Equal(23, RS.Resource.ResourceFileList.Count);   // the image lists and files of two packages, each troop's image and picture, and the versus banner
		RS.Resource.getResourceDownload(mb);
		Wait(RS.Resource.isDone);
		ResourceFile image = RS.Resource.ResourceFileList.Find(f => f.resourcePath.EndsWith("img_a_0001.dat"));
		string path = Path.Combine(RS.Common.AppContentsPathSandbox, "TroopsImages", "img_a_0001.dat");
		Assert.Equal(image.hash, Encryption.MD5Encode(File.ReadAllBytes(path)));

		// Three bytes no longer match the listed MD5, so the next download pass must fetch the
		// image again.
		File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
		RS.Resource.getResourceDownload(mb);
		Wait(RS.Resource.isDone);
		Assert.False(RS.Resource.isError());
		Assert.Equal(image.hash, Encryption.MD5Encode(File.ReadAllBytes(path)));
		Assert.Equal(image.revised_resourceStatus, RS.Resource.DownloadCount);
		Assert.Equal(23, RS.Resource.Downloaded);
	}
}
