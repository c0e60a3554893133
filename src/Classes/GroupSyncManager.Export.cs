/*
 * The part of GroupSyncManager that writes this shop's daily summary into the group folder, by hand
 * from the dashboard or automatically when a backup runs. The store figures come from
 * OwnerReportManager.BuildDailyOwnerReport and the helper rows from CastBackCalculator and the
 * day's punches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using ObtaFen.Net.Forms;

namespace ObtaFen.Net.Classes
{
    public static partial class GroupSyncManager
    {
        #region 日次書き出し

        /// <summary>1営業日分の自店集計を共有フォルダへ JSON で書き出す（同日の再書き出しは上書き）。</summary>
        public static DailyExportResult ExportDailySummary(string masterDb, string txDb, string businessDate, string targetDir)
        {
            // The summary object is created before anything can fail, so `res.Summary` is never
            // null, even when the export fails partway and the object is only partly filled.
            var res = new DailyExportResult { Summary = new DailyStoreSummary() };
            try
            {
                // Each early return leaves `Success` at its default of false and only sets
                // `ErrorMessage`.
                if (string.IsNullOrWhiteSpace(targetDir)) { res.ErrorMessage = "共有集計フォルダが指定されていません。"; return res; }
                // Slashes are removed before the check, so both "yyyy/MM/dd" and "yyyyMMdd" input
                // reduce to eight digits.
                string bDate = (businessDate ?? string.Empty).Replace("/", "").Trim();
                // Only the length and digit check is done here, so eight digits that are not a
                // real calendar date still pass; hyphens or other separators fail it.
                if (bDate.Length != 8 || !bDate.All(char.IsDigit)) { res.ErrorMessage = "営業日が正しくありません：" + businessDate; return res; }
                string master = string.IsNullOrEmpty(masterDb) ? CommonProperties.MasterDatabase : masterDb;
                // With no transaction database given, the name comes from the first six digits
                // (year and month) plus ".db", so each month has its own transaction file.
                string tx = string.IsNullOrEmpty(txDb) ? bDate.Substring(0, 6) + ".db" : txDb;
                // A caller-supplied name without the extension gets ".db" appended; a name that
                // already ends in ".db" in any letter case is left as it is.
                if (!tx.EndsWith(".db", StringComparison.OrdinalIgnoreCase)) tx += ".db";

                // Any exception from building the report ends in the catch below, so no file is
                // written for that day.
                DailyOwnerReport rep = OwnerReportManager.BuildDailyOwnerReport(master, tx, bDate);
                DailyStoreSummary s = res.Summary;
                s.ShopId = rep.ShopId;
                s.ShopName = rep.ShopName;
                s.BusinessDate = bDate;
                s.GroupCount = rep.GroupCount;
                s.PeopleCount = rep.PeopleCount;
                s.TotalSalesTaxIncl = rep.TotalSalesTaxIncl;
                s.CashSales = rep.CashSales;
                s.CardSales = rep.CardSales;
                s.UncollectedSales = rep.UncollectedSales;
                s.DiscountTotal = rep.DiscountTotal;
                s.ExpenseTotal = rep.ExpenseTotalToday;
                s.PurchaseTotal = rep.PurchaseTotalToday;
                s.CastBackTotal = rep.CastBackTotal;
                // The day counts as closed when the master database holds no unbilled invoice
                // whose ID starts with the business date.
                s.IsClosed = !DataAccess.Exists("SELECT 1 FROM M_INVOICE WHERE BILLED = 0 AND SUBSTR(INVOICE_ID, 1, 8) = @D",
                    new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@D", bDate) }, master);
                // Helper rows are built separately from the report's own helper text lines.
                s.HelperRecords = BuildHelperRecords(master, tx, bDate);
                // The "o" format gives a round-trip ISO 8601 UTC timestamp, so readers can parse
                // it regardless of the shop's locale.
                s.ExportedAtUtc = DateTime.UtcNow.ToString("o");

                // Files are grouped under one subfolder per month (`targetDir/yyyyMM`).
                string dir = Path.Combine(targetDir.Trim(), bDate.Substring(0, 6));
                // `CreateDirectory` does nothing if the folder already exists, so repeated exports
                // are fine.
                Directory.CreateDirectory(dir);
                // A blank shop ID falls back to "shop", and characters that are not allowed in
                // file names become underscores, so the name is always usable as a path.
                string shopKey = string.IsNullOrWhiteSpace(s.ShopId) ? "shop" : s.ShopId;
                foreach (char c in Path.GetInvalidFileNameChars()) shopKey = shopKey.Replace(c, '_');
                // The same shop and day always give the same path, which is how a second export of
                // a day replaces the first.
                res.OutputPath = Path.Combine(dir, shopKey + "_" + bDate + ".json");
                // `WriteAllText` overwrites any existing file, and `UTF8Encoding(false)` writes no
                // byte-order mark.
                File.WriteAllText(res.OutputPath, new JavaScriptSerializer().Serialize(s), new UTF8Encoding(false));
                res.Success = true;
            }
            catch (Exception ex)
            {
                // `OutputPath` may already be set here if only the write failed, but `Success`
                // stays false.
                res.ErrorMessage = "日次集計の書き出しに失敗しました：" + ex.Message;
                AppLogger.Error("GroupSyncManager.ExportDailySummary failed", ex);
            }
            return res;
        }

        /// <summary>当日の応援スタッフ（STAFF_TYPE=1 で打刻あり、またはバックあり）の日次レコード</summary>
        private static List<HelperDailyRecord> BuildHelperRecords(string master, string tx, string bDate)
        {
            var list = new List<HelperDailyRecord>();
            // `ToDictionary` throws on a duplicate `StaffId`, and the caller's catch turns that
            // into a failed export.
            var backMap = CastBackCalculator.Calculate(master, tx, bDate).Summaries.ToDictionary(x => x.StaffId);
            var hours = new Dictionary<int, double>();
            // If the month's transaction file does not exist, `hours` stays empty, so only helpers
            // with a positive back are listed.
            if (File.Exists(Functions.GetDatabaseFilePath(tx)))
            {
                // A punch counts when either `ENTER_TIME` or `ENTER_DATETIME` is set; `TOTAL` is
                // read first and the two datetimes are the fallback.
                DataTable att = DataAccess.Select("SELECT STAFF_ID, IFNULL(ENTER_DATETIME, '') AS ENT, IFNULL(EXIT_DATETIME, '') AS EXT, IFNULL(TOTAL, '') AS TOT FROM T_ATTENDANCE_RECORD WHERE DATE = @D AND (IFNULL(ENTER_TIME, '') <> '' OR IFNULL(ENTER_DATETIME, '') <> '')",
                    new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@D", bDate) }, tx);
                foreach (DataRow r in att.Rows)
                {
                    int sid = r["STAFF_ID"].ToString().ToInt32();
                    double h = 0;
                    // `TOTAL` is parsed as "h:mm", so "5:30" gives 5 + 30/60 = 5.5 hours; a
                    // negative result such as "-1:30" (-0.5) is clamped to 0.
                    string[] parts = r["TOT"].ToString().Trim().Split(':');
                    if (parts.Length >= 2 && int.TryParse(parts[0], out int hh) && int.TryParse(parts[1], out int mm))
                        h = Math.Max(0, hh + mm / 60.0);
                    else if (DateTime.TryParse(r["ENT"].ToString(), out DateTime d1) && DateTime.TryParse(r["EXT"].ToString(), out DateTime d2) && d2 > d1)
                        h = (d2 - d1).TotalHours;
                    // Several rows for one staff member are added together, and a row that yields
                    // 0 hours still marks that person as having worked.
                    hours[sid] = (hours.ContainsKey(sid) ? hours[sid] : 0) + h;
                }
            }

            // Only `STAFF_TYPE` 1 is read, with a null type treated as 0, and ordering by ID keeps
            // the output order stable between exports.
            DataTable staff = DataAccess.Select("SELECT ID, NAME, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME FROM M_STAFF WHERE IFNULL(STAFF_TYPE, 0) = 1 ORDER BY ID", master);
            foreach (DataRow r in staff.Rows)
            {
                int sid = r["ID"].ToString().ToInt32();
                // `b` stays null for helpers who have no back entry.
                backMap.TryGetValue(sid, out CastBackSummary b);
                bool worked = hours.ContainsKey(sid);
                // A helper is skipped only when they have no punch and also no positive total
                // back.
                if (!worked && (b == null || b.TotalBack <= 0)) continue;
                // A blank home shop is shown as the fixed label "系列店".
                string home = r["HOME_SHOP_NAME"].ToString();
                // `WorkDays` is 0 or 1 because a single day is exported, `WorkHours` is rounded to
                // two decimals, and missing back figures become 0.
                list.Add(new HelperDailyRecord
                {
                    StaffId = sid,
                    StageName = r["NAME"].ToString(),
                    HomeShopName = string.IsNullOrWhiteSpace(home) ? "系列店" : home,
                    WorkDays = worked ? 1 : 0,
                    WorkHours = worked ? Math.Round(hours[sid], 2) : 0,
                    HonShimeiCount = b?.HonShimeiCount ?? 0,
                    JonaiCount = b?.JonaiCount ?? 0,
                    DohanCount = b?.DohanCount ?? 0,
                    NominationBack = b?.NominationBack ?? 0,
                    DrinkBack = b?.DrinkBack ?? 0,
                    BottleBack = b?.BottleBack ?? 0,
                    TotalBack = b?.TotalBack ?? 0
                });
            }
            return list;
        }

        /// <summary>
        /// バックアップ時の自動書き出し。設定が有効で共有フォルダが決まる場合のみ書き出す。
        /// バックアップ処理の中で呼ばれるため、例外は一切外へ出さない。
        /// </summary>
        public static bool TryAutoExportOnBackup(string masterDb, string txDb, string businessDate)
        {
            // Everything runs inside the try because this is called during backup and must not
            // throw.
            try
            {
                GroupSyncSettings cfg = LoadSettings();
                // When the feature is off, nothing is written and the settings are not saved
                // again.
                if (!cfg.Enabled) return false;
                string dir = ResolveGroupDirectory(cfg.GroupDir);
                // A blank folder from `ResolveGroupDirectory` skips the export and returns false.
                if (string.IsNullOrWhiteSpace(dir)) return false;
                // Null or empty database names are passed through, so `ExportDailySummary` applies
                // its own defaults.
                DailyExportResult res = ExportDailySummary(masterDb, txDb, businessDate, dir);
                // The result is stored as a one-line status, for example "… 書き出し（売上 1,234,567円 /
                // 応援 2名）"; `HelperRecords` is only read on success, when it is always set.
                cfg.LastExportSummary = res.Success
                    ? string.Format("{0:yyyy/MM/dd HH:mm} {1} 書き出し（売上 {2:N0}円 / 応援 {3}名）", DateTime.Now, businessDate, res.Summary.TotalSalesTaxIncl, res.Summary.HelperRecords.Count)
                    : string.Format("{0:yyyy/MM/dd HH:mm} 失敗：{1}", DateTime.Now, res.ErrorMessage);
                // Settings are saved after both success and failure, so the last status always
                // reflects the latest attempt.
                SaveSettings(cfg);
                return res.Success;
            }
            catch (Exception ex)
            {
                // The logging call is wrapped in its own try so that a logger failure cannot
                // escape either.
                try { AppLogger.Error("GroupSyncManager.TryAutoExportOnBackup failed", ex); } catch { }
                return false;
            }
        }
        #endregion
    }
}
