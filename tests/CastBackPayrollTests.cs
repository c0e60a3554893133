using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using NPOI.XSSF.UserModel;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>Cast backs (CastBackCalculator), the monthly payroll and its settings rows.</summary>
    public class CastBackPayrollTests
    {
        private const string Tx = "202501.db";

        /// <summary>
        /// A migrated master and a January month file with slips: cast 1 has a 本指名, two cast
        /// drinks and a bottle on the 10th; cast 2 (応援 from 本店, 場内 unit 700) has two 場内 on the
        /// 10th and a 同伴 on an uncollected slip of the 11th. Complimentary, food, unsettled and
        /// deleted lines must not count.
        /// </summary>
        private static TempWorkDir Shop()
        {
            var dir = new TempWorkDir(copyTemplates: true);
            CommonProperties.MasterDatabase = "ShopMaster.db";
            ItemMasterMigration.EnsureMigrated();
            BusinessDayHelper.EnsureTransactionDbFile(Tx);
            ItemMasterMigration.EnsureTransactionDbMigrated(Tx);
            DataAccess.Execute("UPDATE M_STAFF SET JONAI_BACK_AMOUNT = 700, STAFF_TYPE = 1, HOME_SHOP_NAME = '本店' WHERE ID = 2");
            DataAccess.Execute(@"INSERT INTO T_INVOICE (INVOICE_ID, CUSTOMER_NAME, ACCOUNTED, UNCOLLECTED, DELETE_FLG) VALUES
                ('20250110001', '山田', 1, 0, 0), ('20250110002', '', 0, 0, 0), ('20250110003', '', 1, 0, 1), ('20250111001', '', 0, 1, 0)", Tx);
            DataAccess.Execute(@"INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_NAME, PRICE, NOW_AMOUNT, TOTAL_AMOUNT, SERVICE_FLG, CAST_STAFF_ID) VALUES
                ('20250110001', 1, 97, 2, '本指名', 3000, 1, 3000, 0, 1),
                ('20250110001', 2, 1, 2, 'キャストドリンク', 2000, 2, 4000, 0, 1),
                ('20250110001', 3, 2, 0, '鏡月', 20000, 1, 20000, 0, 1),
                ('20250110001', 4, 97, 3, '場内指名', 2000, 2, 4000, 0, 2),
                ('20250110001', 5, 1, 2, 'キャストドリンク', 2000, 1, 2000, 1, 1),
                ('20250110001', 6, 3, 0, 'ポテト', 800, 1, 800, 0, 1),
                ('20250110002', 1, 97, 2, '本指名', 3000, 1, 3000, 0, 1),
                ('20250110003', 1, 97, 2, '本指名', 3000, 1, 3000, 0, 1),
                ('20250111001', 1, 97, 1, '同伴', 5000, 1, 5000, 0, 2)", Tx);
            return dir;
        }

        [Fact]
        public void Calculate_RateAndFlatModes_AndOneBusinessDay()
        {
            using (Shop())
            {
                var r = CastBackCalculator.Calculate("", "202501", null);
                var c1 = r.Summaries.Single(s => s.StaffId == 1);
                var c2 = r.Summaries.Single(s => s.StaffId == 2);
                Assert.Equal(new[] { 1, 0, 0, 1000 }, new[] { c1.HonShimeiCount, c1.JonaiCount, c1.DohanCount, c1.NominationBack });
                Assert.Equal(new[] { 4000, 400, 20000, 2000, 3400 }, new[] { c1.DrinkSales, c1.DrinkBack, c1.BottleSales, c1.BottleBack, c1.TotalBack });
                Assert.Equal(new[] { 2, 1, 3400, 3400 }, new[] { c2.JonaiCount, c2.DohanCount, c2.NominationBack, c2.TotalBack });
                Assert.Equal("応援（本店）", c2.StaffTypeLabel);
                Assert.Equal(5, r.Details.Count);
                Assert.Equal(c1.TotalBack, r.Details.Where(d => d.StaffId == 1).Sum(d => d.BackAmount));

                BackCalcSetting.Save(true, true);
                c1 = CastBackCalculator.Calculate("", Tx, null).Summaries.Single(s => s.StaffId == 1);
                Assert.Equal(new[] { 400, 1000, 2400 }, new[] { c1.DrinkBack, c1.BottleBack, c1.TotalBack });
                Assert.Equal("200円", c1.DrinkRateText);

                var day = CastBackCalculator.Calculate("", Tx, "20250111");
                Assert.Equal(2, day.Summaries.Single().StaffId);
                Assert.Equal(2000, day.Summaries.Single().TotalBack);
                Assert.Single(day.Details);

                Assert.Empty(CastBackCalculator.Calculate("", "209912", null).Summaries);
            }
        }

        [Fact]
        public void MonthlyPayroll_HoursNightBackAndWithholding_AndLedgerFile()
        {
            using (var dir = Shop())
            {
                DataAccess.Execute("UPDATE M_STAFF SET HOURLY_WAGE = 1500, TAX_RATE_X100 = 1021 WHERE ID = 1");
                DataAccess.Execute(@"INSERT INTO T_ATTENDANCE_RECORD (STAFF_ID, DATE, STAFF_NAME, ENTER_TIME, EXIT_TIME, ENTER_DATETIME, EXIT_DATETIME, TOTAL)
                    VALUES (1, '20250110', 'スタッフ01', '20:00', '01:00', '2025/01/10 20:00:00', '2025/01/11 01:00:00', '05:00')", Tx);
                PayrollManager.OverrideTodayForTest = new DateTime(2025, 2, 1);
                var rows = PayrollManager.CalculateMonthlyPayroll("202501", 1, "");
                var p = rows.Single(x => x.StaffId == 1);
                Assert.Equal(new[] { 1, 300, 180, 7500, 1125, 3400 }, new[] { p.WorkDays, p.TotalMinutes, p.NightMinutes, p.BaseWage, p.NightAllowance, p.BackTotal });
                Assert.Equal(1227, p.WithholdingTax); // floor((7500 + 1125 + 3400) × 10.21%)
                Assert.Equal(12025 - 1227, p.NetPay);
                Assert.Equal("5:00", p.WorkTimeText);
                Assert.Equal(3400, rows.Single(x => x.StaffId == 2).BackTotal);

                string xlsx = Path.Combine(dir.Root, "ledger.xlsx");
                PayrollManager.ExportMonthlyPayrollExcel("202501", rows, 1, xlsx);
                Assert.True(new FileInfo(xlsx).Length > 0);
            }
        }

        [Fact]
        public void AttendanceSheet_LastShift_CountsHoursToTheShopsClosingTime()
        {
            using (var dir = Shop())
            {
                DataAccess.Execute("INSERT INTO M_SHOP (ID, CLOSE_TIME) VALUES (1, @CLOSE)", new List<SQLiteParameter> { DataAccess.CreateParameter("@CLOSE", "3:00") });
                DataAccess.Execute("INSERT INTO M_SHIFT (YM, DAY, STAFF_ID, SHIFT_TEXT, START_TIME, END_TIME) VALUES ('202501', 10, 1, '', @START, @END), ('202501', 11, 1, '', @START, '01:00')",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@START", "20:00"), DataAccess.CreateParameter("@END", "LAST") });
                Print.CustomAttendanceDirForTest = dir.Root;
                try
                {
                    var sheet = new XSSFWorkbook(Print.CreateAttendanceRecordFile("202501", "1")).GetSheetAt(0);
                    Assert.Equal("12.00 h", sheet.GetRow(5).GetCell(4).StringCellValue); // シフト予定時間計: 7 h to LAST (3:00) + 5 h
                }
                finally { Print.CustomAttendanceDirForTest = string.Empty; }
            }
        }

        [Fact]
        public void BonusSettings_DoNotTouchTimeGuideOrBackMode()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                CommonProperties.MasterDatabase = "ShopMaster.db";
                ItemMasterMigration.EnsureMigrated();
                TimeGuideSetting.Save(true);
                PayrollManager.SaveAttendanceBonusSettings(new AttendanceBonusSettings { PerfectBonusAmount = 10000 });
                Assert.True(TimeGuideSetting.Load());

                BackCalcSetting.Save(true, false);
                var s = PayrollManager.LoadAttendanceBonusSettings();
                Assert.False(s.PerfectBonusEnabled);
                Assert.Equal(10000, s.PerfectBonusAmount);
            }
        }
    }
}
