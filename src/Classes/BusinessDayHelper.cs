/*
 * Chooses the business date and the monthly database file for transactions.
 * CalcCalendarBusinessDate uses only the clock and the shop's opening time.
 * ResolveBusinessDayAndDatabase replaces that date with the date prefix of the newest unbilled
 * invoice when there is one, and maps the date to a yyyyMM.db name. EnsureTransactionDbFile
 * creates that file from the data.db template if needed and migrates it.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// 営業日の判定結果。未締め繰越では営業日とDBが暦上の営業日とずれる。
    /// </summary>
    public class BusinessDayResolution
    {
        /// <summary>取引・テーブルDB向けの営業日（yyyyMMdd）。未締め繰越時のみ暦日とずれうる。</summary>
        public string BusinessDate { get; set; }

        /// <summary>取引DBファイル名（YYYYMM.db）。<see cref="BusinessDate"/> に対応。</summary>
        public string DatabaseFileName { get; set; }

        /// <summary>未締め伝票の繰越により営業日を決めたか。</summary>
        public bool IsUnclosedCarryover { get; set; }

        /// <summary>
        /// 暦上の営業日（yyyyMMdd）。未締め繰越を考慮しない。
        /// </summary>
        public string CalendarBusinessDate { get; set; }

        /// <summary>未締め繰越中で、<see cref="BusinessDate"/> が暦上の営業日と異なるか。</summary>
        public bool IsPastCalendarBusinessDay =>
            IsUnclosedCarryover &&
            !string.Equals(BusinessDate, CalendarBusinessDate, StringComparison.Ordinal);
    }

    /// <summary>
    /// 営業日の計算と、営業日キーから月次DBファイル名を決めるヘルパークラス。
    /// 営業日は開店時刻（OPEN_TIME）で区切られます。
    /// </summary>
    public static class BusinessDayHelper
    {
        /// <summary>
        /// 営業日「yyyyMMdd」を、その営業日が含む月の月次DBファイル名（「YYYYMM.db」）に変換する。
        /// </summary>
        public static string DateToDatabaseName(string yyyyMMdd)
        {
            // Input of six or more characters is cut to its first six, the year and month of a
            // yyyyMMdd key; the digits are not checked.
            if (!string.IsNullOrEmpty(yyyyMMdd) && yyyyMMdd.Length >= 6)
            {
                return yyyyMMdd.Substring(0, 6) + ".db";
            }
            // Null or short input falls back to the current month of the machine clock.
            return DateTime.Today.ToString("yyyyMM") + ".db";
        }

        /// <summary>
        /// 暦上の営業日。未締め繰越は考慮しない。
        /// </summary>
        public static string CalcCalendarBusinessDate(string masterDbName, DateTime now)
        {
            // The opening time stays 20:00 when M_SHOP has no row, the value is blank or the query
            // fails.
            string open = "20:00";
            try
            {
                string dbName = string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName;
                string s = DataAccess.SelectOne("SELECT OPEN_TIME FROM M_SHOP ORDER BY ID LIMIT 1", dbName);
                if (!string.IsNullOrWhiteSpace(s)) open = s.Trim();
            }
            catch { /* fallback */ }

            TimeSpan initialTime = new TimeSpan(20, 0, 0);
            // Parsing a time-only string gives today's date with that time, so only TimeOfDay is
            // kept.
            if (DateTime.TryParse(open, out DateTime initialTimeDt))
                initialTime = initialTimeDt.TimeOfDay;

            DateTime today = now.Date;
            DateTime yesterday = today.AddDays(-1);

            DateTime startOfYesterday = yesterday.Add(initialTime);
            // Yesterday's business day is taken to last 12 hours from opening. With opening at
            // 20:00, a call at 03:00 falls between yesterday 20:00 and today 08:00, both
            // inclusive, and returns yesterday's date; a call at 09:00 or 21:00 returns today's
            // date.
            DateTime endOfYesterday = startOfYesterday.AddHours(12);

            if (now >= startOfYesterday && now <= endOfYesterday)
                return startOfYesterday.ToString("yyyyMMdd");

            return today.ToString("yyyyMMdd");
        }

        /// <summary>
        /// 未締め伝票があれば、INVOICE_ID が最も大きいものから営業日を取る。
        /// 無ければ暦上の営業日を使う。全DB走査・合算はしない。
        /// </summary>
        public static BusinessDayResolution ResolveBusinessDayAndDatabase(string masterDbName, DateTime now)
        {
            string mDb = string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName;
            string calendarBd = CalcCalendarBusinessDate(mDb, now);

            string unclosed = string.Empty;
            try
            {
                // The greatest unbilled INVOICE_ID is chosen; a query error counts as no open
                // invoice.
                unclosed = DataAccess.SelectOne(
                    "SELECT INVOICE_ID FROM M_INVOICE WHERE BILLED = 0 ORDER BY INVOICE_ID DESC LIMIT 1", mDb);
            }
            catch { unclosed = string.Empty; }

            // The first eight characters of that ID are used as its yyyyMMdd date; IDs shorter
            // than eight are ignored.
            if (!string.IsNullOrEmpty(unclosed) && unclosed.Length >= 8)
            {
                string bd = unclosed.Substring(0, 8);
                return new BusinessDayResolution
                {
                    BusinessDate = bd,
                    CalendarBusinessDate = calendarBd,
                    DatabaseFileName = DateToDatabaseName(bd),
                    IsUnclosedCarryover = true
                };
            }

            return new BusinessDayResolution
            {
                BusinessDate = calendarBd,
                CalendarBusinessDate = calendarBd,
                DatabaseFileName = DateToDatabaseName(calendarBd),
                IsUnclosedCarryover = false
            };
        }

        /// <summary>取引データベースファイルが存在しない場合にテンプレートから作り（Functions.CopyFile 使用）、存在すれば移行を適用する</summary>
        public static void EnsureTransactionDbFile(string dbFileName)
        {
            if (string.IsNullOrEmpty(dbFileName))
                return;
            string fullPath = Functions.GetDatabaseFilePath(dbFileName);
            // If the template is also missing, no file is created and the migration below is
            // skipped.
            if (!File.Exists(fullPath))
            {
                string template = Functions.GetDatabaseFilePath("data.db");
                if (File.Exists(template))
                    Functions.CopyFile(template, fullPath);
            }
            // Both freshly copied and existing files go through the migration.
            if (File.Exists(fullPath))
                ItemMasterMigration.EnsureTransactionDbMigrated(dbFileName);
        }
    }
}
