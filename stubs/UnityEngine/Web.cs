// Stand-in for the Unity engine: web requests (WWW, WWWForm, UnityWebRequest and its handlers) and Ping. Requests are real
// (HTTP on a background task, file:// read from disk) but reach only this machine: any other host fails at once and is never dialled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>One request on a background task; its result is read on the player loop's thread.</summary>
	internal sealed class WebFetch
	{
		/// <summary>
		/// Every request times out after 30 seconds; UnityWebRequest.timeout is never read, whereas
		/// Unity applies it and treats 0 as no limit.
		/// </summary>
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task task;
		internal byte[] data = new byte[0];
		internal long code;
		internal string status, error;
		internal bool networkError;
		internal readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal static bool IsLocal(Uri u)
		{
			return u != null && (u.IsFile ? u.Host == "" || u.IsLoopback : (u.Scheme == "http" || u.Scheme == "https") && u.IsLoopback);
		}

		internal WebFetch(string url, string method, byte[] body, IDictionary<string, string> requestHeaders)
		{
			string full = url != null && !url.Contains("://") && !url.StartsWith("file:") ? "http://" + url : url;
			if (!Uri.TryCreate(full, UriKind.Absolute, out Uri u) || !IsLocal(u))
			{
				Fail("Cannot resolve destination host");
				task = Task.CompletedTask;
				return;
			}
			task = Task.Run(async () =>
			{
				try
				{
					if (u.IsFile) { data = File.ReadAllBytes(u.LocalPath); return; }
					var request = new HttpRequestMessage(new HttpMethod(method), u);
					if (body != null) request.Content = new ByteArrayContent(body);
					if (requestHeaders != null)
						foreach (var h in requestHeaders)
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage response = await client.SendAsync(request))
					{
						code = (int)response.StatusCode;
						status = code + " " + response.ReasonPhrase;
						foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						data = await response.Content.ReadAsByteArrayAsync();
					}
				}
				catch (TaskCanceledException) { Fail("Request timeout"); }
				catch (Exception) { Fail("Cannot connect to destination host"); }
			});
		}

		private void Fail(string message) { error = message; networkError = true; data = new byte[0]; }

		/// <summary>Whether the request has finished; waits a little for it, as a frame would.</summary>
		internal bool Poll(bool wait)
		{
			if (!task.IsCompleted && wait) task.Wait(100);
			return task.IsCompleted;
		}

		internal string Text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}

	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly WebFetch fetch;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			fetch = new WebFetch(url, postData == null ? "GET" : "POST", postData, headers);
		}

		public string url { get; private set; }
		/// <summary>
		/// Unlike Unity, whose isDone never blocks, this can block for up to 100 ms while the
		/// request runs.
		/// </summary>
		public bool isDone { get { return fetch.Poll(true); } }
		public override bool keepWaiting { get { return !isDone; } }
		/// <summary>
		/// Jumps from 0 to 1 on completion; Unity reports partial progress.
		/// </summary>
		public float progress { get { return fetch.Poll(false) ? 1f : 0f; } }
		public string error { get { return !fetch.Poll(false) ? null : fetch.error ?? (fetch.code >= 400 ? fetch.status : null); } }
		public byte[] bytes { get { return fetch.Poll(false) ? fetch.data : new byte[0]; } }
		public string text { get { return fetch.Poll(false) ? fetch.Text : ""; } }
		public Dictionary<string, string> responseHeaders { get { return fetch.Poll(false) ? new Dictionary<string, string>(fetch.headers) : new Dictionary<string, string>(); } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				// If LoadImage fails, a blank 2x2 texture is returned; Unity gives a small
				// question-mark image instead.
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}

	public partial class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	/// <summary>Only an address of this machine answers; any other is never pinged (done, time -1).</summary>
	public sealed partial class Ping
	{
		public Ping(string address)
		{
			ip = address;
			time = address == "localhost" || IPAddress.TryParse(address, out IPAddress a) && IPAddress.IsLoopback(a) ? 0 : -1;
		}

		public string ip { get; private set; }
		public int time { get; private set; }
		public bool isDone { get { return true; } }
		public void DestroyPing() { }
	}
}

namespace UnityEngine.Networking
{
	public partial class DownloadHandler : IDisposable
	{
		internal byte[] received = new byte[0];
		internal bool finished;

		public byte[] data { get { return received; } }
		public string text { get { return Encoding.UTF8.GetString(received).TrimStart('\uFEFF'); } }
		public bool isDone { get { return finished; } }
		public void Dispose() { }
	}

	public partial class DownloadHandlerBuffer : DownloadHandler { }

	public partial class DownloadHandlerTexture : DownloadHandler
	{
		private Texture2D tex;

		public DownloadHandlerTexture() { }

		/// <summary>
		/// readable is ignored; the texture keeps its pixels either way.
		/// </summary>
		public DownloadHandlerTexture(bool readable) { }

		public Texture2D texture
		{
			get
			{
				if (tex == null && finished && received.Length > 0) { tex = new Texture2D(2, 2); if (!tex.LoadImage(received)) tex = null; }
				return tex;
			}
		}

		public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
	}

	public partial class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public partial class UnityWebRequest : IDisposable
	{
		private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		private WebFetch fetch;
		private bool finished;

		public UnityWebRequest() : this(null, "GET") { }

		public UnityWebRequest(string url) : this(url, "GET") { }

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public int timeout { get; set; }
		public bool isDone { get { return Finished(true); } }
		public bool isNetworkError { get { return Finished(false) && fetch.networkError; } }
		public bool isHttpError { get { return Finished(false) && fetch.code >= 400; } }
		public long responseCode { get { return Finished(false) ? fetch.code : 0; } }
		public string error { get { return !Finished(false) ? null : fetch.error ?? (fetch.code >= 400 ? "HTTP/1.1 " + fetch.status : null); } }
		public float downloadProgress { get { return Finished(false) ? 1f : 0f; } }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

		public string GetResponseHeader(string name) { return Finished(false) && fetch.headers.TryGetValue(name, out string v) ? v : null; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

		/// <summary>Starts the request; the operation completes on the first frame after it has finished.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			fetch = new WebFetch(url, method, null, requestHeaders);
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			Action tick = null;
			tick = () => { if (Finished(true)) op.Complete(); else PlayerLoop.After(0f, tick); };
			if (Finished(false)) op.Complete(); else PlayerLoop.After(0f, tick);
			return op;
		}

		private bool Finished(bool wait)
		{
			if (fetch == null || !fetch.Poll(wait)) return false;
			if (!finished && downloadHandler != null) { downloadHandler.received = fetch.data; downloadHandler.finished = true; }
			return finished = true;
		}

		/// <summary>
		/// Does not abort the request as Unity's Dispose does; the background task runs to its end.
		/// </summary>
		public void Dispose() { }
	}

	public static partial class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() }; }
	}
}
