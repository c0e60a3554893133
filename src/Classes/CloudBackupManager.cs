/*
 * Encrypts a database snapshot on the device, uploads it with a license token header, lists the
 * shop's stored backups, and downloads, verifies, decrypts and passes a chosen backup to
 * DatabaseBackupManager.RestoreFromBackupZip. Settings live as named values under a current-user
 * registry key, and the passphrase is stored as a DPAPI blob. Each public async operation runs in
 * the same order: online check, then TryGetAuthorizedLicense for the shop ID and token, then work
 * inside a unique temp folder that its finally block deletes, all under a keep-awake scope. An
 * encrypted file is a 37-byte header, then AES-256-CBC ciphertext, then an HMAC-SHA256 over
 * everything before it, with both keys derived from the trimmed passphrase by PBKDF2. Failures
 * come back as localized messages in result objects instead of escaping as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace ObtaFen.Net.Classes
{
    // ==========================================================================
    // CloudBackupManager — 【絶対ゼロ知識】クラウド暗号化バックアップ & 復元
    // マイクロSD復元と同じ RestoreFromBackupZip パイプラインへ接続。
    // 【絶対原則】同期UI 禁止 / Task.Run + async / 稼働中DBのスナップショット退避を経由
    // 【重要】当クラス・本UI では日本円（¥）記号を生成・表示する常駐ロジックを一切含めない。
    // ==========================================================================
    public static class CloudBackupManager
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that both LoadSettings and SaveSettings use; every cloud
        /// setting is a named value directly under it.
        /// </summary>
        private const string RegPath = "Software\\ObtaFen\\data";

        public const string DefaultEndpointUrl = "https://backup.pos-cloud.example";
        /// <summary>
        /// Minimum length of the trimmed passphrase. EncryptFile enforces it, and the upload
        /// message quotes it.
        /// </summary>
        public const int MinPassphraseLength = 8;
        /// <summary>
        /// Appended to the snapshot zip's base name, so "X.zip" uploads as "X.mpbak"; restore
        /// reverses this by swapping the extension back to ".zip".
        /// </summary>
        public const string EncryptedExtension = ".mpbak";
        /// <summary>
        /// The file records no iteration count, so changing this while FormatVersion stays the same
        /// would make existing backups fail the HMAC check on decrypt.
        /// </summary>
        private const int Pbkdf2Iterations = 100000;
        /// <summary>
        /// Written as byte 4 of every encrypted file; DecryptFile rejects any other value before
        /// deriving keys.
        /// </summary>
        private const byte FormatVersion = 1;
        /// <summary>
        /// First four bytes of every encrypted file; DecryptFile compares them before reading the
        /// version byte.
        /// </summary>
        private static readonly byte[] MagicHeader = Encoding.ASCII.GetBytes("MPBK");
        /// <summary>
        /// Extra entropy given to both ProtectedData.Protect and Unprotect; the two calls must use
        /// identical bytes, or LoadSettings cannot read the stored passphrase and falls back to an
        /// empty one.
        /// </summary>
        private static readonly byte[] PassEntropy = Encoding.UTF8.GetBytes("MPN-CLOUD-BACKUP-PASS-v1-2026");
        
        // ==========================================================================
        // 【本番リリース時の個別設計要求】開発モードスイッチ
        // 本番配布リリース時には、以下の DisableRegistryForTest は必ず `false` に設定して保存・利用してください。
        // 開発中のみ、または単体テスト時は `true` に変更することで、当クラスのレジストリI/Oを安全にドライランし、
        // ハードコーディングの変更なしで実店舗環境の既存レジストリ設定の越境・破損を完全に防ぎます。
        // ==========================================================================
        public static bool DisableRegistryForTest { get; set; } = false;
        
        // スリープ抑止用 Kernel32 SetThreadExecutionState（呼び出し失敗時の例外は握り潰す）
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint SetThreadExecutionState(uint esFlags);
        /// <summary>
        /// ES_CONTINUOUS makes the state persist until the next call that includes it; passed
        /// alone, it clears the system and display requirements, which is how KeepAwakeScope
        /// releases them.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000u;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001u;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002u;
        
        /// <summary>
        /// HttpClient 共有インスタンス生成
        /// - TLS 1.2 を明示して「Could not create SSL/TLS secure channel」で落ちないよう堅牢化。
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            // Using |= on the process-wide flags adds TLS 1.2 without dropping any protocol
            // already enabled; an exception is ignored so the client is still created.
            try
            {
                // 既定で SSL3/TLS1.0 を使う環境での TLS ネゴシエーション失敗を防止
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch { }
            // The timeout applies to every request sent through SharedHttp, so an upload, whose
            // body is sent inside SendAsync, must complete within three minutes.
            return new HttpClient { Timeout = TimeSpan.FromMinutes(3) };
        }
        /// <summary>
        /// Built once at type initialization and reused by every call. Per-request headers go on
        /// each HttpRequestMessage, so no per-call state is kept on the shared client.
        /// </summary>
        private static readonly HttpClient SharedHttp = CreateHttpClient();

        /// <summary>スリープ抑止を Dispose で解除するスコープ型。</summary>
        private sealed class KeepAwakeScope : IDisposable
        {
            /// <summary>
            /// Context of the thread that set the keep-awake state; the state is per thread, so the
            /// release is sent back to it.
            /// </summary>
            private readonly SynchronizationContext _context = SynchronizationContext.Current;
            /// <summary>
            /// Passing only ES_CONTINUOUS clears the system and display requirements set in
            /// AcquireKeepAwake; exceptions are ignored so that Dispose never throws out of a using
            /// block.
            /// </summary>
            public void Dispose()
            {
                if (_context != null && _context != SynchronizationContext.Current)
                {
                    try { _context.Post(_ => { try { SetThreadExecutionState(ES_CONTINUOUS); } catch { } }, null); } catch { }
                    return;
                }
                try { SetThreadExecutionState(ES_CONTINUOUS); } catch { }
            }
        }

        /// <summary>
        /// Asks Windows to keep both the system and the display awake, then returns a scope that
        /// undoes this in Dispose; callers wrap long work in using, so the request is cleared on
        /// success, early return or exception.
        /// </summary>
        private static IDisposable AcquireKeepAwake()
        {
            try { SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED); }
            catch { }
            return new KeepAwakeScope();
        }

        /// <summary>
        /// オフライン（クラウド遮断）自動チェック用 Indicator。
        /// テスト時は true/false を代入して手動モック可能です。
        /// </summary>
        public static bool? OverrideOnlineForTest { get; set; } = null;

        /// <summary>
        /// ライセンス判定のテスト用差し替え。null のときは LicenseManager.Evaluate() を使う。
        /// </summary>
        public static LicenseStatus OverrideLicenseForTest { get; set; } = null;

        /// <summary>
        /// A set test override always wins; otherwise OwnerReportManager.IsOnline decides. All
        /// three public async operations call this first and return with SkippedOffline set instead
        /// of touching the network.
        /// </summary>
        private static bool IsOnlineNow()
        {
            if (OverrideOnlineForTest.HasValue)
                return OverrideOnlineForTest.Value;
            return OwnerReportManager.IsOnline();
        }

        // ---------- 言語切替ヘルパ ----------
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            // Chooses one of the four strings by the current language; Japanese, and any value not
            // listed, gets the ja argument.
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En: return en;
                default: return ja;
            }
        }

        // ==========================================================================
        // 設定（レジストリ / パスワードは DPAPI で保護）
        // ==========================================================================

        public static CloudBackupSettings LoadSettings()
        {
            // These defaults are returned unchanged when the test switch is on, when the key is
            // missing, or when any registry read throws, since the outer catch swallows it.
            var settings = new CloudBackupSettings();
            if (DisableRegistryForTest)
                return settings;

            try
            {
                // Opened read-only; a missing key means nothing was ever saved, so the defaults
                // stand.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegPath, false))
                {
                    if (key == null)
                        return settings;

                    // Stored as a DWORD; any nonzero value counts as true, and an absent value
                    // leaves the default.
                    object enabled = key.GetValue("CLOUD_BACKUP_ENABLED");
                    if (enabled != null)
                        settings.Enabled = Convert.ToInt32(enabled) != 0;

                    object autoOnClose = key.GetValue("CLOUD_BACKUP_AUTO_ON_CLOSE");
                    if (autoOnClose != null)
                        settings.AutoUploadOnClose = Convert.ToInt32(autoOnClose) != 0;

                    string endpoint = key.GetValue("CLOUD_BACKUP_ENDPOINT")?.ToString();
                    if (!string.IsNullOrWhiteSpace(endpoint))
                        settings.EndpointUrl = endpoint.Trim().TrimEnd('/');

                    // The value is Base64 of a DPAPI blob with CurrentUser scope, so only the same
                    // Windows user, with the same PassEntropy, can unprotect it.
                    string protectedPass = key.GetValue("CLOUD_BACKUP_PASS_DPAPI")?.ToString();
                    if (!string.IsNullOrWhiteSpace(protectedPass))
                    {
                        try
                        {
                            byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(protectedPass), PassEntropy, DataProtectionScope.CurrentUser);
                            settings.Passphrase = Encoding.UTF8.GetString(plain);
                        }
                        catch
                        {
                            // A blob that fails Base64 decoding or unprotection yields an empty
                            // passphrase and does not abort loading the other settings.
                            settings.Passphrase = string.Empty;
                        }
                    }

                    settings.LastSummary = key.GetValue("CLOUD_BACKUP_LAST_SUMMARY")?.ToString() ?? string.Empty;
                }
            }
            catch { }
            return settings;
        }

        /// <summary>
        /// Writes every setting back. A null argument or test mode does nothing, and all exceptions
        /// are swallowed, so the caller never learns whether the write succeeded.
        /// </summary>
        public static void SaveSettings(CloudBackupSettings s)
        {
            if (s == null || DisableRegistryForTest)
                return;

            try
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, so the first
                // save also builds the key path.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegPath))
                {
                    if (key == null)
                        return;

                    key.SetValue("CLOUD_BACKUP_ENABLED", s.Enabled ? 1 : 0, RegistryValueKind.DWord);
                    key.SetValue("CLOUD_BACKUP_AUTO_ON_CLOSE", s.AutoUploadOnClose ? 1 : 0, RegistryValueKind.DWord);

                    // A blank endpoint is saved as the default, so later loads always find an
                    // explicit URL.
                    string endpoint = string.IsNullOrWhiteSpace(s.EndpointUrl)
                        ? DefaultEndpointUrl
                        : s.EndpointUrl.Trim().TrimEnd('/');
                    key.SetValue("CLOUD_BACKUP_ENDPOINT", endpoint, RegistryValueKind.String);

                    // Trimmed before protecting, which matches the trimmed form EncryptFile and
                    // DecryptFile feed to key derivation.
                    if (!string.IsNullOrWhiteSpace(s.Passphrase))
                    {
                        byte[] protectedPass = ProtectedData.Protect(Encoding.UTF8.GetBytes(s.Passphrase.Trim()), PassEntropy, DataProtectionScope.CurrentUser);
                        key.SetValue("CLOUD_BACKUP_PASS_DPAPI", Convert.ToBase64String(protectedPass), RegistryValueKind.String);
                    }
                    else
                    {
                        // A blank passphrase removes the stored value; the false argument stops
                        // DeleteValue from throwing when the value is already absent.
                        try { key.DeleteValue("CLOUD_BACKUP_PASS_DPAPI", false); }
                        catch { }
                    }

                    // An empty summary leaves the previously stored one in place rather than
                    // clearing it.
                    if (!string.IsNullOrEmpty(s.LastSummary))
                        key.SetValue("CLOUD_BACKUP_LAST_SUMMARY", s.LastSummary, RegistryValueKind.String);
                }
            }
            catch { }
        }

        // ==========================================================================
        // ライセンス認証
        // ==========================================================================

        public static bool TryGetAuthorizedLicense(out string licenseNo, out string rawToken, out string error)
        {
            // Every out value starts empty, so the caller sees empty strings on each failure path.
            licenseNo = string.Empty;
            rawToken = string.Empty;
            error = string.Empty;

            // The test override replaces license evaluation entirely when set.
            LicenseStatus status = OverrideLicenseForTest ?? LicenseManager.Evaluate();
            // Without a payload and a non-blank raw token there is nothing to send as the license
            // header, so cloud backup is refused outright.
            if (status == null || status.Payload == null || string.IsNullOrWhiteSpace(status.Payload.RawToken))
            {
                error = L("暗号化クラウドバックアップは正規ライセンス認証済みの店舗のみ利用できます（14日間無料体験版ではローカル／microSDバックアップをご利用ください）。",
                          "加密雲端備份僅限完成正式授權認證的店舖使用（試用版請使用本機／microSD 備份）。",
                          "加密云端备份仅限完成正式授权认证的店铺使用（试用版请使用本地／microSD 备份）。",
                          "Encrypted cloud backup requires an activated paid license (please use local/microSD backup during trial).");
                return false;
            }

            // Only these three kinds pass; every other kind fails here, and its short summary goes
            // into the message.
            if (!(status.Kind == LicenseStatusKind.ValidActive
                  || status.Kind == LicenseStatusKind.Valid
                  || status.Kind == LicenseStatusKind.GracePeriod))
            {
                string summary = status.GetShortSummary();
                error = L("ライセンス状態が無効または期限切れのためクラウド同期できません（" + summary + "）。",
                          "授權狀態無效或已到期，無法進行雲端同步（" + summary + "）。",
                          "授权状态无效或已到期，无法进行云端同步（" + summary + "）。",
                          "License is inactive or expired (" + summary + ").");
                return false;
            }

            // The sanitized number is the shop ID used in result messages and in the saved
            // summary; input with no allowed characters, such as "!!!", becomes empty and is
            // rejected.
            string sanitized = SanitizeLicenseNo(status.Payload.LicenseNo);
            if (string.IsNullOrEmpty(sanitized))
            {
                error = L("ライセンス番号（店舗ID）が設定されていません。サポートへお問い合わせください。",
                          "未設定授權編號（店舖ID），請聯繫客服。",
                          "未设置授权编号（店铺ID），请联系客服。",
                          "License number (Shop ID) is missing from your license key.");
                return false;
            }

            licenseNo = sanitized;
            // The trimmed token is later sent verbatim in the X-MPN-License-Token header.
            rawToken = status.Payload.RawToken.Trim();
            return true;
        }

        public static string SanitizeLicenseNo(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return string.Empty;
            // Keeps only ASCII letters, digits, underscore and hyphen, then caps the result at 48
            // characters; " AB-12 #x " becomes "AB-12x".
            string cleaned = Regex.Replace(raw.Trim(), "[^A-Za-z0-9_\\-]", "");
            return cleaned.Length <= 48 ? cleaned : cleaned.Substring(0, 48);
        }

        // ==========================================================================
        // 暗号化 / 復号（MPBK 形式：マジック4 + 版1 + ソルト16 + IV16 + 暗号文 + HMAC-SHA256 32）
        // ==========================================================================

        public static void EncryptFile(string inputPath, string outputPath, string passphrase)
        {
            // Length is checked on the trimmed passphrase, and the same trimmed string derives the
            // keys, so leading or trailing spaces never change the result; "  abc1234  " (seven
            // characters after trimming) is rejected.
            if (string.IsNullOrWhiteSpace(passphrase) || passphrase.Trim().Length < MinPassphraseLength)
                throw new ArgumentException($"復元パスワードは{MinPassphraseLength}文字以上で指定してください。");

            // The whole input is read into memory, and the ciphertext and output body are also
            // built in memory, so peak use is a few times the zip size.
            byte[] plain = File.ReadAllBytes(inputPath);
            // A fresh random salt and IV for every file means encrypting the same zip with the
            // same passphrase twice gives different bytes.
            byte[] salt = new byte[16];
            byte[] iv = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
                rng.GetBytes(iv);
            }

            byte[] encKey, macKey;
            DeriveKeys(passphrase.Trim(), salt, out encKey, out macKey);

            byte[] cipher;
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = encKey;
                aes.IV = iv;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plain, 0, plain.Length);
                        // FlushFinalBlock writes the padded last block. PKCS7 always adds 1 to 16
                        // bytes, so 100 plain bytes give 112 cipher bytes, and 96 give 112 as
                        // well.
                        cs.FlushFinalBlock();
                    }
                    cipher = ms.ToArray();
                }
            }

            // 37 bytes = 4 magic + 1 version + 16 salt + 16 IV, placed at offsets 0, 4, 5 and 21,
            // with the ciphertext starting at 37; DecryptFile reads the same fixed offsets.
            byte[] body = new byte[37 + cipher.Length];
            int pos = 0;
            Buffer.BlockCopy(MagicHeader, 0, body, pos, 4);
            pos += 4;
            body[pos++] = FormatVersion;
            Buffer.BlockCopy(salt, 0, body, pos, 16);
            pos += 16;
            Buffer.BlockCopy(iv, 0, body, pos, 16);
            pos += 16;
            Buffer.BlockCopy(cipher, 0, body, pos, cipher.Length);

            byte[] mac;
            // The MAC covers the header as well as the ciphertext, so changing the magic, version,
            // salt or IV also fails verification.
            using (var hmac = new HMACSHA256(macKey))
            {
                mac = hmac.ComputeHash(body);
            }

            // Ensures the output folder exists; FileMode.Create then overwrites any existing file,
            // and the 32-byte MAC is written last.
            Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
            using (var fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(body, 0, body.Length);
                fs.Write(mac, 0, mac.Length);
            }
        }

        public static void DecryptFile(string encryptedPath, string outputPath, string passphrase)
        {
            // Only blankness is checked here; the minimum length is not applied when decrypting.
            if (string.IsNullOrWhiteSpace(passphrase))
                throw new ArgumentException("復元パスワードを入力してください。");

            byte[] data = File.ReadAllBytes(encryptedPath);
            // ヘッダー 37 + 最小暗号ブロック 16 + HMAC 32
            int minLength = 85;
            if (data.Length < minLength)
                throw new InvalidDataException("暗号化バックアップファイルが破損しています（サイズ不足）。");

            // The magic is checked before the version, so a foreign file gets the format message
            // rather than a version message.
            for (int i = 0; i < 4; i++)
            {
                if (data[i] != MagicHeader[i])
                    throw new InvalidDataException("ObtaFen.Net 暗号化バックアップ形式（MPBK）ではありません。");
            }
            if (data[4] != FormatVersion)
                throw new InvalidDataException($"未対応の暗号化フォーマットバージョンです（v{data[4]}）。");

            // The MAC occupies the last 32 bytes, and every byte before it was covered by the
            // HMAC.
            int macOffset = data.Length - 32;
            byte[] salt = new byte[16];
            byte[] iv = new byte[16];
            Buffer.BlockCopy(data, 5, salt, 0, 16);
            Buffer.BlockCopy(data, 21, iv, 0, 16);

            byte[] encKey, macKey;
            // Uses the trimmed passphrase and the stored salt, exactly as EncryptFile did, so the
            // right passphrase reproduces both keys.
            DeriveKeys(passphrase.Trim(), salt, out encKey, out macKey);

            byte[] expectedMac;
            using (var hmac = new HMACSHA256(macKey))
            {
                // The HMAC is recomputed over bytes 0 to macOffset - 1, the same span EncryptFile
                // hashed.
                expectedMac = hmac.ComputeHash(data, 0, macOffset);
            }

            // 定数時間比較
            int diff = 0;
            // ORing the XOR of every byte pair examines all 32 bytes whatever the first mismatch.
            // A wrong passphrase yields a wrong MAC key, so it fails here exactly as tampering
            // does, before any decryption.
            for (int i = 0; i < 32; i++)
                diff |= expectedMac[i] ^ data[macOffset + i];
            if (diff != 0)
            {
                throw new CryptographicException(L("復元パスワードが一致しないか、ファイルが破損しています。正しい復元パスワードを入力してください。",
                                                   "還原密碼不正確或檔案已損毀，請確認還原密碼。",
                                                   "还原密码不正确或文件已损坏，请确认还原密码。",
                                                   "Incorrect restore passphrase or corrupted backup file."));
            }

            // The ciphertext lies between header and MAC; for a 149-byte file, macOffset is 117
            // and cipherLength is 117 - 37 = 80.
            int cipherOffset = 37;
            int cipherLength = macOffset - cipherOffset;
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = encKey;
                aes.IV = iv;
                // The ciphertext is streamed straight into the output file, which is only created
                // after the MAC check passes; an existing file at outputPath is overwritten.
                using (var ms = new MemoryStream(data, cipherOffset, cipherLength))
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    cs.CopyTo(fs);
                }
            }
        }

        /// <summary>
        /// PBKDF2 with HMAC-SHA256 yields 64 bytes: the first 32 become the AES key and the last 32
        /// the HMAC key, so one passphrase gives two separate keys.
        /// </summary>
        private static void DeriveKeys(string passphrase, byte[] salt, out byte[] encKey, out byte[] macKey)
        {
            using (var kdf = new Rfc2898DeriveBytes(passphrase, salt, Pbkdf2Iterations, HashAlgorithmName.SHA256))
            {
                byte[] keyMaterial = kdf.GetBytes(64);
                encKey = new byte[32];
                macKey = new byte[32];
                Buffer.BlockCopy(keyMaterial, 0, encKey, 0, 32);
                Buffer.BlockCopy(keyMaterial, 32, macKey, 0, 32);
            }
        }

        /// <summary>
        /// DB スナップショット ZIP を端末内で AES-256 暗号化し、クラウドへアップロードする。
        /// </summary>
        public static async Task<CloudBackupUploadResult> UploadBackupAsync(
            CloudBackupSettings settings,
            string existingZipPath = null,
            IProgress<CloudTransferProgress> progress = null,
            CancellationToken ct = default(CancellationToken))
        {
            // Success starts false, and every early return below fills in only Message.
            var res = new CloudBackupUploadResult();

            // A null settings argument falls back to the registry copy.
            if (settings == null)
                settings = LoadSettings();

            // 【絶対条件】クラウド遮断＝オフラインは自動 pass
            if (!IsOnlineNow())
            {
                res.SkippedOffline = true;
                res.Message = L("インターネット未接続（オフライン）のためクラウドバックアップをスキップしました。※前提条件：ネットワーク接続が必要です。",
                                "目前為離線狀態，已略過雲端備份。※前提條件：需連接網際網路。",
                                "当前为离线状态，已跳过云端备份。※前提条件：需要连接互联网。",
                                "Offline detected: skipped cloud backup. (Prerequisite: Internet connection required.)");
                return res;
            }

            // 正規ライセンス認証（ライセンス番号が取れない場合は発行・送信しない）
            string licenseNo, rawToken, authErr;
            // License is checked after the online test, so an offline shop gets the skip result
            // rather than a license error.
            if (!TryGetAuthorizedLicense(out licenseNo, out rawToken, out authErr))
            {
                res.Message = authErr;
                return res;
            }

            res.LicenseNo = licenseNo;

            // This message states the length rule, but EncryptFile still enforces
            // MinPassphraseLength on its own.
            if (!settings.HasPassphrase)
            {
                res.Message = L(
                    $"復元パスワードが未設定または{MinPassphraseLength}文字未満です。設定画面で8文字以上のパスワードを登録してください。",
                    $"尚未設定還原密碼或少於{MinPassphraseLength}個字元，請先於設定中輸入8字以上密碼。",
                    $"尚未设置还原密码或少于{MinPassphraseLength}个字符，请先设置8位以上密码。",
                    $"Restore passphrase must be at least {MinPassphraseLength} characters.");
                return res;
            }

            // A GUID-named temp folder per run keeps concurrent runs apart; the finally block
            // deletes it with everything inside, including any snapshot made here, while a
            // caller-supplied zip lives elsewhere and stays.
            string tempWork = Path.Combine(Path.GetTempPath(), "MPN_CloudUp_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempWork);

            // クラウドへの暗号化バックアップ送信中に運営店舗の PC が眠らないように保護
            using (AcquireKeepAwake())
            {
                try
                {
                    // ---------------- [1] ZIP スナップショット生成 -> .mpbak 暗号化 ----------------
                    string zipToEncrypt = existingZipPath;
                    // A caller's zip is reused only if the path is non-blank and the file exists;
                    // otherwise a fresh snapshot is made.
                    if (string.IsNullOrWhiteSpace(zipToEncrypt) || !File.Exists(zipToEncrypt))
                    {
                        progress?.Report(new CloudTransferProgress
                        {
                            Percent = 12,
                            StageText = L("データベースを安全スナップショット中...", "正在建立安全資料庫快照...", "正在创建安全数据库快照...", "Creating safe DB snapshot..."),
                            DetailText = L("稼働中DBの整合性を保ちながらZIPを作成しています", "保持資料庫完整性並打包ZIP中", "保持数据库完整性并打包ZIP中", "Snapshotting SQLite databases...")
                        });

                        // The yyyyMMdd_HHmmss stamp makes file names sort chronologically, which
                        // is what ListCloudBackupsAsync relies on to show the newest first.
                        zipToEncrypt = Path.Combine(tempWork, $"ObtaFenNet_Backup_{DateTime.Now:yyyyMMdd_HHmmss}.zip");
                        // Runs the snapshot on a pool thread and turns its error text into an
                        // exception, which the catch below converts into res.Message; the token
                        // only prevents the task from starting.
                        await Task.Run(() =>
                        {
                            string dbErr;
                            int snapshotCount;
                            if (!DatabaseBackupManager.CreateSnapshotZip(zipToEncrypt, out snapshotCount, out dbErr))
                                throw new InvalidOperationException(dbErr);
                        }, ct).ConfigureAwait(false);
                    }

                    // The cloud file name comes from the zip's base name, so a caller's zip name
                    // becomes the stored name.
                    string zipBaseName = Path.GetFileNameWithoutExtension(zipToEncrypt);
                    string encFileName = zipBaseName + EncryptedExtension;
                    string encPath = Path.Combine(tempWork, encFileName);
                    res.FileName = encFileName;

                    progress?.Report(new CloudTransferProgress
                    {
                        Percent = 35,
                        StageText = L("端末内で AES-256 暗号化中...", "正在本機進行 AES-256 加密...", "正在本地进行 AES-256 加密...", "Encrypting locally with AES-256..."),
                        DetailText = L("運営者でも中身を見られない暗号データへ変換しています", "轉換為連營運端也無法檢視的加密封包", "转换为连运营方也无法查看的加密数据包", "Zero-knowledge client-side encryption...")
                    });

                    await Task.Run(() => { EncryptFile(zipToEncrypt, encPath, settings.Passphrase); }, ct).ConfigureAwait(false);

                    // The encrypted file is read back whole, both to send it and to report its
                    // exact size.
                    byte[] encBytes = File.ReadAllBytes(encPath);
                    res.EncryptedSizeBytes = encBytes.Length;

                    // ---------------- [2] クラウド PUT（ライセンストークンのヘッダー認証）----------------
                    string baseUrl = string.IsNullOrWhiteSpace(settings.EndpointUrl)
                        ? DefaultEndpointUrl
                        : settings.EndpointUrl.Trim().TrimEnd('/');
                    // EscapeDataString makes the file name a single path segment of the PUT URL.
                    string putUrl = $"{baseUrl}/api/v1/backups/{Uri.EscapeDataString(encFileName)}";

                    progress?.Report(new CloudTransferProgress
                    {
                        Percent = 55,
                        StageText = L("暗号化データをクラウドへアップロード中...", "正在上傳加密備份至雲端...", "正在上传加密备份至云端...", "Uploading encrypted backup to cloud..."),
                        DetailText = $"{licenseNo} / {encFileName} ({FormatBytes(encBytes.Length)})"
                    });

                    using (var req = new HttpRequestMessage(HttpMethod.Put, putUrl))
                    {
                        // Authentication is this per-request header; the shared client carries no
                        // default headers.
                        req.Headers.Add("X-MPN-License-Token", rawToken);

                        // 進捗付きコンテンツ（32KB 単位で送信し、送信量を通知）
                        var content = new ProgressBytesContent(encBytes, (sent, total) =>
                        {
                            // The upload spans 55–95 percent: 16384 of 65536 bytes sent gives 55 +
                            // 10 = 65. Math.Max guards the division when total is zero.
                            int pct = 55 + (int)Math.Round(40.0 * sent / Math.Max(1L, total));
                            progress?.Report(new CloudTransferProgress
                            {
                                Percent = Math.Min(95, pct),
                                StageText = L("暗号化データをクラウドへアップロード中...", "正在上傳加密備份至雲端...", "正在上传加密备份至云端...", "Uploading encrypted backup..."),
                                DetailText = $"{FormatBytes(sent)} / {FormatBytes(total)}  ({licenseNo})"
                            });
                        });
                        req.Content = content;

                        // Without ResponseHeadersRead the response body is buffered, then read as
                        // text for either the error or keptCount.
                        using (HttpResponseMessage resp = await SharedHttp.SendAsync(req, ct).ConfigureAwait(false))
                        {
                            string body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                            if (!resp.IsSuccessStatusCode)
                            {
                                // The server's "error" field is preferred; if it is missing, the
                                // raw body is shown.
                                string serverErr = ExtractJsonString(body, "error");
                                res.Message = L(
                                    $"クラウド送信に失敗しました（HTTP {(int)resp.StatusCode}）：{(string.IsNullOrEmpty(serverErr) ? body : serverErr)}",
                                    $"雲端上傳失敗（HTTP {(int)resp.StatusCode}）：{(string.IsNullOrEmpty(serverErr) ? body : serverErr)}",
                                    $"云端上传失败（HTTP {(int)resp.StatusCode}）：{(string.IsNullOrEmpty(serverErr) ? body : serverErr)}",
                                    $"Cloud upload failed (HTTP {(int)resp.StatusCode}): {(string.IsNullOrEmpty(serverErr) ? body : serverErr)}");
                                return res;
                            }

                            // A missing or non-numeric keptCount reads as 0.
                            res.KeptCount = ExtractJsonInt(body, "keptCount");
                            res.Success = true;
                            res.Message = L(
                                $"クラウド暗号化バックアップ完了（店舗ID：{licenseNo} ／ {FormatBytes(encBytes.Length)}）",
                                $"雲端加密備份完成（店舖ID：{licenseNo} ／ {FormatBytes(encBytes.Length)}）",
                                $"云端加密备份完成（店铺ID：{licenseNo} ／ {FormatBytes(encBytes.Length)}）",
                                $"Cloud encrypted backup completed (Shop ID: {licenseNo} / {FormatBytes(encBytes.Length)})");

                            progress?.Report(new CloudTransferProgress
                            {
                                Percent = 100,
                                StageText = L("クラウドバックアップ完了！", "雲端備份完成！", "云端备份完成！", "Cloud backup complete!"),
                                DetailText = res.Message
                            });

                            // SaveSettings rewrites every setting from this object, including its
                            // passphrase, not only the summary.
                            if (!DisableRegistryForTest)
                            {
                                settings.LastSummary = $"{DateTime.Now:yyyy/MM/dd HH:mm} 成功（{licenseNo} / {FormatBytes(encBytes.Length)}）";
                                SaveSettings(settings);
                            }

                            return res;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from snapshot, encryption, network or cancellation ends here
                    // as a message, and Success stays false.
                    res.Message = L("クラウド送信エラー：" + ex.Message, "雲端上傳錯誤：" + ex.Message, "云端上传错误：" + ex.Message, "Cloud upload error: " + ex.Message);
                    return res;
                }
                finally
                {
                    try
                    {
                        // Best-effort cleanup of the temp folder; a failure to delete is ignored.
                        if (Directory.Exists(tempWork)) Directory.Delete(tempWork, true);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// クラウドの暗号化バックアップ一覧取得（GET /api/v1/backups）
        /// </summary>
        public static async Task<CloudBackupListResult> ListCloudBackupsAsync(
            CloudBackupSettings settings,
            CancellationToken ct = default(CancellationToken))
        {
            var res = new CloudBackupListResult();
            if (settings == null) settings = LoadSettings();

            // Same gate order as upload: offline first, then license.
            if (!IsOnlineNow())
            {
                res.SkippedOffline = true;
                res.ErrorMessage = L("インターネット接続が必要です（現在オフラインです）。", "需要網路連線（目前為離線狀態）。", "需要网络连接（当前为离线状态）。", "Internet connection required (currently offline).");
                return res;
            }

            string licenseNo, rawToken, authErr;
            if (!TryGetAuthorizedLicense(out licenseNo, out rawToken, out authErr))
            {
                res.ErrorMessage = authErr;
                return res;
            }

            res.LicenseNo = licenseNo;
            try
            {
                string baseUrl = string.IsNullOrWhiteSpace(settings.EndpointUrl)
                    ? DefaultEndpointUrl
                    : settings.EndpointUrl.Trim().TrimEnd('/');

                // Lists only the backups the server ties to this license token; no shop ID is
                // placed in the URL.
                using (var req = new HttpRequestMessage(HttpMethod.Get, baseUrl + "/api/v1/backups"))
                {
                    req.Headers.Add("X-MPN-License-Token", rawToken);
                    using (HttpResponseMessage resp = await SharedHttp.SendAsync(req, ct).ConfigureAwait(false))
                    {
                        string body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (!resp.IsSuccessStatusCode)
                        {
                            string serr = ExtractJsonString(body, "error");
                            res.ErrorMessage = $"HTTP {(int)resp.StatusCode}: {(string.IsNullOrEmpty(serr) ? body : serr)}";
                            return res;
                        }
                        // fileName を含む JSON オブジェクトを簡易正規表現で抽出
                        MatchCollection itemMatches = Regex.Matches(body, @"\{[^{}]*""fileName""[^{}]*\}", RegexOptions.Singleline);
                        foreach (Match m in itemMatches)
                        {
                            string objStr = m.Value;
                            res.Entries.Add(new CloudBackupEntry
                            {
                                FileName = ExtractJsonString(objStr, "fileName"),
                                SizeBytes = ExtractJsonLong(objStr, "sizeBytes"),
                                UploadedAt = ExtractJsonString(objStr, "uploadedAt")
                            });
                        }
                        // ファイル名の降順（新しい順）に整列
                        res.Entries.Sort(delegate (CloudBackupEntry a, CloudBackupEntry b)
                        {
                            // Comparing b to a gives descending order; with timestamped names this
                            // puts the newest backup first.
                            return string.Compare(b.FileName, a.FileName, StringComparison.OrdinalIgnoreCase);
                        });
                        res.Success = true;
                        return res;
                    }
                }
            }
            catch (Exception ex)
            {
                res.ErrorMessage = ex.Message;
                return res;
            }
        }

        /// <summary>
        /// クラウド一覧から指定ファイルをダウンロードし、暗号化解除のうえ
        /// 既存の RestoreFromBackupZip（DatabaseBackupManager）パイプラインで復元する。
        /// </summary>
        public static async Task<CloudBackupRestoreResult> DownloadAndRestoreAsync(
            CloudBackupSettings settings,
            string fileName,
            string passphrase,
            IProgress<CloudTransferProgress> progress = null,
            CancellationToken ct = default(CancellationToken))
        {
            // FileName is set first so that every failure result still names the requested file.
            var res = new CloudBackupRestoreResult { FileName = fileName };

            if (settings == null) settings = LoadSettings();
            if (!IsOnlineNow())
            {
                res.SkippedOffline = true;
                res.ErrorMessage = L("クラウド復元にはインターネット接続が必須です。", "雲端還原需要連接網際網路。", "云端还原需要连接互联网。", "Internet connection is required for cloud restore.");
                return res;
            }

            string licenseNo, rawToken, authErr;
            if (!TryGetAuthorizedLicense(out licenseNo, out rawToken, out authErr))
            {
                res.ErrorMessage = authErr;
                return res;
            }

            // Checked after the license, so a license problem is reported ahead of a missing
            // passphrase.
            if (string.IsNullOrWhiteSpace(passphrase))
            {
                res.ErrorMessage = L("復元パスワードを入力してください。", "請輸入還原密碼。", "请输入还原密码。", "Please enter your restore passphrase.");
                return res;
            }

            string tempWork = Path.Combine(Path.GetTempPath(), "MPN_CloudRest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempWork);

            // クラウドからのダウンロード→AES-256 復号→RestoreFromBackupZip の逐次処理中は、運営店舗の PC がスリープしないよう保護する
            using (AcquireKeepAwake())
            {
                try
                {
                    string baseUrl = string.IsNullOrWhiteSpace(settings.EndpointUrl)
                        ? DefaultEndpointUrl
                        : settings.EndpointUrl.Trim().TrimEnd('/');

                    // ---------------- [0] クラウドから .mpbak 暗号ファイルを直接ダウンロード（Pull from Cloud）
                    string getUrl = $"{baseUrl}/api/v1/backups/{Uri.EscapeDataString(fileName)}";
                    // ResolvePathInFolder throws for names that leave tempWork, such as
                    // "..\\x.mpbak", and the catch below turns that into ErrorMessage.
                    string encPath = ResolvePathInFolder(tempWork, fileName);
                    // The decrypted zip takes the encrypted file's base name with ".zip", matching
                    // the name the upload derived it from.
                    string zipPath = ResolvePathInFolder(tempWork, Path.GetFileNameWithoutExtension(fileName) + ".zip");

                    progress?.Report(new CloudTransferProgress
                    {
                        Percent = 15,
                        StageText = L("クラウドから暗号化バックアップをダウンロード中...", "正在從雲端下載加密備份...", "正在从云端下载加密备份...", "Downloading encrypted backup from cloud..."),
                        DetailText = $"{licenseNo} / {fileName}"
                    });

                    using (var req = new HttpRequestMessage(HttpMethod.Get, getUrl))
                    {
                        req.Headers.Add("X-MPN-License-Token", rawToken);
                        // ResponseHeadersRead returns once headers arrive, so the body is streamed
                        // to disk in 32 KB chunks instead of being buffered in memory.
                        using (HttpResponseMessage resp = await SharedHttp.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                        {
                            if (!resp.IsSuccessStatusCode)
                            {
                                string body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                                string serr = ExtractJsonString(body, "error");
                                res.ErrorMessage = $"HTTP {(int)resp.StatusCode}: {(string.IsNullOrEmpty(serr) ? body : serr)}";
                                return res;
                            }

                            // Without a Content-Length, total is 0, and progress stays at 45 with
                            // only the received byte count shown.
                            long total = resp.Content.Headers.ContentLength.GetValueOrDefault();
                            long received = 0L;
                            byte[] buf = new byte[32 * 1024];
                            using (Stream src = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                            using (FileStream dst = new FileStream(encPath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                int read;
                                while ((read = await src.ReadAsync(buf, 0, buf.Length, ct).ConfigureAwait(false)) > 0)
                                {
                                    await dst.WriteAsync(buf, 0, read, ct).ConfigureAwait(false);
                                    received += read;
                                    // The download spans 15–60 percent: 50 of 100 bytes gives 45 ×
                                    // 0.5 = 22.5, which Math.Round takes to 22 (to even), so 37.
                                    int pct = total > 0
                                        ? 15 + (int)Math.Round(45.0 * received / total)
                                        : 45;
                                    progress?.Report(new CloudTransferProgress
                                    {
                                        Percent = Math.Min(60, pct),
                                        StageText = L("クラウドからダウンロード中...", "正在從雲端下載...", "正在从云端下载...", "Downloading from cloud..."),
                                        DetailText = total > 0 ? $"{FormatBytes(received)} / {FormatBytes(total)}" : FormatBytes(received)
                                    });
                                }
                            }
                        }
                    }

                    // ---------------- [1] AES-256 暗号解除 -> ZIP 解戻（既存バックアップ Pipeline）
                    progress?.Report(new CloudTransferProgress
                    {
                        Percent = 72,
                        StageText = L("改ざん検証・AES-256 復号中...", "正在驗證完整性並進行 AES-256 解密...", "正在校验完整性并进行 AES-256 解密...", "Verifying HMAC & decrypting AES-256..."),
                        DetailText = fileName
                    });

                    // A wrong passphrase or corrupt file throws here, before RestoreFromBackupZip
                    // touches any database, and the catch below reports it.
                    await Task.Run(() => DecryptFile(encPath, zipPath, passphrase), ct).ConfigureAwait(false);

                    // ---------------- [2] 既存 RestoreFromBackupZip パイプラインで復元
                    // RestoreFromBackupZip へ既存と同じく渡す。
                    progress?.Report(new CloudTransferProgress
                    {
                        Percent = 88,
                        StageText = L("データベースを安全に復元中...", "正在安全還原資料庫...", "正在安全还原数据库...", "Restoring databases safely..."),
                        DetailText = L("現在のDBを事前退避したうえで復元しています", "正在備份現有DB並進行還原", "正在备份现有DB并进行还原", "Backing up current DBs before restore...")
                    });

                    // The restore outcome is copied into the result, and RestoreResult is kept on
                    // both success and failure.
                    RestoreRunResult restoreR = await Task.Run(() => DatabaseBackupManager.RestoreFromBackupZip(zipPath), ct).ConfigureAwait(false);

                    res.RestoreResult = restoreR;
                    res.Success = restoreR.Success;
                    if (!restoreR.Success)
                    {
                        res.ErrorMessage = restoreR.ErrorMessage;
                        return res;
                    }

                    progress?.Report(new CloudTransferProgress
                    {
                        Percent = 100,
                        StageText = L("クラウドからの復元が完了しました！", "雲端還原已完成！", "云端还原已完成！", "Cloud restore complete!"),
                        DetailText = $"DB {restoreR.RestoredDbCount}件を復元しました"
                    });
                    return res;
                }
                catch (Exception ex)
                {
                    // Network, decryption, path and cancellation exceptions all end here with
                    // Success still false.
                    res.ErrorMessage = ex.Message;
                    return res;
                }
                finally
                {
                    try
                    {
                        // Removes the downloaded encrypted file and the decrypted zip; a failure
                        // to delete is ignored.
                        if (Directory.Exists(tempWork)) Directory.Delete(tempWork, true);
                    }
                    catch { }
                }
            }
        }

        // ==========================================================================
        // 補助ロジック
        // ==========================================================================

        private static string ResolvePathInFolder(string baseDir, string name)
        {
            // The root is normalized to exactly one trailing separator, so the prefix test cannot
            // match a sibling folder such as "...abc2" for "...abc".
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, name));
            // Equal length means the name resolved to the folder itself, as "." or an empty name
            // would, and that is rejected too.
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length == root.Length)
            {
                throw new InvalidDataException(L("バックアップファイル名が不正です。",
                                                 "備份檔案名稱無效。",
                                                 "备份文件名无效。",
                                                 "Invalid backup file name."));
            }
            return full;
        }

        public static string FormatBytes(long bytes)
        {
            // From 1 MiB up, shows two decimals in MB; below that, whole KB rounded down with a
            // minimum of 1, so 300 gives "1 KB", 1536 gives "1 KB" and 3145728 gives "3.00 MB".
            if (bytes >= 1024L * 1024L)
                return $"{bytes / (1024.0 * 1024.0):F2} MB";
            return $"{Math.Max(1L, bytes / 1024L)} KB";
        }

        private static string ExtractJsonString(string json, string key)
        {
            if (string.IsNullOrEmpty(json)) return string.Empty;
            // Matches the first "key": "value" pair anywhere in the text, nested objects included,
            // allowing backslash-escaped characters inside the value; Regex.Unescape then turns
            // escapes such as \" back into characters.
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:\\\\.|[^\"\\\\])*)\"");
            if (!m.Success) return string.Empty;
            return Regex.Unescape(m.Groups[1].Value);
        }

        private static int ExtractJsonInt(string json, string key)
        {
            // Plain narrowing cast of the parsed long.
            return (int)ExtractJsonLong(json, key);
        }

        private static long ExtractJsonLong(string json, string key)
        {
            if (string.IsNullOrEmpty(json)) return 0L;
            // Reads only unsigned digits after the colon: "-5" does not match and gives 0, "12.5"
            // gives 12, and a value too large for long fails TryParse and gives 0.
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*(\\d+)");
            if (!m.Success) return 0L;
            long v;
            return long.TryParse(m.Groups[1].Value, out v) ? v : 0L;
        }

        /// <summary>32KB 単位で書き出し、送信済みバイト数を通知する HttpContent。</summary>
        private sealed class ProgressBytesContent : HttpContent
        {
            /// <summary>
            /// Holds the whole encrypted file; serialization slices this array and never copies it.
            /// </summary>
            private readonly byte[] _data;
            private readonly Action<long, long> _onProgress;

            public ProgressBytesContent(byte[] data, Action<long, long> onProgress)
            {
                _data = data;
                _onProgress = onProgress;
                // Sent as raw binary so the server receives the encrypted bytes unchanged.
                Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            }

            /// <summary>
            /// Writes 32 KB slices and reports the running total after each one; 70000 bytes report
            /// 32768, 65536 and 70000, while an empty array writes and reports nothing.
            /// </summary>
            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                int offset = 0;
                while (offset < _data.Length)
                {
                    int count = Math.Min(32 * 1024, _data.Length - offset);
                    await stream.WriteAsync(_data, offset, count).ConfigureAwait(false);
                    offset += count;
                    _onProgress?.Invoke(offset, _data.Length);
                }
            }

            /// <summary>
            /// A known length lets HttpClient send a Content-Length header rather than chunked
            /// transfer.
            /// </summary>
            protected override bool TryComputeLength(out long length)
            {
                length = _data.Length;
                return true;
            }
        }
    }
}
