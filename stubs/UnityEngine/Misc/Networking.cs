// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm — real HTTP through one shared HttpClient
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// the request starts in the constructor; a coroutine may `yield return` it until isDone
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] result = new byte[0];
		string failure;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null)
				{
					ByteArrayContent body = new ByteArrayContent(form.data);
					foreach (var h in form.headers) body.Headers.TryAddWithoutValidation(h.Key, h.Value);
					request.Content = body;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
				done = true;
				return;
			}
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
				{
					result = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					responseHeaders = new Dictionary<string, string>();
					foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { failure = "aborted"; }
			catch (Exception e) { failure = e.InnerException != null ? e.InnerException.Message : e.Message; }
			done = true;
		}

		public override bool keepWaiting { get { return !done; } }
		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 in this stub, while Unity reports fractional
		/// download progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? result : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(result) : ""; } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		/// <summary>
		/// This stub always returns a new blank 2x2 texture, while Unity decodes the downloaded
		/// image bytes into the texture.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public void Dispose() { if (!done) cancel.Cancel(); }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	// fields go url-encoded; with binary data the form is sent as multipart/form-data
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data
		{
			get
			{
				List<string> parts = new List<string>();
				foreach (var f in fields) parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}
}
