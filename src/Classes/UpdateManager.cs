/*
 * Checks a JSON manifest on a server for a newer application version, downloads and hash-checks
 * the installer, and starts it silently. It also defines small settings and result types used by
 * update and cloud-backup screens. The usual sequence is CheckForUpdateAsync, then
 * DownloadAndVerifyInstallerAsync with the returned Manifest, then LaunchSilentInstaller with the
 * saved path. CheckForUpdateAsync reads its URL through LoadSettings unless one is passed in.
 * IsShopCurrentlyOpen and CreatePreUpdateSafetyBackup are separate helpers a caller can run before
 * installing. Every HTTP request goes through one static HttpClient, and most failures come back
 * as result objects with messages rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// アプリ内アップデートの設定。
    /// 配信サーバーの latest.json と照合し、新版があればインストーラーをダウンロード →
    /// SHA-256 検証 → Inno Setup インストーラーを /SILENT 起動して自動インストールする。
    /// latest.json の sha256 が空文字なら整合性検証をスキップする。
    /// </summary>
    public class AppUpdateSettings
    {
        /// <summary>配信サーバー上の latest.json 直リンク URL。</summary>
        public string ManifestUrl { get; set; } = "https://midalix.example/updates/latest.json";

        /// <summary>起動時に自動チェックを行うかどうか（レジストリ UPDATE_AUTO_CHECK）</summary>
        public bool AutoCheckOnStartup { get; set; } = true;
    }

    /// <summary>配信サーバーの latest.json の内容。</summary>
    public class AppUpdateManifest
    {
        /// <summary>配布版（latest.json の "version"）。</summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Filled from the "releasedAt" string key of the manifest and kept as raw text; nothing in
        /// this class parses it as a date.
        /// </summary>
        public string ReleasedAt { get; set; } = string.Empty;

        /// <summary>Inno Setup インストーラーの直ダウンロード URL。</summary>
        public string DownloadUrl { get; set; } = string.Empty;

        /// <summary>
        /// ダウンロードしたインストーラーの SHA-256（大文字16進64桁）。空文字なら整合性検証をスキップ。
        /// </summary>
        public string Sha256 { get; set; } = string.Empty;

        /// <summary>
        /// Read from an unquoted integer "fileSizeBytes"; 0 when absent. The download uses it for
        /// percentages only when the response has no Content-Length header.
        /// </summary>
        public long FileSizeBytes { get; set; }

        /// <summary>
        /// Filled from the "notes" key after regex unescaping, so a "\n" sequence in the JSON
        /// becomes a real line break.
        /// </summary>
        public string Notes { get; set; } = string.Empty;
    }

    /// <summary>
    /// Outcome of CheckForUpdateAsync. Success means the manifest was fetched and contained both
    /// version and downloadUrl; HasUpdate is meaningful only then.
    /// </summary>
    public class AppUpdateCheckResult
    {
        /// <summary>
        /// False on every early return, including a missing URL, offline state, an HTTP error, a
        /// malformed manifest or an exception.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Set when the result is created, before any URL check, so it reflects connectivity even
        /// when the URL is missing.
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>新しいバージョンが見つかったかどうか。</summary>
        public bool HasUpdate { get; set; }

        /// <summary>
        /// Normalized three-part form from GetCurrentVersion, e.g. "2.0.1".
        /// </summary>
        public string CurrentVersion { get; set; } = string.Empty;

        /// <summary>取得したマニフェスト（Success=true のときのみ）。</summary>
        public AppUpdateManifest Manifest { get; set; }

        /// <summary>ユーザー向けメッセージ（エラーや更新有無のお知らせ）。</summary>
        public string Message { get; set; } = string.Empty;
    }

    /// <summary>
    /// Outcome of DownloadAndVerifyInstallerAsync; every failure path leaves Success at its default
    /// of false and sets ErrorMessage.
    /// </summary>
    public class AppUpdateDownloadResult
    {
        /// <summary>
        /// True only after the file is fully written and any expected hash has matched.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 保存したインストーラーの絶対パス（<c>%TEMP%\ObtaFenNet_Update</c> 配下）。
        /// </summary>
        public string DownloadedFilePath { get; set; } = string.Empty;

        /// <summary>失敗時のユーザー向けエラーメッセージ。</summary>
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>ダウンロードした EXE 本体の SHA-256（大文字16進64桁）。</summary>
        public string ComputedSha256 { get; set; } = string.Empty;
    }

    /// <summary>
    /// Static entry points for the update flow. The installer launch does not wait for the
    /// installer, so the running application is expected to be closed by the installer itself.
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>既定の配信 URL。</summary>
        public const string DefaultManifestUrl = "https://midalix.example/updates/latest.json";
        /// <summary>アプリ設定（レジストリ）にアプリ固有の値をまとめて置くキー。</summary>
        private const string RegPath = "Software\\ObtaFen\\data";
        /// <summary>
        /// One client is shared by the manifest request and the installer download, so its
        /// 30-second timeout applies to both.
        /// </summary>
        private static readonly HttpClient SharedHttp = CreateHttpClient();
        /// <summary>単体テスト用：レジストリを触らない。</summary>
        public static bool DisableRegistryForTest { get; set; } = false;

        /// <summary>単体テスト用：現在バージョンの上書き値。</summary>
        public static string OverrideCurrentVersionForTest { get; set; } = string.Empty;

        /// <summary>
        /// Adds TLS 1.2 to the process-wide allowed protocols with a bitwise OR, so flags already
        /// set stay enabled. A failure here is ignored and the client is still created.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            try { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; } catch { }
            return new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        }

        /// <summary>
        /// Resolution order is the test override, then AssemblyFileVersion, then the assembly
        /// version, then the fixed "2.0.0". Each result is reduced to three parts.
        /// </summary>
        public static string GetCurrentVersion()
        {
            if (!string.IsNullOrWhiteSpace(OverrideCurrentVersionForTest))
                return NormalizeVersionString(OverrideCurrentVersionForTest);
            try
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                string fileVer = asm.GetCustomAttribute<System.Reflection.AssemblyFileVersionAttribute>()?.Version;
                if (!string.IsNullOrWhiteSpace(fileVer))
                    return NormalizeVersionString(fileVer);
                // An assembly version without a build part has Build = -1. Math.Max turns 2.1 into
                // "2.1.0" rather than "2.1.-1".
                var v = asm.GetName().Version;
                if (v != null)
                    return v.Major + "." + v.Minor + "." + Math.Max(0, v.Build);
            }
            catch { }
            // Reached when no version attribute gave a value or reflection threw.
            return "2.0.0";
        }

        public static string NormalizeVersionString(string raw)
        {
            string[] nums = (raw ?? string.Empty)
                .Trim().TrimStart('v', 'V')
                .Split('.');
            // Local helper that returns 0 for a missing index or an unparsable piece instead of
            // throwing.
            int Val(int idx) => nums.Length <= idx ? 0 : (int.TryParse(nums[idx], out int v) ? v : 0);
            return Val(0) + "." + Val(1) + "." + Val(2);
        }

        /// <summary>負…left<right・0…同じ…＋left>right の序列値。</summary>
        public static int CompareVersions(string left, string right)
        {
            int[] ParseParts(string v)
            {
                string[] parts = (v ?? string.Empty).Trim().TrimStart('v', 'V').Split('.');
                int[] vals = new int[4];
                for (int i = 0; i < 4; ++i)
                    vals[i] = parts.Length > i && int.TryParse(parts[i], out int n) ? n : 0;
                return vals;
            }
            int[] a = ParseParts(left), b = ParseParts(right);
            // Parts are compared as integers from left to right, so "2.0.10" ranks above "2.0.9",
            // which a plain string comparison would reverse.
            for (int i = 0; i < 4; ++i)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return 0;
        }

        /// <summary>アップデートの設定をレジストリから読み込む（UPDATE_MANIFEST_URL / UPDATE_AUTO_CHECK）。</summary>
        public static AppUpdateSettings LoadSettings()
        {
            AppUpdateSettings s = new AppUpdateSettings();
            // In test mode no registry key is opened and the defaults are returned unchanged.
            if (DisableRegistryForTest) return s;
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath))
                {
                    // A missing key is not an error; the defaults apply.
                    if (rk == null) return s;
                    string url = rk.GetValue("UPDATE_MANIFEST_URL")?.ToString();
                    // A blank registry value keeps the built-in default URL instead of clearing
                    // it.
                    if (!string.IsNullOrWhiteSpace(url)) s.ManifestUrl = url.Trim();
                    object flag = rk.GetValue("UPDATE_AUTO_CHECK");
                    // Any nonzero number enables the check. A non-numeric string makes Convert
                    // throw, so the URL already read is kept and AutoCheckOnStartup stays at its
                    // default.
                    if (flag != null) s.AutoCheckOnStartup = Convert.ToInt32(flag) != 0;
                }
            }
            catch { /* 読み込みに失敗しても既定値のまま使い続ける */ }
            return s;
        }

        /// <summary>アップデートの設定をレジストリへ保存する。</summary>
        public static void SaveSettings(AppUpdateSettings s)
        {
            // A null settings object or test mode makes this a no-op. Write errors are swallowed
            // below, so callers get no failure signal.
            if (s == null || DisableRegistryForTest) return;
            try
            {
                // CreateSubKey opens the key or creates it if it is missing. The two values are
                // the same ones LoadSettings reads back.
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegPath))
                {
                    if (rk == null) return;
                    rk.SetValue("UPDATE_MANIFEST_URL", (s.ManifestUrl ?? string.Empty).Trim(), RegistryValueKind.String);
                    // Stored as DWORD 1 or 0, which matches the nonzero test in LoadSettings.
                    rk.SetValue("UPDATE_AUTO_CHECK", s.AutoCheckOnStartup ? 1 : 0, RegistryValueKind.DWord);
                }
            }
            catch { }
        }

        /// <summary>
        /// 店舗が今営業中かどうかの目安（伝票台帳に当日の未精算伝票があるか）。
        /// 日付なし・エラー時は false。
        /// テストでは OverrideShopOpenForTest で上書きする。
        /// </summary>
        public static bool? OverrideShopOpenForTest { get; set; } = null;

        /// <summary>
        /// The test override wins when set. Otherwise a blank current date or any database
        /// exception gives false.
        /// </summary>
        public static bool IsShopCurrentlyOpen()
        {
            if (OverrideShopOpenForTest.HasValue)
                return OverrideShopOpenForTest.Value;
            try
            {
                // The lookup passes CurrentDate as the @D parameter against the ledger table. When
                // MasterDatabase is blank, "ShopMaster.db" is the database used.
                string d = CommonProperties.CurrentDate;
                if (string.IsNullOrWhiteSpace(d)) return false;
            // 伝票台帳（M_INVOICE）に当日の未精算伝票があるか
                return DataAccess.Exists(
                    "SELECT 1 FROM M_INVOICE WHERE INVOICE_ID = @D AND BILLED = 0",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@D", d) },
                    string.IsNullOrWhiteSpace(CommonProperties.MasterDatabase) ? "ShopMaster.db" : CommonProperties.MasterDatabase);
            }
            catch { return false; }
        }

        /// <summary>更新前に安全のためバックアップを即時作成する。</summary>
        public static BackupRunResult CreatePreUpdateSafetyBackup()
        {
            try
            {
                // Uses the backup settings currently saved, so the backup lands wherever the
                // regular backup feature is configured to write.
                return DatabaseBackupManager.CreateBackupNow(DatabaseBackupManager.LoadSettings());
            }
            catch (Exception ex)
            {
                // The collection initializer adds the message to the existing Warnings list
                // instead of replacing the list.
                return new BackupRunResult { Success = false, Warnings = { ex.Message } };
            }
        }

        /// <summary>
        /// 配信サーバーの latest.json を照会して新しいバージョンがあるか確認する。
        /// explicitManifestUrl を渡すとレジストリ設定を使わずそのURLで照会（接続確認用）。
        /// </summary>
        public static async Task<AppUpdateCheckResult> CheckForUpdateAsync(string explicitManifestUrl = "")
        {
            string curVer = GetCurrentVersion();
            AppUpdateCheckResult res = new AppUpdateCheckResult { CurrentVersion = curVer, IsOnline = OwnerReportManager.IsOnline() };

            // A nonblank explicit URL takes priority over the saved setting.
            string setUrl = !string.IsNullOrWhiteSpace(explicitManifestUrl)
                ? explicitManifestUrl.Trim()
                : (LoadSettings().ManifestUrl ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(setUrl))
            {
                res.Success = false;
                res.Message = "アップデート配信URL（latest.json）が未設定です。販売元から案内されたURLを入力して保存してください。";
                return res;
            }

            // The URL is checked before connectivity, so a missing URL is reported even while
            // offline.
            if (!res.IsOnline)
            {
                res.Success = false;
                res.Message = "現在オフラインのため最新バージョンを確認できません。下の「USB等のインストーラーから手動更新」をご利用ください。";
                return res;
            }

            try
            {
                // キャッシュ回避のためタイムスタンプを付与
                string url = setUrl + (setUrl.Contains("?") ? "&" : "?") + "_ts=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                using (HttpResponseMessage resp = await SharedHttp.GetAsync(url).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode)
                    {
                        res.Success = false;
                        res.Message = "更新情報の取得に失敗しました（HTTP " + (int)resp.StatusCode + "）。URLをご確認ください。";
                        return res;
                    }
                    string json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    AppUpdateManifest mf = ParseManifestJson(json);
                    // The version and download URL are mandatory. sha256 and the other keys may be
                    // absent and then default to empty or 0.
                    if (string.IsNullOrWhiteSpace(mf.Version) || string.IsNullOrWhiteSpace(mf.DownloadUrl))
                    {
                        res.Success = false;
                        res.Message = "配信ファイル（latest.json）の形式が正しくありません（version / downloadUrl が不足）。";
                        return res;
                    }

                    res.Success = true;
                    res.Manifest = mf;
                    // The raw manifest version is compared in four parts against the three-part
                    // current version. For example, "2.0.2" against "2.0.1" gives HasUpdate =
                    // true.
                    res.HasUpdate = CompareVersions(mf.Version, curVer) > 0;
                    res.Message = res.HasUpdate
                        ? $"新しいバージョン v{NormalizeVersionString(mf.Version)} が利用可能です！（現在 v{curVer}）"
                        : $"現在お使いの v{curVer} は最新バージョンです。";
                    return res;
                }
            }
            catch (Exception ex)
            {
                // Network errors, timeouts and parse errors all end here. They are logged and
                // turned into a message instead of being rethrown.
                AppLogger.Error("UpdateManager.CheckForUpdateAsync", ex);
                res.Success = false;
                res.Message = "更新サーバーへ接続できませんでした：" + ex.Message;
                return res;
            }
        }

        /// <summary>ペイロード内の文字列キー（"version": "2.0.1" など）を正規表現で抜き取る。</summary>
        public static AppUpdateManifest ParseManifestJson(string json)
        {
            // Each field takes the first matching key anywhere in the text, including inside
            // nested objects. Sha256 is trimmed and uppercased so it matches the format of
            // ComputeFileSha256.
            return new AppUpdateManifest
            {
                Version = ExtractJsonString(json, "version"),
                ReleasedAt = ExtractJsonString(json, "releasedAt"),
                DownloadUrl = ExtractJsonString(json, "downloadUrl"),
                Sha256 = ExtractJsonString(json, "sha256").Trim().ToUpperInvariant(),
                FileSizeBytes = ExtractJsonLong(json, "fileSizeBytes"),
                Notes = ExtractJsonString(json, "notes"),
            };
        }

        /// <summary>
        /// インストーラー EXE を %TEMP%\ObtaFenNet_Update に保存し、SHA-256 を検証する（失敗したら削除して結果で返す）。
        /// </summary>
        public static async Task<AppUpdateDownloadResult> DownloadAndVerifyInstallerAsync(
            AppUpdateManifest manifest, IProgress<int> progress = null, CancellationToken ct = default)
        {
            // Success starts false, so each early return below reports failure.
            AppUpdateDownloadResult result = new AppUpdateDownloadResult();
            if (manifest == null || string.IsNullOrWhiteSpace(manifest.DownloadUrl))
            {
                result.ErrorMessage = "ダウンロードURLが指定されていません。";
                return result;
            }

            // ファイル名へ版を含める。
            string destDir = Path.Combine(Path.GetTempPath(), "ObtaFenNet_Update");
            // This runs before the try block, so a failure to create the folder escapes as an
            // exception instead of a result.
            Directory.CreateDirectory(destDir);
            // The version is normalized and then stripped to digits and dots before it goes into
            // the file name. This also drops the minus sign of a negative part.
            string safeVer = Regex.Replace(NormalizeVersionString(manifest.Version), @"[^0-9.]", "");
            string destPath = Path.Combine(destDir, "ObtaFenNet_Setup_v" + safeVer + ".exe");
            try
            {
            // A file left from an earlier attempt is removed first, so a stale installer is never
            // mistaken for the new download.
            if (File.Exists(destPath)) File.Delete(destPath);
                // ResponseHeadersRead lets the body be streamed to disk in 80 KB chunks instead of
                // being buffered whole in memory.
                using (HttpResponseMessage resp = await SharedHttp.GetAsync(manifest.DownloadUrl, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    if (!resp.IsSuccessStatusCode)
                    {
                        result.ErrorMessage = "インストーラーのダウンロードに失敗しました（HTTP " + (int)resp.StatusCode + "）。";
                        return result;
                    }
                    // Uses Content-Length if the server sends it, and otherwise the manifest size.
                    // If both are missing, no percentage is reported during the copy.
                    long totalBytes = resp.Content.Headers.ContentLength ?? manifest.FileSizeBytes;
                    using (Stream srcStream = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (FileStream dstStream = new FileStream(destPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, useAsync: true))
                    {
                        byte[] buffer = new byte[81920];
                        long readSoFar = 0;
                        int lastPct = -1, n;
                        while ((n = await srcStream.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false)) > 0)
                        {
                            await dstStream.WriteAsync(buffer, 0, n, ct).ConfigureAwait(false);
                            readSoFar += n;
                            if (totalBytes > 0 && progress != null)
                            {
                                // Integer percentage, capped at 100 in case more bytes arrive than
                                // expected. Example: 40,960 of 81,920 bytes gives 50. Progress is
                                // reported only when the value changes.
                                int pct = (int)Math.Min(100, readSoFar * 100 / totalBytes);
                                if (pct != lastPct) { lastPct = pct; progress.Report(pct); }
                            }
                        }
                    }
                }

                // The file is hashed after its stream is closed, so every written byte is
                // included.
                string actualHash = ComputeFileSha256(destPath);
                result.ComputedSha256 = actualHash;
                // SHA-256 検証は任意（空欄なら省略）。値があって一致しなければ中止して削除。
                if (!string.IsNullOrWhiteSpace(manifest.Sha256) &&
                    !string.Equals(actualHash, manifest.Sha256.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    try { File.Delete(destPath); } catch { }
                    result.ErrorMessage = "ダウンロードファイルのSHA-256検証に失敗しました（通信破損または改ざんの可能性があります）。\n期待値: " + manifest.Sha256 + "\n実際値: " + actualHash;
                    return result;
                }

                // Ensures the caller sees 100 even when the size was unknown and nothing was
                // reported during the copy.
                progress?.Report(100);
                result.Success = true;
                result.DownloadedFilePath = destPath;
                return result;
            }
            catch (Exception ex)
            {
                // Cancellation through ct also lands here and removes any partial file.
                try { if (File.Exists(destPath)) File.Delete(destPath); } catch { }
                result.ErrorMessage = "ダウンロード中にエラーが発生しました：" + ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Returns 64 uppercase hex characters. BitConverter produces "AB-CD-…", and the dashes are
        /// removed.
        /// </summary>
        public static string ComputeFileSha256(string filePath)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream fs = File.OpenRead(filePath))
            {
                byte[] hash = sha.ComputeHash(fs);
                return BitConverter.ToString(hash).Replace("-", "").ToUpperInvariant();
            }
        }

        /// <summary>ダウンロードしたインストーラー EXE を Inno Setup の無音モードで起動する。</summary>
        public static bool LaunchSilentInstaller(string installerExePath, out string error)
        {
            // Returns true as soon as the process has started; it does not wait for the
            // installation or check its exit code.
            error = string.Empty;
            // The file must exist at call time, which normally means the path from a successful
            // DownloadAndVerifyInstallerAsync.
            if (string.IsNullOrWhiteSpace(installerExePath) || !File.Exists(installerExePath))
            {
                error = "インストーラーファイルが見つかりません。";
                return false;
            }
            try
            {
                // /SILENT…進捗のみ／/CLOSEAPPLICATIONS…実行中のアプリを閉じる
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = installerExePath,
                    Arguments = "/SILENT /CLOSEAPPLICATIONS /NORESTART /LAUNCHAFTERUPDATE",
                    UseShellExecute = true
                };
                // Started through the shell, so the operating system can show an elevation prompt
                // if the installer asks for one.
                Process.Start(psi);
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Finds the first "key": "value" pair in the text. The value may contain escaped
        /// characters such as \" but must be a quoted string; a number or null gives an empty
        /// string.
        /// </summary>
        private static string ExtractJsonString(string json, string key)
        {
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(key)) return string.Empty;
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:\\\\.|[^\"\\\\])*)\"");
            if (!m.Success) return string.Empty;
            // Converts escapes such as \n or \" in the captured value into their literal
            // characters.
            return Regex.Unescape(m.Groups[1].Value);
        }

        /// <summary>
        /// Only matches an unquoted, optionally negative integer. A quoted number gives 0, and
        /// "12.5" yields 12 because matching stops at the dot.
        /// </summary>
        private static long ExtractJsonLong(string json, string key)
        {
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(key)) return 0;
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*(-?\\d+)");
            return m.Success && long.TryParse(m.Groups[1].Value, out long v) ? v : 0;
        }
    }

    /// <summary>
    /// Holds the user's options for uploading backups to a remote endpoint.
    /// </summary>
    public sealed class CloudBackupSettings
    {
        public bool Enabled { get; set; }
        public bool AutoUploadOnClose { get; set; } = true;
        public string EndpointUrl { get; set; } = "https://backup.midalix.example";
        public string Passphrase { get; set; } = string.Empty;

        public string LastSummary { get; set; } = string.Empty;
        /// <summary>
        /// True only when the passphrase has at least 8 characters after trimming; "  abc1234 "
        /// counts as 7 and fails.
        /// </summary>
        public bool HasPassphrase => !string.IsNullOrWhiteSpace(Passphrase) && Passphrase.Trim().Length >= 8;
    }

    /// <summary>
    /// Holds values a transfer can report: a whole-number percentage plus two text lines for
    /// display.
    /// </summary>
    public sealed class CloudTransferProgress
    {
        public int Percent { get; set; }
        public string StageText { get; set; } = string.Empty;
        public string DetailText { get; set; } = string.Empty;
    }

    /// <summary>
    /// Describes one backup file listed from the remote store.
    /// </summary>
    public sealed class CloudBackupEntry
    {
        public string FileName { get; set; } = string.Empty;
        public string UploadedAt { get; set; } = string.Empty;
        public long SizeBytes { get; set; }

        /// <summary>
        /// At least 1 MiB shows as megabytes with two decimals, e.g. 1,572,864 bytes gives "1.50
        /// MB". Smaller sizes show as whole kilobytes with a minimum of 1, so 500 bytes gives "1
        /// KB".
        /// </summary>
        public string SizeText => SizeBytes >= 1024 * 1024
            ? $"{SizeBytes / 1024.0 / 1024.0:F2} MB"
            : $"{Math.Max(1, SizeBytes / 1024)} KB";
    }

    /// <summary>
    /// Outcome of an upload. SkippedOffline separates a skipped attempt from a failed one.
    /// </summary>
    public sealed class CloudBackupUploadResult
    {
        public bool Success { get; set; }
        public bool SkippedOffline { get; set; }
        public string LicenseNo { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public long EncryptedSizeBytes { get; set; }
        /// <summary>
        /// Holds the count of backups kept remotely after this upload.
        /// </summary>
        public int KeptCount { get; set; }

        public string Message { get; set; } = string.Empty;
    }

    public sealed class CloudBackupListResult
    {
        public bool Success { get; set; }
        public bool SkippedOffline { get; set; }
        public string LicenseNo { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Get-only and created with the object, so callers add to it and it is never null.
        /// </summary>
        public List<CloudBackupEntry> Entries { get; } = new List<CloudBackupEntry>();
    }

    /// <summary>
    /// Wraps the outcome of downloading a remote backup together with the local restore result in
    /// RestoreResult.
    /// </summary>
    public sealed class CloudBackupRestoreResult
    {
        public bool Success { get; set; }

        public bool SkippedOffline { get; set; }
        public string FileName { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;
        public RestoreRunResult RestoreResult { get; set; }
    }
}
