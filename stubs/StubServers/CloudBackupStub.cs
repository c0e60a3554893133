/*
 * Stand-in for the encrypted cloud backup server (CloudBackupManager's /api/v1/backups). PUT takes
 * a .mpbak (only a body starting with MPBK) and keeps it in a folder per licence token
 * (X-MPN-License-Token), only the newest 10; GET returns the list (fileName / sizeBytes /
 * uploadedAt) and the files. A request without a token gets 401. The program is pointed at
 * BaseUrl by the registry value CLOUD_BACKUP_ENDPOINT or the endpoint box of the cloud screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace StubServers
{
    public sealed class CloudBackupStub : StubServer
    {
        public const int KeepCount = 10;
        private const string Api = "/api/v1/backups";
        private readonly string _root;
        private readonly object _lock = new object();

        /// <summary>dir 省略時は一時フォルダ配下に保存する。</summary>
        public CloudBackupStub(string dir)
        {
            _root = Path.GetFullPath(dir ?? Path.Combine(Path.GetTempPath(), "ObtaFenCloudStub"));
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            string token = ctx.Request.Headers["X-MPN-License-Token"];
            if (string.IsNullOrWhiteSpace(token)) { Reply(ctx, 401, "{\"error\":\"license token required\"}"); return; }
            string dir = Path.Combine(_root, TokenFolder(token));
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            string method = ctx.Request.HttpMethod;

            if (path == Api && method == "GET")
            {
                StringBuilder sb = new StringBuilder("{\"backups\":[");
                lock (_lock)
                {
                    FileInfo[] files = Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*.mpbak") : new FileInfo[0];
                    sb.Append(string.Join(",", files.Select(f => "{\"fileName\":\"" + JsonEscape(f.Name) + "\",\"sizeBytes\":" + f.Length
                        + ",\"uploadedAt\":\"" + f.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"}")));
                }
                Reply(ctx, 200, sb.Append("]}").ToString());
                return;
            }
            if (!path.StartsWith(Api + "/")) { Reply(ctx, 404, "{\"error\":\"not found\"}"); return; }

            string name = Uri.UnescapeDataString(path.Substring(Api.Length + 1));
            if (name != Path.GetFileName(name) || !name.EndsWith(".mpbak", StringComparison.OrdinalIgnoreCase))
            {
                Reply(ctx, 400, "{\"error\":\"invalid file name\"}");
                return;
            }
            string file = Path.Combine(dir, name);
            if (method == "PUT")
            {
                byte[] body = ReadBody(ctx);
                if (body.Length < 4 || Encoding.ASCII.GetString(body, 0, 4) != "MPBK")
                {
                    Reply(ctx, 400, "{\"error\":\"not an encrypted backup (MPBK)\"}");
                    return;
                }
                int kept;
                lock (_lock)
                {
                    Directory.CreateDirectory(dir);
                    File.WriteAllBytes(file, body);
                    // 古い順に削除して最新 KeepCount 件を残す
                    FileInfo[] all = new DirectoryInfo(dir).GetFiles("*.mpbak")
                        .OrderByDescending(f => f.LastWriteTimeUtc).ThenByDescending(f => f.Name).ToArray();
                    foreach (FileInfo old in all.Skip(KeepCount)) old.Delete();
                    kept = Math.Min(all.Length, KeepCount);
                }
                Reply(ctx, 200, "{\"keptCount\":" + kept + "}");
                return;
            }
            if (method == "GET")
            {
                byte[] data;
                lock (_lock) { data = File.Exists(file) ? File.ReadAllBytes(file) : null; }
                if (data == null) Reply(ctx, 404, "{\"error\":\"backup not found\"}");
                else Reply(ctx, 200, "application/octet-stream", data);
                return;
            }
            Reply(ctx, 405, "{\"error\":\"method not allowed\"}");
        }

        /// <summary>トークンをそのままフォルダ名にせず、SHA-256 の16進で分ける。</summary>
        private static string TokenFolder(string token)
        {
            using (SHA256 h = SHA256.Create())
                return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(token.Trim()))).Replace("-", "").Substring(0, 32);
        }
    }
}
