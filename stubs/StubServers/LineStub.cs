/*
 * Stand-in for the LINE Messaging API (127.0.0.1). POST /v2/bot/message/push ("to" required) and
 * /v2/bot/message/broadcast answer 200 {}; without a matching Authorization: Bearer <Token>, 401.
 * The bodies received are kept in Messages and read as a JSON array at GET /stub/messages. The
 * program is pointed at it by the registry value LINE_API_BASE_URL in HKCU\Software\ObtaFen\data
 * (e.g. http://127.0.0.1:18601).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace StubServers
{
    public class LineStub : StubServer
    {
        /// <summary>受け付けるチャネルアクセストークン</summary>
        public string Token { get; set; } = "stub-line-token";
        /// <summary>受信したメッセージ（"パス 本文"）</summary>
        public List<string> Messages { get; } = new List<string>();
        /// <summary>受信の記録先（Program はコンソール）</summary>
        public Action<string> Log { get; set; }
        /// <summary>LINE_API_BASE_URL に設定する値（末尾に / なし）</summary>
        public new string BaseUrl => "http://127.0.0.1:" + Port;

        public LineStub(int port) : base(port) { }

        public string Start()
        {
            base.Start();
            return BaseUrl;
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.HttpMethod == "GET" && path == "/stub/messages")
            {
                lock (Messages) Reply(ctx, 200, "[" + string.Join(",", Messages.ConvertAll(m => "\"" + JsonEscape(m) + "\"")) + "]");
                return;
            }
            if (ctx.Request.HttpMethod != "POST" || (path != "/v2/bot/message/push" && path != "/v2/bot/message/broadcast"))
            {
                Reply(ctx, 404, "{\"message\":\"Not found\"}");
                return;
            }
            if (ctx.Request.Headers["Authorization"] != "Bearer " + Token)
            {
                Reply(ctx, 401, "{\"message\":\"Authentication failed. Confirm that the access token in the authorization header is valid.\"}");
                return;
            }
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            if (!body.Contains("\"messages\"") || (path.EndsWith("/push") && !body.Contains("\"to\"")))
            {
                Reply(ctx, 400, "{\"message\":\"The request body has 1 error(s)\"}");
                return;
            }
            lock (Messages) Messages.Add(path + " " + body);
            Log?.Invoke("LINE " + path + " " + body);
            Reply(ctx, 200, "{}");
        }
    }
}
