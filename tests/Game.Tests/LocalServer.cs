using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Game.Tests
{
	/// <summary>
	/// A web server on 127.0.0.1 for the game's remote settings, price list, time and error reports:
	/// it answers each path with the body given for it, replyAfterMs after the request came, and
	/// keeps every request it got.
	/// </summary>
	public sealed class LocalServer : IDisposable
	{
		public readonly string Url;
		public readonly ConcurrentQueue<KeyValuePair<string, string>> Requests = new ConcurrentQueue<KeyValuePair<string, string>>();
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, string> answers;
		readonly int replyAfterMs;
		int answered;

		/// <summary>How many requests have been answered.</summary>
		public int Answered { get { return Volatile.Read(ref answered); } }

		public LocalServer(Dictionary<string, string> answers, int replyAfterMs = 0)
		{
			this.answers = answers;
			this.replyAfterMs = replyAfterMs;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			Task.Run(Serve);
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				Requests.Enqueue(new KeyValuePair<string, string>(context.Request.Url.PathAndQuery, body));
				await Task.Delay(replyAfterMs);
				string answer;
				context.Response.StatusCode = answers.TryGetValue(context.Request.Url.AbsolutePath, out answer) ? 200 : 404;
				byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
				Interlocked.Increment(ref answered);
			}
		}

		public void Dispose()
		{
			if (listener.IsListening)
			{
				listener.Close();
			}
		}
	}
}
