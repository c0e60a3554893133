/*
 * Stand-in for the update server (latest.json and the installer). It serves the newest
 * ObtaFenNet_Setup_v<version>.exe in its folder as latest.json, with sha256 and fileSizeBytes of
 * the real file, and the file itself; an empty folder gets 404 (no update). The program is pointed
 * at it by the registry value UPDATE_MANIFEST_URL = <BaseUrl>updates/latest.json.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

namespace StubServers
{
    public sealed class UpdateStub : StubServer
    {
        private const string Prefix = "ObtaFenNet_Setup_v";
        private readonly string _dir;

        /// <summary>dir 省略時は ./updates。</summary>
        public UpdateStub(string dir)
        {
            _dir = Path.GetFullPath(dir ?? "updates");
        }

        public string ManifestUrl => BaseUrl + "updates/latest.json";

        protected override void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path == "/updates/latest.json")
            {
                string file = FindLatest();
                if (file == null) { Reply(ctx, 404, "{\"error\":\"no installer\"}"); return; }
                byte[] data = File.ReadAllBytes(file);
                string sha;
                using (SHA256 h = SHA256.Create()) sha = BitConverter.ToString(h.ComputeHash(data)).Replace("-", "");
                string name = Path.GetFileName(file);
                Reply(ctx, 200, "{\"version\":\"" + VersionOf(file) + "\",\"downloadUrl\":\"" + BaseUrl + "updates/" + Uri.EscapeDataString(name)
                    + "\",\"sha256\":\"" + sha + "\",\"fileSizeBytes\":" + data.Length
                    + ",\"notes\":\"" + JsonEscape("スタンドイン配信：" + name) + "\",\"releasedAt\":\"" + File.GetLastWriteTime(file).ToString("yyyy-MM-dd") + "\"}");
                return;
            }
            string req = Uri.UnescapeDataString(path.StartsWith("/updates/") ? path.Substring(9) : "");
            string target = Path.Combine(_dir, Path.GetFileName(req));
            if (req.Length > 0 && req == Path.GetFileName(req) && File.Exists(target))
            {
                Reply(ctx, 200, "application/octet-stream", File.ReadAllBytes(target));
                return;
            }
            Reply(ctx, 404, "{\"error\":\"not found\"}");
        }

        private string FindLatest()
        {
            if (!Directory.Exists(_dir)) return null;
            return Directory.GetFiles(_dir, Prefix + "*.exe")
                .OrderByDescending(f => ParseVersion(VersionOf(f)))
                .FirstOrDefault();
        }

        private static string VersionOf(string file)
        {
            return Path.GetFileNameWithoutExtension(file).Substring(Prefix.Length);
        }

        private static Version ParseVersion(string v)
        {
            return Version.TryParse(v, out Version r) ? r : new Version(0, 0);
        }
    }
}
