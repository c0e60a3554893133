/*
 * Seeds a month of invoices, expenses and purchases, then checks OwnerReportManager's daily report
 * figures, its saving and sending to LINE and Slack stubs, the monthly pack of files and zip, and
 * the form that previews the daily report. SetUpMonth is shared by all four tests; it copies the
 * DB template into two month files before inserting rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using StubServers;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class OwnerReportTests
    {
        /// <summary>
        /// 2026/01 の月別DBに会計済（現金・カード）・ツケ・削除・未会計の伝票、2025/12 に未回収のツケ、
        /// マスタに経費（現金・カード）と仕入を入れる。
        /// </summary>
        internal static void SetUpMonth(string root)
        {
            // Both month files start as copies of data.db, so they have its tables before any rows
            // go in.
            File.Copy(Path.Combine(root, "DB", "data.db"), Path.Combine(root, "DB", "202601.db"));
            File.Copy(Path.Combine(root, "DB", "data.db"), Path.Combine(root, "DB", "202512.db"));
            CommonProperties.MasterDatabase = "ShopMaster.db";
            ItemMasterMigration.EnsureMigrated("ShopMaster.db");
            DataAccess.Execute("INSERT OR REPLACE INTO M_SHOP (ID, NAME, TEL) VALUES (1, 'テスト店', '03-0000-0000')", "ShopMaster.db");
            const string ins = "INSERT INTO T_INVOICE (INVOICE_ID, CUSTOMER_NAME, PEOPLE_COUNT, TOTAL_AMOUNT, DISCOUNT, USE_CARD_PAYMENT, ACCOUNTED, UNCOLLECTED, DELETE_FLG) VALUES ";
            // The invoice ending 005 is neither accounted nor uncollected and the one ending 004
            // is deleted; the daily figures below show which of them count.
            DataAccess.Execute(ins + "('20260115001', 'A', 2, 11000, 500, 0, 1, 0, 0), ('20260115002', 'B', 1, 5500, 0, 1, 1, 0, 0)," +
                "('20260115003', 'C', 3, 3300, 0, 0, 0, 1, 0), ('20260115004', 'D', 1, 9999, 0, 0, 1, 0, 1)," +
                "('20260115005', 'F', 2, 7000, 0, 0, 0, 0, 0), ('20260116001', 'E', 2, 2200, 0, 0, 1, 0, 0)", "202601.db");
            DataAccess.Execute(ins + "('20251220001', '古いツケ', 1, 4400, 0, 0, 0, 1, 0)", "202512.db");
            ExpenseManager.SaveExpense(new ExpenseRow { ExpenseDate = "2026/01/15", VendorName = "テスト商店", Amount = 1100 }, "ShopMaster.db");
            ExpenseManager.SaveExpense(new ExpenseRow { ExpenseDate = "2026/01/15", VendorName = "カード店", Amount = 2200, PaymentMethod = "クレジット" }, "ShopMaster.db");
            ExpenseManager.SaveExpense(new ExpenseRow { ExpenseDate = "2026/01/16", VendorName = "翌日", Amount = 500 }, "ShopMaster.db");
            // Two units at 1500 on the report day give the 3000 purchase total expected in the
            // daily report.
            Assert.True(InventoryManager.RecordPurchase(1, 2, 1500, "酒屋", "2026/01/15", "", "ShopMaster.db"));
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free port; the number is read and the listener
        /// stopped so a stub can bind to it.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        [Fact]
        public void DailyReport_TotalsSalesExpensesAndPurchasesOfTheDay()
        {
            using (var wd = new TempWorkDir(copyTemplates: true))
            {
                SetUpMonth(wd.Root);
                var r = OwnerReportManager.BuildDailyOwnerReport("ShopMaster.db", "", "2026/01/15", "<b>雨</b>");

                // Worked from the seeded rows: invoices ending 001 to 003 give 3 groups and 2 + 1
                // + 3 = 6 people, sales 11000 + 5500 + 3300 = 19800 and tax 19800 × 10 / 110 =
                // 1800; the one ending 005 is left out entirely.
                Assert.Equal(new long[] { 3, 6, 19800, 1800, 11000, 5500, 3300, 500 },
                    new long[] { r.GroupCount, r.PeopleCount, r.TotalSalesTaxIncl, r.Tax10, r.CashSales, r.CardSales, r.UncollectedSales, r.DiscountTotal });
                Assert.Equal(1, r.DeletedInvoiceCount);
                Assert.Equal(9999, r.DeletedInvoiceAmount);
                // Only the current month's uncollected invoice is listed; the older one in the
                // previous month's file is absent.
                Assert.Equal("C 様 ¥3,300", Assert.Single(r.UncollectedDetails));
                // 経費・仕入はマスタDB（yyyy/MM/dd）から当日分のみ
                Assert.Equal(3300, r.ExpenseTotalToday);
                // Of the 1100 + 2200 = 3300 in expenses, only the 1100 with no card payment method
                // counts as cash; the next day's 500 is left out.
                Assert.Equal(1100, r.CashExpenseToday);
                Assert.Equal(3000, r.PurchaseTotalToday);
                // The note text is HTML-escaped in the HTML output.
                Assert.Contains("&lt;b&gt;雨&lt;/b&gt;", r.FormatReportHtml());
                Assert.Contains("¥19,800", r.FormatReportText());
            }
        }

        [Fact]
        public void SaveAndDispatch_SavesTextAndHtmlAndSendsToLineAndSlack()
        {
            var line = new LineStub(FreePort());
            var slack = new SlackWebhookStub(FreePort());
            line.Start();
            slack.Start();
            // Online detection is forced on and the LINE API base points at the stub; both statics
            // are reset in finally.
            OwnerReportManager.ForceOnlineStateForTest = true;
            OwnerReportManager.LineApiBaseUrlForTest = line.BaseUrl;
            try
            {
                using (var wd = new TempWorkDir(copyTemplates: true))
                {
                    SetUpMonth(wd.Root);
                    // The date is given here as eight digits, where the daily report test uses
                    // slashes; both forms are accepted.
                    var report = OwnerReportManager.BuildDailyOwnerReport("ShopMaster.db", "", "20260115");
                    var st = new OwnerReportSettings
                    {
                        OwnerFolderDir = Path.Combine(wd.Root, "owner"),
                        LineOwnerNotifyEnabled = true, LineChannelAccessToken = line.Token, LineOwnerTargetId = "U0001",
                        SlackNotifyEnabled = true, SlackWebhookUrl = slack.WebhookUrl
                    };
                    var res = OwnerReportManager.SaveAndDispatchDailyReport(report, st);

                    // Channels are listed in the order LINE, then Slack.
                    Assert.Equal(new[] { "LINE", "Slack" }, res.SentChannels);
                    Assert.Empty(res.Warnings);
                    // Reports are saved under a year-and-month folder with names starting with the
                    // date.
                    Assert.StartsWith(Path.Combine(wd.Root, "owner", "2026年01月", "日報_20260115_"), res.SavedTextPath);
                    Assert.Contains("19,800", File.ReadAllText(res.SavedTextPath));
                    Assert.True(File.Exists(res.SavedHtmlPath));
                    Assert.Contains("\"to\":\"U0001\"", Assert.Single(line.Messages));
                    Assert.Contains("営業日報", Assert.Single(slack.Messages));

                    // 誤ったトークンは LINE の 401 を警告として返し、Slack は送る
                    st.LineChannelAccessToken = "wrong";
                    res = OwnerReportManager.SaveAndDispatchDailyReport(report, st);
                    Assert.Equal(new[] { "Slack" }, res.SentChannels);
                    Assert.Contains("HTTP 401", Assert.Single(res.Warnings));
                }
            }
            finally
            {
                OwnerReportManager.ForceOnlineStateForTest = null;
                OwnerReportManager.LineApiBaseUrlForTest = string.Empty;
                line.Stop();
                slack.Stop();
            }
        }

        [Fact]
        public void MonthlyPack_WritesFolderAndZip()
        {
            using (var wd = new TempWorkDir(copyTemplates: true))
            {
                SetUpMonth(wd.Root);
                var pack = OwnerReportManager.ExportMonthlyOwnerPack("ShopMaster.db", "202601", Path.Combine(wd.Root, "pack"));

                Assert.True(pack.Success, pack.ErrorMessage);
                Assert.True(Directory.Exists(pack.PackFolder));
                // Every listed file must exist, and the zip must land directly in the given
                // directory with more than 1000 bytes.
                Assert.All(pack.GeneratedFiles, f => Assert.True(File.Exists(f), f));
                Assert.True(File.Exists(Path.Combine(pack.PackFolder, "02_税理士提出用7シート_202601.xlsx")));
                // The 05 folder holds three CSV files for the month.
                Assert.Equal(3, Directory.GetFiles(Path.Combine(pack.PackFolder, "05_会計仕訳CSV"), "*.csv").Length);
                Assert.Equal(Path.Combine(wd.Root, "pack"), Path.GetDirectoryName(pack.ZipPath));
                Assert.True(new FileInfo(pack.ZipPath).Length > 1000);
            }
        }

        [Fact]
        public void FormOwnerReport_PreviewsTheDailyReportOfTheChosenDay()
        {
            using (var wd = new TempWorkDir(copyTemplates: true))
            {
                SetUpMonth(wd.Root);
                using (var f = new FormOwnerReport())
                {
                    f.Show();
                    // Controls are found by type and caption rather than by field name, through
                    // the AllControls walk.
                    var all = DialogAnswerer<Form>.AllControls(f).ToList();
                    // The second tab is selected before the date is set and the preview button is
                    // clicked.
                    all.OfType<TabControl>().Single().SelectedIndex = 1;
                    all.OfType<DateTimePicker>().Single().Value = new DateTime(2026, 1, 15);
                    all.OfType<Button>().Single(b => b.Text == "日報を作成（プレビュー）").PerformClick();
                    // The preview is the one read-only text box whose text starts with the report
                    // heading.
                    var preview = all.OfType<TextBox>().Single(t => t.ReadOnly && t.Text.StartsWith("【営業日報】"));
                    Assert.Contains("売上合計（税込）：¥19,800", preview.Text);
                }
            }
        }
    }
}
