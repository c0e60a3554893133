// スタンドイン・サーバー群の起動プログラム。
// 使い方：mono StubServers.exe 名前[:ポート[:フォルダ]] ...（例：update:18901 cloud:18902）
// 名前は StubServer を継承したクラスの ServiceName。Enter または Ctrl+C で終了する。
using System;
using System.Linq;
using System.Threading;

namespace StubServers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Type[] kinds = typeof(Program).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(StubServer)) && !t.IsAbstract).ToArray();
            if (args.Length == 0)
            {
                Console.WriteLine("usage: StubServers.exe name[:port[:dir]] ...");
                foreach (Type t in kinds) Console.WriteLine("  " + ((StubServer)Activator.CreateInstance(t, new object[] { null })).ServiceName);
                return 1;
            }
            foreach (string arg in args)
            {
                string[] p = arg.Split(new[] { ':' }, 3);
                StubServer server = kinds
                    .Select(t => (StubServer)Activator.CreateInstance(t, new object[] { p.Length > 2 ? p[2] : null }))
                    .FirstOrDefault(s => s.ServiceName == p[0]);
                if (server == null) { Console.Error.WriteLine("unknown service: " + p[0]); return 1; }
                server.Start(p.Length > 1 ? int.Parse(p[1]) : 0);
                Console.WriteLine(server.ServiceName + " " + server.BaseUrl);
            }
            Console.Out.Flush();
            if (Console.IsInputRedirected) Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            return 0;
        }
    }
}
