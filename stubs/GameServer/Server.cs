// Stand-in for the game's server: the HTTP side, reading and writing bodies at WebAPI's crypt levels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using RS;

namespace GameServer
{
	public class Server
	{
		private enum CryptLevel
		{
			TYPE1,
			TYPE2,
			SSL
		}

		// WebAPI sends these through _gameAPIPathSSL (no crypto) or as TYPE1 (plain request, AES answer); every other game-api call is TYPE2.
		private static readonly HashSet<string> SslApis = new HashSet<string> { "getUUID", "getNativeToken", "getTransferInfo" };

		private static readonly HashSet<string> Type1Apis = new HashSet<string> { "makeUserAcnt", "getAccessToken", "getResListFileURL" };

		private HttpListener listener;

		private Thread thread;

		public string BaseUrl { get; private set; }

		private GameApi api;

		private ResourceSet resources;

		public void Start(int port)
		{
			BaseUrl = "http://127.0.0.1:" + port + "/";
			resources = new ResourceSet(BaseUrl + "res/");
			api = new GameApi(BaseUrl, resources.ListUrl);
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		// the store is paid for the purchase with this receipt (a test's own call)
		public void SetPaid(string receiptData, long jewel)
		{
			api.SetPaid(receiptData, jewel);
		}

		// the server's clock moved on by a day: each account's next login is the next day's (a test's own call)
		public void PassDay()
		{
			api.PassDay();
		}

		public void Stop()
		{
			listener.Close();
			thread.Join();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(delegate { Handle(context); });
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				string path = request.Url.AbsolutePath;
				string name = path.Substring(path.LastIndexOf('/') + 1);
				MemoryStream body = new MemoryStream();
				request.InputStream.CopyTo(body);
				if (request.HttpMethod == "GET" && path == "/native/regist")
				{
					// the bridge's registration page, as the browser opens it from the game's data move
					bool registered = api.RegisterBridge(request.QueryString["uuid"]);
					response.StatusCode = registered ? 200 : 404;
					Write(response, Encoding.UTF8.GetBytes(registered ? "<html><body>BRIDGEに登録しました。</body></html>" : "<html><body>アカウントがありません。</body></html>"), true);
				}
				else if (request.HttpMethod == "GET" && path == "/native/transfer")
				{
					// the bridge's transfer page, as the browser opens it from the title's Continue, with the registered account's player ID
					bool moved = api.TransferBridge(request.QueryString["uuid"], request.QueryString["id"]);
					response.StatusCode = moved ? 200 : 404;
					Write(response, Encoding.UTF8.GetBytes(moved ? "<html><body>データを引き継ぎました。</body></html>" : "<html><body>BRIDGEに登録されたアカウントがありません。</body></html>"), true);
				}
				else if (request.HttpMethod == "GET" && path == "/pvp/rankingReward")
				{
					// the ranking rewards' page, as the game's web view opens it from the ranking
					string page = api.RankingRewardPage(request.QueryString["id"]);
					response.StatusCode = page != null ? 200 : 404;
					Write(response, Encoding.UTF8.GetBytes(page ?? "<html><body>アカウントがありません。</body></html>"), true);
				}
				else if (request.HttpMethod == "GET")
				{
					byte[] file = resources.Get(path) ?? Page(path);
					if (file == null)
					{
						response.StatusCode = 404;
					}
					else
					{
						Write(response, file, Pages.ContainsKey(path));
					}
				}
				else if (name == "gateway.native.session.create")
				{
					// the sign-in bridge: plain JSON both ways, no game headers
					Dictionary<string, JsonElement> param = Decode(body.ToArray());
					Write(response, Encode(param == null ? GameApi.Answer(GameApi.ERR_BRIDGE) : api.CreateNativeSession(param)));
				}
				else if (path == "/staff/post")
				{
					// the staff's post to an account's inbox: plain JSON both ways
					Write(response, Encode(api.StaffPost(Decode(body.ToArray()) ?? new Dictionary<string, JsonElement>())));
				}
				else
				{
					CryptLevel level = SslApis.Contains(name) ? CryptLevel.SSL : (Type1Apis.Contains(name) ? CryptLevel.TYPE1 : CryptLevel.TYPE2);
					Write(response, Encode(Call(name, level, request, body.ToArray()), level != CryptLevel.SSL));
				}
			}
			finally
			{
				response.Close();
			}
		}

		// the web pages getSupportInfo names, the client's own (its Resources/HTML): the notices, the support page (its help) and the terms
		private static readonly Dictionary<string, string> Pages = new Dictionary<string, string>
			{ ["/support/information"] = "information.html", ["/support/"] = "help.html", ["/support/terms"] = "TermsOfUse.html" };

		private static byte[] Page(string path) =>
			Pages.TryGetValue(path, out string page) ? File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "HTML", page)) : null;

		private Dictionary<string, object> Call(string name, CryptLevel level, HttpListenerRequest request, byte[] body)
		{
			long nonce;
			if (!long.TryParse(request.Headers["X-MUGENAI-nonce"], out nonce))
			{
				return GameApi.Answer(GameApi.ERR_NONCE);
			}
			if (level == CryptLevel.TYPE2)
			{
				try
				{
					body = Encryption.AES256DecryptByte(body, Encryption.GetIV(), Encryption.GetKey());
				}
				catch (CryptographicException)
				{
					return GameApi.Answer(GameApi.ERR_TAMPER);
				}
			}
			Dictionary<string, JsonElement> param = Decode(body);
			if (param == null)
			{
				return GameApi.Answer(GameApi.ERR_VALIDATION);
			}
			return api.Call(name, request.Headers["X-MUGENAI-accesstoken"], param);
		}

		private static Dictionary<string, JsonElement> Decode(byte[] body)
		{
			try
			{
				return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(body);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static byte[] Encode(Dictionary<string, object> answer, bool encrypt = false)
		{
			byte[] bytes = new UTF8Encoding(false).GetBytes(JsonSerializer.Serialize(answer));
			return encrypt ? Encryption.AES256EncryptByte(bytes, Encryption.GetIV(), Encryption.GetKey()) : bytes;
		}

		private static void Write(HttpListenerResponse response, byte[] bytes, bool page = false)
		{
			response.ContentType = page ? "text/html; charset=utf-8" : "application/octet-stream";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
