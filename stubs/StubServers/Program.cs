/*
 * Stand-in servers for the outside services the program talks to, each listening on 127.0.0.1
 * only. Usage: StubServers <service>[:port] ...  (e.g. "StubServers slack gemini:18612").
 * Each service lives in its own file as an IDisposable class that tests can also start in-process.
 * Data folders live under STUB_DATA_DIR (default ./stubdata), one per service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace StubServers
{
    public static class Program
    {
        // サービス名 → 既定ポートと起動処理
        private static readonly Dictionary<string, Tuple<int, Func<int, IDisposable>>> Services =
            new Dictionary<string, Tuple<int, Func<int, IDisposable>>>(StringComparer.OrdinalIgnoreCase)
            {
                ["slack"] = Tuple.Create(18611, (Func<int, IDisposable>)(p => new SlackApiStub(p, DataDir("slack"), Env("SLACK_BOT_TOKEN", SlackApiStub.DefaultToken)))),
                ["gemini"] = Tuple.Create(18612, (Func<int, IDisposable>)(p => new GeminiStub(p, Env("GEMINI_API_KEY", "")))),
            };

        private static string Env(string name, string def) => Environment.GetEnvironmentVariable(name) ?? def;

        private static string DataDir(string service)
        {
            string dir = Path.Combine(Env("STUB_DATA_DIR", "stubdata"), service);
            Directory.CreateDirectory(dir);
            return Path.GetFullPath(dir);
        }

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: StubServers <service>[:port] ...  services: " + string.Join(", ", Services.Keys));
                return 2;
            }
            var running = new List<IDisposable>();
            foreach (string a in args)
            {
                string[] kv = a.Split(':');
                if (!Services.TryGetValue(kv[0], out var svc)) { Console.Error.WriteLine("unknown service: " + kv[0]); return 2; }
                int port = kv.Length > 1 ? int.Parse(kv[1]) : svc.Item1;
                running.Add(svc.Item2(port));
                Console.WriteLine(kv[0] + ": http://127.0.0.1:" + port + "/");
            }
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            running.ForEach(x => x.Dispose());
            return 0;
        }
    }
}
