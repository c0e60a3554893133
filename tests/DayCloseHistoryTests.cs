using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>Day close (FormTighteningConfirmation) and receivables (FormAccountsReceivable).</summary>
    public class DayCloseHistoryTests
    {
        internal static void Slip(string db, string id, int accounted, int uncollected, int total)
        {
            DataAccess.Execute("INSERT INTO T_INVOICE (INVOICE_ID, ACCOUNTED, UNCOLLECTED, TOTAL_AMOUNT, CUSTOMER_ID, CUSTOMER_NAME, SEAT_TEXT) VALUES (@ID, @A, @U, @T, 2, '山田', 'テーブル-1')",
                new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@ID", id), DataAccess.CreateParameter("@A", accounted), DataAccess.CreateParameter("@U", uncollected), DataAccess.CreateParameter("@T", total) }, db);
        }

        internal static string Value(string sql, string db) => DataAccess.SelectOne(sql, db);

        internal static void MonthFiles(params string[] dbs)
        {
            CommonProperties.MasterDatabase = "ShopMaster.db";
            ItemMasterMigration.EnsureMigrated();
            foreach (var db in dbs) BusinessDayHelper.EnsureTransactionDbFile(db);
        }

        [Fact]
        public void Close_ConfirmedWithMemo_OpenSlipBecomesUncollectedAndDayIsBilled()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                MonthFiles("202501.db");
                CommonProperties.CurrentDate = "20250115";
                CommonProperties.CurrentDatabase = "202501.db";
                DataAccess.Execute("INSERT INTO M_INVOICE (INVOICE_ID, SUB_ID, BILLED) VALUES ('20250115', 2, 0)");
                Slip("202501.db", "20250115001", 0, 0, 5000);
                Slip("202501.db", "20250115002", 1, 0, 8000);
                var date = new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@TARGET_DATE", "20250115") };

                // The statements of FormPos.ButtonClose_Click, around its confirmation screen.
                DataAccess.Execute("UPDATE T_INVOICE SET UNCOLLECTED = 1 WHERE SUBSTR(INVOICE_ID,1,8) = @TARGET_DATE AND DELETE_FLG = 0 AND ACCOUNTED = 0", date, "202501.db");
                using (var form = new FormTighteningConfirmation { TargetDate = "20250115" })
                using (var ok = new DialogAnswerer<FormTighteningConfirmation>(f =>
                {
                    DialogAnswerer<FormTighteningConfirmation>.AllControls(f).OfType<TextBox>().First().Text = " 雨で暇 ";
                    DialogAnswerer<FormTighteningConfirmation>.AllControls(f).OfType<Button>().First(b => b.Text == "締 め る").PerformClick();
                }))
                {
                    Assert.Equal(DialogResult.OK, form.ShowDialog());
                    Assert.Equal("雨で暇", form.OwnerMemo);
                    // 2 groups; uncollected 5,000 and total 13,000 are shown.
                    Assert.Contains("2 組", ok.LastText);
                    Assert.Contains("5,000", ok.LastText);
                    Assert.Contains("13,000", ok.LastText);
                }
                Assert.True(DataAccess.Exists("SELECT 1 FROM V_DAILY_TOTALLING WHERE ID = @TARGET_DATE", date, "202501.db"));
                DataAccess.Execute("UPDATE M_INVOICE SET BILLED = 1 WHERE INVOICE_ID = @TARGET_DATE", date, "");

                Assert.Equal("1", Value("SELECT UNCOLLECTED FROM T_INVOICE WHERE INVOICE_ID = '20250115001'", "202501.db"));
                Assert.Equal("0", Value("SELECT UNCOLLECTED FROM T_INVOICE WHERE INVOICE_ID = '20250115002'", "202501.db"));
                Assert.Equal("5000", Value("SELECT UNCOLLECTED_TOTAL FROM V_DAILY_TOTALLING WHERE ID = '20250115'", "202501.db"));
                Assert.Equal("1", Value("SELECT BILLED FROM M_INVOICE WHERE INVOICE_ID = '20250115'", ""));
            }
        }

        [Fact]
        public void Receivable_CollectingAnEarlierMonthSlip_MarksItPaidAndKeepsItUncollected()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                MonthFiles("202412.db", "202501.db");
                Slip("202412.db", "20241230001", 0, 1, 7000);
                Slip("202501.db", "20250115001", 0, 1, 5000);
                Slip("202501.db", "20250115002", 1, 1, 3000); // collected before
                Slip("202501.db", "20250115003", 0, 0, 4000); // still open, not a receivable

                using (var form = new FormAccountsReceivable())
                using (new DialogAnswerer<FormMessageBox>(f => DialogAnswerer<FormMessageBox>.AllControls(f).OfType<Button>().First(b => b.Text == "はい" || b.Text == "OK").PerformClick()))
                {
                    form.Show();
                    var grid = DialogAnswerer<FormAccountsReceivable>.AllControls(form).OfType<DataGridView>().First();
                    Assert.Equal(new[] { "20241230001", "20250115001" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["伝票No"].Value.ToString()));
                    DialogAnswerer<FormAccountsReceivable>.AllControls(form).OfType<ComboBox>().First().SelectedIndex = 1; // クレジットカード
                    DialogAnswerer<FormAccountsReceivable>.AllControls(form).OfType<Button>().First(b => b.Text == "入金消込").PerformClick();

                    Assert.Equal("20250115001", grid.Rows.Cast<DataGridViewRow>().Single().Cells["伝票No"].Value.ToString());
                }
                Assert.Equal("1|1|クレジットカード|1", Value("SELECT ACCOUNTED || '|' || UNCOLLECTED || '|' || PAYMENT_TYPE || '|' || USE_CARD_PAYMENT FROM T_INVOICE WHERE INVOICE_ID = '20241230001'", "202412.db"));
                Assert.NotEqual("", Value("SELECT UPDATE_TIME FROM T_INVOICE WHERE INVOICE_ID = '20241230001'", "202412.db"));
                Assert.Equal("0", Value("SELECT ACCOUNTED FROM T_INVOICE WHERE INVOICE_ID = '20250115001'", "202501.db"));
            }
        }
    }
}
