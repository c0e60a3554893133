// アップデート配信サーバー（latest.json とインストーラー）のスタンドイン。
// フォルダ内の ObtaFenNet_Setup_v<版>.exe のうち最も新しい版を latest.json として配信し、
// ファイル本体も配信する（sha256・fileSizeBytes は実ファイルから計算）。
// アプリ側はレジストリ UPDATE_MANIFEST_URL を <BaseUrl>updates/latest.json に向ける。
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace StubServers
{
    public sealed class UpdateStub : StubServer
    {
        private const string Prefix = "ObtaFenNet_Setup_v";
        private readonly string _dir;

        /// <summary>dir 省略時は ./updates。インストーラーが無ければ試験用のダミー（v9.9.9）を置く。</summary>
        public UpdateStub(string dir)
        {
            _dir = Path.GetFullPath(dir ?? "updates");
        }

        public override string ServiceName => "update";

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
            if (!Directory.Exists(_dir) || Directory.GetFiles(_dir, Prefix + "*.exe").Length == 0)
            {
                Directory.CreateDirectory(_dir);
                File.WriteAllText(Path.Combine(_dir, Prefix + "9.9.9.exe"), "dummy installer (stand-in)\n", Encoding.ASCII);
            }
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
