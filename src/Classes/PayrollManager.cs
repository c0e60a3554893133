/*
 * Builds one month's payroll from the shop database and a per-month attendance database, then lays
 * it out as workbooks or a printed slip. CalculateMonthlyPayroll fills one row per staff master
 * record. It then adds manual adjustments, punched attendance with minute rounding and night
 * minutes, cast-back totals and a shift-versus-punch check for lateness and absence, and finally
 * prices each row. The settings readers and writers keep the round unit and bonus values in
 * M_SHOP_SETTING and clamp them the same way on both sides, so a value read back matches what was
 * saved. The export and print methods only read the finished rows and do not query attendance
 * again.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// 給与・勤怠計算クラス
    /// ・週間シフト予定（M_SHIFT）と実打刻（T_ATTENDANCE_RECORD）を比較し、遅刻・欠勤を集計。
    /// ・キャストバック（指名バック・ドリンクバック・ボトルバック）をスタッフ別に合算。
    /// ・従業員マスターの種別・時給・深夜割増（+25%）・交通費・源泉徴収税（%）・厚生控除を計算。
    /// ・月次給与一覧／個人別給与明細のExcel出力と、個人別給与明細の印刷（ReceiptDirectPrinter経由）。
    /// </summary>
    public static class PayrollManager
    {
        // 店内共通給与設定キー（M_SHOP_SETTING.ID）
        public const int SettingIdRoundUnit = 97;                 // 給与丸め単位（分: 1/15/30）
        /// <summary>
        /// The IDs 97 and 103 to 106 are the row keys read and written below (98 to 101 belong to
        /// the back mode, time guide, language and women exemption settings).
        /// LoadAttendanceBonusSettings also names 103 to 106 literally in its SQL, so these values
        /// and that query must change together.
        /// </summary>
        public const int SettingIdPerfectBonusEnabled = 103;       // 皆勤手当自動付与（0/1）
        public const int SettingIdPerfectBonusAmount = 104;       // 皆勤手当額（円）
        public const int SettingIdPerfectBonusMinDays = 105;      // 皆勤手当適用最低出勤日数（社員のみ）
        public const int SettingIdLateGraceMinutes = 106;         // 遅刻判定猶予（分）

        /// <summary>単体テスト用: 給与締めで参照する「今日」を上書き（未設定時は DateTime.Now）。</summary>
        public static DateTime? OverrideTodayForTest { get; set; }

        #region 勤怠・ボーナス自動付与設定

        /// <summary>M_SHOP_SETTING(103〜106) が未投入でもデフォルト値で動作する。</summary>
        public static AttendanceBonusSettings LoadAttendanceBonusSettings(string masterDb = "")
        {
            // Starts from the constructor's defaults, so any ID absent from the table simply keeps
            // its default value.
            AttendanceBonusSettings s = new AttendanceBonusSettings();
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            try
            {
                // Called before the select, as in every settings method here; an exception from it
                // or from the query falls to the catch below instead of reaching the caller.
                ItemMasterMigration.EnsurePayrollTables(masterDb);
                DataTable dt = DataAccess.Select("SELECT ID, USE FROM M_SHOP_SETTING WHERE ID IN (103, 104, 105, 106);", null, masterDb);
                foreach (DataRow dr in dt.Rows)
                {
                    // USE holds every setting as an integer parsed from its text form, so a flag,
                    // a yen amount and a day count all share this one column.
                    int id = Extensions.ToInt32(dr["ID"].ToString());
                    int val = Extensions.ToInt32(dr["USE"].ToString());
                    // Each value is clamped as it is read: amount at least 0, minimum days 1 to
                    // 31, grace 0 to 60 minutes. For example a stored grace of 90 becomes 60, and
                    // any nonzero flag value counts as enabled.
                    if (id == SettingIdPerfectBonusEnabled) s.PerfectBonusEnabled = (val != 0);
                    else if (id == SettingIdPerfectBonusAmount) s.PerfectBonusAmount = Math.Max(0, val);
                    else if (id == SettingIdPerfectBonusMinDays) s.PerfectBonusMinDays = Math.Max(1, Math.Min(31, val));
                    else if (id == SettingIdLateGraceMinutes) s.LateGraceMinutes = Math.Max(0, Math.Min(60, val));
                }
            }
            catch { /* デフォルト値で継続 */ }
            // If an exception occurs midway, the values already read stay in place and the rest
            // keep their defaults.
            return s;
        }

        /// <summary>自動付与設定を M_SHOP_SETTING に保存する。</summary>
        public static void SaveAttendanceBonusSettings(AttendanceBonusSettings s, string masterDb = "")
        {
            // A null settings object writes nothing and raises no error.
            if (s == null) return;
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            ItemMasterMigration.EnsurePayrollTables(masterDb);
            UpsertShopSetting(SettingIdPerfectBonusEnabled, "皆勤手当自動付与(0:OFF/1:ON)", s.PerfectBonusEnabled ? 1 : 0, masterDb);
            // The same clamps as the loader are applied before writing, so a later load returns
            // exactly what was stored. For example a minimum of 0 days is saved as 1, and a grace
            // of 120 is saved as 60.
            UpsertShopSetting(SettingIdPerfectBonusAmount, "皆勤手当額(円)", Math.Max(0, s.PerfectBonusAmount), masterDb);
            UpsertShopSetting(SettingIdPerfectBonusMinDays, "皆勤手当最低出勤日数", Math.Max(1, Math.Min(31, s.PerfectBonusMinDays)), masterDb);
            UpsertShopSetting(SettingIdLateGraceMinutes, "遅刻判定猶予分数", Math.Max(0, Math.Min(60, s.LateGraceMinutes)), masterDb);
        }

        private static void UpsertShopSetting(int id, string memo, int val, string masterDb)
        {
            // Update-or-insert by ID. MEMO is written only when the row is first created; for an
            // existing row only USE changes and its memo is kept.
            if (DataAccess.Exists(string.Format("SELECT 1 FROM M_SHOP_SETTING WHERE ID = {0};", id), null, masterDb))
            {
                DataAccess.Execute(string.Format("UPDATE M_SHOP_SETTING SET USE = @U WHERE ID = {0};", id), new List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@U", val)
                }, masterDb);
            }
            else
            {
                DataAccess.Execute("INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (@ID, @MEMO, @U);", new List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@ID", id),
                    DataAccess.CreateParameter("@MEMO", memo),
                    DataAccess.CreateParameter("@U", val)
                }, masterDb);
            }
        }
        #endregion

        #region 設定管理系
        /// <summary>給与計算の丸め単位（分）を自店設定から取得します。既定は1分です。</summary>
        public static int LoadRoundUnitMinutes(string masterDb = "")
        {
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            try
            {
                ItemMasterMigration.EnsurePayrollTables(masterDb);
                // Only 15 and 30 are accepted from storage; 1, 0 or any other stored number falls
                // through to the default below.
                int u = Extensions.ToInt32(DataAccess.SelectOne(string.Format("SELECT USE FROM M_SHOP_SETTING WHERE ID = {0};", SettingIdRoundUnit), null, masterDb));
                if (u == 15 || u == 30) return u;
            }
            catch { }
            // Any unsupported stored value, or an exception from the schema call or query, gives
            // 1, which means minutes are not rounded.
            return 1;
        }

        /// <summary>給与計算の丸め単位（分）を自店設定に保存します（1/15/30以外は1）。</summary>
        public static void SaveRoundUnitMinutes(int unitMinutes, string masterDb = "")
        {
            // Unsupported units are normalised to 1 before storing, which is the same value
            // LoadRoundUnitMinutes would return for them anyway.
            switch (unitMinutes)
            {
                case 1:
                case 15:
                case 30:
                    break;
                default:
                    unitMinutes = 1;
                    break;
            }
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            ItemMasterMigration.EnsurePayrollTables(masterDb);
            if (DataAccess.Exists(string.Format("SELECT 1 FROM M_SHOP_SETTING WHERE ID = {0};", SettingIdRoundUnit), null, masterDb))
            {
                DataAccess.Execute(string.Format("UPDATE M_SHOP_SETTING SET USE = @U WHERE ID = {0};", SettingIdRoundUnit), new List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@U", unitMinutes)
                }, masterDb);
            }
            else
            {
                // The insert path writes ID 97 literally, and this must stay equal to
                // SettingIdRoundUnit, which the update path above uses.
                DataAccess.Execute("INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (97, '給与丸め単位(1/15/30分)', @U);", new List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@U", unitMinutes)
                }, masterDb);
            }
        }

        /// <summary>手動調整（手当・控除等）を保存（同月・同スタッフは上書き）。</summary>
        public static void SaveAdjustment(string ym, int staffId, int allowance, int deduction, string memo, string masterDb = "")
        {
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            ItemMasterMigration.EnsurePayrollTables(masterDb);
            // A null ym is stored as an empty string and the memo is trimmed.
            // CalculateMonthlyPayroll reads these rows back by YM and applies them only to staff
            // present in M_STAFF.
            DataAccess.Execute("INSERT OR REPLACE INTO M_PAYROLL_ADJUST (YM, STAFF_ID, ALLOWANCE, DEDUCTION, MEMO) VALUES (@YM, @SID, @ALW, @DED, @MEMO);", new List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@YM", ym ?? string.Empty),
                DataAccess.CreateParameter("@SID", staffId),
                DataAccess.CreateParameter("@ALW", allowance),
                DataAccess.CreateParameter("@DED", deduction),
                DataAccess.CreateParameter("@MEMO", (memo ?? string.Empty).Trim())
            }, masterDb);
        }
        #endregion

        #region 計算系
        /// <summary>
        /// 出退勤時刻（日付跨ぎ対応）から、実働分のうち深夜時間（22:00〜翌05:00）の分数を分単位で算出します。
        /// </summary>
        public static int ComputeNightMinutes(DateTime start, DateTime end)
        {
            // Equal or reversed times give 0, so callers may pass unchecked punch pairs.
            if (end <= start) return 0;
            int totalMinutes = (int)Math.Floor((end - start).TotalMinutes);
            // A span over 2880 minutes (48 hours) returns 0 outright rather than being cut to 48
            // hours, because the loop below walks every single minute.
            if (totalMinutes <= 0 || totalMinutes > 2880) return 0; // 最大48時間での安全キャップ
            int nightCount = 0;
            DateTime cur = start;
            // Each whole minute is classed by the hour it starts in. Example: 21:30 to 23:15 is
            // 105 minutes; the minutes starting 22:00 through 23:14 are night, giving 75. A minute
            // starting at 05:00 counts as day time.
            for (int i = 0; i < totalMinutes; i++)
            {
                int h = cur.Hour;
                // 22時〜翌4時59分
                if (h >= 22 || h < 5) nightCount++;
                cur = cur.AddMinutes(1);
            }
            return nightCount;
        }

        /// <summary>
        /// 指定年月（YYYYMM）のスタッフ毎の給与明細を計算します。
        /// ・勤怠（T_ATTENDANCE_RECORD）の実打刻と週間シフト（M_SHIFT）の予定を比較しての遅刻・欠勤集計
        /// ・キャストバック合算
        /// ・従業員マスターの種別・時給・深夜割増FLG・交通費・税率・厚生控除の適用
        /// </summary>
        public static List<PayrollStaffRow> CalculateMonthlyPayroll(string ym, int? overrideRoundUnit = null, string masterDb = "")
        {
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            // 起動済み経路でもスキーマが確実に揃う（軽量・毎回安全な冪等）
            ItemMasterMigration.EnsureStaffBackColumns(masterDb);
            ItemMasterMigration.EnsurePayrollTables(masterDb);
            ItemMasterMigration.EnsureShiftTable(masterDb);

            // 1. 丸め単位の決定（指定がなければ自店設定から解決）
            int roundUnit = overrideRoundUnit ?? LoadRoundUnitMinutes(masterDb);
            // An override skips storage but is still validated here; for example an override of 10
            // becomes 1.
            switch (roundUnit)
            {
                case 1:
                case 15:
                case 30:
                    break;
                default:
                    roundUnit = 1;
                    break;
            }

            // 皆勤手当（自動付与）と遅刻判定猶予の設定を読み込み（M_SHOP_SETTING ID 103〜106）
            AttendanceBonusSettings bonusSettings = LoadAttendanceBonusSettings(masterDb);

            // 2. 従業員マスターを取得
            Dictionary<int, PayrollStaffRow> pool = new Dictionary<int, PayrollStaffRow>();
            // Keys are "staffId|yyyyMMdd" strings. The shift pass later builds the same format
            // from its own date, so the two formats must stay identical. This map holds only
            // punches whose start time could be parsed.
            Dictionary<string, DateTime> clockInByStaffDate = new Dictionary<string, DateTime>(StringComparer.Ordinal);
            // Holds every punched staff-date, including those whose start time could not be
            // parsed; it decides whether a day can still be an absence.
            HashSet<string> punchStaffDate = new HashSet<string>(StringComparer.Ordinal);
            // IFNULL makes a null wage, tax or fee read as 0. A null night flag reads as 1, so the
            // night premium is on unless it is explicitly turned off.
            DataTable staffDt = DataAccess.Select(@"SELECT ID, NAME, DELETE_FLG,
                    IFNULL(STAFF_TYPE, 0) AS STAFF_TYPE, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME,
                    IFNULL(HOURLY_WAGE, 0) AS HOURLY_WAGE, IFNULL(NIGHT_PREMIUM_FLG, 1) AS NIGHT_PREMIUM_FLG,
                    IFNULL(TRANSPORT_DAILY, 0) AS TRANSPORT_DAILY, IFNULL(TAX_RATE_X100, 0) AS TAX_RATE_X100,
                    IFNULL(WELFARE_FEE_DAILY, 0) AS WELFARE_FEE_DAILY FROM M_STAFF ORDER BY DELETE_FLG ASC, ID ASC;", null, masterDb);
            // 退職済み（DELETE_FLG≠0）スタッフ。当月動きがなければ後段で一覧に含めない
            HashSet<int> deletedSet = new HashSet<int>();
            // Every master row enters the pool, retired ones included. Retired IDs are remembered
            // so that step 5 can drop them when they have no activity this month.
            foreach (DataRow r in staffDt.Rows)
            {
                int sid = Extensions.ToInt32(r["ID"].ToString());
                if (Extensions.ToInt32(r["DELETE_FLG"].ToString()) != 0) deletedSet.Add(sid);
                // Negative wage, transport, tax and welfare values from the master are raised to 0
                // here, so later multiplication never produces negative pay from master data.
                pool[sid] = new PayrollStaffRow
                {
                    StaffId = sid,
                    StaffName = r.IsNull("NAME") ? string.Format("スタッフ{0}", sid) : r["NAME"].ToString(),
                    StaffType = Extensions.ToInt32(r["STAFF_TYPE"].ToString()),
                    HomeShopName = r["HOME_SHOP_NAME"]?.ToString() ?? string.Empty,
                    HourlyWage = Math.Max(0, Extensions.ToInt32(r["HOURLY_WAGE"].ToString())),
                    NightPremiumEnabled = Extensions.ToInt32(r["NIGHT_PREMIUM_FLG"].ToString()) != 0,
                    TransportDaily = Math.Max(0, Extensions.ToInt32(r["TRANSPORT_DAILY"].ToString())),
                    TaxRateX100 = Math.Max(0, Extensions.ToInt32(r["TAX_RATE_X100"].ToString())),
                    WelfareFeeDaily = Math.Max(0, Extensions.ToInt32(r["WELFARE_FEE_DAILY"].ToString()))
                };
            }

            // 3. 手動調整（手当・控除等）を反映
            DataTable adjDt = DataAccess.Select("SELECT STAFF_ID, IFNULL(ALLOWANCE, 0) AS ALLOWANCE, IFNULL(DEDUCTION, 0) AS DEDUCTION, IFNULL(MEMO, '') AS MEMO FROM M_PAYROLL_ADJUST WHERE YM = @YM;", new List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@YM", ym)
            }, masterDb);
            // Runs before attendance is read, so an adjustment whose STAFF_ID exists only in
            // attendance or cast-back data is never applied.
            foreach (DataRow r in adjDt.Rows)
            {
                int sid = Extensions.ToInt32(r["STAFF_ID"].ToString());
                if (pool.TryGetValue(sid, out PayrollStaffRow row))
                {
                    row.ManualAllowance = Extensions.ToInt32(r["ALLOWANCE"].ToString());
                    row.ManualDeduction = Extensions.ToInt32(r["DEDUCTION"].ToString());
                    row.AdjustMemo = r["MEMO"]?.ToString() ?? string.Empty;
                }
            }

            // 4. 実打刻勤怠データを取得
            string dbFileName = ym + ".db";
            // Attendance and cast-back data live in a per-month file named ym + ".db". When that
            // file is absent both steps are skipped, everyone has zero work days, and the shift
            // pass below counts each past scheduled day as an absence.
            if (File.Exists(Functions.GetDatabaseFilePath(dbFileName)))
            {
                try
                {
                    // The DATE filter compares the first six characters with ym, so it matches
                    // only dates that begin with the year and month digits. Entry and exit come
                    // both as full datetimes and as bare times, and TOTAL serves as an HH:MM
                    // fallback.
                    string sql = @"SELECT STAFF_ID, IFNULL(STAFF_NAME, '') AS STAFF_NAME, DATE,
                        IFNULL(ENTER_DATETIME, '') AS ENT, IFNULL(EXIT_DATETIME, '') AS EXT,
                        IFNULL(ENTER_TIME, '') AS ENT_T, IFNULL(EXIT_TIME, '') AS EXT_T, IFNULL(TOTAL, '') AS TOT
                        FROM T_ATTENDANCE_RECORD WHERE SUBSTR(DATE, 1, 6) = @YM;";
                    DataTable dt = DataAccess.Select(sql, new List<System.Data.SQLite.SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@YM", ym)
                    }, dbFileName);

                    foreach (DataRow r in dt.Rows)
                    {
                        int sid = Extensions.ToInt32(r["STAFF_ID"].ToString());
                        string enDT = r["ENT"]?.ToString()?.Trim() ?? string.Empty;
                        string exDT = r["EXT"]?.ToString()?.Trim() ?? string.Empty;
                        string enT = r["ENT_T"]?.ToString()?.Trim() ?? string.Empty;
                        string exT = r["EXT_T"]?.ToString()?.Trim() ?? string.Empty;
                        string totalStr = r["TOT"]?.ToString()?.Trim() ?? string.Empty;

                        // A row counts as punched when either entry field is non-empty. Rows with
                        // no entry are skipped entirely and add no work day, hours or shift match.
                        bool punched = !(string.IsNullOrEmpty(enDT) && string.IsNullOrEmpty(enT));
                        if (!punched) continue;

                        // A punch for an ID that is not in M_STAFF creates a row with only the ID
                        // and name set. That person appears with hours but none of the master's
                        // wage, transport, tax or fee values.
                        if (!pool.TryGetValue(sid, out PayrollStaffRow p))
                        {
                            p = new PayrollStaffRow
                            {
                                StaffId = sid,
                                StaffName = string.IsNullOrWhiteSpace(r["STAFF_NAME"]?.ToString()) ? string.Format("スタッフ{0}", sid) : r["STAFF_NAME"].ToString()
                            };
                            pool[sid] = p;
                        }
                        // WorkDays counts punched rows, not distinct dates. It drives the
                        // transport total, the welfare total and the perfect-attendance threshold.
                        p.WorkDays++;

                        // 遅刻判定用の出勤打刻時刻を集約（メモリ上のみ、DB永続化しない）
                        string yyyymmdd6 = (r["DATE"]?.ToString() ?? string.Empty).Replace("/", "").Replace("-", "").Trim();
                        if (yyyymmdd6.Length == 8)
                        {
                            string punchKey = string.Format("{0}|{1}", sid, yyyymmdd6);
                            punchStaffDate.Add(punchKey);
                            // TryParsePunchStart が ENTER_DATETIME の DateTime.TryParse と
                            // yyyyMMdd+ENTER_TIME の 2 経路から読み取る
                            if (TryParsePunchStart(yyyymmdd6, enDT, enT, out DateTime punchStart))
                            {
                                // When a staff member has several punched rows on one date, the
                                // earliest start is kept, so lateness is measured from the first
                                // clock-in.
                                if (!clockInByStaffDate.TryGetValue(punchKey, out DateTime existing) || punchStart < existing)
                                {
                                    clockInByStaffDate[punchKey] = punchStart;
                                }
                            }
                        }

                        int totalMin = 0;
                        int nightMin = 0;

                        // Full datetimes take priority and also yield night minutes. The TOTAL
                        // fallback gives work minutes only, so rows that use it never add night
                        // premium.
                        if (DateTime.TryParse(enDT, out DateTime start) && DateTime.TryParse(exDT, out DateTime end) && end > start)
                        {
                            totalMin = (int)Math.Floor((end - start).TotalMinutes);
                            nightMin = ComputeNightMinutes(start, end);
                        }
                        else if (TryParseHhMm(totalStr, out int hhMinutes))
                        {
                            totalMin = hhMinutes;
                        }

                        if (totalMin > 0)
                        {
                            // Each record is truncated down to the unit before summing. Example
                            // with unit 15: 487 worked and 95 night minutes become 480 and 90.
                            // With unit 1 both stay unchanged.
                            int roundedTotal = (roundUnit > 1) ? (totalMin / roundUnit) * roundUnit : totalMin;
                            int roundedNight = (roundUnit > 1) ? (nightMin / roundUnit) * roundUnit : nightMin;
                            // Keeps the night minutes of a record within its rounded total before
                            // both are added to the month's sums.
                            if (roundedNight > roundedTotal) roundedNight = roundedTotal;

                            p.TotalMinutes += roundedTotal;
                            p.NightMinutes += roundedNight;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure partway leaves the records already processed in the pool, and
                    // cast-back loading below still runs.
                    AppLogger.Error("PayrollManager attendance load failed", ex);
                }

                // キャストバックの反映（集計は CastBackCalculator 側）
                try
                {
                    // Cast-back totals overwrite the four back fields rather than adding to them.
                    // A summary for an unknown ID creates a row that carries the summary's name,
                    // type and shop.
                    ObtaFen.Net.Forms.CastBackReport backReport = ObtaFen.Net.Forms.CastBackCalculator.Calculate(masterDb, dbFileName, null);
                    foreach (ObtaFen.Net.Forms.CastBackSummary s in backReport.Summaries)
                    {
                        if (!pool.TryGetValue(s.StaffId, out PayrollStaffRow p))
                        {
                            p = new PayrollStaffRow
                            {
                                StaffId = s.StaffId,
                                StaffName = s.StaffName,
                                StaffType = s.StaffType,
                                HomeShopName = s.HomeShopName
                            };
                            pool[s.StaffId] = p;
                        }
                        p.NominationBack = s.NominationBack;
                        p.DrinkBack = s.DrinkBack;
                        p.BottleBack = s.BottleBack;
                        p.BackTotal = s.TotalBack;
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.Error("PayrollManager cast back load failed", ex);
                }
            }

            // 4.5 週間シフト（M_SHIFT）による「予定時間 vs 実際の打刻」比較計算
            // 出勤予定があるのに打刻がない日（前日以前）→ 欠勤として集計
            // 打刻がある場合は、実打刻時刻−予定出勤時刻を分で算出し、猶予を超えた分を遅刻として集計
            try
            {
                DataTable shiftDt = DataAccess.Select("SELECT DAY, STAFF_ID, IFNULL(SHIFT_TEXT, '') AS SHIFT_TEXT, IFNULL(START_TIME, '') AS START_TIME FROM M_SHIFT WHERE YM = @YM;", new List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@YM", ym)
                }, masterDb);

                // OverrideTodayForTest lets tests fix the absence cutoff; only the date part takes
                // part in comparisons.
                DateTime todayLocal = (OverrideTodayForTest ?? DateTime.Now).Date;
                // Year and month come from ym. If ym is not six characters or does not parse, the
                // current or overridden year and month are used instead. daysInMonth uses the
                // month clamped to 1..12.
                int myy = (ym.Length == 6 && int.TryParse(ym.Substring(0, 4), out int yA)) ? yA : todayLocal.Year;
                int mym = (ym.Length == 6 && int.TryParse(ym.Substring(4, 2), out int yB)) ? yB : todayLocal.Month;
                int daysInMonth = DateTime.DaysInMonth(myy, Math.Max(1, Math.Min(12, mym)));

                foreach (DataRow r in shiftDt.Rows)
                {
                    int sid = Extensions.ToInt32(r["STAFF_ID"].ToString());
                    int day = Extensions.ToInt32(r["DAY"].ToString());
                    // Days outside the month, such as 31 in a 30-day month, are ignored.
                    if (day < 1 || day > daysInMonth) continue;
                    // Shift rows for IDs not already in the pool are skipped; shifts alone never
                    // create rows.
                    if (!pool.TryGetValue(sid, out PayrollStaffRow p)) continue;

                    // 出勤予定のないシフトは比較対象外
                    string shiftText = (r["SHIFT_TEXT"]?.ToString() ?? string.Empty).Trim();
                    string shiftStart = (r["START_TIME"]?.ToString() ?? string.Empty).Trim();
                    if (!IsScheduledWorkShift(shiftText, shiftStart)) continue;

                    DateTime shiftDate = new DateTime(myy, mym, day);
                    string yyyymmdd8 = shiftDate.ToString("yyyyMMdd");
                    string key = string.Format("{0}|{1}", sid, yyyymmdd8);

                    // Every scheduled day counts here, whether it was worked or not.
                    p.ScheduledShiftDays++;

                    // A punch on the date prevents an absence even when its start could not be
                    // parsed. Lateness is measured only when both the scheduled start and the
                    // punch start are known.
                    if (punchStaffDate.Contains(key))
                    {
                        // 打刻あり → 予定出勤時刻（日付跨ぎ対応）と実打刻起点の差分を計算
                        if (TryBuildShiftStartDateTime(shiftDate, shiftStart, out DateTime scheduledStart)
                            && clockInByStaffDate.TryGetValue(key, out DateTime actualStart))
                        {
                            // Example: scheduled 20:00, first clock-in 20:07, grace 5. Since 7 >
                            // 5, LateCount rises by 1 and 7 minutes are added. Arriving early
                            // gives a negative value and is never late; arriving exactly at the
                            // grace value is not late either.
                            double lateMin = (actualStart - scheduledStart).TotalMinutes;
                            if (lateMin > bonusSettings.LateGraceMinutes && lateMin < 720) // 12時間以上の差は遅刻として扱わない
                            {
                                p.LateCount++;
                                p.LateTotalMinutes += (int)Math.Floor(lateMin);
                            }
                        }
                    }
                    else if (shiftDate < todayLocal) // 当日以降はまだ欠勤を確定しない
                    {
                        // A missing punch on a past date counts as an absence whatever the reason,
                        // because only the shift text and start time decide whether the day was
                        // scheduled.
                        p.AbsentCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here keeps the late and absent counts gathered so far, and every row
                // is still priced below.
                AppLogger.Error("PayrollManager shift comparison failed", ex);
            }

            // 5. 割増・税計算の確定処理
            List<PayrollStaffRow> finalRows = new List<PayrollStaffRow>();
            // Rows are priced in ascending staff ID order, which is also the order of the returned
            // list and therefore of the exports.
            foreach (PayrollStaffRow p in pool.Values.OrderBy(x => x.StaffId))
            {
                // 当月動きのない退職済み（DELETE_FLG≠0）スタッフは一覧に含めない
                bool hasActivity = p.WorkDays > 0 || p.BackTotal > 0 || p.ManualAllowance != 0 || p.ManualDeduction != 0;
                if (deletedSet.Contains(p.StaffId) && !hasActivity) continue;

                // 基本給（総勤務分 * 時給）
                p.BaseWage = (int)Math.Round((p.TotalMinutes / 60.0) * p.HourlyWage, MidpointRounding.AwayFromZero);
                // 深夜割増（深夜分 * 時給 * 0.25）
                p.NightAllowance = p.NightPremiumEnabled ? (int)Math.Round((p.NightMinutes / 60.0) * p.HourlyWage * 0.25, MidpointRounding.AwayFromZero) : 0;
                // 交通費
                p.TransportTotal = p.WorkDays * p.TransportDaily;
                // 厚生控除
                p.WelfareTotal = p.WorkDays * p.WelfareFeeDaily;

                // 皆勤手当（自動付与）: 社員のみ＋当月出勤がしきい日数以上＋遅刻欠勤なしの場合にプラス
                if (bonusSettings.PerfectBonusEnabled
                    && bonusSettings.PerfectBonusAmount > 0
                    && p.StaffType == 0
                    && p.WorkDays >= bonusSettings.PerfectBonusMinDays
                    && p.LateCount == 0
                    && p.AbsentCount == 0)
                {
                    // All conditions must hold together. A single late arrival or one past absence
                    // forfeits the whole amount, and staff types other than 0 never receive it.
                    p.PerfectAttendanceBonus = bonusSettings.PerfectBonusAmount;
                }
                else
                {
                    p.PerfectAttendanceBonus = 0;
                }

                // The taxable base excludes transport, and negative adjustments can lower it but
                // not below 0. Tax is that base times TaxRateX100 / 10000, floored: a rate of 1021
                // on 200000 gives 20420.
                int totalGross = Math.Max(0, p.BaseWage + p.NightAllowance + p.BackTotal + p.PerfectAttendanceBonus + p.ManualAllowance);
                // 源泉徴収（総額に対する % ※税率x100を10000で除算）
                p.WithholdingTax = (p.TaxRateX100 > 0) ? (int)Math.Floor(totalGross * (p.TaxRateX100 / 10000.0)) : 0;
                
                finalRows.Add(p);
            }
            // The exports read GrossPay, TotalDeduction and NetPay from each row; the local total
            // above only feeds the withholding tax.
            return finalRows;
        }

        /// <summary>
        /// 週間シフト行（STAFF_ID+DAY）が「出勤予定あり」であるか判定します。
        /// M_SHIFT.SHIFT_TEXT は自由テキストであり、開始時刻は START_TIME 列を優先する。
        /// </summary>
        private static bool IsScheduledWorkShift(string shiftText, string startTime)
        {
            // A START_TIME that parses marks the day as scheduled even when the text says a day
            // off, for example '休' together with '20:00'.
            if (!string.IsNullOrWhiteSpace(startTime) && TryParseHhMm(startTime, out _)) return true;
            if (string.IsNullOrWhiteSpace(shiftText)) return false;
            // Matching is against the whole trimmed, upper-cased string, so 'off' matches 'OFF',
            // but '休日' or '公休日' are not in the list and count as scheduled.
            string t = shiftText.Trim().ToUpperInvariant();
            // 休日・有給・OFF等の記号は予定外として扱う
            if (t == "休" || t == "公休" || t == "休み" || t == "有給" || t == "有休" || t == "OFF" || t == "-" || t == "×" || t == "✕") return false;
            // Any other non-empty text, such as a free-form note, counts as scheduled even without
            // a start time. Such a day can produce an absence but never a lateness.
            return true;
        }

        /// <summary>
        /// 週間シフトの出勤日付＋START_TIME（HH:MM）から、日付跨ぎ対応の予定出勤DateTimeを構築する。
        /// 24時以上（25:00=翌1時）および6時未満は翌日扱い、それ以外は当日の開始とし、
        /// CalculateMonthlyPayroll の打刻基準と整合させる。
        /// </summary>
        private static bool TryBuildShiftStartDateTime(DateTime shiftDate, string startTime, out DateTime dt)
        {
            dt = DateTime.MinValue;
            // Parsing goes through TryParseHhMm, so '25:00' becomes 1500 minutes and hours above
            // 23 are accepted.
            if (!TryParseHhMm(startTime, out int totalMin)) return false;
            int h = totalMin / 60;
            int m = totalMin % 60;
            // Examples for shift day D: '25:00' gives D+1 01:00, '03:30' gives D+1 03:30, '20:00'
            // gives D 20:00. The 6 o'clock boundary matches TryParsePunchStart, so both sides of
            // the lateness difference land on the same night.
            if (h >= 24)
            {
                DateTime plusDay = shiftDate.AddDays(1);
                plusDay = plusDay.AddHours(h - 24);
                dt = plusDay.AddMinutes(m);
            }
            else if (h < 6)
            {
                DateTime plusDay = shiftDate.AddDays(1);
                plusDay = plusDay.AddHours(h);
                dt = plusDay.AddMinutes(m);
            }
            else
            {
                DateTime plusDay = shiftDate;
                plusDay = plusDay.AddHours(h);
                dt = plusDay.AddMinutes(m);
            }
            return true;
        }

        /// <summary>打刻レコード（yyyyMMdd[ENTER_DATETIME/ENTER_TIME]）から出勤打刻起点のDateTimeを解決する。日付跨ぎを維持。失敗時はfalse。</summary>
        private static bool TryParsePunchStart(string yyyymmdd, string entDatetime, string entTime, out DateTime dt)
        {
            dt = DateTime.MinValue;
            // A parseable ENTER_DATETIME wins outright and keeps its own date. The ENTER_TIME path
            // is used only when that field is empty or does not parse.
            if (!string.IsNullOrWhiteSpace(entDatetime) && DateTime.TryParse(entDatetime, out DateTime v1)) { dt = v1; return true; }
            if (yyyymmdd.Length == 8 && DateTime.TryParseExact(yyyymmdd, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime baseDay)
                && TryParseHhMm(entTime, out int mi))
            {
                int hh = mi / 60, mm = mi % 60;
                // Times before 06:00 belong to the next calendar day: '02:15' on date D becomes
                // D+1 02:15, while '19:00' stays on D.
                DateTime built = (hh >= 6) ? baseDay.AddHours(hh).AddMinutes(mm) : baseDay.AddDays(1).AddHours(hh).AddMinutes(mm);
                dt = built;
                return true;
            }
            return false;
        }

        private static bool TryParseHhMm(string hhmm, out int minutes)
        {
            minutes = 0;
            if (string.IsNullOrWhiteSpace(hhmm)) return false;
            // Exactly one colon is required: '20:30' gives 1230, while '8' and '20:30:00' fail.
            // Hours are not limited, so '25:00' gives 1500. A negative result is raised to 0 but
            // still reported as success.
            string[] p = hhmm.Split(':');
            if (p.Length == 2 && int.TryParse(p[0], out int hh) && int.TryParse(p[1], out int mm))
            {
                minutes = Math.Max(0, hh * 60 + mm);
                return true;
            }
            return false;
        }
        #endregion

        #region 書類生成系（Excel一覧・個人別給与明細）
        /// <summary>
        /// 全スタッフの月次給与一覧表をExcelとして出力します。出力先未指定時はデスクトップの「給与明細」フォルダに保存。
        /// </summary>
        public static string ExportMonthlyPayrollExcel(string ym, List<PayrollStaffRow> rows, int roundUnit, string outputPath = null)
        {
            // The folder is created on every call and forms the default path when outputPath is
            // blank; a supplied outputPath is used as given.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "給与明細");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            if (string.IsNullOrWhiteSpace(outputPath)) outputPath = Path.Combine(dir, "月次給与一覧_" + ym + ".xlsx");

            // A six-character ym in yyyyMM form is labelled yyyy年MM月; anything else is shown
            // exactly as passed.
            string monthLabel = (ym.Length == 6) ? ym.Substring(0, 4) + "年" + ym.Substring(4, 2) + "月" : ym;
            string shopName = GetShopName();

            using (XSSFWorkbook wb = new XSSFWorkbook())
            {
                var sh = wb.CreateSheet("給与支給一覧");
                sh.DisplayGridlines = true;

                // --- スタイル定義 ---
                NPOI.SS.UserModel.IFont titleFont = wb.CreateFont();
                titleFont.FontName = "メイリオ";
                titleFont.FontHeightInPoints = 14;
                titleFont.IsBold = true;

                NPOI.SS.UserModel.IFont headerFont = wb.CreateFont();
                headerFont.FontName = "メイリオ";
                headerFont.FontHeightInPoints = 10;
                headerFont.IsBold = true;
                headerFont.Color = NPOI.SS.UserModel.IndexedColors.White.Index;

                NPOI.SS.UserModel.IFont cellFont = wb.CreateFont();
                cellFont.FontName = "メイリオ";
                cellFont.FontHeightInPoints = 10;

                NPOI.SS.UserModel.IFont boldCellFont = wb.CreateFont();
                boldCellFont.FontName = "メイリオ";
                boldCellFont.FontHeightInPoints = 10;
                boldCellFont.IsBold = true;

                NPOI.SS.UserModel.ICellStyle titleStyle = wb.CreateCellStyle();
                titleStyle.SetFont(titleFont);

                NPOI.SS.UserModel.ICellStyle headerStyle = wb.CreateCellStyle();
                headerStyle.SetFont(headerFont);
                headerStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.DarkBlue.Index;
                headerStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                headerStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                headerStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                SetThinBorders(headerStyle);

                NPOI.SS.UserModel.ICellStyle leftCellStyle = wb.CreateCellStyle();
                leftCellStyle.SetFont(cellFont);
                leftCellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                SetThinBorders(leftCellStyle);
                
                NPOI.SS.UserModel.ICellStyle c1 = wb.CreateCellStyle();
                c1.SetFont(cellFont);
                c1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                c1.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                SetThinBorders(c1);

                NPOI.SS.UserModel.ICellStyle r1 = wb.CreateCellStyle();
                r1.SetFont(cellFont);
                r1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
                r1.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                // Money cells stay numeric with a thousands-separator format, so they can still be
                // summed or sorted in the spreadsheet.
                r1.DataFormat = wb.CreateDataFormat().GetFormat("#,##0");
                SetThinBorders(r1);

                NPOI.SS.UserModel.ICellStyle netRightStyle = wb.CreateCellStyle();
                netRightStyle.SetFont(boldCellFont);
                netRightStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
                netRightStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                netRightStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.LightCornflowerBlue.Index;
                netRightStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                netRightStyle.DataFormat = wb.CreateDataFormat().GetFormat("#,##0");
                SetThinBorders(netRightStyle);

                NPOI.SS.UserModel.ICellStyle totalRowStyle = wb.CreateCellStyle();
                totalRowStyle.SetFont(boldCellFont);
                totalRowStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
                totalRowStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                totalRowStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.Grey25Percent.Index;
                totalRowStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                totalRowStyle.DataFormat = wb.CreateDataFormat().GetFormat("#,##0");
                SetThinBorders(totalRowStyle);

                // タイトル
                NPOI.SS.UserModel.IRow tr = sh.CreateRow(0);
                tr.HeightInPoints = 26;
                NPOI.SS.UserModel.ICell c0 = tr.CreateCell(0);
                c0.SetCellValue(shopName + "  " + monthLabel + " 給与支給一覧表（丸め単位：" + roundUnit + "分）");
                c0.CellStyle = titleStyle;
                // The title is merged across columns 0 to 17, the full width of the 18 headers
                // below; changing the header count means changing this range too.
                sh.AddMergedRegion(new CellRangeAddress(0, 0, 0, 17));

                // ヘッダ行
                string[] headers = new string[] { "ID", "スタッフ名", "区分", "出勤日", "実働時間", "深夜時間", "遅刻・欠勤", "時給", "基本給", "深夜手当", "バック合計", "交通費", "皆勤手当", "その他手当", "源泉税", "厚生・控除", "差引支給額", "備考" };
                // Row 1 is left blank as a spacer, headers sit in row 2, and data starts at row 3.
                NPOI.SS.UserModel.IRow hr = sh.CreateRow(2);
                hr.HeightInPoints = 24;
                for (int i = 0; i < headers.Length; i++)
                {
                    NPOI.SS.UserModel.ICell cell = hr.CreateCell(i);
                    cell.SetCellValue(headers[i]);
                    cell.CellStyle = headerStyle;
                }

                int rIdx = 3;
                foreach (PayrollStaffRow p in rows)
                {
                    NPOI.SS.UserModel.IRow row = sh.CreateRow(rIdx++);
                    row.HeightInPoints = 21;
                    // This column order must match the headers array index by index, and the
                    // totals row below repeats the same order.
                    SetCell(row, 0, p.StaffId, c1);
                    SetCell(row, 1, p.StaffName, leftCellStyle);
                    SetCell(row, 2, p.StaffTypeLabel, c1);
                    SetCell(row, 3, p.WorkDays, c1);
                    SetCell(row, 4, p.WorkTimeText, c1);
                    SetCell(row, 5, p.NightTimeText, c1);
                    SetCell(row, 6, p.LateAbsentSummary, c1);
                    SetCell(row, 7, p.HourlyWage, r1);
                    SetCell(row, 8, p.BaseWage, r1);
                    SetCell(row, 9, p.NightAllowance, r1);
                    SetCell(row, 10, p.BackTotal, r1);
                    SetCell(row, 11, p.TransportTotal, r1);
                    SetCell(row, 12, p.PerfectAttendanceBonus, r1);
                    SetCell(row, 13, p.ManualAllowance, r1);
                    SetCell(row, 14, p.WithholdingTax, r1);
                    // This column combines welfare and manual deduction, while withholding tax has
                    // its own column 14.
                    SetCell(row, 15, p.WelfareTotal + p.ManualDeduction, r1);
                    SetCell(row, 16, p.NetPay, netRightStyle);
                    SetCell(row, 17, p.AdjustMemo ?? string.Empty, leftCellStyle);
                }

                // The totals row directly follows the last data row; with no rows it lands on row
                // 3 and shows 0名 with zero sums.
                NPOI.SS.UserModel.IRow tot = sh.CreateRow(rIdx);
                tot.HeightInPoints = 24;
                SetCell(tot, 0, "合計", totalRowStyle);
                SetCell(tot, 1, string.Format("{0}名", rows.Count), totalRowStyle);
                SetCell(tot, 2, "", totalRowStyle);
                SetCell(tot, 3, rows.Sum(x => x.WorkDays), totalRowStyle);
                // Minutes are summed first and formatted once, so the total is not built from
                // rounded text per row.
                SetCell(tot, 4, PayrollStaffRow.FormatMinutes(rows.Sum(x => x.TotalMinutes)), totalRowStyle);
                SetCell(tot, 5, PayrollStaffRow.FormatMinutes(rows.Sum(x => x.NightMinutes)), totalRowStyle);
                SetCell(tot, 6, string.Format("遅{0}/欠{1}", rows.Sum(x => x.LateCount), rows.Sum(x => x.AbsentCount)), totalRowStyle);
                SetCell(tot, 7, "", totalRowStyle);
                SetCell(tot, 8, rows.Sum(x => x.BaseWage), totalRowStyle);
                SetCell(tot, 9, rows.Sum(x => x.NightAllowance), totalRowStyle);
                SetCell(tot, 10, rows.Sum(x => x.BackTotal), totalRowStyle);
                SetCell(tot, 11, rows.Sum(x => x.TransportTotal), totalRowStyle);
                SetCell(tot, 12, rows.Sum(x => x.PerfectAttendanceBonus), totalRowStyle);
                SetCell(tot, 13, rows.Sum(x => x.ManualAllowance), totalRowStyle);
                SetCell(tot, 14, rows.Sum(x => x.WithholdingTax), totalRowStyle);
                SetCell(tot, 15, rows.Sum(x => x.WelfareTotal + x.ManualDeduction), totalRowStyle);
                SetCell(tot, 16, rows.Sum(x => x.NetPay), totalRowStyle);
                SetCell(tot, 17, "", totalRowStyle);

                // Widths are given in characters; NPOI takes units of 1/256 of a character, hence
                // the multiplication by 256.
                int[] widths = new int[] { 6, 18, 12, 8, 11, 11, 14, 11, 13, 12, 13, 11, 12, 12, 11, 12, 15, 22 };
                for (int i = 0; i < widths.Length; i++) sh.SetColumnWidth(i, widths[i] * 256);

                // FileMode.Create replaces any existing file at the path, and the workbook is
                // written only after every sheet and cell is built.
                using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                {
                    wb.Write(fs);
                }
            }
            return outputPath;
        }

        /// <summary>
        /// スタッフ毎の給与明細を「1人1シート」のExcelとして一括出力します。
        /// </summary>
        public static string ExportPersonalPayslipsExcel(string ym, List<PayrollStaffRow> rows, int roundUnit, string outputPath = null)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "給与明細");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            if (string.IsNullOrWhiteSpace(outputPath)) outputPath = Path.Combine(dir, "個人別給与明細_" + ym + ".xlsx");

            // Same yyyyMM check as the summary export, but the label ends in 月分 for the payslip
            // title.
            string monthLabel = (ym.Length == 6) ? ym.Substring(0, 4) + "年" + ym.Substring(4, 2) + "月分" : ym;
            string shopName = GetShopName();

            using (XSSFWorkbook wb = new XSSFWorkbook())
            {
                // フォント・スタイル定義
                NPOI.SS.UserModel.IFont boldFont = wb.CreateFont();
                boldFont.FontName = "メイリオ";
                boldFont.FontHeightInPoints = 14;
                boldFont.IsBold = true;

                NPOI.SS.UserModel.IFont headerFont = wb.CreateFont();
                headerFont.FontName = "メイリオ";
                headerFont.FontHeightInPoints = 10;
                headerFont.IsBold = true;
                headerFont.Color = NPOI.SS.UserModel.IndexedColors.White.Index;

                NPOI.SS.UserModel.IFont labelFont = wb.CreateFont();
                labelFont.FontName = "メイリオ";
                labelFont.FontHeightInPoints = 10;

                NPOI.SS.UserModel.IFont valueFont = wb.CreateFont();
                valueFont.FontName = "メイリオ";
                valueFont.FontHeightInPoints = 13;
                valueFont.IsBold = true;

                NPOI.SS.UserModel.ICellStyle shopNameStyle = wb.CreateCellStyle();
                shopNameStyle.SetFont(boldFont);
                shopNameStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                NPOI.SS.UserModel.ICellStyle sectionHeaderStyle = wb.CreateCellStyle();
                sectionHeaderStyle.SetFont(headerFont);
                sectionHeaderStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.DarkBlue.Index;
                sectionHeaderStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                SetThinBorders(sectionHeaderStyle);

                NPOI.SS.UserModel.ICellStyle labelCellStyle = wb.CreateCellStyle();
                labelCellStyle.SetFont(labelFont);
                labelCellStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.Grey25Percent.Index;
                labelCellStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                SetThinBorders(labelCellStyle);

                NPOI.SS.UserModel.ICellStyle valCellStyle = wb.CreateCellStyle();
                valCellStyle.SetFont(labelFont);
                valCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
                SetThinBorders(valCellStyle);

                NPOI.SS.UserModel.ICellStyle moneyStyle = wb.CreateCellStyle();
                moneyStyle.SetFont(labelFont);
                moneyStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
                moneyStyle.DataFormat = wb.CreateDataFormat().GetFormat("¥#,##0");
                SetThinBorders(moneyStyle);

                NPOI.SS.UserModel.ICellStyle netLabelStyle = wb.CreateCellStyle();
                netLabelStyle.SetFont(valueFont);
                netLabelStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.LightCornflowerBlue.Index;
                netLabelStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                SetThinBorders(netLabelStyle);

                NPOI.SS.UserModel.ICellStyle netValueStyle = wb.CreateCellStyle();
                netValueStyle.SetFont(valueFont);
                netValueStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;
                netValueStyle.FillForegroundColor = NPOI.SS.UserModel.IndexedColors.LightCornflowerBlue.Index;
                netValueStyle.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                netValueStyle.DataFormat = wb.CreateDataFormat().GetFormat("¥#,##0");
                SetThinBorders(netValueStyle);

                // Sheet names are compared ignoring case, so two staff whose names differ only in
                // letter case still get separate sheet names.
                HashSet<string> usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (PayrollStaffRow p in rows)
                {
                    // The sheet name is ID plus staff name, with characters that sheet names
                    // reject replaced and the length cut to 30.
                    string baseName = SanitizeSheetName(string.Format("{0}_{1}", p.StaffId, p.StaffName));
                    string name = baseName;
                    int suffix = 2;
                    while (usedNames.Contains(name)) name = SanitizeSheetName(string.Format("{0}_{1}", baseName, suffix++));
                    usedNames.Add(name);

                    var sh = wb.CreateSheet(name);
                    sh.SetColumnWidth(0, 24 * 256);
                    sh.SetColumnWidth(1, 20 * 256);

                    NPOI.SS.UserModel.IRow titleRow = sh.CreateRow(0);
                    titleRow.HeightInPoints = 28;
                    NPOI.SS.UserModel.ICell tc = titleRow.CreateCell(0);
                    tc.SetCellValue("給 与 明 細 書（" + monthLabel + "）");
                    tc.CellStyle = shopNameStyle;
                    sh.AddMergedRegion(new CellRangeAddress(0, 0, 0, 1));

                    NPOI.SS.UserModel.IRow shopRow = sh.CreateRow(1);
                    shopRow.CreateCell(0).SetCellValue("店舗：" + shopName);
                    NPOI.SS.UserModel.ICell nameCell = shopRow.CreateCell(1);
                    nameCell.SetCellValue("氏名：" + p.StaffName + " 様");

                    // r is the running row index. AddSection and AddKV advance it, and each r += 1
                    // leaves one blank row between sections.
                    int r = 3;
                    AddSection(sh, ref r, "■ 勤怠・単価", sectionHeaderStyle);
                    AddKV(sh, ref r, "出勤日数", string.Format("{0} 日", p.WorkDays), labelCellStyle, valCellStyle);
                    AddKV(sh, ref r, string.Format("実働時間（{0}分丸め）", roundUnit), p.WorkTimeText, labelCellStyle, valCellStyle);
                    AddKV(sh, ref r, "うち深夜時間（22〜5時）", p.NightTimeText, labelCellStyle, valCellStyle);
                    AddKV(sh, ref r, "遅刻・欠勤（シフト比）", p.LateAbsentSummary, labelCellStyle, valCellStyle);
                    AddKV(sh, ref r, "基本時給", p.HourlyWage, labelCellStyle, moneyStyle);
                    r += 1;

                    AddSection(sh, ref r, "■ 支給の部", sectionHeaderStyle);
                    AddKV(sh, ref r, "基本給（時給×実働）", p.BaseWage, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "深夜割増手当（+25%）", p.NightAllowance, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "キャストバック合計", p.BackTotal, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "交通費", p.TransportTotal, labelCellStyle, moneyStyle);
                    // The bonus line appears only when positive, so for staff without it the rows
                    // below move up by one.
                    if (p.PerfectAttendanceBonus > 0) AddKV(sh, ref r, "皆勤手当（プラス評価）", p.PerfectAttendanceBonus, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "その他手当", p.ManualAllowance, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "総支給額", p.GrossPay, labelCellStyle, moneyStyle);
                    r += 1;

                    AddSection(sh, ref r, "■ 控除の部", sectionHeaderStyle);
                    // TaxRateX100 is shown as a percentage with up to two decimals: 1021 appears
                    // as 10.21%, 1000 as 10%.
                    AddKV(sh, ref r, string.Format("源泉徴収税（{0:0.##}%）", p.TaxRateX100 / 100.0), p.WithholdingTax, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "厚生費・送り代", p.WelfareTotal, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "前借・日払い等控除", p.ManualDeduction, labelCellStyle, moneyStyle);
                    AddKV(sh, ref r, "控除合計", p.TotalDeduction, labelCellStyle, moneyStyle);
                    r += 1;

                    NPOI.SS.UserModel.IRow netRow = sh.CreateRow(r++);
                    netRow.HeightInPoints = 28;
                    SetCell(netRow, 0, "差引支給額", netLabelStyle);
                    SetCell(netRow, 1, p.NetPay, netValueStyle);

                    // The memo goes two rows below the net pay row, leaving one blank row between
                    // them.
                    if (!string.IsNullOrWhiteSpace(p.AdjustMemo))
                    {
                        r++;
                        sh.CreateRow(r).CreateCell(0).SetCellValue("備考：" + p.AdjustMemo);
                    }
                }
                using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                {
                    wb.Write(fs);
                }
            }

            return outputPath;
        }

        // 個人別給与明細の印刷用レシート（ReceiptDirectPrinter）を構築する。
        public static ReceiptDirectPrinter BuildPersonalPayslip(string ym, PayrollStaffRow row, int roundUnit)
        {
            string monthLabel = (ym.Length == 6) ? ym.Substring(0, 4) + "年" + ym.Substring(4, 2) + "月分" : ym;
            string shopName = GetShopName();

            // The caller owns the returned printer and must dispose it, as PrintPersonalPayslip
            // does.
            ReceiptDirectPrinter rp = new ReceiptDirectPrinter();
            rp.AddTitle("給 与 明 細 書", 12.5f);
            rp.AddText(row.StaffName + " 様", 11f, true, ReceiptDirectPrinter.TextAlign.Center, 1f, 0.4f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (!string.IsNullOrWhiteSpace(shopName)) rp.AddText("店舗：" + shopName, 8.5f, true, ReceiptDirectPrinter.TextAlign.Left, 0.3f, 0.2f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            rp.AddText(string.Format("対象月：{0}（{1}分丸め）", monthLabel, roundUnit), 8.5f, false, ReceiptDirectPrinter.TextAlign.Left, 0.2f, 0.2f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            // The output timestamp uses the real clock, not OverrideTodayForTest.
            rp.AddText(string.Format("出力：{0:yyyy/MM/dd HH:mm}", DateTime.Now), 8, false, ReceiptDirectPrinter.TextAlign.Left, 0.1f, 0.8f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.Thin);

            rp.AddText("■ 勤怠・単価", 8.5f, true, ReceiptDirectPrinter.TextAlign.Left, 0.6f, 0.3f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            rp.AddKeyValue("出勤日数", string.Format("{0} 日", row.WorkDays), 8.5f, 8.5f, false, true, 0.5f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            rp.AddKeyValue("実働 / 深夜", row.WorkTimeText + " / " + row.NightTimeText, 8.5f, 8.5f, false, true, 0.45f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            // The late/absent line is left out for staff with no lateness, no absence and no
            // bonus.
            if (row.LateCount > 0 || row.AbsentCount > 0 || row.PerfectAttendanceBonus > 0) rp.AddKeyValue("遅刻・欠勤", row.LateAbsentSummary, 8.5f, 8.5f, false, true, 0.48f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            // {0:C0} formats with the current culture's currency symbol and no decimal places.
            rp.AddKeyValue("基本時給", string.Format("{0:C0}", row.HourlyWage), 8.5f, 8.5f, false, true, 0.5f, 0.2f, 0.6f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.Dotted);

            rp.AddText("■ 支給の部", 8.5f, true, ReceiptDirectPrinter.TextAlign.Left, 0.6f, 0.3f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            rp.AddKeyValue("基本給", string.Format("{0:C0}", row.BaseWage), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            // Zero-valued earning lines are omitted, while basic wage and gross pay always print.
            // The manual allowance prints whenever it is nonzero, negative values included.
            if (row.NightAllowance > 0) rp.AddKeyValue("深夜手当(+25%)", string.Format("{0:C0}", row.NightAllowance), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (row.BackTotal > 0) rp.AddKeyValue("バック合計", string.Format("{0:C0}", row.BackTotal), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (row.TransportTotal > 0) rp.AddKeyValue("交通費", string.Format("{0:C0}", row.TransportTotal), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (row.PerfectAttendanceBonus > 0) rp.AddKeyValue("皆勤手当", string.Format("{0:C0}", row.PerfectAttendanceBonus), 8.5f, 8.5f, false, true, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (row.ManualAllowance != 0) rp.AddKeyValue("その他手当", string.Format("{0:C0}", row.ManualAllowance), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            rp.AddKeyValue("総支給額", string.Format("{0:C0}", row.GrossPay), 9f, 9.5f, true, true, 0.5f, 0.5f, 0.7f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.Dotted);

            rp.AddText("■ 控除の部", 8.5f, true, ReceiptDirectPrinter.TextAlign.Left, 0.6f, 0.3f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            // Deduction lines put a minus sign in front of the formatted amount. The total prints
            // even when it is zero.
            if (row.WithholdingTax > 0) rp.AddKeyValue("源泉徴収税", string.Format("-{0:C0}", row.WithholdingTax), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (row.WelfareTotal > 0) rp.AddKeyValue("厚生費・送り", string.Format("-{0:C0}", row.WelfareTotal), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            if (row.ManualDeduction != 0) rp.AddKeyValue("前借・控除", string.Format("-{0:C0}", row.ManualDeduction), 8.5f, 8.5f, false, false, 0.52f, 0.2f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            rp.AddKeyValue("控除合計", string.Format("-{0:C0}", row.TotalDeduction), 9f, 9.5f, true, true, 0.5f, 0.5f, 0.7f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);

            rp.AddKeyValue("差引支給額", string.Format("{0:C0}", row.NetPay), 10.5f, 12f, true, true, 0.45f, 1.5f, 1.5f, ReceiptDirectPrinter.RuleStyle.Thin, ReceiptDirectPrinter.RuleStyle.Double);

            if (!string.IsNullOrWhiteSpace(row.AdjustMemo)) rp.AddText("備考：" + row.AdjustMemo, 8f, false, ReceiptDirectPrinter.TextAlign.Left, 0.6f, 0.4f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);

            rp.AddCutFeed(null);

            return rp;
        }

        /// <summary>
        /// A null row prints nothing. The built printer is disposed after PrintOrPreview returns.
        /// </summary>
        public static void PrintPersonalPayslip(string ym, PayrollStaffRow row, int roundUnit)
        {
            if (row == null) return;
            using (ReceiptDirectPrinter rp = BuildPersonalPayslip(ym, row, roundUnit))
            {
                // Characters that file names reject are replaced in the staff name before it forms
                // part of the suggested file name.
                string preferredFile = "給与明細_" + ym + "_" + SanitizeFileName(row.StaffName);
                rp.PrintOrPreview(preferredFile, null, true);
            }
        }
        #endregion

        #region ヘルパー関数 (NPOI操作向け)
        /// <summary>
        /// Returns the first M_SHOP name, or an empty string when the table has no rows or the
        /// query throws; both exports and the slip call it.
        /// </summary>
        private static string GetShopName()
        {
            try
            {
                DataTable shopDt = DataAccess.Select("SELECT NAME FROM M_SHOP LIMIT 1;", "");
                if (shopDt != null && shopDt.Rows.Count > 0)
                    return shopDt.Rows[0]["NAME"]?.ToString() ?? string.Empty;
            }
            catch { }
            return string.Empty;
        }

        private static void SetThinBorders(NPOI.SS.UserModel.ICellStyle st)
        {
            st.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            st.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            st.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            st.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
        }

        /// <summary>
        /// A null string becomes an empty value, so every column still gets a styled cell.
        /// </summary>
        private static void SetCell(NPOI.SS.UserModel.IRow row, int col, string val, NPOI.SS.UserModel.ICellStyle st)
        {
            NPOI.SS.UserModel.ICell c = row.CreateCell(col);
            c.SetCellValue(val ?? string.Empty);
            c.CellStyle = st;
        }

        /// <summary>
        /// This overload writes a numeric cell, so the number formats on the money styles take
        /// effect.
        /// </summary>
        private static void SetCell(NPOI.SS.UserModel.IRow row, int col, int val, NPOI.SS.UserModel.ICellStyle st)
        {
            NPOI.SS.UserModel.ICell c = row.CreateCell(col);
            c.SetCellValue(val);
            c.CellStyle = st;
        }

        /// <summary>
        /// Writes the title in column 0 and fills column 1 with the same style, so the merged band
        /// shows fill and borders across both columns; r then moves past the section row.
        /// </summary>
        private static void AddSection(NPOI.SS.UserModel.ISheet sh, ref int r, string title, NPOI.SS.UserModel.ICellStyle secStyle)
        {
            NPOI.SS.UserModel.IRow row = sh.CreateRow(r);
            row.HeightInPoints = 22;
            SetCell(row, 0, title, secStyle);
            SetCell(row, 1, "", secStyle);
            sh.AddMergedRegion(new CellRangeAddress(r, r, 0, 1));
            r++;
        }

        /// <summary>
        /// Writes one label/value pair at row r and advances r by one.
        /// </summary>
        private static void AddKV(NPOI.SS.UserModel.ISheet sh, ref int r, string k, string v, NPOI.SS.UserModel.ICellStyle kSt, NPOI.SS.UserModel.ICellStyle vSt)
        {
            NPOI.SS.UserModel.IRow row = sh.CreateRow(r++);
            row.HeightInPoints = 20;
            SetCell(row, 0, k, kSt);
            SetCell(row, 1, v, vSt);
        }

        /// <summary>
        /// Keeps the value numeric so the ¥ format on moneyStyle applies.
        /// </summary>
        private static void AddKV(NPOI.SS.UserModel.ISheet sh, ref int r, string k, int v, NPOI.SS.UserModel.ICellStyle kSt, NPOI.SS.UserModel.ICellStyle vSt)
        {
            NPOI.SS.UserModel.IRow row = sh.CreateRow(r++);
            row.HeightInPoints = 20;
            SetCell(row, 0, k, kSt);
            SetCell(row, 1, v, vSt);
        }

        /// <summary>
        /// Replaces each character that sheet names reject with '_' and cuts the result to 30
        /// characters. A null name becomes 'Sheet', and a blank result becomes 'Staff'.
        /// </summary>
        private static string SanitizeSheetName(string name)
        {
            char[] invalid = new char[] { '\\', '/', '?', '*', '[', ']', ':' };
            string clean = name ?? "Sheet";
            foreach (char c in invalid) clean = clean.Replace(c, '_');
            if (clean.Length > 30) clean = clean.Substring(0, 30);
            return string.IsNullOrWhiteSpace(clean) ? "Staff" : clean;
        }

        /// <summary>
        /// Replaces every character from Path.GetInvalidFileNameChars with '_' without limiting the
        /// length; a null name gives 'staff'.
        /// </summary>
        private static string SanitizeFileName(string name)
        {
            string clean = name ?? "staff";
            foreach (char c in Path.GetInvalidFileNameChars()) clean = clean.Replace(c, '_');
            return clean;
        }
        #endregion
    }
}
