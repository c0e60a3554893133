/*
 * Decides whether the register may run. It builds a short device ID by hashing hardware and
 * registry identifiers, verifies ECDSA-signed tokens given as dotted Base64url text or as Base32
 * QR text, and maps the stored state to a trial, active, grace, expired, wrong-device or
 * clock-tampered status. Evaluate is the central call: it loads state merged from two files and
 * the registry, records the first run and the latest time seen, then checks any stored ACT token
 * before falling back to the trial count. ActivateLicense and DeactivateLicenseKeepTrial rewrite
 * the stored key and then re-run Evaluate, while ResetToPreActivationWithAdminCode accepts only an
 * RST token and deletes all stored state. Tests can replace the clock, the state file path,
 * registry use and the device ID through internal properties.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace ObtaFen.Net.Classes
{
    // ============================================================
    //  ObtaFen.Net ライセンス管理
    //  ──────────────────────────────────────────────────────────
    //  ・端末IDはハードウェア情報（SMBIOS UUID 等）から決定
    //  ・ライセンスキーは ECDSA P-256 の電子署名で検証
    //  ・状態は状態ファイルとレジストリに保存
    // ============================================================
    public static class LicenseManager
    {
        /// <summary>
        /// Counted in local calendar days including the first-run day, so a first run on day D
        /// keeps the trial open through D+13.
        /// </summary>
        public const int TrialDays = 14;          // 試用期間
        /// <summary>
        /// Days after the expiry date during which Evaluate still reports GracePeriod;
        /// ActivateLicense also accepts keys up to this many days past expiry.
        /// </summary>
        public const int GraceDays = 5;           // 期限切れ後の猶予期間
        public const int ExpiryWarningDays = 14;  // 残り14日から満了日リマインド表示
        /// <summary>
        /// Evaluate treats the clock as set back only when the current time is more than this many
        /// hours earlier than the latest recorded time, so small backward corrections pass.
        /// </summary>
        private const int ClockRollbackToleranceHours = 12;

        /// <summary>
        /// Prefix of the text form MPN1.&lt;payload&gt;.&lt;signature&gt;; it is matched
        /// case-sensitively.
        /// </summary>
        private const string TokenPrefix = "MPN1.";
        /// <summary>
        /// Prefix of the QR form, followed directly by Base32 data with no dot; it is matched
        /// case-insensitively.
        /// </summary>
        private const string QrTokenPrefix = "MPN2";
        /// <summary>
        /// Base32Decode uses a character's index in this string as its 5-bit value.
        /// </summary>
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        // ECDSA P-256 公開鍵（X / Y 座標）
        private const string PublicKeyXHex = "3F99AE5AA3EB9F4641F27E9EEE7ED08868EE530E12577E3C3344AB28088F68A7";
        /// <summary>
        /// Together with the X coordinate above, this is the only key VerifyEcdsaP256 checks
        /// signatures against; each coordinate must decode to exactly 32 bytes or verification
        /// fails.
        /// </summary>
        private const string PublicKeyYHex = "C7E261BBE1A55DCFCD22E5F3E1C8BD350FFD6623B97FDCC792E45614E197AD19";

        /// <summary>
        /// Holds the ID after the first computation, so hardware and registry are read once per
        /// process; the test override in GetDeviceId bypasses this cache.
        /// </summary>
        private static string _cachedDeviceId;

        // ------------------------------------------------------------
        //  端末ID
        //  優先：SMBIOS UUID
        //  次点：BIOS/BaseBoardの文字列
        // ------------------------------------------------------------
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint GetSystemFirmwareTable(
            uint firmwareTableProviderSignature,
            uint firmwareTableID,
            IntPtr pFirmwareTableBuffer,
            uint bufferSize);

        /// <summary>
        /// Returns an ID of the form MPN-XXXX-XXXX-XXXX, built from the first 6 bytes of a SHA-256
        /// hash written as 12 upper-case hex digits in three groups of four.
        /// </summary>
        public static string GetDeviceId()
        {
            // A test override wins and is trimmed and upper-cased, but it is never cached.
            if (!string.IsNullOrEmpty(CustomDeviceIdForTest)) return CustomDeviceIdForTest.Trim().ToUpperInvariant();
            if (!string.IsNullOrEmpty(_cachedDeviceId)) return _cachedDeviceId;

            // Each reader swallows its own errors and returns empty text (the GUID reader returns
            // the machine name instead), so the composite can always be built; a missing part
            // changes the ID rather than failing.
            string smbios = ReadSmbiosSystemUuid();
            string machineGuid = ReadMachineGuid();
            string boardInfo = ReadBaseBoardInfo();
            string cpuInfo = ReadCpuInfo();

            // SMBIOS UUID（取れなければ BaseBoard）+ MachineGuid + CPU を組み合わせる
            string uuidKey = !string.IsNullOrEmpty(smbios) ? smbios : boardInfo;
            // The fixed prefix, the | separators and the order of parts are all hashed, so
            // changing any of them gives every device a new ID, and keys bound to the old ID stop
            // matching.
            string composite = "MPN-HW-V1|" + uuidKey + "|" + machineGuid + "|" + cpuInfo;

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(composite));
                // ToString with offset 0 and count 6 turns 6 bytes into dash-separated hex pairs;
                // removing the dashes leaves exactly 12 characters, which the Substring calls
                // split 4/4/4.
                string hex = BitConverter.ToString(hash, 0, 6).Replace("-", "").ToUpperInvariant(); // 12桁
                _cachedDeviceId = "MPN-" + hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4);
            }
            return _cachedDeviceId;
        }

        /// <summary>
        /// Returns the UUID of the first SMBIOS Type 1 structure as 32 upper-case hex digits. It
        /// returns empty when the table can't be read, when that UUID is all zero or all FF, or
        /// when any step throws.
        /// </summary>
        private static string ReadSmbiosSystemUuid()
        {
            try
            {
                const uint signature = 0x52534D42; // 'RSMB'
                // The first call, with a null buffer and size zero, only asks for the required
                // size; the second call fills the buffer.
                uint size = GetSystemFirmwareTable(signature, 0, IntPtr.Zero, 0);
                // Under 32 bytes is treated as no table, and sizes over 1 MiB are refused before
                // any memory is allocated.
                if (size < 32 || size > 1024 * 1024) return string.Empty;

                // The unmanaged buffer is freed in the finally block, including on the early
                // returns inside.
                IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)size);
                try
                {
                    uint read = GetSystemFirmwareTable(signature, 0, buffer, size);
                    if (read < 32) return string.Empty;

                    byte[] data = new byte[read];
                    System.Runtime.InteropServices.Marshal.Copy(buffer, data, 0, (int)read);

                    // 各構造：[0]=type，[1]=length。Type 1 では 8バイト目から16バイトがUUID
                    for (int i = 8; i + 4 < data.Length; i += 2)
                    {
                        // The walk starts at offset 8, past the raw table header. At each
                        // structure, byte 0 is the type and byte 1 the formatted length; after the
                        // formatted part and the string set up to its double zero are skipped, the
                        // loop's i += 2 steps past that terminator to the next header.
                        byte structType = data[i];
                        byte structLen = data[i + 1];
                        // A length under 4, or one that runs past the data, means the walk has
                        // lost its place, so it stops and the method returns empty.
                        if (structLen < 4 || i + structLen > data.Length) break;

                        // Type 1 needs at least 24 formatted bytes so that the 16 UUID bytes at
                        // offset 8 lie inside it.
                        if (structType == 0x01 && structLen >= 24)
                        {
                            byte[] uuidBytes = new byte[16];
                            Array.Copy(data, i + 8, uuidBytes, 0, 16);

                            bool allFF = true, allZero = true;
                            for (int j = 0; j < 16; j++)
                            {
                                if (uuidBytes[j] != 0) allZero = false;
                                if (uuidBytes[j] != 0xFF) allFF = false;
                            }
                            // This breaks instead of continuing, so only the first Type 1
                            // structure is ever considered.
                            if (allFF || allZero) break; // 未設定扱い

                            // ハイフンなしの16進文字列で返す
                            string hex = BitConverter.ToString(uuidBytes).Replace("-", "").ToUpperInvariant();
                            return hex;
                        }

                        // 書式部を飛ばし、文字列テーブルの終端（00 00）まで進める
                        i += structLen;
                        while (i + 1 < data.Length && (data[i] != 0 || data[i + 1] != 0)) i++;
                    }
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Reads MachineGuid through the 64-bit registry view, so 32-bit and 64-bit processes see
        /// the same value; when it is absent, blank or unreadable, the upper-cased computer name is
        /// used instead.
        /// </summary>
        private static string ReadMachineGuid()
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    string guid = key?.GetValue("MachineGuid")?.ToString();
                    if (!string.IsNullOrWhiteSpace(guid)) return guid.Trim().ToUpperInvariant();
                }
            }
            catch { }
            return Environment.MachineName.ToUpperInvariant();
        }

        /// <summary>
        /// Joins four BIOS registry values with |. Missing values become empty, so a key with none
        /// of them still returns "|||"; empty is returned only when the key is missing or reading
        /// throws.
        /// </summary>
        private static string ReadBaseBoardInfo()
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var bios = baseKey.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
                {
                    if (bios != null)
                    {
                        string vendor = bios.GetValue("SystemManufacturer")?.ToString() ?? "";
                        string product = bios.GetValue("SystemProductName")?.ToString() ?? "";
                        string board = bios.GetValue("BaseBoardManufacturer")?.ToString() ?? "";
                        string boardProduct = bios.GetValue("BaseBoardProduct")?.ToString() ?? "";
                        string info = (vendor + "|" + product + "|" + board + "|" + boardProduct).Trim().ToUpperInvariant();
                        return info;
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Describes processor 0 only, by name and identifier joined with |; it returns empty only
        /// when the key is missing or reading throws.
        /// </summary>
        private static string ReadCpuInfo()
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var cpu = baseKey.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    if (cpu != null)
                    {
                        string name = cpu.GetValue("ProcessorNameString")?.ToString() ?? "";
                        string id = cpu.GetValue("Identifier")?.ToString() ?? "";
                        return (name + "|" + id).Trim().ToUpperInvariant();
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        // ------------------------------------------------------------
        //  ライセンスキーの抽出・検証
        // ------------------------------------------------------------
        private static readonly Regex TokenRegex = new Regex(@"MPN1\.[A-Za-z0-9\-_]+\.[A-Za-z0-9\-_]+", RegexOptions.Compiled);
        /// <summary>
        /// Requires at least 100 Base32 characters after the prefix, which decode to 62 bytes, so a
        /// match can still fail the later 76-byte minimum. IgnoreCase lets lower-case scans match,
        /// and ExtractLicenseToken then upper-cases them.
        /// </summary>
        private static readonly Regex QrTokenRegex = new Regex(@"MPN2[A-Za-z2-7]{100,}", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>テキストからライセンストークン部分のみを抽出する（貼り付け・QR文字列対応）</summary>
        public static string ExtractLicenseToken(string rawInput)
        {
            if (string.IsNullOrWhiteSpace(rawInput)) return string.Empty;

            // QR（Base32）は大文字化して返す
            Match mQr = QrTokenRegex.Match(rawInput);
            // The QR form is tried before the MPN1 form on the raw text; only when neither matches
            // is whitespace removed and both are tried again.
            if (mQr.Success) return mQr.Value.ToUpperInvariant();

            Match m = TokenRegex.Match(rawInput);
            if (m.Success) return m.Value;

            // コピー時にスペース・改行が混入するケースへの救済
            string collapsed = Regex.Replace(rawInput, @"[\s\u3000\r\n]+", "");
            // This second pass runs on the text with all whitespace removed, including the
            // full-width space, so a key broken across lines or padded with spaces still matches.
            mQr = QrTokenRegex.Match(collapsed);
            if (mQr.Success) return mQr.Value.ToUpperInvariant();

            m = TokenRegex.Match(collapsed);
            if (m.Success) return m.Value;

            return collapsed; // 形式チェックで弾かれる
        }

        /// <summary>
        /// Splits a token into payload bytes and a 64-byte signature, verifies the signature over
        /// the raw payload, then reads the UTF-8 payload as |-separated fields: version, type,
        /// device ID and type-specific fields. Decoding errors are caught; on any failure payload
        /// stays null and errorMessage holds a message for the user.
        /// </summary>
        public static bool TryParseAndVerifyToken(string rawInput, out LicensePayload payload, out string errorMessage)
        {
            payload = null;
            errorMessage = string.Empty;

            string token = ExtractLicenseToken(rawInput);
            if (string.IsNullOrEmpty(token))
            {
                errorMessage = "ライセンスキーまたはQRコードが入力されていません。";
                return false;
            }

            byte[] payloadBytes;
            byte[] sigBytes;

            if (token.StartsWith(QrTokenPrefix, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    byte[] bin = Base32Decode(token.Substring(QrTokenPrefix.Length));
                    // 76 bytes are 2 length bytes, a 64-byte signature and at least 10 payload
                    // bytes; the exact-length check below then fixes the real size.
                    if (bin.Length < 76)
                    {
                        errorMessage = "QRライセンスキーの長さが不足しています。もう一度スキャンしてください。";
                        return false;
                    }
                    // 構造：2(payload長) + payload + 64(署名)
                    int pLen = (bin[0] << 8) | bin[1];
                    // The payload length is big-endian in the first two bytes, and the total must
                    // match exactly. For example, a 100-byte payload needs 2 + 100 + 64 = 166
                    // decoded bytes, so extra trailing bytes from a reader are rejected as well.
                    if (pLen <= 0 || bin.Length != 2 + pLen + 64)
                    {
                        errorMessage = "QRライセンスキーの構造が不正です。リーダーの設定を確認して再スキャンしてください。";
                        return false;
                    }
                    payloadBytes = new byte[pLen];
                    sigBytes = new byte[64];
                    Array.Copy(bin, 2, payloadBytes, 0, pLen);
                    Array.Copy(bin, 2 + pLen, sigBytes, 0, 64);
                }
                catch
                {
                    // Base32Decode throws FormatException for a character outside its alphabet,
                    // and that ends up here.
                    errorMessage = "QRライセンスキーに不正な文字が含まれています（IMEが半角英数か確認してください）。";
                    return false;
                }
            }
            else if (token.StartsWith(TokenPrefix, StringComparison.Ordinal))
            {
                // フォーマット: MPN1.<base64url(utf8 payload)>.<base64url(signature)>
                string[] parts = token.Split('.');
                // Base64url text contains no dots, so exactly three parts are expected; a regex
                // match always has three, but collapsed text that didn't match may have more or
                // fewer.
                if (parts.Length != 3)
                {
                    errorMessage = "ライセンスキーの構造が不正です。末尾まで欠けずにコピーされているか確認してください。";
                    return false;
                }
                try
                {
                    // Base64UrlDecode restores standard Base64 with padding; invalid characters
                    // throw and are reported by the catch below.
                    payloadBytes = Base64UrlDecode(parts[1]);
                    sigBytes = Base64UrlDecode(parts[2]);
                }
                catch
                {
                    errorMessage = "ライセンスキーに不正な文字が含まれています。";
                    return false;
                }
            }
            else
            {
                errorMessage = "ライセンスキーの形式が正しくありません（QRコードをスキャンするか、MPN1. / MPN2 で始まるキーを入力してください）。";
                return false;
            }

            // 64 bytes is the plain r-then-s form, 32 bytes each, that ECDsaCng.VerifyData checks
            // for P-256; a signature of any other length stops here.
            if (sigBytes.Length != 64)
            {
                errorMessage = "ライセンス署名の長さが不正です。";
                return false;
            }

            // The signature covers the exact payload bytes and is checked before any field is
            // read.
            if (!VerifyEcdsaP256(payloadBytes, sigBytes))
            {
                errorMessage = "ライセンスキーの電子署名が一致しません（改ざんまたはコピー漏れがあります）。";
                return false;
            }

            // Field 0 is the format version and must be "1"; fields beyond those read below are
            // ignored.
            string[] fields = Encoding.UTF8.GetString(payloadBytes).Split('|');
            if (fields.Length < 5 || fields[0] != "1")
            {
                errorMessage = "未対応のライセンスバージョンです。";
                return false;
            }

            string tokenType = fields[1].ToUpperInvariant();

            if (tokenType == "ACT")
            {
                // ACT layout: 1|ACT|deviceId|plan|expiry|licenseNo|shopName, where expiry is eight
                // digits in yyyyMMdd order or PERM.
                if (fields.Length < 7)
                {
                    errorMessage = "ライセンス情報の項目が不足しています。";
                    return false;
                }

                DateTime? expiresDate = null;
                // PERM in any letter case means no expiry, which Evaluate reports as
                // ValidPermanent.
                if (!string.Equals(fields[4], "PERM", StringComparison.OrdinalIgnoreCase))
                {
                    // The format is exact, so digits with separators fail, as does an impossible
                    // month or day.
                    if (!DateTime.TryParseExact(fields[4], "yyyyMMdd", null, DateTimeStyles.None, out DateTime exp))
                    {
                        errorMessage = "有効期限の形式が不正です。";
                        return false;
                    }
                    expiresDate = exp.Date;
                }

                payload = new LicensePayload
                {
                    TokenType = "ACT",
                    DeviceId = fields[2].Trim().ToUpperInvariant(),
                    PlanCode = fields[3].Trim().ToUpperInvariant(),
                    ExpiresDate = expiresDate,
                    LicenseNo = fields[5].Trim(),
                    ShopName = fields[6].Trim(),
                    RawToken = token
                };
                return true;
            }

            if (tokenType == "RST")
            {
                // RST layout: 1|RST|deviceId|issuedDate|nonce, with the issue date in yyyyMMdd
                // order.
                if (fields.Length < 5)
                {
                    errorMessage = "初期化コードの形式が不正です。";
                    return false;
                }

                if (!DateTime.TryParseExact(fields[3], "yyyyMMdd", null, DateTimeStyles.None, out DateTime issued))
                {
                    errorMessage = "初期化コードの発行日が不正です。";
                    return false;
                }

                payload = new LicensePayload
                {
                    TokenType = "RST",
                    DeviceId = fields[2].Trim().ToUpperInvariant(),
                    ResetIssuedDate = issued.Date,
                    Nonce = fields[4].Trim(),
                    RawToken = token
                };
                return true;
            }

            errorMessage = "未知のトークン種別です。";
            return false;
        }

        /// <summary>
        /// Builds a CNG public-key blob from the fixed X and Y coordinates and checks the signature
        /// against it. Where CNG is not implemented (Mono), the same check runs through
        /// BouncyCastle; any other exception, including a malformed blob or key, counts as a
        /// failed verification.
        /// </summary>
        private static bool VerifyEcdsaP256(byte[] payloadBytes, byte[] sig64Bytes)
        {
            try
            {
                byte[] x = HexToBytes(PublicKeyXHex);
                byte[] y = HexToBytes(PublicKeyYHex);
                if (x.Length != 32 || y.Length != 32) return false;

                // The blob is an 8-byte header (a 4-byte magic value followed by the coordinate
                // length in little-endian order, matching the 32-byte coordinates), then X and Y.
                byte EccPublicBlobMagic0 = 0x45;
                byte EccPublicBlobMagic1 = 0x43;
                byte EccPublicBlobMagic2 = 0x53;
                byte EccPublicBlobMagic3 = 0x31;
                byte EccPublicBlobSize0 = 0x20;
                byte EccPublicBlobSize1 = 0x00;
                byte EccPublicBlobSize2 = 0x00;
                byte EccPublicBlobSize3 = 0x00;
                byte[] blob = new byte[8 + 64]; // 72バイト

                blob[0] = EccPublicBlobMagic0;
                blob[1] = EccPublicBlobMagic1;
                blob[2] = EccPublicBlobMagic2;
                blob[3] = EccPublicBlobMagic3;
                blob[4] = EccPublicBlobSize0;
                blob[5] = EccPublicBlobSize1;
                blob[6] = EccPublicBlobSize2;
                blob[7] = EccPublicBlobSize3;

                // X fills offsets 8 to 39 and Y fills 40 to 71, which uses the 72-byte blob
                // exactly.
                Array.Copy(x, 0, blob, 8, 32);
                Array.Copy(y, 0, blob, 40, 32);

                using (var key = System.Security.Cryptography.CngKey.Import(blob, System.Security.Cryptography.CngKeyBlobFormat.EccPublicBlob))
                using (var ecdsa = new System.Security.Cryptography.ECDsaCng(key))
                {
                    // VerifyData hashes the payload with SHA-256 itself, so the payload is passed
                    // in unhashed.
                    return ecdsa.VerifyData(payloadBytes, sig64Bytes, HashAlgorithmName.SHA256);
                }
            }
            catch (NotImplementedException)
            {
                // Mono lacks ECDsaCng, so the same key and signature are checked with BouncyCastle.
                return VerifyEcdsaP256Portable(payloadBytes, sig64Bytes);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The check of VerifyEcdsaP256 (P-256, SHA-256, r‖s of 32 bytes each, the fixed X/Y public
        /// key) done with BouncyCastle. Any exception counts as a failed verification.
        /// </summary>
        private static bool VerifyEcdsaP256Portable(byte[] payloadBytes, byte[] sig64Bytes)
        {
            try
            {
                var curve = Org.BouncyCastle.Asn1.Nist.NistNamedCurves.GetByName("P-256");
                var domain = new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
                var q = curve.Curve.ValidatePoint(
                    new Org.BouncyCastle.Math.BigInteger(1, HexToBytes(PublicKeyXHex)),
                    new Org.BouncyCastle.Math.BigInteger(1, HexToBytes(PublicKeyYHex)));
                var signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
                signer.Init(false, new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(q, domain));
                byte[] hash;
                using (SHA256 sha = SHA256.Create()) { hash = sha.ComputeHash(payloadBytes); }
                return signer.VerifySignature(hash,
                    new Org.BouncyCastle.Math.BigInteger(1, sig64Bytes, 0, 32),
                    new Org.BouncyCastle.Math.BigInteger(1, sig64Bytes, 32, 32));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads two hex digits per byte; an odd trailing digit is dropped, and a non-hex pair
        /// throws, which VerifyEcdsaP256 catches.
        /// </summary>
        private static byte[] HexToBytes(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Turns the URL alphabet back into + and / and restores the stripped padding: a length mod
        /// 4 of 2 gets "==", 3 gets "=", and 0 needs none; a remainder of 1 makes FromBase64String
        /// throw.
        /// </summary>
        private static byte[] Base64UrlDecode(string input)
        {
            string s = input.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Convert.FromBase64String(s);
        }

        /// <summary>
        /// Collects 5 bits per character and writes a byte whenever 8 or more are pending. The
        /// output length is the character count times 5 divided by 8, rounded down, so 8 characters
        /// give 5 bytes and leftover bits under 8 are dropped.
        /// </summary>
        private static byte[] Base32Decode(string input)
        {
            // Input is trimmed, upper-cased and stripped of trailing = padding before decoding.
            string s = input.Trim().ToUpperInvariant().TrimEnd('=');
            byte[] out_ = new byte[s.Length * 5 / 8];
            int buffer = 0, bitsLeft = 0, idx = 0;
            foreach (char c in s)
            {
                int d = Base32Alphabet.IndexOf(c);
                // Any character outside the alphabet, such as 0, 1, 8 or 9, throws
                // FormatException.
                if (d < 0) throw new FormatException("Invalid Base32 char");
                buffer = (buffer << 5) | d;
                bitsLeft += 5;
                if (bitsLeft >= 8)
                {
                    bitsLeft -= 8;
                    // After 8 is subtracted, the oldest 8 pending bits are shifted down and
                    // masked. For example, two characters give 10 bits, one byte is written and 2
                    // bits stay pending.
                    out_[idx++] = (byte)((buffer >> bitsLeft) & 0xFF);
                }
            }
            return out_;
        }

        // ------------------------------------------------------------
        //  状態評価
        // ------------------------------------------------------------
        /// <summary>現在時刻（UTC）の取得元。未設定時はシステム時計を使う（テスト用の差し替え口）</summary>
        internal static Func<DateTime> UtcNowProvider { get; set; }
        /// <summary>
        /// Every time check goes through this, so a test provider controls the trial start,
        /// rollback detection and expiry together.
        /// </summary>
        private static DateTime GetUtcNow() => UtcNowProvider != null ? UtcNowProvider() : DateTime.UtcNow;

        /// <summary>テスト用：状態ファイルの場所を差し替え</summary>
        internal static string CustomStateFilePath { get; set; } = null;

        /// <summary>テスト用：レジストリへの状態保存／読取を無効化</summary>
        internal static bool DisableRegistryStoreForTest { get; set; } = false;

        /// <summary>テスト用：端末IDを決め打ちの値に差し替え</summary>
        internal static string CustomDeviceIdForTest { get; set; } = null;
        /// <summary>
        /// Each call may write state: it records the first run or advances the last-seen time
        /// before deciding. Clock rollback is checked first and overrides every other result; then
        /// a stored, verified ACT key decides alone; only without such a key does the trial count
        /// apply.
        /// </summary>
        public static LicenseStatus Evaluate()
        {
            string deviceId = GetDeviceId();
            DateTime nowUtc = GetUtcNow();
            // Day counts use the local calendar date of the current UTC time, so expiry and trial
            // days change at local midnight.
            DateTime today = nowUtc.ToLocalTime().Date;

            var state = LoadState();

            // 初回起動：試用開始を記録
            if (state.FirstRunUtcTicks <= 0)
            {
                // No stored first run means a new trial starts now; both times are set to the same
                // moment and saved at once.
                state.FirstRunUtcTicks = nowUtc.Ticks;
                state.LastSeenUtcTicks = nowUtc.Ticks;
                SaveState(state);
            }
            else
            {
                // 時計戻し検知（12時間を超える巻き戻しを不正と判定）
                DateTime lastSeen = new DateTime(state.LastSeenUtcTicks, DateTimeKind.Utc);
                // The current time may be at most ClockRollbackToleranceHours before the latest
                // recorded time. For example, with last seen at 10:00 UTC, 21:59 the previous day
                // is rejected and 22:00 passes.
                if (nowUtc < lastSeen.AddHours(-ClockRollbackToleranceHours))
                {
                    // Returned before the key is checked, so even a valid key gives ClockTampered
                    // until the clock is corrected; the stored last-seen time stays as it was.
                    return new LicenseStatus
                    {
                        Kind = LicenseStatusKind.ClockTampered,
                        DeviceId = deviceId,
                        Message = "PCの日時が過去に戻されています（最終確認：" + lastSeen.ToLocalTime().ToString("yyyy/MM/dd HH:mm") + "）。\nWindowsの時刻を正しく合わせてから再起動してください。"
                    };
                }
                // Last seen only moves forward and is saved only when it does, so a backward step
                // within the tolerance never lowers it.
                if (nowUtc.Ticks > state.LastSeenUtcTicks)
                {
                    state.LastSeenUtcTicks = nowUtc.Ticks;
                    SaveState(state);
                }
            }

            // 保存済みライセンスキーの評価
            if (!string.IsNullOrWhiteSpace(state.LicenseKey) &&
                TryParseAndVerifyToken(state.LicenseKey, out var payload, out _) &&
                payload.TokenType == "ACT")
            {
                // A stored key that fails parsing or verification, or that is an RST code, is
                // skipped and the trial count applies. A verified ACT key must name this device
                // ignoring case, so a hardware change that alters GetDeviceId gives InvalidDevice
                // even for a permanent key.
                if (!string.Equals(payload.DeviceId, deviceId, StringComparison.OrdinalIgnoreCase))
                {
                    return new LicenseStatus
                    {
                        Kind = LicenseStatusKind.InvalidDevice,
                        DeviceId = deviceId,
                        Payload = payload,
                        Message = "このライセンスキーは別の端末（" + payload.DeviceId + "）専用のため、この端末（" + deviceId + "）では利用できません。"
                    };
                }

                // A permanent key returns here, before any date arithmetic.
                if (payload.ExpiresDate == null)
                {
                    return new LicenseStatus
                    {
                        Kind = LicenseStatusKind.ValidPermanent,
                        DeviceId = deviceId,
                        Payload = payload,
                        DaysRemaining = int.MaxValue,
                        Message = "正規ライセンス認証済み（無期限・買い切り）"
                    };
                }

                DateTime exp = payload.ExpiresDate.Value.Date;
                // Whole days between local dates; a key that expires today gives 0, which still
                // counts as active.
                int daysToExpiry = (exp - today).Days;

                if (daysToExpiry >= 0)
                {
                    // With 0 to 14 days left the message becomes a renewal reminder; otherwise it
                    // shows the plain expiry date.
                    return new LicenseStatus
                    {
                        Kind = LicenseStatusKind.ValidActive,
                        DeviceId = deviceId,
                        Payload = payload,
                        DaysRemaining = daysToExpiry,
                        Message = daysToExpiry <= 14
                            ? $"ライセンス有効期限まで残り {daysToExpiry} 日です（{payload.ExpiresDate.Value:yyyy/MM/dd} まで）。更新キーをご準備ください。"
                            : $"正規ライセンス認証済み（有効期限：{payload.ExpiresDate.Value:yyyy/MM/dd}）"
                    };
                }

                // Days past expiry. With GraceDays 5, one day overdue leaves 4 grace days, five
                // days overdue leaves 0 but is still GracePeriod, and six days is Expired.
                int overdue = -daysToExpiry;
                if (overdue <= GraceDays)
                {
                    int graceRemain = GraceDays - overdue;
                    return new LicenseStatus
                    {
                        Kind = LicenseStatusKind.GracePeriod,
                        DeviceId = deviceId,
                        Payload = payload,
                        DaysRemaining = 0,
                        GraceDaysRemaining = graceRemain,
                        Message = $"ライセンスの有効期限（{payload.ExpiresDate.Value:yyyy/MM/dd}）を過ぎています。\n猶予期間中（残り {graceRemain} 日）のため営業継続可能ですが、お早めに更新キーを入力してください。"
                    };
                }

                return new LicenseStatus
                {
                    Kind = LicenseStatusKind.Expired,
                    DeviceId = deviceId,
                    Payload = payload,
                    DaysRemaining = 0,
                    GraceDaysRemaining = 0,
                    Message = $"ライセンスの有効期限（{payload.ExpiresDate.Value:yyyy/MM/dd}）および猶予期間が終了しました。\n更新ライセンスキーを入力してください。"
                };
            }

            // ライセンスキー未入力 → 初回起動から14日間の試用
            DateTime firstRun = new DateTime(state.FirstRunUtcTicks, DateTimeKind.Utc).ToLocalTime().Date;
            // The end date includes the first-run day, so a first run on day D gives D+13.
            DateTime trialEnd = firstRun.AddDays(TrialDays - 1); // 初回日を含めて14日間
            int trialUsed = (today - firstRun).Days;
            // Today counts as usable: on the first-run day trialLeft is 14, on D+13 it is 1, and
            // on D+14 it reaches 0 and the trial has ended.
            int trialLeft = TrialDays - trialUsed;

            if (trialLeft > 0)
            {
                return new LicenseStatus
                {
                    Kind = LicenseStatusKind.TrialActive,
                    DeviceId = deviceId,
                    DaysRemaining = trialLeft,
                    TrialEndsDate = trialEnd,
                    Message = $"試用モードで稼働中です（残り {trialLeft} 日 / {trialEnd:yyyy/MM/dd} まで）。\n正規導入時はライセンスキーを入力してください。"
                };
            }

            return new LicenseStatus
            {
                Kind = LicenseStatusKind.TrialExpired,
                DeviceId = deviceId,
                DaysRemaining = 0,
                TrialEndsDate = trialEnd,
                Message = $"14日間の試用期間（{trialEnd:yyyy/MM/dd} まで）が終了しました。\n引き続きご利用いただくには、ライセンスキーを入力してください。"
            };
        }

        // ------------------------------------------------------------
        //  ライセンスキー認証・端末リセット
        // ------------------------------------------------------------
        public static bool ActivateLicense(string rawInput, out LicenseStatus newStatus, out string errorMessage)
        {
            // Type, device and expiry are all checked before anything is stored, so a rejected key
            // leaves the stored state unchanged.
            newStatus = null;
            if (!TryParseAndVerifyToken(rawInput, out var payload, out errorMessage)) return false;

            // RST codes are refused here; they are applied through
            // ResetToPreActivationWithAdminCode.
            if (payload.TokenType != "ACT")
            {
                errorMessage = "これはデモ機初期化コードです。「デモ機を認証前の初期状態に戻す」欄から実行してください。";
                return false;
            }

            string deviceId = GetDeviceId();
            if (!string.Equals(payload.DeviceId, deviceId, StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "端末IDが一致しません。\nこの端末：" + deviceId + "\nキー対象：" + payload.DeviceId;
                return false;
            }

            DateTime nowUtc = GetUtcNow();
            DateTime today = nowUtc.ToLocalTime().Date;
            // A key more than GraceDays past its expiry is refused, the same day Evaluate would
            // report Expired; a key still within grace is accepted and shows GracePeriod.
            if (payload.ExpiresDate != null && (today - payload.ExpiresDate.Value.Date).Days > GraceDays)
            {
                errorMessage = $"このライセンスキーは既に有効期限切れです（期限：{payload.ExpiresDate.Value:yyyy/MM/dd}）。";
                return false;
            }

            // State is loaded from the merged stores so the existing trial start and last-seen
            // time carry over; a missing first run is filled in with now.
            var state = LoadState();
            if (state.FirstRunUtcTicks <= 0) state.FirstRunUtcTicks = nowUtc.Ticks;
            if (nowUtc.Ticks > state.LastSeenUtcTicks) state.LastSeenUtcTicks = nowUtc.Ticks;
            // Only the extracted token is stored, not the surrounding pasted text.
            state.LicenseKey = payload.RawToken;
            SaveState(state);

            // Evaluate runs the rollback check again, so newStatus can still be ClockTampered even
            // though the key was saved.
            newStatus = Evaluate();
            return true;
        }

        /// <summary>ライセンスキーを削除して試用状態へ戻す（データは消さない）</summary>
        public static LicenseStatus DeactivateLicenseKeepTrial()
        {
            // The trial start is kept, so after the key is removed the trial count resumes from
            // the original first run and may already be over.
            var state = LoadState();
            state.LicenseKey = string.Empty;
            SaveState(state);
            return Evaluate();
        }

        /// <summary>
        /// 管理者発行のデモ機初期化コードを適用し、当該端末を試用開始前・
        /// 未認証の初期状態に戻す（状態ファイルとレジストリ値を削除する）。
        /// </summary>
        public static bool ResetToPreActivationWithAdminCode(string rawResetCode, out LicenseStatus newStatus, out string errorMessage)
        {
            newStatus = null;
            // Requires a verified RST token for this device, issued within three days of today,
            // then deletes all stored state, so the Evaluate that follows finds no first run and
            // starts a new trial.
            if (!TryParseAndVerifyToken(rawResetCode, out var payload, out errorMessage)) return false;

            if (payload.TokenType != "RST")
            {
                errorMessage = "デモ機初期化コードではありません（管理者ツールから「デモ初期化コード」を発行してください）。";
                return false;
            }

            string deviceId = GetDeviceId();
            if (!string.Equals(payload.DeviceId, deviceId, StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "初期化コードの端末IDが一致しません。\n"
                             + "この端末：" + deviceId + "\n"
                             + "コード対象：" + payload.DeviceId;
                return false;
            }

            // The window is symmetric: codes dated up to three days ahead are accepted, as are
            // codes up to three days old.
            DateTime today = GetUtcNow().ToLocalTime().Date;
            // 発行日の前後3日以内のみ有効
            if (payload.ResetIssuedDate == null || Math.Abs((today - payload.ResetIssuedDate.Value.Date).Days) > 3)
            {
                errorMessage = $"初期化コードの有効期限（発行日 {payload.ResetIssuedDate:yyyy/MM/dd} の前後3日以内）が切れています。\n管理者ツールで新しい初期化コードを発行してください。";
                return false;
            }

            // Removes the primary and fallback files and the registry value; with every source
            // gone, LoadState returns empty state.
            WipeAllStoredState();
            newStatus = Evaluate();
            return true;
        }

        // ------------------------------------------------------------
        //  永続化（Registry / license.dat）
        // ------------------------------------------------------------
        private static readonly byte[] StateEntropy = Encoding.UTF8.GetBytes("MPN-LIC-STATE-v1-2026");
        /// <summary>
        /// SaveState writes the same Base64 text here under HKCU as it writes to the file. The
        /// entropy above must stay identical for Protect and Unprotect, or saved state can no
        /// longer be unprotected.
        /// </summary>
        private const string RegistryPath = @"Software\ObtaFen.Net";
        private const string RegistryValueName = "LicenseState";

        /// <summary>
        /// Prefers the all-users application data folder and proves write access by creating and
        /// deleting a probe file; if any step throws, it uses the per-user local folder. It runs on
        /// every load, save and wipe, so the probe repeats each time.
        /// </summary>
        private static string GetPrimaryStateFilePath()
        {
            if (!string.IsNullOrEmpty(CustomStateFilePath)) return CustomStateFilePath;
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ObtaFen.Net");
                Directory.CreateDirectory(dir);
                string testFile = Path.Combine(dir, ".write_test");
                File.WriteAllText(testFile, "ok");
                File.Delete(testFile);
                return Path.Combine(dir, "license.dat");
            }
            catch
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObtaFen.Net");
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, "license.dat");
            }
        }

        /// <summary>
        /// Always the per-user local path, which is the same file as the primary path when the
        /// probe failed; when a test path is set it returns null so only that file is used.
        /// </summary>
        private static string GetFallbackStateFilePath()
        {
            if (!string.IsNullOrEmpty(CustomStateFilePath)) return null;
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObtaFen.Net");
            return Path.Combine(dir, "license.dat");
        }

        /// <summary>
        /// In-memory form of the stored state; ticks are UTC, and zero or less means unset.
        /// </summary>
        private sealed class StoredState
        {
            public string LicenseKey;
            public long FirstRunUtcTicks;
            public long LastSeenUtcTicks;
        }

        /// <summary>
        /// Merges the two files and the registry field by field. The first non-blank key in file,
        /// fallback, registry order wins; the earliest positive first-run time wins, so deleting
        /// one copy doesn't restart the trial; the latest last-seen time wins. Unreadable sources
        /// count as absent.
        /// </summary>
        private static StoredState LoadState()
        {
            StoredState fromFile = ReadStateFromFile(GetPrimaryStateFilePath());
            StoredState fromFallback = ReadStateFromFile(GetFallbackStateFilePath());
            StoredState fromRegistry = DisableRegistryStoreForTest ? null : ReadStateFromRegistry();

            var merged = new StoredState();

            foreach (StoredState source in new[] { fromFile, fromFallback, fromRegistry })
            {
                if (source == null) continue;
                if (string.IsNullOrWhiteSpace(merged.LicenseKey) && !string.IsNullOrWhiteSpace(source.LicenseKey))
                    merged.LicenseKey = source.LicenseKey;
                if (source.FirstRunUtcTicks > 0 && (merged.FirstRunUtcTicks <= 0 || source.FirstRunUtcTicks < merged.FirstRunUtcTicks))
                    merged.FirstRunUtcTicks = source.FirstRunUtcTicks;
                if (source.LastSeenUtcTicks > merged.LastSeenUtcTicks)
                    merged.LastSeenUtcTicks = source.LastSeenUtcTicks;
            }

            return merged;
        }

        /// <summary>
        /// Writes one Base64 string to the primary file and to the HKCU value, and each write fails
        /// silently on its own; the fallback file is only read and wiped, never written here.
        /// </summary>
        private static void SaveState(StoredState state)
        {
            // "FirstRunUtcTicks|LastSeenUtcTicks|LicenseKey" を暗号化して保存
            string plain = state.FirstRunUtcTicks + "|" + state.LastSeenUtcTicks + "|" + (state.LicenseKey ?? string.Empty);
            // The key goes last, so any | inside it survives DecodeState's split into at most
            // three parts.
            byte[] bytes = Encoding.UTF8.GetBytes(plain);
            byte[] protectedBytes;
            try
            {
                // LocalMachine scope ties the encrypted bytes to this computer rather than to the
                // current user.
                protectedBytes = ProtectedData.Protect(bytes, StateEntropy, DataProtectionScope.LocalMachine);
            }
            catch
            {
                protectedBytes = bytes; // 保護不可環境ではプレーン（キー自体は端末IDで束縛されている）
            }
            string b64 = Convert.ToBase64String(protectedBytes);

            // 1) ファイルへ保存
            try
            {
                string path = GetPrimaryStateFilePath();
                string writeDir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(writeDir)) Directory.CreateDirectory(writeDir);
                // The content is Base64, so ASCII covers every character.
                File.WriteAllText(path, b64, Encoding.ASCII);
            }
            catch { /* 他方の保存先で続行 */ }

            if (!DisableRegistryStoreForTest)
            {
                // 2) レジストリへ保存
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                        key?.SetValue(RegistryValueName, b64, RegistryValueKind.String);
                }
                catch { /* 片方だけ保存できれば継続 */ }
            }
        }

        /// <summary>
        /// 端末の状態（状態ファイル群・レジストリ値）を削除する。
        /// </summary>
        private static void WipeAllStoredState()
        {
            try
            {
                string path = GetPrimaryStateFilePath();
                if (!string.IsNullOrEmpty(path) && File.Exists(path)) File.Delete(path);
            }
            catch { }
            try
            {
                string fallback = GetFallbackStateFilePath();
                if (!string.IsNullOrEmpty(fallback) && File.Exists(fallback)) File.Delete(fallback);
            }
            catch { }
            if (!DisableRegistryStoreForTest)
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath, true))
                        key?.DeleteValue(RegistryValueName, false);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns null for an empty path, a missing file, or any read or decode error, and
        /// LoadState skips such a source.
        /// </summary>
        private static StoredState ReadStateFromFile(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
                string b64 = File.ReadAllText(path, Encoding.ASCII).Trim();
                return DecodeState(b64);
            }
            catch { return null; }
        }

        private static StoredState ReadStateFromRegistry()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
                {
                    string b64 = key?.GetValue(RegistryValueName)?.ToString();
                    if (string.IsNullOrWhiteSpace(b64)) return null;
                    return DecodeState(b64.Trim());
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Reverses SaveState: Base64 decoding, then Unprotect with the same entropy, using the raw
        /// bytes when Unprotect throws, then a split at the first two | signs. Invalid Base64
        /// throws to the caller, and both readers catch it.
        /// </summary>
        private static StoredState DecodeState(string b64)
        {
            if (string.IsNullOrWhiteSpace(b64)) return null;
            byte[] protectedBytes = Convert.FromBase64String(b64);
            byte[] bytes;
            try
            {
                bytes = ProtectedData.Unprotect(protectedBytes, StateEntropy, DataProtectionScope.LocalMachine);
            }
            catch
            {
                bytes = protectedBytes;
            }
            string plain = Encoding.UTF8.GetString(bytes);
            string[] parts = plain.Split(new[] { '|' }, 3);
            if (parts.Length < 3) return null;
            // Fewer than three parts or non-numeric ticks give null, so a damaged copy is dropped
            // instead of being read as zero.
            if (!long.TryParse(parts[0], out long first)) return null;
            if (!long.TryParse(parts[1], out long last)) return null;
            return new StoredState { FirstRunUtcTicks = first, LastSeenUtcTicks = last, LicenseKey = parts[2] };
        }
    }
}
