/*
 * Stand-in for Google Gemini's generateContent, as SmartOcrManager calls it to read a photo:
 *   POST /v1beta/models/<model>:generateContent?key=K   body contents[].parts[] with text and
 *   inline_data { mime_type, data (base64) }
 * It reads the sent image with the local OCR engine (the tesseract command, jpn+eng) and answers
 * {"candidates":[{"content":{"parts":[{"text":<the text read>}]}}]}. A missing key, or one that
 * differs from the key given at start, gets 400 as from the real service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace StubServers
{
    public sealed class GeminiStub : StubServer
    {
        private readonly string _key;

        /// <summary>GEMINI_API_BASE_URL に設定する値（末尾に / なし）</summary>
        public new string BaseUrl => "http://127.0.0.1:" + Port;

        /// <param name="apiKey">空なら空でないキーをすべて受け付ける</param>
        public GeminiStub(int port, string apiKey = "") : base(port)
        {
            _key = apiKey ?? "";
        }

        /// <summary>待受を始め、本体に設定するURLを返す</summary>
        public string Start()
        {
            base.Start();
            return BaseUrl;
        }

        protected override void ReplyError(HttpListenerContext ctx, Exception ex)
        {
            Reply(ctx, 500, Error(500, ex.Message, "INTERNAL"));
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            var js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            string key = ctx.Request.QueryString["key"] ?? ctx.Request.Headers["x-goog-api-key"] ?? "";
            // Any model name is accepted here, whereas the real service answers 404 NOT_FOUND for
            // a model it does not know.
            if (ctx.Request.HttpMethod != "POST" || !Regex.IsMatch(ctx.Request.Url.AbsolutePath, @"^/v1beta/models/[^/]+:generateContent$"))
            { Reply(ctx, 404, Error(404, "Not found", "NOT_FOUND")); return; }
            if (key.Length == 0 || (_key.Length > 0 && key != _key))
            { Reply(ctx, 400, Error(400, "API key not valid. Please pass a valid API key.", "INVALID_ARGUMENT")); return; }

            string body;
            using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
            var req = js.DeserializeObject(body) as Dictionary<string, object>;
            var parts = (req != null && req.TryGetValue("contents", out object c) ? c as object[] : null) ?? new object[0];
            // Only the first inline image is used and every text part, the prompt included, is
            // ignored, so the reply is always the raw OCR text; the real model follows the prompt
            // and can answer in whatever form it asks for.
            string data = parts.OfType<Dictionary<string, object>>()
                .SelectMany(x => x.TryGetValue("parts", out object p) ? (p as object[] ?? new object[0]) : new object[0])
                .OfType<Dictionary<string, object>>()
                .Select(p => p.TryGetValue("inline_data", out object d) || p.TryGetValue("inlineData", out d) ? d as Dictionary<string, object> : null)
                .Where(d => d != null && d.ContainsKey("data")).Select(d => d["data"].ToString()).FirstOrDefault();
            if (data == null) { Reply(ctx, 400, Error(400, "No image in the request.", "INVALID_ARGUMENT")); return; }

            string text = ReadText(Convert.FromBase64String(data));
            Reply(ctx, 200, js.Serialize(new
            {
                candidates = new[] { new { content = new { parts = new[] { new { text } }, role = "model" }, finishReason = "STOP" } }
            }));
        }

        // 画像を一時ファイルに書き、tesseract で文字を読む
        private static string ReadText(byte[] image)
        {
            string tmp = Path.Combine(Path.GetTempPath(), "gemini_stub_" + Guid.NewGuid().ToString("N") + ".img");
            try
            {
                File.WriteAllBytes(tmp, image);
                var psi = new ProcessStartInfo("tesseract", "\"" + tmp + "\" stdout -l jpn+eng")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
                psi.EnvironmentVariables["OMP_THREAD_LIMIT"] = "1"; // 混んだマシンでは複数スレッドだと数分かかる
                using (Process p = Process.Start(psi))
                {
                    p.StandardError.ReadToEndAsync();
                    string text = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(60000);
                    return Regex.Replace(text, @"(?<=[^\x00-\x7F])[ \t]+(?=[^\x00-\x7F])", "").Trim();
                }
            }
            finally { try { File.Delete(tmp); } catch { } }
        }

        private static string Error(int code, string message, string status)
        {
            return new JavaScriptSerializer().Serialize(new { error = new { code, message, status } });
        }
    }
}
