/*
 * Stand-in for a Slack incoming webhook (127.0.0.1). POST /services/... answers 200 "ok" when the
 * body has {"text":...}, else 400 "no_text". The bodies received are kept in Messages and read as
 * a JSON array at GET /stub/messages. Set the program's SlackWebhookUrl to e.g.
 * http://127.0.0.1:18602/services/T000/B000/XXXX.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace StubServers
{
    public class SlackWebhookStub : StubServer
    {
        public List<string> Messages { get; } = new List<string>();
        /// <summary>受信の記録先（Program はコンソール）</summary>
        public Action<string> Log { get; set; }
        /// <summary>末尾に / なしの受付 URL</summary>
        public new string BaseUrl => "http://127.0.0.1:" + Port;
        /// <summary>本体に設定する Webhook URL の例</summary>
        public string WebhookUrl => BaseUrl + "/services/T000/B000/stubwebhook";

        public SlackWebhookStub(int port) : base(port) { }

        public string Start()
        {
            base.Start();
            return WebhookUrl;
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.HttpMethod == "GET" && path == "/stub/messages")
            {
                lock (Messages) Text(ctx, 200, "[" + string.Join(",", Messages) + "]");
            }
            else if (ctx.Request.HttpMethod != "POST" || !path.StartsWith("/services/"))
            {
                Text(ctx, 404, "no_service");
            }
            else
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (!body.Contains("\"text\"")) { Text(ctx, 400, "no_text"); }
                else
                {
                    lock (Messages) Messages.Add(body);
                    Log?.Invoke("Slack " + body);
                    Text(ctx, 200, "ok");
                }
            }
        }

        // Content-Type を付けないテキストで返す
        private static void Text(HttpListenerContext ctx, int status, string text)
        {
            Reply(ctx, status, null, Encoding.UTF8.GetBytes(text));
        }
    }
}
