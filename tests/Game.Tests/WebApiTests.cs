/*
 * Tests the client's WebAPI layer over loopback HTTP. The shared helpers, which other test classes
 * import statically, pick a port, point the client at a base URL and pump frames until a request
 * ends. One test checks login and an error code's text against the in-process server. The other
 * serves one hand-built encrypted reply and checks the request's encryption and hash.
 */
extern alias server;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RS;
using RS.SelvaTec;
using UnityEngine;
using Xunit;

/// <summary>WebAPI's requests and replies as the RS managers use them, against a server on 127.0.0.1.</summary>
public class WebApiTests
{
	internal class Host : MonoBehaviour { }

	internal static int FreePort()
	{
		// Port 0 lets the OS assign an unused loopback port, which is read back before the
		// listener is released.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	internal static MonoBehaviour Start(string baseUrl)
	{
		Device.NewStart();
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", baseUrl);
		WebAPI.Initialize();
		return new GameObject("online").AddComponent<Host>();
	}

	internal static void Wait(System.Func<bool> done)
	{
		// Pumps at most 2000 frames, stopping early once done is true; the final assert fails the
		// test instead of letting it hang.
		for (int i = 0; i < 2000 && !done(); i++) EngineLoop.Frame();
		Assert.True(done());
	}

	[Fact]
	public void LoginThenProfileErrorGivesThatCodesText()
	{
		server::GameServer.Server srv = new server::GameServer.Server();
		srv.Start(FreePort());
		try
		{
			MonoBehaviour mb = Start(srv.BaseUrl);
			User.Login(mb);
			Wait(User.isDone);
			Assert.False(User.isError());
			Assert.NotEqual(string.Empty, Save.getUUID());
			Assert.NotEqual(string.Empty, WebAPI._AccessToken);

			User.setName(mb, string.Empty);
			Wait(User.isDone);
			Assert.True(User.isError());
			Assert.Equal(110701, User.getErrorCode());
			Assert.Equal("registTypeが「1」の場合でユーザー名が未入力", WebAPI.getErrorString(User.getErrorCode()));
			Assert.Null(WebAPI.ResponseData);
		}
		finally
		{
			srv.Stop();
		}
	}

	[Fact]
	public void RequestIsEncryptedAndHashedAndReplyIsReadByManager()
	{
		int port = FreePort();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		byte[] body = null;
		WebHeaderCollection headers = null;
		Task serve = Task.Run(() =>
		{
			HttpListenerContext c = listener.GetContext();
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			c.Request.InputStream.CopyTo(ms);
			body = ms.ToArray();
			headers = (WebHeaderCollection)c.Request.Headers;
			// The reply is encrypted with the client's own key and IV, so Barracks can read result
			// 0 and lvl 3 only by decrypting it.
			byte[] reply = Encryption.AES256EncryptByte(Encoding.UTF8.GetBytes("{\"result\":0,\"lvl\":3}"), Encryption.GetIV(), Encryption.GetKey());
			c.Response.OutputStream.Write(reply, 0, reply.Length);
			c.Response.Close();
		});
		try
		{
			MonoBehaviour mb = Start("http://127.0.0.1:" + port + "/");
			WebAPI._UUID = "uuid-1";
			WebAPI._AccessToken = "token-1";
			Barracks.InitLvlup(1, true, 100);
			Barracks.skipLvlUp(mb);
			Wait(Barracks.isDone);
			// Joining the task makes body and headers, written on its thread, visible here.
			serve.Wait();

			Assert.False(Barracks.isError());
			Assert.Equal(3, Barracks.getLevel());
			Assert.False(Barracks.isLevelUpWait());

			string json = Encoding.UTF8.GetString(Encryption.AES256DecryptByte(body, Encryption.GetIV(), Encryption.GetKey()));
			Assert.Equal("{\"d\":null}", json);
			Assert.Equal("skipLvlUpBarracks", headers["X-MUGENAI-requestname"]);
			string nonce = headers["X-MUGENAI-nonce"];
			// The expected hash joins a salt, UUID, token, eight headers in fixed order, two zeros
			// and the encrypted body. That text is hashed, the nonce plus 7 is appended, and the
			// result is hashed again.
			string text = "HASH_SALT_PLACEHOLDER,uuid-1,token-1,";
			foreach (string h in new[] { "nonce", "appversion", "resversion", "ostype", "requestname", "locale", "psession", "apptime" })
			{
				text += headers["X-MUGENAI-" + h] + ",";
			}
			text += "0,0," + Encoding.UTF8.GetString(body);
			string expected = Encryption.SHA256Encode(Encryption.SHA256Encode(text) + (int.Parse(nonce) + 7));
			Assert.Equal(expected, headers["X-MUGENAI-hash"]);
		}
		finally
		{
			listener.Close();
		}
	}
}
