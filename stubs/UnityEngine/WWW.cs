// Stand-in for UnityEngine.WWW: a real HTTP GET or POST through HttpClient, or a file:// read from disk, polled through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly Task<HttpResponseMessage> request;
		byte[] body;
		string failure;

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				string path = url.Substring("file://".Length);
				request = Task.Run(() => new HttpResponseMessage { Content = new ByteArrayContent(System.IO.File.ReadAllBytes(path)) });
				EngineLoop.pending.Add(request);
				return;
			}
			HttpRequestMessage message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				message.Content = new ByteArrayContent(postData);
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key == "Content-Type")
					{
						if (message.Content != null) message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else
					{
						message.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			request = client.SendAsync(message);
			EngineLoop.pending.Add(request);
		}

		public bool isDone
		{
			get
			{
				if (!request.IsCompleted) return false;
				Finish();
				return true;
			}
		}

		void Finish()
		{
			if (body != null || failure != null) return;
			if (request.IsFaulted || request.IsCanceled)
			{
				failure = request.Exception != null ? request.Exception.GetBaseException().Message : "canceled";
				body = new byte[0];
				return;
			}
			HttpResponseMessage response = request.Result;
			body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
		}

		public byte[] bytes
		{
			get
			{
				Task.WaitAny(request);
				Finish();
				return body;
			}
		}

		public string text => System.Text.Encoding.UTF8.GetString(bytes);

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public AssetBundle assetBundle => error == null ? new AssetBundle { bytes = bytes } : null;

		public string error
		{
			get
			{
				request.ContinueWith(_ => { }).Wait();
				Finish();
				return failure;
			}
		}

		/// <summary>
		/// Dispose does nothing in this stub, while Unity's disposes of the WWW object and aborts a
		/// download that is still running.
		/// </summary>
		public void Dispose() { }
	}
}
