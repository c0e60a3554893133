/*
 * Slack Incoming Webhook のスタンドイン（127.0.0.1）。
 * POST /services/... に {"text":...} があれば 200 "ok"、無ければ 400 "no_text"。
 * 受けた本文は Messages に残り、GET /stub/messages で JSON 配列として読める。
 * 本体の SlackWebhookUrl に http://127.0.0.1:18602/services/T000/B000/XXXX のように設定する。
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StubServers
{
    public class SlackWebhookStub
    {
        private readonly HttpListener _listener = new HttpListener();
        public int Port { get; }
        public List<string> Messages { get; } = new List<string>();
        /// <summary>受信の記録先（Program はコンソール）</summary>
        public Action<string> Log { get; set; }
        public string BaseUrl => "http://127.0.0.1:" + Port;
        /// <summary>本体に設定する Webhook URL の例</summary>
        public string WebhookUrl => BaseUrl + "/services/T000/B000/stubwebhook";

        public SlackWebhookStub(int port) { Port = port; _listener.Prefixes.Add(BaseUrl + "/"); }

        public string Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            return WebhookUrl;
        }

        public void Stop() { try { _listener.Stop(); _listener.Close(); } catch { } }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                try
                {
                    string path = ctx.Request.Url.AbsolutePath;
                    if (ctx.Request.HttpMethod == "GET" && path == "/stub/messages")
                    {
                        lock (Messages) Reply(ctx, 200, "[" + string.Join(",", Messages) + "]");
                    }
                    else if (ctx.Request.HttpMethod != "POST" || !path.StartsWith("/services/"))
                    {
                        Reply(ctx, 404, "no_service");
                    }
                    else
                    {
                        string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        if (!body.Contains("\"text\"")) { Reply(ctx, 400, "no_text"); }
                        else
                        {
                            lock (Messages) Messages.Add(body);
                            Log?.Invoke("Slack " + body);
                            Reply(ctx, 200, "ok");
                        }
                    }
                }
                catch { }
                finally { ctx.Response.Close(); }
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentLength64 = b.Length;
            ctx.Response.OutputStream.Write(b, 0, b.Length);
        }
    }
}
