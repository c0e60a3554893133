/*
 * Stand-in servers for outside web services, on 127.0.0.1 only. Run as
 *   mono StubServers.exe <service>[=port] ...
 * (service names: see Services below) and stop with Ctrl+C. Tests start the same
 * classes in-process. Each service lives in its own file and derives from StubServer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace StubServers
{
	/// <summary>
	/// HttpListener on http://127.0.0.1:port/ that hands every request to Handle on a pool thread.
	/// </summary>
	public abstract class StubServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();

		public int Port { get; }
		public string BaseUrl => "http://127.0.0.1:" + Port + "/";

		protected StubServer(int port)
		{
			Port = port;
			_listener.Prefixes.Add(BaseUrl);
		}

		public StubServer Start()
		{
			_listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
			return this;
		}

		private void Loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try { Handle(ctx); }
					catch (Exception ex) { Reply(ctx, 500, "{\"error\":\"" + JsonEscape(ex.Message) + "\"}"); }
				});
			}
		}

		protected abstract void Handle(HttpListenerContext ctx);

		protected static void Reply(HttpListenerContext ctx, int status, string json)
		{
			try
			{
				byte[] body = Encoding.UTF8.GetBytes(json);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch { }
		}

		public static string JsonEscape(string s)
		{
			var sb = new StringBuilder();
			foreach (char c in s ?? string.Empty)
			{
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
				else sb.Append(c);
			}
			return sb.ToString();
		}

		public void Dispose()
		{
			try { _listener.Stop(); _listener.Close(); } catch { }
		}
	}

	public static class Program
	{
		/// <summary>
		/// Service name → factory taking the port, with the default port.
		/// </summary>
		public static readonly Dictionary<string, Tuple<Func<int, StubServer>, int>> Services =
			new Dictionary<string, Tuple<Func<int, StubServer>, int>>(StringComparer.OrdinalIgnoreCase)
			{
				{ "jan", Tuple.Create<Func<int, StubServer>, int>(p => new JanLookupStub(p), 18091) },
			};

		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("usage: StubServers <service>[=port] ...  services: " + string.Join(", ", Services.Keys));
				return 2;
			}
			var running = new List<StubServer>();
			foreach (string arg in args)
			{
				string[] parts = arg.Split('=');
				if (!Services.TryGetValue(parts[0], out var svc))
				{
					Console.Error.WriteLine("unknown service: " + parts[0]);
					return 2;
				}
				int port = parts.Length > 1 ? int.Parse(parts[1]) : svc.Item2;
				running.Add(svc.Item1(port).Start());
				Console.WriteLine(parts[0] + " listening on http://127.0.0.1:" + port + "/");
			}
			var done = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			done.WaitOne();
			running.ForEach(r => r.Dispose());
			return 0;
		}
	}
}
