/*
 * Tests TaxReportExporter against one month of sample data that OwnerReportTests.SetUpMonth writes
 * into a temporary working folder. The first test checks the listed months, the per-day totals and
 * 10% tax, the invoice rows, unpaid charges carried from earlier months, and the purchase and
 * expense totals. The second writes journal CSVs in three accounting formats and checks row
 * counts, file encoding and one full Yayoi line.
 */
using System.IO;
using System.Linq;
using System.Text;
using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class TaxReportTests
    {
        [Fact]
        public void LoadMonthlyData_GivesDayTotalsTaxAndEarlierOpenTabs()
        {
            using (var wd = new TempWorkDir(copyTemplates: true))
            {
                OwnerReportTests.SetUpMonth(wd.Root);
                // Months come back as yyyyMM, newest first.
                Assert.Equal(new[] { "202601", "202512" }, TaxReportExporter.GetAvailableYearMonths());

                var d = TaxReportExporter.LoadMonthlyData("ShopMaster.db", "202601");
                Assert.Equal("テスト店", d.ShopName);
                Assert.Equal(new[] { "20260115", "20260116" }, d.DailyRows.Select(r => r.BusinessDateYyyyMMdd));
                var day = d.DailyRows[0];
                // Order is group count, cash, card, uncollected, total incl. tax, tax; tax
                // included in 19,800 at 10% is 19,800 × 10 / 110 = 1,800.
                Assert.Equal(new long[] { 3, 11000, 5500, 3300, 19800, 1800 },
                    new long[] { day.GroupCount, day.CashSales, day.CardSales, day.UncollectedSales, day.TotalSalesTaxIncl, day.TaxAmount10 });
                // 月計の内税は月合計から：22,000 → 2,000
                Assert.Equal(22000, d.TotalSalesTaxIncl);
                Assert.Equal(2000, d.TotalTax10);
                Assert.Equal(4, d.InvoiceRows.Count);
                // 未回収のツケ：前月分と当月分
                Assert.Equal(new[] { "202512:20251220001", "202601:20260115003" }, d.OpenUncollectedRows.Select(r => r.SourceMonthYm + ":" + r.InvoiceId));
                Assert.Equal(7700, d.TotalOpenUncollectedBalance);
                Assert.Equal(3000, d.TotalMonthlyPurchaseCost);
                Assert.Equal(3800, d.TotalMonthlyExpense);
            }
        }

        [Fact]
        public void JournalCsv_OneRowPerSaleAndExpenseInEachFormat_ZeroForEmptyMonth()
        {
            using (var wd = new TempWorkDir(copyTemplates: true))
            {
                OwnerReportTests.SetUpMonth(wd.Root);
                var d = TaxReportExporter.LoadMonthlyData("ShopMaster.db", "202601");
                // Code page 932 is Shift_JIS, used for the Yayoi and MoneyForward files; Freee
                // files are read as UTF-8.
                var sjis = Encoding.GetEncoding(932);
                // 売上：15日 現金・カード・ツケ、16日 現金 ＝ 4行、経費 3行
                foreach (var fmt in new[] { AccountingCsvFormat.Yayoi, AccountingCsvFormat.Freee, AccountingCsvFormat.MoneyForward })
                {
                    string path = Path.Combine(wd.Root, fmt + ".csv");
                    // The return value is the number of journal rows written.
                    Assert.Equal(7, TaxReportExporter.ExportJournalCsv(d, fmt, path));
                    var lines = File.ReadAllLines(path, fmt == AccountingCsvFormat.Freee ? Encoding.UTF8 : sjis);
                    // Freee and MoneyForward files carry one extra line beyond the seven rows,
                    // Yayoi none.
                    Assert.Equal(fmt == AccountingCsvFormat.Yayoi ? 7 : 8, lines.Length);
                    Assert.Equal(4, lines.Count(l => l.Contains("売上高") && l.Contains("課税売上10%")));
                }
                // Cash sale of 11,000 on the 15th with 1,000 tax (11,000 × 10 / 110).
                Assert.StartsWith("2000,1,,2026/01/15,現金,,,対象外,11000,0,売上高,,,課税売上10%,11000,1000,",
                    File.ReadAllLines(Path.Combine(wd.Root, "Yayoi.csv"), sjis)[0]);

                // February has no sales or expenses, so no rows are written.
                var empty = TaxReportExporter.LoadMonthlyData("ShopMaster.db", "202602");
                Assert.Equal(0, TaxReportExporter.ExportJournalCsv(empty, AccountingCsvFormat.Yayoi, Path.Combine(wd.Root, "e.csv")));
            }
        }
    }
}
