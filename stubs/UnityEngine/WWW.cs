// Stand-in of the Unity engine's WWW and WWWForm: real HTTP through HttpClient, in the background.
// The host points every request at an HTTP proxy (WWW.proxy, HOST:PORT), so the game's URLs stay.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> pFields = new List<KeyValuePair<string, string>>();
		internal List<Tuple<string, byte[], string, string>> pFiles = new List<Tuple<string, byte[], string, string>>();
		public void AddField(string name, string value) { pFields.Add(new KeyValuePair<string, string>(name, value)); }
		public void AddBinaryData(string name, byte[] data, string fileName, string mimeType) { pFiles.Add(Tuple.Create(name, data, fileName, mimeType)); }

		/// <summary>Fields and files as multipart form data.</summary>
		internal HttpContent Content()
		{
			// This stub always sends multipart form data, while Unity's WWWForm sends url-encoded
			// fields when no binary data was added.
			MultipartFormDataContent vContent = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in pFields) vContent.Add(new StringContent(f.Value ?? ""), f.Key);
			foreach (Tuple<string, byte[], string, string> f in pFiles)
			{
				ByteArrayContent vFile = new ByteArrayContent(f.Item2);
				vFile.Headers.ContentType = new MediaTypeHeaderValue(f.Item4);
				vContent.Add(vFile, f.Item1, f.Item3);
			}
			return vContent;
		}
	}

	public class WWW : IDisposable
	{
		/// <summary>Host setting: the HTTP proxy (HOST:PORT) every request goes through; null goes direct.</summary>
		public static string proxy;
		static string gClientProxy;
		static HttpClient gClient;
		static readonly object gLock = new object();

		readonly CancellationTokenSource pCancel = new CancellationTokenSource();
		volatile bool pDone;
		public string url { get; private set; }
		public bool isDone { get { return pDone; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpClient vClient = Client();
			Task.Run(() => Fetch(vClient, form));
		}

		static HttpClient Client()
		{
			lock (gLock)
			{
				if (gClient == null || gClientProxy != proxy)
				{
					if (gClient != null) gClient.Dispose();
					HttpClientHandler vHandler = new HttpClientHandler();
					if (proxy != null) { vHandler.Proxy = new WebProxy("http://" + proxy); vHandler.UseProxy = true; }
					gClient = new HttpClient(vHandler);
					gClientProxy = proxy;
				}
				return gClient;
			}
		}

		async Task Fetch(HttpClient nClient, WWWForm nForm)
		{
			try
			{
				using (HttpRequestMessage vRequest = new HttpRequestMessage(nForm == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					if (nForm != null) vRequest.Content = nForm.Content();
					using (HttpResponseMessage vResponse = await nClient.SendAsync(vRequest, pCancel.Token))
					{
						bytes = await vResponse.Content.ReadAsByteArrayAsync();
						if (!vResponse.IsSuccessStatusCode) error = (int)vResponse.StatusCode + " " + vResponse.ReasonPhrase;
					}
				}
			}
			catch (Exception x) { error = x.Message; }
			pDone = true;
		}

		/// <summary>The answer decoded as a PNG; null when it is none.</summary>
		public Texture2D texture
		{
			// Data that is not an image gives null in this stub, while Unity returns a small
			// question-mark texture instead.
			get { Texture2D t = new Texture2D(2, 2); return t.LoadImage(bytes) ? t : null; }
		}

		public void Dispose() { pCancel.Cancel(); pCancel.Dispose(); }
	}
}
