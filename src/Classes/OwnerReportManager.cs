/*
 * Gathers a business day's invoice, expense, purchase, attendance and stock figures from the
 * master and monthly SQLite files into a DailyOwnerReport. It saves that report as text and HTML
 * in a per-month owner folder, then pushes the same text over LINE, a Slack webhook and SMTP,
 * depending on which channels are enabled. Settings are read from and written to one per-user
 * registry key, and tokens and passwords are wrapped with DPAPI on the way in and out. The owner
 * folder comes from an explicit path, from an auto token that probes cloud-sync folders, or from a
 * desktop fallback. A lighter mid-shift snapshot reuses the LINE push path. The monthly pack
 * writes a summary workbook, a tax workbook, an optional group workbook, attendance files and
 * journal CSVs into one folder and zips it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using ObtaFen.Net.Forms;
using SQLite = System.Data.SQLite;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// All members are static. The only shared state is SharedHttp and the public test switches,
    /// and every method reads those switches at call time rather than caching them.
    /// </summary>
    public static class OwnerReportManager
    {
        /// <summary>
        /// Marker stored in OWNER_FOLDER_DIR that means "detect a cloud folder".
        /// ResolveOwnerDirectory compares it case-insensitively and treats an empty value the same
        /// way.
        /// </summary>
        public const string AutoCloudToken = "AUTO_CLOUD";
        /// <summary>
        /// Subfolder name appended to whichever cloud root DetectCloudOwnerDir finds. It is never
        /// appended to an explicitly configured folder.
        /// </summary>
        public const string OwnerFolderName = "ObtaFenNet_Owner";
        /// <summary>
        /// When true, LoadSettings returns defaults plus CustomOwnerDirForTest without touching the
        /// registry, and SaveSettings writes nothing.
        /// </summary>
        public static bool DisableRegistryForTest { get; set; } = false;
        /// <summary>
        /// A non-empty value takes precedence over the argument, the registry and detection in
        /// ResolveOwnerDirectory.
        /// </summary>
        public static string CustomOwnerDirForTest { get; set; } = string.Empty;
        /// <summary>テスト用: オフライン/オンラインを強制（null=実状態）</summary>
        public static bool? ForceOnlineStateForTest { get; set; } = null;

        /// <summary>テスト用: LINE API のベースURL（空=既定）</summary>
        public static string LineApiBaseUrlForTest { get; set; } = string.Empty;

        /// <summary>LINE API のベースURL：テスト用 → レジストリ LINE_API_BASE_URL → 既定 https://api.line.me（末尾の / は除く）</summary>
        public static string LineApiBaseUrl()
        {
            string u = LineApiBaseUrlForTest;
            if (string.IsNullOrWhiteSpace(u)) u = Functions.GetRegistry("LINE_API_BASE_URL")?.ToString();
            return (string.IsNullOrWhiteSpace(u) ? "https://api.line.me" : u.Trim()).TrimEnd('/');
        }

        /// <summary>
        /// Opened read-only by LoadSettings and created if missing by SaveSettings, under
        /// HKEY_CURRENT_USER, so each Windows user has separate settings.
        /// </summary>
        private const string RegPath = @"Software\ObtaFen\data";

        /// <summary>
        /// Built once when the type is first used, so the TLS flag in CreateHttpClient is applied
        /// before any LINE or Slack post goes out.
        /// </summary>
        private static readonly HttpClient SharedHttp = CreateHttpClient();

        /// <summary>
        /// Only called to initialise SharedHttp. Both the protocol change and the timeout therefore
        /// apply for the life of the process.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            // ORs TLS 1.2 into the process-wide ServicePointManager flags and keeps the flags
            // already set. Every HTTPS connection in the process is affected, not just this
            // client. Any failure is ignored.
            try { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; } catch { }
            // This 10-second limit covers every LINE and Slack call. SMTP sends use their own
            // 15-second timeout instead.
            return new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        }

        /// <summary>
        /// Every send method calls this guard before doing any work, and SaveAndDispatchDailyReport
        /// also records its result.
        /// </summary>
        public static bool IsOnline()
        {
            // The test override, when set, decides the answer without asking the OS.
            if (ForceOnlineStateForTest.HasValue) return ForceOnlineStateForTest.Value;
            // GetIsNetworkAvailable reports only whether some network interface is up. A connected
            // LAN with no internet still returns true, and any exception is treated as offline.
            try { return NetworkInterface.GetIsNetworkAvailable(); }
            catch { return false; }
        }

        /// <summary>
        /// Looks for a cloud-sync root in a fixed order and returns that root plus OwnerFolderName.
        /// It returns an empty string when nothing is found or when anything throws. The folder
        /// itself is never created here.
        /// </summary>
        public static string DetectCloudOwnerDir()
        {
            try
            {
                // Environment variables are tried first and in this order. A variable only counts
                // if it names a folder that exists, so the first existing one wins.
                string[] envNames = new[] { "OneDrive", "OneDriveConsumer", "OneDriveCommercial" };
                foreach (var ev in envNames)
                {
                    string p = Environment.GetEnvironmentVariable(ev);
                    if (!string.IsNullOrWhiteSpace(p) && Directory.Exists(p))
                        return Path.Combine(p, OwnerFolderName);
                }
                // Fallback roots: a folder named OneDrive in the user profile, then two fixed G:
                // drive folder names, one Japanese and one English.
                string user = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string[] roots = new[]
                {
                    Path.Combine(user, "OneDrive"),
                    @"G:\マイドライブ", @"G:\My Drive"
                };
                foreach (var r in roots)
                {
                    if (Directory.Exists(r))
                        return Path.Combine(r, OwnerFolderName);
                }
            }
            catch { }
            // An empty result tells ResolveOwnerDirectory to fall back to the desktop.
            return string.Empty;
        }

        /// <summary>
        /// Decides the base output folder. The order is: the test override, then the argument, then
        /// the registry value, then the auto token. The result is not checked for existence.
        /// Callers create the month or pack subfolders with Directory.CreateDirectory, which also
        /// creates any missing parents.
        /// </summary>
        public static string ResolveOwnerDirectory(string configuredDir = "")
        {
            if (!string.IsNullOrEmpty(CustomOwnerDirForTest))
                return CustomOwnerDirForTest;
            // Only an empty or whitespace argument falls through to the registry. The
            // null-coalesce covers a settings object whose folder value is null.
            string raw = !string.IsNullOrWhiteSpace(configuredDir)
                ? configuredDir.Trim()
                : (LoadSettings().OwnerFolderDir ?? AutoCloudToken).Trim();
            // For example, "auto_cloud" in any letter case, or an empty registry value, both
            // trigger detection.
            if (string.IsNullOrEmpty(raw) || raw.Equals(AutoCloudToken, StringComparison.OrdinalIgnoreCase))
            {
                string auto = DetectCloudOwnerDir();
                if (!string.IsNullOrEmpty(auto)) return auto;
                // Desktop fallback used when no cloud root exists. Output then lands in a
                // Japanese-named folder on the current user's desktop.
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    "オーナー連携資料");
            }
            // An explicit path is returned trimmed but otherwise unchanged. It may be relative and
            // may not exist yet.
            return raw;
        }

        /// <summary>
        /// Starts from the defaults in OwnerReportSettings and overwrites a field only when its
        /// registry value is present. If a read throws, the catch returns the object as filled so
        /// far: fields read before the failure keep their registry values, and later ones keep
        /// defaults.
        /// </summary>
        public static OwnerReportSettings LoadSettings()
        {
            OwnerReportSettings st = new OwnerReportSettings();
            // Under test suppression the registry is never opened, so only the folder can differ
            // from the defaults.
            if (DisableRegistryForTest)
            {
                if (!string.IsNullOrEmpty(CustomOwnerDirForTest))
                    st.OwnerFolderDir = CustomOwnerDirForTest;
                return st;
            }
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath, false))
                {
                    // A missing key means nothing was ever saved, so all the defaults stand.
                    if (rk == null) return st;
                    object v;
                    // Flags are stored as DWords, and any nonzero value means true. A non-numeric
                    // value makes Convert.ToInt32 throw, which skips every value read after it.
                    if ((v = rk.GetValue("OWNER_AUTO_ON_CLOSE")) != null)
                        st.AutoSendOnClose = Convert.ToInt32(v) != 0;
                    string dir = rk.GetValue("OWNER_FOLDER_DIR")?.ToString();
                    if (!string.IsNullOrWhiteSpace(dir)) st.OwnerFolderDir = dir;

                    if ((v = rk.GetValue("OWNER_LINE_ENABLED")) != null)
                        st.LineOwnerNotifyEnabled = Convert.ToInt32(v) != 0;
                    if ((v = rk.GetValue("OWNER_LINE_BROADCAST_ENABLED")) != null)
                        st.LineBroadcastEnabled = Convert.ToInt32(v) != 0;
                    {
                        object av = rk.GetValue("OWNER_LINE_LIVE_INTERVAL_MIN");
                        // Parsing through Convert.ToString accepts the interval whether it was
                        // stored as a number or as text. Unparseable text leaves the default in
                        // place.
                        if (av != null && int.TryParse(Convert.ToString(av), out int m))
                            st.LineLiveReportIntervalMinutes = m;
                    }
                    // Values without the DPAPI prefix come back unchanged, and values that fail to
                    // decrypt come back empty. A secret saved by another Windows user therefore
                    // loads as empty.
                    st.LineChannelAccessToken = UnprotectSecret(rk.GetValue("OWNER_LINE_TOKEN_ENC")?.ToString());
                    st.LineOwnerTargetId = rk.GetValue("OWNER_LINE_TARGET_ID")?.ToString() ?? string.Empty;

                    if ((v = rk.GetValue("OWNER_SLACK_ENABLED")) != null)
                        st.SlackNotifyEnabled = Convert.ToInt32(v) != 0;
                    st.SlackWebhookUrl = UnprotectSecret(rk.GetValue("OWNER_SLACK_WEBHOOK_ENC")?.ToString());

                    if ((v = rk.GetValue("OWNER_SMTP_ENABLED")) != null)
                        st.SmtpNotifyEnabled = Convert.ToInt32(v) != 0;
                    string smtpHost = rk.GetValue("OWNER_SMTP_HOST")?.ToString();
                    if (!string.IsNullOrWhiteSpace(smtpHost)) st.SmtpHost = smtpHost;
                    object portObj = rk.GetValue("OWNER_SMTP_PORT");
                    // A port is taken only when it parses to a positive number. Zero, negative or
                    // text values keep the default.
                    if (portObj != null && int.TryParse(portObj.ToString(), out int port) && port > 0) st.SmtpPort = port;
                    if ((v = rk.GetValue("OWNER_SMTP_SSL")) != null)
                        st.SmtpEnableSsl = Convert.ToInt32(v) != 0;
                    st.SmtpUser = rk.GetValue("OWNER_SMTP_USER")?.ToString() ?? string.Empty;
                    st.SmtpPassword = UnprotectSecret(rk.GetValue("OWNER_SMTP_PASS_ENC")?.ToString());
                    st.SmtpFrom = rk.GetValue("OWNER_SMTP_FROM")?.ToString() ?? string.Empty;
                    st.SmtpTo = rk.GetValue("OWNER_SMTP_TO")?.ToString() ?? string.Empty;
                }
            }
            catch { }
            return st;
        }

        /// <summary>
        /// Writes every key on each call, so it always replaces the whole saved configuration.
        /// Registry errors are swallowed, and the caller gets no signal that nothing was stored.
        /// </summary>
        public static void SaveSettings(OwnerReportSettings s)
        {
            if (s == null) return;
            if (DisableRegistryForTest) return;
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegPath))
                {
                    if (rk == null) return;
                    rk.SetValue("OWNER_AUTO_ON_CLOSE", s.AutoSendOnClose ? 1 : 0, RegistryValueKind.DWord);
                    // A null folder is saved as the auto token, so the next ResolveOwnerDirectory
                    // call runs cloud detection.
                    rk.SetValue("OWNER_FOLDER_DIR", s.OwnerFolderDir ?? AutoCloudToken, RegistryValueKind.String);
                    rk.SetValue("OWNER_LINE_ENABLED", s.LineOwnerNotifyEnabled ? 1 : 0, RegistryValueKind.DWord);
                    rk.SetValue("OWNER_LINE_BROADCAST_ENABLED", s.LineBroadcastEnabled ? 1 : 0, RegistryValueKind.DWord);
                    // Negative intervals are clamped to 0 before saving, because a DWord cannot
                    // hold the intended meaning of a negative value here.
                    rk.SetValue("OWNER_LINE_LIVE_INTERVAL_MIN", Math.Max(0, s.LineLiveReportIntervalMinutes), RegistryValueKind.DWord);
                    // ProtectSecret returns an empty string for an empty input and also when
                    // encryption fails. In either case an empty value is written for that secret.
                    rk.SetValue("OWNER_LINE_TOKEN_ENC", ProtectSecret(s.LineChannelAccessToken), RegistryValueKind.String);
                    rk.SetValue("OWNER_LINE_TARGET_ID", (s.LineOwnerTargetId ?? string.Empty).Trim(), RegistryValueKind.String);
                    rk.SetValue("OWNER_SLACK_ENABLED", s.SlackNotifyEnabled ? 1 : 0, RegistryValueKind.DWord);
                    rk.SetValue("OWNER_SLACK_WEBHOOK_ENC", ProtectSecret(s.SlackWebhookUrl), RegistryValueKind.String);
                    rk.SetValue("OWNER_SMTP_ENABLED", s.SmtpNotifyEnabled ? 1 : 0, RegistryValueKind.DWord);
                    rk.SetValue("OWNER_SMTP_HOST", (s.SmtpHost ?? string.Empty).Trim(), RegistryValueKind.String);
                    // A non-positive port is saved as 587, the same default SendSmtpEmail uses
                    // when sending.
                    rk.SetValue("OWNER_SMTP_PORT", s.SmtpPort > 0 ? s.SmtpPort : 587, RegistryValueKind.DWord);
                    rk.SetValue("OWNER_SMTP_SSL", s.SmtpEnableSsl ? 1 : 0, RegistryValueKind.DWord);
                    rk.SetValue("OWNER_SMTP_USER", (s.SmtpUser ?? string.Empty).Trim(), RegistryValueKind.String);
                    rk.SetValue("OWNER_SMTP_PASS_ENC", ProtectSecret(s.SmtpPassword), RegistryValueKind.String);
                    rk.SetValue("OWNER_SMTP_FROM", (s.SmtpFrom ?? string.Empty).Trim(), RegistryValueKind.String);
                    rk.SetValue("OWNER_SMTP_TO", (s.SmtpTo ?? string.Empty).Trim(), RegistryValueKind.String);
                }
            }
            catch { }
        }

        /// <summary>
        /// Encrypts with DPAPI in CurrentUser scope, so only the same Windows user on the same
        /// machine can decrypt. The output is the text "DPAPI:" followed by the Base64 ciphertext.
        /// Null or empty input returns an empty string, and so does any failure.
        /// </summary>
        public static string ProtectSecret(string plain)
        {
            if (string.IsNullOrEmpty(plain)) return string.Empty;
            try
            {
                byte[] utf8 = Encoding.UTF8.GetBytes(plain);
                // No extra entropy is passed. Decryption therefore depends only on the user's
                // DPAPI keys.
                byte[] enc = ProtectedData.Protect(utf8, null, DataProtectionScope.CurrentUser);
                return "DPAPI:" + Convert.ToBase64String(enc);
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Reverses ProtectSecret. Input that lacks the prefix is treated as plain text and
        /// returned as is. Null or empty input, corrupt Base64, or ciphertext from another user all
        /// yield an empty string.
        /// </summary>
        public static string UnprotectSecret(string encStr)
        {
            if (string.IsNullOrEmpty(encStr)) return string.Empty;
            // The ordinal comparison makes the prefix case-sensitive, so "dpapi:..." is returned
            // unchanged as plain text.
            if (!encStr.StartsWith("DPAPI:", StringComparison.Ordinal)) return encStr;
            try
            {
                // Substring(6) drops exactly the six characters of "DPAPI:" before the Base64 is
                // decoded.
                byte[] dec = ProtectedData.Unprotect(Convert.FromBase64String(encStr.Substring(6)), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(dec);
            }
            catch { return string.Empty; }
        }

        // =====================================================================
        // 日報
        // =====================================================================

        public static DailyOwnerReport BuildDailyOwnerReport(string masterDbName, string txDbName, string businessDate, string managerMemo = "")
        {
            // An empty argument falls back to the master database named in CommonProperties.
            string master = string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName;
            // Only digits are kept, and the first eight are used. For example, text shaped like
            // yyyy/MM/dd HH:mm gives twelve digits, of which the leading yyyyMMdd remains. Fewer
            // than eight digits means today's date is used.
            string bDate = ExtractDigits(businessDate);
            if (bDate.Length < 8) bDate = DateTime.Today.ToString("yyyyMMdd");
            else bDate = bDate.Substring(0, 8);
            // An explicit transaction database is reduced to its file name. Otherwise the yyyyMM
            // part of the business date names the monthly file, and ".db" is added when missing.
            string ym = string.IsNullOrEmpty(txDbName)
                ? bDate.Substring(0, 6)
                : Path.GetFileName(txDbName);
            if (!ym.EndsWith(".db", StringComparison.OrdinalIgnoreCase)) ym += ".db";
            string bDateSlash = bDate.Substring(0, 4) + "/" + bDate.Substring(4, 2) + "/" + bDate.Substring(6, 2);

            // The header fields are set before any query runs. The report still carries the shop
            // and date when the monthly file is missing or every query fails.
            var r = new DailyOwnerReport
            {
                ShopId = GroupSyncManager.GetCurrentShopId(master),
                ShopName = GroupSyncManager.GetCurrentShopName(master),
                BusinessDate = bDate,
                GeneratedAt = DateTime.Now.ToString("yyyy/MM/dd HH:mm"),
                ManagerMemo = managerMemo ?? string.Empty
            };

            // When the monthly file is absent, all sales, expense and staff figures stay at zero.
            // Only the stock counts below are still filled.
            if (File.Exists(Functions.GetDatabaseFilePath(ym)))
            {
                // Migrations run before the queries so that the columns they read exist. A
                // migration failure is ignored, and any query that then fails is caught by its own
                // try.
                try
                {
                    ItemMasterMigration.EnsureStaffBackColumns(master);
                    ItemMasterMigration.EnsureTransactionDbMigrated(ym);
                }
                catch { }

                // Each section has its own try. One failing query leaves only its own fields at
                // their defaults and does not stop the rest of the report.
                try
                {
                    // Counts invoices that are settled or put on a tab, on the day whose yyyyMMdd
                    // begins the invoice ID. The three amount columns split TOT. For example,
                    // invoices of 10,000 (cash), 5,000 (card) and 3,000 (tab) give TOT 18,000,
                    // CASH 10,000, CARD 5,000 and UNC 3,000. A tab invoice counts as uncollected
                    // even when the card flag is set.
                    DataTable inv = DataAccess.Select(
                        @"SELECT COUNT(*) AS CNT,
						         IFNULL(SUM(PEOPLE_COUNT), 0) AS PPL,
						         IFNULL(SUM(TOTAL_AMOUNT), 0) AS TOT,
						         IFNULL(SUM(DISCOUNT), 0) AS DISC,
						         IFNULL(SUM(CASE WHEN IFNULL(UNCOLLECTED, 0) = 1 THEN TOTAL_AMOUNT ELSE 0 END), 0) AS UNC_AMT,
						         IFNULL(SUM(CASE WHEN IFNULL(UNCOLLECTED, 0) = 0 AND IFNULL(USE_CARD_PAYMENT, 0) = 1 THEN TOTAL_AMOUNT ELSE 0 END), 0) AS CARD_AMT,
						         IFNULL(SUM(CASE WHEN IFNULL(UNCOLLECTED, 0) = 0 AND IFNULL(USE_CARD_PAYMENT, 0) = 0 THEN TOTAL_AMOUNT ELSE 0 END), 0) AS CASH_AMT
						  FROM T_INVOICE
						  WHERE DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) AND SUBSTR(INVOICE_ID, 1, 8) = @BDAY",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@BDAY", bDate) },
                        ym);
                    if (inv.Rows.Count > 0)
                    {
                        DataRow rw = inv.Rows[0];
                        r.GroupCount = Convert.ToInt32(rw["CNT"]);
                        r.PeopleCount = Convert.ToInt32(rw["PPL"]);
                        r.TotalSalesTaxIncl = Convert.ToInt64(rw["TOT"]);
                        // The 10% tax is derived from the day's tax-inclusive total through
                        // CalcIncludedTax10, not summed per invoice.
                        r.Tax10 = TaxReportExporter.CalcIncludedTax10(r.TotalSalesTaxIncl);
                        r.DiscountTotal = Convert.ToInt64(rw["DISC"]);
                        r.UncollectedSales = Convert.ToInt64(rw["UNC_AMT"]);
                        r.CardSales = Convert.ToInt64(rw["CARD_AMT"]);
                        r.CashSales = Convert.ToInt64(rw["CASH_AMT"]);
                    }
                }
                catch { }

                // Deleted invoices for the day are counted whatever their settlement flags, so
                // they include ones that were never settled.
                try
                {
                    DataTable inv = DataAccess.Select(
                        @"SELECT COUNT(*) AS CNT, IFNULL(SUM(TOTAL_AMOUNT), 0) AS TOT
						  FROM T_INVOICE WHERE DELETE_FLG = 1 AND SUBSTR(INVOICE_ID, 1, 8) = @BDAY",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@BDAY", bDate) },
                        ym);
                    if (inv.Rows.Count > 0)
                    {
                        r.DeletedInvoiceCount = Convert.ToInt32(inv.Rows[0]["CNT"]);
                        r.DeletedInvoiceAmount = Convert.ToInt64(inv.Rows[0]["TOT"]);
                    }
                }
                catch { }

                try
                {
                    // One line per tab invoice, largest first. A null customer name is replaced by
                    // the placeholder text inside the query.
                    string sqInv = @"SELECT IFNULL(CUSTOMER_NAME, '顧客未指定') AS CNAME, TOTAL_AMOUNT FROM T_INVOICE WHERE DELETE_FLG = 0 AND IFNULL(UNCOLLECTED, 0) = 1 AND SUBSTR(INVOICE_ID, 1, 8) = @BDAY ORDER BY TOTAL_AMOUNT DESC";
                    var qp = new List<SQLite.SQLiteParameter>(); qp.Add(DataAccess.CreateParameter("@BDAY", bDate));
                    DataTable invTab = DataAccess.Select(sqInv, qp, ym);
                    // Each line reads like "name 様 ¥12,345". The N0 format uses the current
                    // culture's group separator.
                    foreach (DataRow inv in invTab.Rows)
                    {
                        r.UncollectedDetails.Add(string.Format("{0} 様 ¥{1:N0}",
                            inv["CNAME"], Convert.ToInt64(inv["TOTAL_AMOUNT"])));
                    }
                }
                catch { }

                try
                {
                    // The day's expenses from T_EXPENSE in the master DB (dates yyyy/MM/dd, as
                    // ExpenseManager writes them), made first as the expense screen does. A null
                    // payment method is counted as cash, so CASH_TOT includes rows with no method
                    // recorded.
                    ExpenseManager.EnsureExpenseSchema(master);
                    DataTable ex = DataAccess.Select(
                        @"SELECT IFNULL(SUM(AMOUNT), 0) AS TOT,
						         IFNULL(SUM(CASE WHEN IFNULL(PAYMENT_METHOD, '現金') = '現金' THEN AMOUNT ELSE 0 END), 0) AS CASH_TOT
						  FROM T_EXPENSE WHERE DELETE_FLG = 0 AND EXPENSE_DATE = @BDAY",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@BDAY", bDateSlash) },
                        master);
                    if (ex.Rows.Count > 0)
                    {
                        r.ExpenseTotalToday = Convert.ToInt64(ex.Rows[0]["TOT"]);
                        r.CashExpenseToday = Convert.ToInt64(ex.Rows[0]["CASH_TOT"]);
                    }
                }
                catch { }

                try
                {
                    // SelectOne returns text. If it does not parse as a whole number,
                    // PurchaseTotalToday stays 0. Purchases are T_PURCHASE_LOG in the master DB
                    // (InventoryManager.RecordPurchase writes yyyy/MM/dd).
                    string purTot = DataAccess.SelectOne(
                        "SELECT IFNULL(SUM(TOTAL_COST), 0) FROM T_PURCHASE_LOG WHERE PURCHASE_DATE = @BDAY",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@BDAY", bDateSlash) },
                        master);
                    // TryParse keeps a bad value from throwing, so this section cannot affect the
                    // others.
                    if (long.TryParse(purTot, out long pv)) r.PurchaseTotalToday = pv;
                }
                catch { }

                // Back pay, working staff and helper details share one try. A failure in
                // CastBackCalculator.Calculate therefore also leaves the staff counts at zero.
                try
                {
                    var back = CastBackCalculator.Calculate(master, ym, bDate);
                    // Each TotalBack is widened to long before summing, so a large day cannot
                    // overflow int.
                    r.CastBackTotal = back.Summaries.Sum(x => (long)x.TotalBack);

                    // A staff member counts as working when either enter-time column is non-empty
                    // for that date. Staff of every type are included.
                    DataTable staffTab = DataAccess.Select(
                        "SELECT DISTINCT STAFF_ID FROM T_ATTENDANCE_RECORD WHERE DATE = @BDAY AND (IFNULL(ENTER_TIME, '') <> '' OR IFNULL(ENTER_DATETIME, '') <> '')",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@BDAY", bDate) },
                        ym);
                    // The set removes duplicate IDs, for example several attendance rows for one
                    // person, so each person is counted once.
                    var workingSet = new HashSet<int>();
                    foreach (DataRow dr in staffTab.Rows) workingSet.Add(Convert.ToInt32(dr["STAFF_ID"]));
                    r.WorkingStaffCount = workingSet.Count;

                    DataTable masterStaff = DataAccess.Select(
                        "SELECT ID, NAME, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME FROM M_STAFF WHERE IFNULL(STAFF_TYPE, 0) = 1",
                        master);
                    // ToDictionary throws if two summaries share a StaffId. The catch then skips
                    // the helper section entirely.
                    var backMap = back.Summaries.ToDictionary(x => x.StaffId, x => x);
                    foreach (DataRow dr in masterStaff.Rows)
                    {
                        int sid = Convert.ToInt32(dr["ID"]);
                        bool working = workingSet.Contains(sid);
                        backMap.TryGetValue(sid, out var bs);
                        int myBack = bs?.TotalBack ?? 0;
                        // Only STAFF_TYPE 1 staff reach this point. Such a person counts as a
                        // helper when they clocked in today or earned any back, so someone who
                        // earned back without clocking in is still listed.
                        if (working || myBack > 0)
                        {
                            r.HelperStaffCount++;
                            // A blank home shop is shown with a generic affiliated-shop label
                            // instead of an empty name.
                            string origin = string.IsNullOrWhiteSpace(dr["HOME_SHOP_NAME"]?.ToString())
                                ? "系列店" : dr["HOME_SHOP_NAME"].ToString();
                            r.HelperDetails.Add(string.Format("{0}（元:{1} / バック¥{2:N0}）",
                                dr["NAME"], origin, myBack));
                        }
                    }
                }
                catch { }
            }

            // Stock alerts do not depend on the monthly file, so they are filled even when that
            // file is missing.
            try
            {
                var low = InventoryManager.GetLowStockAlertSummary(string.Empty);
                r.LowStockCount = low.LowStockCount;
                r.OutOfStockCount = low.OutOfStockCount;
            }
            catch { }
            return r;
        }

        /// <summary>
        /// Saves first, then sends. A folder failure becomes a warning and sending still goes
        /// ahead. Failures are reported through Warnings and SentChannels rather than thrown. The
        /// report must not be null, because the send path reads it outside any try.
        /// </summary>
        public static DailySendSummaryResult SaveAndDispatchDailyReport(DailyOwnerReport report, OwnerReportSettings settings = null)
        {
            var st = settings ?? LoadSettings();
            var result = new DailySendSummaryResult();
            // Online state is captured once here for the result. Each sender still checks IsOnline
            // again before sending.
            result.IsOnline = IsOnline();

            try
            {
                string baseDir = ResolveOwnerDirectory(st.OwnerFolderDir);
                // A yyyyMMdd business date becomes a "yyyy年MM月" folder name. A date shorter than
                // six characters uses the current month instead.
                string yearMonth = report.BusinessDate.Length >= 6
                    ? report.BusinessDate.Substring(0, 4) + "年" + report.BusinessDate.Substring(4, 2) + "月"
                    : DateTime.Today.ToString("yyyy年MM月");
                string monthDir = Path.Combine(baseDir, yearMonth);
                Directory.CreateDirectory(monthDir);
                // MakeSafeFile replaces invalid file-name characters and spaces with underscores.
                // A report for the same date and shop therefore always maps to the same two file
                // names.
                string safeShop = MakeSafeFile(report.ShopName);
                string dailyTxt = Path.Combine(monthDir, "日報_" + report.BusinessDate + "_" + safeShop + ".txt");
                string dailyHtml = Path.Combine(monthDir, "日報_" + report.BusinessDate + "_" + safeShop + ".html");
                // UTF8Encoding(false) writes without a byte-order mark. WriteAllText overwrites an
                // earlier report for the same day.
                File.WriteAllText(dailyTxt, report.FormatReportText(), new UTF8Encoding(false));
                File.WriteAllText(dailyHtml, report.FormatReportHtml(), new UTF8Encoding(false));
                result.SavedToFolder = true;
                result.SavedTextPath = dailyTxt;
                result.SavedHtmlPath = dailyHtml;
            }
            catch (Exception ex)
            {
                result.Warnings.Add("フォルダ保存失敗: " + ex.Message);
            }

            // With no channel enabled the method returns after saving, and no offline warning is
            // added.
            bool anyCh = st.LineOwnerNotifyEnabled || st.SlackNotifyEnabled || st.SmtpNotifyEnabled;
            if (!anyCh) return result;
            // When offline, one combined warning replaces the three per-channel failures the
            // senders would otherwise report.
            if (!result.IsOnline)
            {
                result.Warnings.Add("オフラインのためLINE・Slack・メール送信をスキップしました（フォルダ保存のみ完了）。");
                return result;
            }

            // The same plain-text body goes to every channel. The HTML version is only written to
            // disk.
            string msg = report.FormatReportText();
            if (st.LineOwnerNotifyEnabled)
            {
                // The channels are independent. A LINE failure adds a warning and Slack and mail
                // are still tried.
                if (SendLineOwnerPush(st, msg, out string lineErr)) result.SentChannels.Add("LINE");
                else result.Warnings.Add("LINE送信失敗: " + lineErr);
            }
            if (st.SlackNotifyEnabled)
            {
                if (SendSlackWebhook(st.SlackWebhookUrl, msg, out string slackErr)) result.SentChannels.Add("Slack");
                else result.Warnings.Add("Slack送信失敗: " + slackErr);
            }
            if (st.SmtpNotifyEnabled)
            {
                // The subject contains the shop name and the raw yyyyMMdd business date. The
                // report is sent as the mail body with no attachment.
                string subj = "【営業日報】" + report.ShopName + "（" + report.BusinessDate + "）";
                if (SendSmtpEmail(st, subj, msg, null, out string mailErr)) result.SentChannels.Add("メール");
                else result.Warnings.Add("メール送信失敗: " + mailErr);
            }
            return result;
        }

        /// <summary>
        /// Returns null both when auto-send is off and when anything throws, so callers cannot tell
        /// the two apart. The settings are loaded once and passed on, so sending uses the same
        /// snapshot that enabled it.
        /// </summary>
        public static DailySendSummaryResult RunAutoDailyReportOnClose(
            string masterDb, string txDb, string businessDate, string managerMemo)
        {
            try
            {
                var st = LoadSettings();
                // A null return here is the normal "feature off" outcome, not an error.
                if (!st.AutoSendOnClose) return null;
                var report = BuildDailyOwnerReport(masterDb, txDb, businessDate, managerMemo);
                return SaveAndDispatchDailyReport(report, st);
            }
            catch { return null; }
        }

        /// <summary>
        /// Builds a current-state snapshot: invoices still open, totals already settled for the
        /// business day, and staff clocked in but not yet out. Defaults come from CommonProperties
        /// when no arguments are given.
        /// </summary>
        public static LiveMidShiftSnapshot BuildLiveMidShiftSnapshot(
            string masterDbName = "",
            string txDbName = "",
            string businessDate = "")
        {
            // If both the argument and CommonProperties are empty, a fixed master file name is
            // used.
            string master = string.IsNullOrEmpty(masterDbName)
                ? (string.IsNullOrEmpty(CommonProperties.MasterDatabase) ? "ShopMaster.db" : CommonProperties.MasterDatabase)
                : masterDbName;
            string bDate = ExtractDigits(!string.IsNullOrEmpty(businessDate)
                ? businessDate
                : CommonProperties.CurrentDate);
            if (bDate.Length < 8) bDate = DateTime.Today.ToString("yyyyMMdd");
            else bDate = bDate.Substring(0, 8);

            // The monthly file is taken from the explicit name, then from
            // CommonProperties.CurrentDatabase, then from the business date's yyyyMM.
            string ym = !string.IsNullOrEmpty(txDbName)
                ? Path.GetFileName(txDbName)
                : (!string.IsNullOrEmpty(CommonProperties.CurrentDatabase)
                    ? CommonProperties.CurrentDatabase
                    : bDate.Substring(0, 6) + ".db");
            if (!ym.EndsWith(".db", StringComparison.OrdinalIgnoreCase)) ym += ".db";

            var live = new LiveMidShiftSnapshot
            {
                ShopName = GroupSyncManager.GetCurrentShopName(master),
                BusinessDate = bDate,
                SnapshotTime = DateTime.Now.ToString("HH:mm")
            };

            if (File.Exists(Functions.GetDatabaseFilePath(ym)))
            {
                try
                {
                    // Open seats have no date filter. Every invoice in the monthly file that is
                    // neither settled nor on a tab is counted, including open invoices from
                    // earlier days.
                    DataTable inv = DataAccess.Select(
                        @"SELECT COUNT(*) AS CNT, IFNULL(SUM(PEOPLE_COUNT), 0) AS PPL, IFNULL(SUM(TOTAL_AMOUNT), 0) AS TOT FROM T_INVOICE WHERE DELETE_FLG = 0 AND ACCOUNTED = 0 AND UNCOLLECTED = 0", ym);
                    if (inv.Rows.Count > 0)
                    {
                        live.OpenSeatCount = Convert.ToInt32(inv.Rows[0]["CNT"]);
                        live.OpenGuestCount = Convert.ToInt32(inv.Rows[0]["PPL"]);
                        live.OpenSeatEstimatedSubtotal = Convert.ToInt64(inv.Rows[0]["TOT"]);
                    }

                    // Uses the same settled-or-tab filter as the daily report, so a snapshot taken
                    // after closing should agree with that report's totals.
                    DataTable acc = DataAccess.Select(
                        @"SELECT COUNT(*) AS CNT, IFNULL(SUM(PEOPLE_COUNT), 0) AS PPL, IFNULL(SUM(TOTAL_AMOUNT), 0) AS TOT, IFNULL(SUM(CASE WHEN IFNULL(UNCOLLECTED, 0) = 1 THEN TOTAL_AMOUNT ELSE 0 END), 0) AS UNC FROM T_INVOICE WHERE DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) AND SUBSTR(INVOICE_ID, 1, 8) = @BDAY",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@BDAY", bDate) }, ym);
                    if (acc.Rows.Count > 0)
                    {
                        live.ConfirmedGroupCount = Convert.ToInt32(acc.Rows[0]["CNT"]);
                        live.ConfirmedGuestCount = Convert.ToInt32(acc.Rows[0]["PPL"]);
                        live.ConfirmedSalesTaxIncl = Convert.ToInt64(acc.Rows[0]["TOT"]);
                        live.UncollectedTodayAmount = Convert.ToInt64(acc.Rows[0]["UNC"]);
                    }
                }
                catch { }
            }

            // Attendance is read separately. Its failure leaves the seat and sales figures already
            // gathered intact.
            try
            {
                string sysToday = DateTime.Now.ToString("yyyyMMdd");
                // Without an explicit transaction file, this reads the file for the business
                // date's month, so records filed under the business date are found.
                string txYm = !string.IsNullOrEmpty(txDbName) ? ym : bDate.Substring(0, 6) + ".db";
                if (File.Exists(Functions.GetDatabaseFilePath(txYm)))
                {
                    // Matching either the calendar date or the business date picks up staff whose
                    // record is filed under either one. An open record has an enter time and an
                    // empty exit time.
                    DataTable clk = DataAccess.Select(
                        @"SELECT DISTINCT STAFF_ID, IFNULL(STAFF_NAME, '') AS SNAME FROM T_ATTENDANCE_RECORD
						  WHERE (DATE = @SYS OR DATE = @BIZ) AND IFNULL(ENTER_TIME, '') <> '' AND IFNULL(EXIT_TIME, '') = ''
						  ORDER BY STAFF_ID",
                        new List<SQLite.SQLiteParameter> {
                            DataAccess.CreateParameter("@SYS", sysToday),
                            DataAccess.CreateParameter("@BIZ", bDate)
                        }, txYm);
                    foreach (DataRow dr in clk.Rows)
                    {
                        string nm = dr["SNAME"]?.ToString() ?? "";
                        if (!string.IsNullOrWhiteSpace(nm)) live.ClockedInStaffNames.Add(nm);
                    }
                    // The count includes rows with blank names, so it can be larger than the
                    // number of names listed.
                    live.ClockedInStaffCount = clk.Rows.Count;
                }
            }
            catch { }

            return live;
        }

        public static bool SendLiveStatusToOwnerLine(
            bool isAuto,
            out string error,
            out LiveMidShiftSnapshot snapshot,
            OwnerReportSettings settings = null,
            string masterDbName = "",
            string txDbName = "",
            string businessDate = "")
        {
            // The snapshot is built and returned through the out parameter even when the push
            // later fails, so callers can still show it.
            snapshot = BuildLiveMidShiftSnapshot(masterDbName, txDbName, businessDate);
            var st = settings ?? LoadSettings();
            string msg = snapshot.FormatLineMessage(isAuto);
            return SendLineOwnerPush(st, msg, out error);
        }

        /// <summary>
        /// Checks run in this order: online, token, target ID. The first failure sets error and
        /// returns false without a network call. The text is trimmed and cut to length before a
        /// push message is built by hand and posted with the bearer token.
        /// </summary>
        public static bool SendLineOwnerPush(OwnerReportSettings cfg, string text, out string error)
        {
            error = string.Empty;
            if (!IsOnline()) { error = "オフラインのためLINE送信できません。"; return false; }
            if (cfg == null || string.IsNullOrWhiteSpace(cfg.LineChannelAccessToken))
            { error = "LINEチャネルアクセストークンが未設定です。"; return false; }
            if (string.IsNullOrWhiteSpace(cfg.LineOwnerTargetId))
            { error = "送信先のLINE User ID / グループID が未設定です。"; return false; }

            // TrimForLine removes leading and trailing whitespace and caps the length.
            string msg = TrimForLine(text);
            // LineApiBaseUrl（テスト用 → レジストリ → 既定）は末尾の / を除くので、パスの連結で重ならない。
            string baseUrl = LineApiBaseUrl();
            string url = baseUrl + "/v2/bot/message/push";
            // JsonQuote escapes both the target ID and the text, so quotes or newlines in the
            // report cannot break the JSON body.
            string payload = "{\"to\":" + JsonQuote(cfg.LineOwnerTargetId.Trim()) +
                ",\"messages\":[{\"type\":\"text\",\"text\":" + JsonQuote(msg) + "}]}";
            return PostJsonBearer(url, cfg.LineChannelAccessToken.Trim(), payload, out error);
        }

        /// <summary>
        /// Sends to the broadcast endpoint, so no target ID is used. Besides the token, it needs
        /// the separate LineBroadcastEnabled flag and a non-blank message.
        /// </summary>
        public static bool SendLineBroadcastText(OwnerReportSettings cfg, string text, out string error)
        {
            error = string.Empty;
            if (!IsOnline()) { error = "オフライン環境のため公式LINE一斉配信はできません。インターネット接続時に実行してください。"; return false; }
            // Checks the null settings and the disabled flag together, so both produce the same
            // message.
            if (cfg == null || !cfg.LineBroadcastEnabled)
            { error = "「公式LINE テキスト一斉配信を許可する」がOFFになっています。連携設定タブでONにしてください。"; return false; }
            if (string.IsNullOrWhiteSpace(cfg.LineChannelAccessToken))
            { error = "LINEチャネルアクセストークンが未設定です。"; return false; }
            if (string.IsNullOrWhiteSpace(text)) { error = "配信メッセージが入力されていません。"; return false; }

            string msg = TrimForLine(text);
            string baseUrl = LineApiBaseUrl();
            // Only the endpoint path and the missing "to" field differ from SendLineOwnerPush.
            string url = baseUrl + "/v2/bot/message/broadcast";
            string payload = "{\"messages\":[{\"type\":\"text\",\"text\":" + JsonQuote(msg) + "}]}";
            return PostJsonBearer(url, cfg.LineChannelAccessToken.Trim(), payload, out error);
        }

        /// <summary>
        /// Posts a single-field JSON text payload and blocks until the response arrives, or until
        /// SharedHttp's 10-second timeout. Failure returns false with an HTTP status and body, or
        /// with the exception message.
        /// </summary>
        public static bool SendSlackWebhook(string webhookUrl, string text, out string error)
        {
            error = string.Empty;
            if (!IsOnline()) { error = "オフラインのためSlack送信できません。"; return false; }
            if (string.IsNullOrWhiteSpace(webhookUrl)) { error = "Slack Webhook URL が未設定です。"; return false; }
            try
            {
                // A null text is sent as an empty string instead of failing.
                string payload = "{\"text\":" + JsonQuote(text ?? string.Empty) + "}";
                using (var content = new StringContent(payload, Encoding.UTF8, "application/json"))
                {
                    // GetAwaiter().GetResult() blocks the calling thread. Calling from the UI
                    // thread freezes it for the length of the request.
                    HttpResponseMessage resp = SharedHttp.PostAsync(webhookUrl.Trim(), content).GetAwaiter().GetResult();
                    if (resp.IsSuccessStatusCode) return true;
                    string respTx = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    error = string.Format("HTTP {0} {1}", (int)resp.StatusCode, respTx);
                    return false;
                }
            }
            catch (Exception ex) { error = ex.Message; return false; }
        }

        /// <summary>
        /// Sends one UTF-8 message through SmtpClient and returns false with the exception text on
        /// any failure, such as a malformed address, an authentication error or a timeout.
        /// </summary>
        public static bool SendSmtpEmail(
            OwnerReportSettings cfg,
            string subject,
            string body,
            string attachmentPath,
            out string error)
        {
            error = string.Empty;
            if (!IsOnline()) { error = "オフラインのためメール送信できません。"; return false; }
            if (cfg == null || string.IsNullOrWhiteSpace(cfg.SmtpHost) || string.IsNullOrWhiteSpace(cfg.SmtpTo))
            { error = "SMTPサーバーまたは宛先メールアドレスが未設定です。"; return false; }

            try
            {
                // An empty From falls back to the SMTP user name. If both are blank, no send is
                // attempted.
                string from = string.IsNullOrWhiteSpace(cfg.SmtpFrom) ? cfg.SmtpUser : cfg.SmtpFrom;
                if (string.IsNullOrWhiteSpace(from)) { error = "差出人メールアドレスが未設定です。"; return false; }

                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(from.Trim());
                    // Recipients may be separated by commas, semicolons or spaces. For example,
                    // "a@x;b@x c@x" gives three recipients.
                    foreach (string to in cfg.SmtpTo.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        mail.To.Add(to.Trim());
                    mail.Subject = subject ?? string.Empty;
                    mail.SubjectEncoding = Encoding.UTF8;
                    mail.Body = body ?? string.Empty;
                    mail.BodyEncoding = Encoding.UTF8;
                    // An attachment path that does not exist is skipped silently, and the mail is
                    // sent without it.
                    if (!string.IsNullOrWhiteSpace(attachmentPath) && File.Exists(attachmentPath))
                        mail.Attachments.Add(new Attachment(attachmentPath));

                    // A non-positive port falls back to 587, matching the default SaveSettings
                    // stores.
                    using (SmtpClient sc = new SmtpClient(cfg.SmtpHost.Trim(), cfg.SmtpPort > 0 ? cfg.SmtpPort : 587))
                    {
                        sc.EnableSsl = cfg.SmtpEnableSsl;
                        // Timeout is in milliseconds, so this is 15 seconds.
                        sc.Timeout = 15000;
                        if (!string.IsNullOrWhiteSpace(cfg.SmtpUser))
                            sc.Credentials = new NetworkCredential(cfg.SmtpUser.Trim(), cfg.SmtpPassword ?? string.Empty);
                        sc.Send(mail);
                    }
                }
                return true;
            }
            catch (Exception ex) { error = ex.Message; return false; }
        }

        /// <summary>
        /// Shared POST helper for the LINE endpoints. It returns true on any 2xx status. Otherwise
        /// it returns false with "HTTP &lt;code&gt; &lt;body&gt;", or with the exception message.
        /// </summary>
        private static bool PostJsonBearer(string url, string bearerToken, string json, out string error)
        {
            error = string.Empty;
            try
            {
                using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    // The token is set on each request rather than on SharedHttp's default
                    // headers, so the shared client keeps no token between calls.
                    req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                    req.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    // Blocks on the async send in the same way as SendSlackWebhook.
                    HttpResponseMessage resp = SharedHttp.SendAsync(req).GetAwaiter().GetResult();
                    if (resp.IsSuccessStatusCode) return true;
                    string body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    error = string.Format("HTTP {0} {1}", (int)resp.StatusCode, body);
                    return false;
                }
            }
            catch (Exception ex) { error = ex.Message; return false; }
        }

        /// <summary>
        /// Steps: load the current month's data, load the previous month only when its file exists,
        /// create the pack folder, write the summary and tax workbooks, add the group workbook if
        /// available, attendance files, then three journal CSVs, and finally zip the folder. An
        /// error in an unguarded step sets Success to false, and files already written are left in
        /// place.
        /// </summary>
        public static MonthlyOwnerPackResult ExportMonthlyOwnerPack(string masterDbName, string ym, string targetRootDir = "")
        {
            var pack = new MonthlyOwnerPackResult();
            try
            {
                string master = string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName;
                // Only digits are kept, and the first six form yyyyMM. Fewer than six digits means
                // the current month.
                string yyyyMM = ExtractDigits(ym);
                if (yyyyMM.Length < 6) yyyyMM = DateTime.Today.ToString("yyyyMM");
                else yyyyMM = yyyyMM.Substring(0, 6);
                // A month value outside 1 to 12 makes the DateTime constructor below throw, which
                // ends in the failure result.
                int yearNum = int.Parse(yyyyMM.Substring(0, 4));
                int monNum = int.Parse(yyyyMM.Substring(4, 2));
                var cur = TaxReportExporter.LoadMonthlyData(master, yyyyMM);
                // Starting from the 1st makes AddMonths(-1) exact. A January yyyyMM gives December
                // of the previous year.
                DateTime firstPrevFront = new DateTime(yearNum, monNum, 1).AddMonths(-1);
                string prevYm = firstPrevFront.ToString("yyyyMM");
                string prevTxDb = prevYm + ".db";
                // A null prevData tells the summary sheet to show "no previous month data" instead
                // of a percentage.
                TaxMonthlyReportData prevData = File.Exists(Functions.GetDatabaseFilePath(prevTxDb))
                    ? TaxReportExporter.LoadMonthlyData(master, prevYm)
                    : null;
                // An explicit target root bypasses ResolveOwnerDirectory, including the test
                // override.
                string rootOwner = string.IsNullOrWhiteSpace(targetRootDir)
                    ? ResolveOwnerDirectory("")
                    : targetRootDir;
                string shopSafe = MakeSafeFile(string.IsNullOrWhiteSpace(cur.ShopName)
                    ? GroupSyncManager.GetCurrentShopName(master)
                    : cur.ShopName);
                // The folder name holds the year, the two-digit month and the cleaned shop name,
                // so rerunning a month reuses and overwrites the same folder.
                string packDir = Path.Combine(
                    rootOwner,
                    string.Format("{0}年{1}月_オーナー月次資料_{2}", yearNum, monNum.ToString("00"), shopSafe));
                Directory.CreateDirectory(packDir);
                pack.PackFolder = packDir;

                string pSumExcel = Path.Combine(packDir, "01_オーナー月次経営サマリー_" + yyyyMM + ".xlsx");
                ExportExecutiveSummaryExcel(cur, prevData, pSumExcel);
                pack.SummaryExcelPath = pSumExcel;
                pack.GeneratedFiles.Add(pSumExcel);

                string pTax = Path.Combine(packDir, "02_税理士提出用7シート_" + yyyyMM + ".xlsx");
                TaxReportExporter.ExportTaxExcel(cur, pTax);
                pack.GeneratedFiles.Add(pTax);

                // The group workbook is optional. It is written only when the group folder exists
                // and at least one shop summary for the month loads, and any failure is ignored.
                try
                {
                    string grpRoot = GroupSyncManager.ResolveGroupDirectory("");
                    if (!string.IsNullOrWhiteSpace(grpRoot) && Directory.Exists(grpRoot))
                    {
                        var rep = GroupSyncManager.LoadGroupMonthSummaries(grpRoot, yearNum, monNum);
                        // With no loaded files the "03" file is simply missing, and the numbering
                        // of later items does not change.
                        if (rep.LoadedFileCount > 0)
                        {
                            string pGrp = Path.Combine(packDir, "03_グループ統括集計_" + yyyyMM + ".xlsx");
                            GroupSyncManager.ExportGroupExcel(rep, pGrp);
                            pack.GeneratedFiles.Add(pGrp);
                        }
                    }
                }
                catch { }

                // Attendance output goes into a subfolder of the pack.
                string attDir = Path.Combine(packDir, "04_出勤簿");
                Directory.CreateDirectory(attDir);
                // Print's output folder and launch switch are static and shared. They are saved
                // here and restored in finally, so a failing staff file still leaves Print as it
                // was.
                string prevAtt = Print.CustomAttendanceDirForTest;
                bool prevSup = Print.SuppressLaunchForTest;
                try
                {
                    Print.CustomAttendanceDirForTest = attDir;
                    Print.SuppressLaunchForTest = true;
                    // Only staff with at least one work day get an attendance file.
                    foreach (var sr in cur.StaffRows.Where(x => x.WorkDays > 0))
                    {
                        string atp = Print.CreateAttendanceRecordFile(yyyyMM, sr.StaffId.ToString());
                        // A path is recorded only if Print returned one and the file really
                        // exists.
                        if (!string.IsNullOrEmpty(atp) && File.Exists(atp)) pack.GeneratedFiles.Add(atp);
                    }
                }
                finally
                {
                    Print.CustomAttendanceDirForTest = prevAtt;
                    Print.SuppressLaunchForTest = prevSup;
                }

                // All three journal CSVs are built from the same loaded data, one for each
                // supported accounting format.
                string pJour = Path.Combine(packDir, "05_会計仕訳CSV");
                Directory.CreateDirectory(pJour);
                string csvYayoi = Path.Combine(pJour, "仕訳CSV_弥生会計_" + yyyyMM + ".csv");
                string csvFreee = Path.Combine(pJour, "仕訳CSV_freee_" + yyyyMM + ".csv");
                string csvMf = Path.Combine(pJour, "仕訳CSV_マネーフォワード_" + yyyyMM + ".csv");
                TaxReportExporter.ExportJournalCsv(cur, AccountingCsvFormat.Yayoi, csvYayoi);
                TaxReportExporter.ExportJournalCsv(cur, AccountingCsvFormat.Freee, csvFreee);
                TaxReportExporter.ExportJournalCsv(cur, AccountingCsvFormat.MoneyForward, csvMf);
                pack.GeneratedFiles.Add(csvYayoi);
                pack.GeneratedFiles.Add(csvFreee);
                pack.GeneratedFiles.Add(csvMf);

                // The zip is written beside the pack folder, not inside it, so zipping the folder
                // never includes the zip itself.
                string zipPath = Path.Combine(rootOwner, "オーナー月次パック_" + yyyyMM + "_" + shopSafe + ".zip");
                // An old zip is deleted first, so a failed rerun cannot leave a stale archive
                // under the new path.
                if (File.Exists(zipPath)) File.Delete(zipPath);
                CreateZipFromDirectory(packDir, zipPath);
                pack.ZipPath = zipPath;
                pack.Success = true;
            }
            catch (Exception ex)
            {
                pack.Success = false;
                pack.ErrorMessage = "オーナー月次パックの生成に失敗しました: " + ex.Message;
            }
            return pack;
        }

        /// <summary>
        /// Builds one landscape sheet: title in row 0, subtitle in row 1, KPI labels and values in
        /// rows 3 and 4, two side-by-side tables in rows 6 to 13, and two top-five lists from row
        /// 15. A null prev is allowed. The output file is overwritten.
        /// </summary>
        public static void ExportExecutiveSummaryExcel(
            TaxMonthlyReportData cur,
            TaxMonthlyReportData prev,
            string outputPath)
        {
            IWorkbook wb = new XSSFWorkbook();
            ISheet sh = wb.CreateSheet("オーナー月次経営サマリー");

            // Each font is created once and shared by several styles, so the workbook holds a
            // small fixed set of fonts.
            var fBig = wb.CreateFont();
            fBig.FontName = "メイリオ";
            fBig.FontHeightInPoints = 15;
            fBig.IsBold = true;
            fBig.Color = IndexedColors.White.Index;

            var fSub = wb.CreateFont();
            fSub.FontName = "メイリオ";
            fSub.FontHeightInPoints = 9.5;

            var fHdr = wb.CreateFont();
            fHdr.FontName = "メイリオ";
            fHdr.FontHeightInPoints = 10.5;
            fHdr.IsBold = true;
            fHdr.Color = IndexedColors.DarkBlue.Index;

            var fTh = wb.CreateFont();
            fTh.FontName = "メイリオ";
            fTh.FontHeightInPoints = 9.5;
            fTh.IsBold = true;
            fTh.Color = IndexedColors.White.Index;

            var fDat = wb.CreateFont();
            fDat.FontName = "メイリオ";
            fDat.FontHeightInPoints = 9.5;

            var fBld = wb.CreateFont();
            fBld.FontName = "メイリオ";
            fBld.FontHeightInPoints = 10;
            fBld.IsBold = true;

            var fKpi = wb.CreateFont();
            fKpi.FontName = "メイリオ";
            fKpi.FontHeightInPoints = 12;
            fKpi.IsBold = true;
            fKpi.Color = IndexedColors.DarkBlue.Index;

            // Two number formats: thousands-separated integers and one-decimal percentages. The
            // percentage cells hold ratios, so 0.25 displays as 25.0%.
            short fmtNum = wb.CreateDataFormat().GetFormat("#,##0");
            short fmtPct = wb.CreateDataFormat().GetFormat("0.0%");

            // Passing Automatic as the background means no fill, which gives the section-heading
            // style a plain background.
            ICellStyle sTitle = MakeStyle(wb, fBig, IndexedColors.DarkBlue.Index, HorizontalAlignment.Center, null, BorderStyle.None);
            ICellStyle sSub = MakeStyle(wb, fSub, IndexedColors.PaleBlue.Index, HorizontalAlignment.Left, null, BorderStyle.Thin);
            ICellStyle sSec = MakeStyle(wb, fHdr, IndexedColors.Automatic.Index, HorizontalAlignment.Left, null, BorderStyle.None);
            ICellStyle sThd = MakeStyle(wb, fTh, IndexedColors.DarkBlue.Index, HorizontalAlignment.Center, null, BorderStyle.Thin);
            ICellStyle sKpiLb = MakeStyle(wb, fBld, IndexedColors.PaleBlue.Index, HorizontalAlignment.Center, null, BorderStyle.Thin);
            ICellStyle sKpiV = MakeStyle(wb, fKpi, IndexedColors.LightYellow.Index, HorizontalAlignment.Center, null, BorderStyle.Thin);
            ICellStyle sLbl = MakeStyle(wb, fDat, IndexedColors.White.Index, HorizontalAlignment.Left, null, BorderStyle.Thin);
            ICellStyle sVal = MakeStyle(wb, fDat, IndexedColors.White.Index, HorizontalAlignment.Center, null, BorderStyle.Thin);
            ICellStyle sNum = MakeStyle(wb, fDat, IndexedColors.White.Index, HorizontalAlignment.Right, fmtNum, BorderStyle.Thin);
            ICellStyle sPct = MakeStyle(wb, fDat, IndexedColors.White.Index, HorizontalAlignment.Right, fmtPct, BorderStyle.Thin);
            ICellStyle sSumL = MakeStyle(wb, fBld, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Center, null, BorderStyle.Thin);
            ICellStyle sSumN = MakeStyle(wb, fBld, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Right, fmtNum, BorderStyle.Thin);

            // All eight cells get the title style before merging, so the fill and borders cover
            // the whole merged A to H area, not just the first cell.
            IRow r0 = sh.CreateRow(0);
            r0.HeightInPoints = 32;
            for (int i = 0; i < 8; i++)
            {
                ICell c = r0.CreateCell(i);
                c.CellStyle = sTitle;
                if (i == 0) c.SetCellValue(string.Format("オーナー月次経営サマリー（{0}年{1:00}月度）", cur.Year, cur.Month));
            }
            // Merges row 0 across columns 0 to 7, A to H.
            sh.AddMergedRegion(new CellRangeAddress(0, 0, 0, 7));

            IRow r1 = sh.CreateRow(1);
            r1.HeightInPoints = 20;
            for (int i = 0; i < 8; i++)
            {
                ICell c = r1.CreateCell(i);
                c.CellStyle = sSub;
                // The operating-day count is the number of daily rows in the loaded month.
                if (i == 0) c.SetCellValue(string.Format(
                    "店舗：{0}　／　営業日数：{1}日　／　出力日時：{2:yyyy/MM/dd HH:mm}",
                    cur.ShopName, cur.DailyRows.Count, DateTime.Now));
            }
            sh.AddMergedRegion(new CellRangeAddress(1, 1, 0, 7));

            // Wages are estimated from payroll. If the calculation throws, the estimate stays 0
            // and the profit figure simply leaves wages out.
            long grossSales = cur.TotalSalesTaxIncl;
            long staffPayEstimate = 0;
            int activePayroll = 0;
            try
            {
                var pay = PayrollManager.CalculateMonthlyPayroll(
                    string.Format("{0:0000}{1:00}", cur.Year, cur.Month), null, "");
                // Each component is widened to long before summing.
                staffPayEstimate = pay.Sum(r => (long)r.BaseWage + (long)r.NightAllowance + r.TransportTotal + r.ManualAllowance);
                activePayroll = pay.Count(r => r.WorkDays > 0 || r.BaseWage > 0 || r.NightAllowance > 0
                    || r.TransportTotal > 0 || r.ManualAllowance > 0);
            }
            catch { }
            // Worked example: sales 3,000,000 minus (purchases 600,000 + back 500,000 + wages
            // 700,000 + expenses 200,000) gives 1,000,000. Fixed costs such as rent are not
            // included.
            long opProfit = grossSales - (cur.TotalMonthlyPurchaseCost + cur.TotalStaffBack + staffPayEstimate + cur.TotalMonthlyExpense);
            // Change from the previous month as a signed percentage. With a previous 2,500,000 and
            // a current 3,000,000 it shows +20.0%. With no previous data or a zero previous total
            // a fixed text is shown.
            string salesDiffStr = prev != null && prev.TotalSalesTaxIncl > 0
                ? string.Format("{0:+0.0%;-0.0%;0.0%}", (double)(grossSales - prev.TotalSalesTaxIncl) / prev.TotalSalesTaxIncl)
                : "前月データなし";

            IRow r3 = sh.CreateRow(3); r3.HeightInPoints = 20;
            IRow r4 = sh.CreateRow(4); r4.HeightInPoints = 28;
            string[] kpiLabels = new[]
            {
                "月間総売上（税込）",
                "概算営業利益（売上−原価−人件費−経費）",
                "前月比 / 総客数",
                "月末未収金（売掛）残高"
            };
            string[] kpiVals = new[]
            {
                string.Format("¥{0:N0}", grossSales),
                string.Format("¥{0:N0}", opProfit),
                string.Format("{0} / {1:N0}名", salesDiffStr, cur.TotalGuests),
                string.Format("¥{0:N0}", cur.TotalOpenUncollectedBalance)
            };
            for (int i = 0; i < 4; i++)
            {
                // Each KPI takes two merged columns: i=0 uses A:B, i=1 uses C:D, and so on up to
                // G:H for i=3.
                int c0 = i * 2, c1 = c0 + 1;
                r3.CreateCell(c0).SetCellValue(kpiLabels[i]);
                r3.GetCell(c0).CellStyle = sKpiLb;
                r3.CreateCell(c1).CellStyle = sKpiLb;
                sh.AddMergedRegion(new CellRangeAddress(3, 3, c0, c1));
                r4.CreateCell(c0).SetCellValue(kpiVals[i]);
                r4.GetCell(c0).CellStyle = sKpiV;
                r4.CreateCell(c1).CellStyle = sKpiV;
                sh.AddMergedRegion(new CellRangeAddress(4, 4, c0, c1));
            }

            IRow r6 = sh.CreateRow(6);
            r6.HeightInPoints = 20;
            r6.CreateCell(0).SetCellValue("■ 1. 月間収支概算（PLサマリー）");
            r6.GetCell(0).CellStyle = sSec;
            r6.CreateCell(4).SetCellValue("■ 2. 決済区分・客単価サマリー");
            r6.GetCell(4).CellStyle = sSec;

            IRow r7 = sh.CreateRow(7);
            r7.HeightInPoints = 22;
            string[] leftHeaders = new[] { "収支項目", "金額(円)", "売上比率", "備考" };
            for (int i = 0; i < 4; i++)
            {
                ICell c = r7.CreateCell(i);
                c.SetCellValue(leftHeaders[i]);
                c.CellStyle = sThd;
            }
            string[] rightHeaders = new[] { "決済 / 指標", "金額・数値", "構成比", "備考" };
            for (int i = 0; i < 4; i++)
            {
                ICell c = r7.CreateCell(4 + i);
                c.SetCellValue(rightHeaders[i]);
                c.CellStyle = sThd;
            }

            // Each tuple is (label, amount, ratio to gross sales, note). Every ratio is 0 when
            // sales are 0, so there is no division by zero. The first row is always 100% when
            // there are sales.
            var leftRows = new[]
            {
                Tuple.Create("月間総売上（税込）", grossSales,
                    grossSales > 0 ? 1.0 : 0.0,
                    string.Format("税抜 ¥{0:N0} / 税 ¥{1:N0}", cur.TotalSalesTaxExcl, cur.TotalTax10)),
                Tuple.Create("月次仕入原価（酒類等）", cur.TotalMonthlyPurchaseCost,
                    grossSales > 0 ? (double)cur.TotalMonthlyPurchaseCost / grossSales : 0.0,
                    string.Format("{0}件", cur.PurchaseRows.Count)),
                Tuple.Create("時給給与・深夜・交通費等", staffPayEstimate,
                    grossSales > 0 ? (double)staffPayEstimate / grossSales : 0.0,
                    string.Format("{0}名稼働", activePayroll)),
                Tuple.Create("キャストバック総額", cur.TotalStaffBack,
                    grossSales > 0 ? (double)cur.TotalStaffBack / grossSales : 0.0,
                    string.Format("{0}名", cur.StaffRows.Count)),
                Tuple.Create("領収書経費合計", cur.TotalMonthlyExpense,
                    grossSales > 0 ? (double)cur.TotalMonthlyExpense / grossSales : 0.0,
                    string.Format("{0}件", cur.ExpenseRows.Count)),
                Tuple.Create("概算残高（固定費除く）", opProfit,
                    grossSales > 0 ? (double)opProfit / grossSales : 0.0,
                    "家賃等固定費除く（時給給与・バック反映済）")
            };
            // Integer division truncates. For example, 100,000 over 3 guests gives 33,333.
            long custAvg = cur.TotalGuests > 0 ? grossSales / cur.TotalGuests : 0;
            long peopleCost = cur.TotalStaffBack + staffPayEstimate;
            // Right-hand table rows. Guest count and average spend have no meaningful share of
            // sales, so their ratio slot is a 0.0 placeholder that is rendered as a dash.
            var rightRows = new[]
            {
                Tuple.Create("現金売上", cur.TotalCashSales,
                    grossSales > 0 ? (double)cur.TotalCashSales / grossSales : 0.0, "レジ入金ベース"),
                Tuple.Create("クレジット・電子決済", cur.TotalCardSales,
                    grossSales > 0 ? (double)cur.TotalCardSales / grossSales : 0.0, "決済代行入金"),
                Tuple.Create("当月新規売掛（ツケ）", cur.TotalUncollectedSales,
                    grossSales > 0 ? (double)cur.TotalUncollectedSales / grossSales : 0.0,
                    string.Format("月末未収残 ¥{0:N0}", cur.TotalOpenUncollectedBalance)),
                Tuple.Create("総組数 / 総客数", (long)cur.TotalGuests, 0.0,
                    string.Format("{0}組（1組平均 {1:0.0}名）", cur.TotalGroups,
                        cur.TotalGroups > 0 ? (double)cur.TotalGuests / cur.TotalGroups : 0)),
                Tuple.Create("平均客単価", custAvg, 0.0,
                    string.Format("値引合計 -¥{0:N0}", cur.TotalDiscount)),
                Tuple.Create("総人件費（給与＋バック）", peopleCost,
                    grossSales > 0 ? (double)peopleCost / grossSales : 0.0, "売上に対する人件費率")
            };

            // Writes rows 8 to 13, with the left table in columns A to D and the right table in E
            // to H. Both arrays must have exactly six entries, or indexing throws.
            for (int ri = 0; ri < 6; ri++)
            {
                var leftRow = leftRows[ri];
                // The last left row is the profit line and gets the highlighted summary styles.
                bool isNet = ri == 5;
                IRow row = sh.CreateRow(8 + ri);
                row.HeightInPoints = 20;
                row.CreateCell(0).SetCellValue(leftRow.Item1);
                row.GetCell(0).CellStyle = isNet ? sSumL : sLbl;
                row.CreateCell(1).SetCellValue(leftRow.Item2);
                row.GetCell(1).CellStyle = isNet ? sSumN : sNum;
                row.CreateCell(2).SetCellValue(leftRow.Item3);
                row.GetCell(2).CellStyle = sPct;
                row.CreateCell(3).SetCellValue(leftRow.Item4);
                row.GetCell(3).CellStyle = sLbl;

                var rightRow = rightRows[ri];
                row.CreateCell(4).SetCellValue(rightRow.Item1);
                row.GetCell(4).CellStyle = sLbl;
                row.CreateCell(5).SetCellValue((double)rightRow.Item2);
                row.GetCell(5).CellStyle = sNum;
                var rightRatioCell = row.CreateCell(6);
                // Percentages are written only for right-table rows 0, 1, 2 and 5. Rows 3 and 4
                // show a dash.
                if (ri < 3 || ri == 5)
                {
                    rightRatioCell.SetCellValue(rightRow.Item3);
                    rightRatioCell.CellStyle = sPct;
                }
                else
                {
                    rightRatioCell.SetCellValue("—");
                    rightRatioCell.CellStyle = sVal;
                }
                row.CreateCell(7).SetCellValue(rightRow.Item4);
                row.GetCell(7).CellStyle = sLbl;
            }

            IRow rk = sh.CreateRow(15);
            rk.HeightInPoints = 20;
            rk.CreateCell(0).SetCellValue("■ 3. キャスト実績 TOP5（バック順）");
            rk.GetCell(0).CellStyle = sSec;
            rk.CreateCell(4).SetCellValue("■ 4. 系列店 応援（ヘルプ）店舗別サマリー");
            rk.GetCell(4).CellStyle = sSec;

            IRow rh = sh.CreateRow(16);
            rh.HeightInPoints = 22;
            string[] staffHeaders = new[] { "源氏名", "所属区分", "出勤/同伴/指名", "バック合計" };
            for (int i = 0; i < 4; i++)
            {
                ICell c = rh.CreateCell(i);
                c.SetCellValue(staffHeaders[i]);
                c.CellStyle = sThd;
            }
            string[] shopHeaders = new[] { "所属元店舗", "人数/出勤日", "実働時間(h)", "発生バック計" };
            for (int i = 0; i < 4; i++)
            {
                ICell c = rh.CreateCell(4 + i);
                c.SetCellValue(shopHeaders[i]);
                c.CellStyle = sThd;
            }

            // Top five staff by back total, with ties broken by more work days.
            var topStaff = cur.StaffRows
                .OrderByDescending(x => x.TotalBack)
                .ThenByDescending(x => x.WorkDays)
                .Take(5)
                .ToList();
            // Helper shops: STAFF_TYPE 1 staff grouped by trimmed home shop, blank names under one
            // placeholder, then the top five by back total.
            var topShops = cur.StaffRows.Where(x => x.StaffType == 1)
                .GroupBy(x => string.IsNullOrWhiteSpace(x.HomeShopName) ? "系列店（未指定）" : x.HomeShopName.Trim())
                .Select(g => new
                {
                    Shop = g.Key,
                    Cnt = g.Count(),
                    Days = g.Sum(x => x.WorkDays),
                    Hrs = Math.Round(g.Sum(x => x.WorkHours), 2),
                    Back = g.Sum(x => x.TotalBack)
                })
                .OrderByDescending(x => x.Back)
                .Take(5)
                .ToList();

            // Both lists are capped at five, so this is always 5. Rows 17 to 21 are always
            // written, and blank rows carry borders.
            int maxLen = Math.Max(5, Math.Max(topStaff.Count, topShops.Count));
            for (int ri = 0; ri < maxLen; ri++)
            {
                IRow tr = sh.CreateRow(17 + ri);
                tr.HeightInPoints = 20;
                if (ri < topStaff.Count)
                {
                    var srow = topStaff[ri];
                    tr.CreateCell(0).SetCellValue(srow.StaffName);
                    tr.GetCell(0).CellStyle = sLbl;
                    tr.CreateCell(1).SetCellValue(srow.StaffTypeLabel);
                    tr.GetCell(1).CellStyle = sVal;
                    tr.CreateCell(2).SetCellValue(string.Format(
                        "{0}日 / 同{1}・本{2}・場{3}",
                        srow.WorkDays, srow.DohanCount, srow.MainNomCount, srow.InHouseNomCount));
                    tr.GetCell(2).CellStyle = sVal;
                    tr.CreateCell(3).SetCellValue((double)srow.TotalBack);
                    tr.GetCell(3).CellStyle = sNum;
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        tr.CreateCell(i).SetCellValue("");
                        tr.GetCell(i).CellStyle = sLbl;
                    }
                }

                if (ri < topShops.Count)
                {
                    var shop = topShops[ri];
                    tr.CreateCell(4).SetCellValue(shop.Shop);
                    tr.GetCell(4).CellStyle = sLbl;
                    tr.CreateCell(5).SetCellValue(string.Format("{0}名 / {1}日", shop.Cnt, shop.Days));
                    tr.GetCell(5).CellStyle = sVal;
                    tr.CreateCell(6).SetCellValue(string.Format("{0:0.00} h", shop.Hrs));
                    tr.GetCell(6).CellStyle = sVal;
                    tr.CreateCell(7).SetCellValue((double)shop.Back);
                    tr.GetCell(7).CellStyle = sNum;
                }
                else if (ri == 0 && topShops.Count == 0)
                {
                    tr.CreateCell(4).SetCellValue("当月の他店応援稼働なし");
                    tr.GetCell(4).CellStyle = sLbl;
                    for (int i = 5; i < 8; i++)
                    {
                        tr.CreateCell(i).SetCellValue("");
                        tr.GetCell(i).CellStyle = sLbl;
                    }
                }
                else
                {
                    for (int i = 4; i < 8; i++)
                    {
                        tr.CreateCell(i).SetCellValue("");
                        tr.GetCell(i).CellStyle = sLbl;
                    }
                }
            }

            // Column widths are given in characters and converted to NPOI's 1/256-character units.
            int[] widths = { 22, 16, 20, 22, 22, 16, 14, 22 };
            for (int i = 0; i < widths.Length; i++)
                sh.SetColumnWidth(i, widths[i] * 256);
            // The sheet prints in landscape and is scaled to fit exactly one page wide and one
            // page tall.
            sh.PrintSetup.Landscape = true;
            sh.PrintSetup.PaperSize = 8;
            sh.FitToPage = true;
            sh.PrintSetup.FitWidth = 1;
            sh.PrintSetup.FitHeight = 1;

            // Creates the parent folder when needed. FileMode.Create replaces any existing file.
            string dir = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
            {
                wb.Write(fs);
            }
        }

        /// <summary>
        /// Drafts a broadcast text: a header with the shop name, the first active campaign for
        /// today if there is one, and a fixed closing line. A campaign lookup failure only drops
        /// the middle block, so a draft is always returned.
        /// </summary>
        public static string BuildOfficialLineCampaignDraft(string masterDbName = "")
        {
            string shopName = GroupSyncManager.GetCurrentShopName(string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName);
            var sb = new StringBuilder();
            sb.AppendLine("【" + shopName + " よりお知らせ】");
            sb.AppendLine("いつもご来店ありがとうございます！");
            sb.AppendLine();
            try
            {
                // Only the first campaign returned is used, even when several are active.
                var acts = CampaignManager.GetActiveCampaigns(DateTime.Today, "");
                if (acts != null && acts.Count > 0)
                {
                    var cmp = acts[0];
                    sb.AppendLine("★ " + cmp.Title);
                    if (!string.IsNullOrWhiteSpace(cmp.Body)) sb.AppendLine(cmp.Body.Trim());
                    // Coupon campaigns add a line with the discount label and a MM/dd start-to-end
                    // range.
                    if (cmp.IsCoupon)
                        sb.AppendLine(string.Format("特典：{0}（{1:MM/dd}〜{2:MM/dd}）", cmp.GetDiscountLabelJa(), cmp.StartDate, cmp.EndDate));
                    sb.AppendLine();
                }
            }
            catch { }
            sb.AppendLine("今夜もスタッフ一同、皆様のご来店を心よりお待ちしております♪");
            return sb.ToString();
        }

        /// <summary>
        /// Zips every file under sourceDir, including subfolders, with entry names relative to it
        /// and forward slashes. For a base of D:\Pack\ and a file D:\Pack\04\a.xlsx the entry is
        /// "04/a.xlsx". Empty folders produce no entries.
        /// </summary>
        private static void CreateZipFromDirectory(string sourceDir, string zipPath)
        {
            string full = Path.GetFullPath(sourceDir);
            // The trailing separator makes the prefix cut remove the separator too, and keeps a
            // sibling such as D:\Pack2 from matching D:\Pack.
            if (!full.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                full += Path.DirectorySeparatorChar;
            using (FileStream zfs = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
            using (ZipArchive za = new ZipArchive(zfs, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
                {
                    string fullF = Path.GetFullPath(file);
                    // The comparison ignores case, as Windows paths do. A file outside the base
                    // falls back to its bare name.
                    string entry = fullF.StartsWith(full, StringComparison.OrdinalIgnoreCase)
                        ? fullF.Substring(full.Length).Replace('\\', '/')
                        : Path.GetFileName(fullF);
                    var e = za.CreateEntry(entry, CompressionLevel.Optimal);
                    using (Stream dest = e.Open())
                    using (FileStream src = File.OpenRead(file))
                    {
                        src.CopyTo(dest);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps every Unicode decimal digit, including full-width ones, and drops everything else.
        /// A null input gives an empty string.
        /// </summary>
        private static string ExtractDigits(string raw)
        {
            return new string((raw ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Replaces invalid file-name characters and spaces with '_'. For example, "Bar One/2"
        /// becomes "Bar_One_2". A null or empty name becomes "Shop".
        /// </summary>
        private static string MakeSafeFile(string s)
        {
            char[] inv = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder();
            foreach (char c in s ?? "Shop")
            {
                sb.Append(Array.IndexOf(inv, c) >= 0 || c == ' ' ? '_' : c);
            }
            return sb.Length > 0 ? sb.ToString() : "Shop";
        }

        /// <summary>
        /// Trims the text and, when it is longer than 4,900 characters, keeps the first 4,900 and
        /// appends a short omission marker.
        /// </summary>
        private static string TrimForLine(string text)
        {
            string t = (text ?? string.Empty).Trim();
            if (t.Length > 4900) return t.Substring(0, 4900) + "\n...(省略)";
            return t;
        }

        private static string JsonQuote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s ?? string.Empty)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Creates a new cell style on every call: the font, an optional solid fill, horizontal
        /// alignment, vertical centering, the same border on all four sides, and a number format
        /// when one is given.
        /// </summary>
        private static ICellStyle MakeStyle(IWorkbook wb, IFont f, short bg, HorizontalAlignment align,
            short? fmt = null, BorderStyle b = BorderStyle.Thin)
        {
            ICellStyle st = wb.CreateCellStyle();
            st.SetFont(f);
            // A solid fill is applied only for a real colour. Automatic leaves the cell unfilled.
            if (bg != IndexedColors.Automatic.Index)
            {
                st.FillForegroundColor = bg;
                st.FillPattern = FillPattern.SolidForeground;
            }
            st.Alignment = align;
            st.VerticalAlignment = VerticalAlignment.Center;
            st.BorderTop = b;
            st.BorderBottom = b;
            st.BorderLeft = b;
            st.BorderRight = b;
            if (fmt != null) st.DataFormat = fmt.Value;
            return st;
        }
    }
}
