/*
 * Drives the program's forms for day close, receivables, history with reissue and first-run shop
 * setup. Each test runs inside a TempWorkDir holding copied template files, and MonthFiles
 * migrates the master before making the month files. Slips are inserted straight into those files.
 * DialogAnswerer timers answer the modal dialogs the forms open. Private fields and handlers are
 * reached through reflection with the Private flags, and printed output is read from a printer's
 * private element list instead of being printed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>Day close, receivables, history with reissue, and the first-run shop.</summary>
    public class DayCloseHistoryTests
    {
        /// <summary>
        /// Flags for reflecting on private instance members such as FormPos.Inside1,
        /// ButtonClose_Click and ReceiptDirectPrinter._elements.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Inserts one slip into the named file with a fixed customer and seat. The two flags set
        /// its state: 0/0 is still open, 1/0 settled, 0/1 a receivable, and 1/1 a receivable
        /// already collected.
        /// </summary>
        private static void Slip(string db, string id, int accounted, int uncollected, int total) =>
            DataAccess.Execute("INSERT INTO T_INVOICE (INVOICE_ID, ACCOUNTED, UNCOLLECTED, TOTAL_AMOUNT, CUSTOMER_ID, CUSTOMER_NAME, SEAT_TEXT) VALUES (@ID, @A, @U, @T, 2, '山田', 'テーブル-1')",
                new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@ID", id), DataAccess.CreateParameter("@A", accounted), DataAccess.CreateParameter("@U", uncollected), DataAccess.CreateParameter("@T", total) }, db);

        private static string Value(string sql, string db) => DataAccess.SelectOne(sql, db);

        /// <summary>
        /// The master is migrated before any month file is made; with no arguments, as in the
        /// new-shop test, only the master is prepared.
        /// </summary>
        private static void MonthFiles(params string[] dbs)
        {
            CommonProperties.MasterDatabase = "ShopMaster.db";
            ItemMasterMigration.EnsureMigrated();
            foreach (var db in dbs) BusinessDayHelper.EnsureTransactionDbFile(db);
        }

        /// <summary>
        /// Yields every control under root, depth first, including controls nested in panels.
        /// </summary>
        private static IEnumerable<Control> All(Control root) => DialogAnswerer<Form>.AllControls(root);

        /// <summary>
        /// Clicks the first button whose caption is any of those given, so one answerer can serve
        /// dialogs with different buttons; First throws if no caption matches.
        /// </summary>
        private static void Click(Control root, params string[] captions) =>
            All(root).OfType<Button>().First(b => captions.Contains(b.Text)).PerformClick();

        /// <summary>
        /// Reads the printer's private _elements list and joins every public string field of each
        /// element, so tests can search the receipt's text without printing it.
        /// </summary>
        private static string Texts(ReceiptDirectPrinter printer) => string.Join("\n",
            ((IEnumerable)typeof(ReceiptDirectPrinter).GetField("_elements", Private).GetValue(printer)).Cast<object>()
                .SelectMany(e => e.GetType().GetFields().Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(e))));

        [Fact]
        public void Close_AnsweredYesAndOk_OpenSlipBecomesUncollectedDayIsBilledAndStripEmpties()
        {
            using (new TempWorkDir(copyTemplates: true))
            using (var pos = new FormPos())
            {
                MonthFiles("202501.db");
                CommonProperties.CurrentDate = "20250115";
                CommonProperties.CurrentDatabase = "202501.db";
                // This is a static flag, so it stays set for the rest of the test run.
                ReceiptDirectPrinter.SuppressPreviewUiForTest = true;
                // The day's counter row, not yet billed; closing must set BILLED to 1, as asserted
                // below.
                DataAccess.Execute("INSERT INTO M_INVOICE (INVOICE_ID, SUB_ID, BILLED) VALUES ('20250115', 2, 0)");
                Slip("202501.db", "20250115001", 0, 0, 5000);
                Slip("202501.db", "20250115002", 1, 0, 8000);
                var inside = (Inside)typeof(FormPos).GetField("Inside1", Private).GetValue(pos);
                inside.Initialize();
                // Counts the enabled seat buttons with Index above 0. Only slip 001 is still open,
                // so one is expected before the close.
                Func<int> slipButtons = () => All(inside).OfType<RadioButtonSeat>().Count(b => b.Index > 0 && b.Enabled);
                Assert.Equal(1, slipButtons());

                // 未収金伝票として登録 → はい, 締める, then not quitting → いいえ.
                using (new DialogAnswerer<FormMessageBox>(f => Click(f, All(f).Any(c => c.Text.Contains("終了してよろしいですか")) ? "いいえ" : "はい", "OK")))
                using (var confirm = new DialogAnswerer<FormTighteningConfirmation>(f => Click(f, "締 め る")))
                {
                    // The private click handler is invoked directly with a null sender, as the
                    // answerers wait on the dialogs it opens.
                    typeof(FormPos).GetMethod("ButtonClose_Click", Private).Invoke(pos, new object[] { null, EventArgs.Empty });
                    Assert.Contains("【2025/01/15(水)】", confirm.LastText);
                    Assert.Contains("5,000", confirm.LastText);  // 未収金
                    // Worked figures: 5000 from the open slip, which becomes a receivable, plus
                    // 8000 from the settled slip gives 13000.
                    Assert.Contains("13,000", confirm.LastText); // 売上合計
                }
                Assert.Equal("1", Value("SELECT UNCOLLECTED FROM T_INVOICE WHERE INVOICE_ID = '20250115001'", "202501.db"));
                Assert.Equal("0", Value("SELECT UNCOLLECTED FROM T_INVOICE WHERE INVOICE_ID = '20250115002'", "202501.db"));
                Assert.Equal("1", Value("SELECT BILLED FROM M_INVOICE WHERE INVOICE_ID = '20250115'", ""));
                // After the close no open slip is left on the strip.
                Assert.Equal(0, slipButtons());
            }
        }

        [Fact]
        public void Receivable_CollectingAnEarlierMonthSlip_MarksItPaidAndKeepsItUncollected()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                // Receivables are spread over two month files, so the form has to read both.
                MonthFiles("202412.db", "202501.db");
                Slip("202412.db", "20241230001", 0, 1, 7000);
                Slip("202501.db", "20250115001", 0, 1, 5000);
                Slip("202501.db", "20250115002", 1, 1, 3000); // collected before
                Slip("202501.db", "20250115003", 0, 0, 4000); // still open, not a receivable

                using (var form = new FormAccountsReceivable())
                using (new DialogAnswerer<FormMessageBox>(f => Click(f, "はい", "OK")))
                {
                    form.Show();
                    var grid = All(form).OfType<DataGridView>().First();
                    // Only 0/1 slips are listed, earliest first: 20250115002 is already collected
                    // and 20250115003 is still open.
                    Assert.Equal(new[] { "20241230001", "20250115001" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["伝票No"].Value.ToString()));
                    All(form).OfType<ComboBox>().First().SelectedIndex = 1; // クレジットカード
                    // No row is chosen first, so the December slip at the top of the grid is the
                    // one collected, as the asserts below show.
                    Click(form, "入金消込");

                    // The grid reloads without the collected slip.
                    Assert.Equal("20250115001", grid.Rows.Cast<DataGridViewRow>().Single().Cells["伝票No"].Value.ToString());
                }
                // The update is written into the slip's own month file: ACCOUNTED becomes 1 while
                // UNCOLLECTED stays 1, and the payment name and card flag are recorded.
                Assert.Equal("1|1|クレジットカード|1", Value("SELECT ACCOUNTED || '|' || UNCOLLECTED || '|' || PAYMENT_TYPE || '|' || USE_CARD_PAYMENT FROM T_INVOICE WHERE INVOICE_ID = '20241230001'", "202412.db"));
                Assert.NotEqual("", Value("SELECT UPDATE_TIME FROM T_INVOICE WHERE INVOICE_ID = '20241230001'", "202412.db"));
                // The other receivable is left as it was.
                Assert.Equal("0", Value("SELECT ACCOUNTED FROM T_INVOICE WHERE INVOICE_ID = '20250115001'", "202501.db"));
            }
        }

        [Fact]
        public void History_ListsAnEarlierMonthsSlipsAndReissuesFromItsFile()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                MonthFiles("202412.db", "202501.db");
                CommonProperties.CurrentDate = "20250115";
                CommonProperties.CurrentDatabase = "202501.db";
                Slip("202412.db", "20241230001", 1, 0, 7000);
                Slip("202412.db", "20241230002", 0, 1, 2000);
                // Open slips are not shown in history.
                Slip("202412.db", "20241230003", 0, 0, 9000); // still open
                DataAccess.Execute("INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_ID, ITEM_NAME, PRICE, NOW_AMOUNT, TOTAL_AMOUNT) VALUES ('20241230001', 1, 1, 1, 1, 'ハイボール', 7000, 1, 7000)", "202412.db");

                using (var form = new FormHistory())
                {
                    form.Show();
                    var combo = All(form).OfType<ComboBox>().First();
                    // Month files are listed newest first, and index 1 selects December.
                    Assert.Equal(new[] { "202501.db", "202412.db" }, combo.Items.Cast<string>());
                    combo.SelectedIndex = 1;
                    var grids = All(form).OfType<DataGridView>().ToList();
                    // Only accounted or uncollected slips appear, in descending slip order; the
                    // open slip 20241230003 is left out.
                    Assert.Equal(new[] { "20241230002", "20241230001" }, grids[0].Rows.Cast<DataGridViewRow>().Select(r => r.Cells["伝票No"].Value.ToString()));
                    // Making slip 20241230001 current fills the detail grid from the same month
                    // file.
                    grids[0].CurrentCell = grids[0].Rows[1].Cells[0];
                    Assert.Equal("ハイボール", grids[1].Rows[0].Cells["品名"].Value);
                }
                // Both reprints read from the named month file and not from CurrentDatabase, which
                // is January.
                using (var receipt = Print.BuildReceipt("20241230001", FormAccounting.mode.Private, false, "202412.db"))
                    Assert.Contains("7,000", Texts(receipt));
                using (var slip = Print.BuildPurchaseSlip("20241230001", "202412.db"))
                    Assert.Contains("ハイボール", Texts(slip));
            }
        }

        [Fact]
        public void History_ReceiptForAnUncollectedSlip_IsRefused()
        {
            using (new TempWorkDir(copyTemplates: true))
            using (var form = new FormHistory())
            using (var box = new DialogAnswerer<FormMessageBox>(f => Click(f, "OK")))
            {
                MonthFiles("202501.db");
                Slip("202501.db", "20250115001", 0, 1, 5000);
                ReceiptDirectPrinter.SuppressPreviewUiForTest = true;
                form.Show();
                // The only slip in the file is uncollected, so the reissue is refused with one
                // message box.
                Click(form, "領収書再発行");
                Assert.Equal(1, box.Answered);
                Assert.Contains("未収金の伝票には領収書を発行できません", box.LastText);
            }
        }

        [Fact]
        public void NewShop_Saved_WritesShopIdToRegistryAndCommonProperties()
        {
            // The registry outlives the temporary folder, so the old SHOP_ID is saved here and
            // restored in finally.
            object previous = Functions.GetRegistry("SHOP_ID");
            try
            {
                using (new TempWorkDir(copyTemplates: true))
                using (var form = new FormNewShop())
                using (new DialogAnswerer<FormMessageBox>(f => Click(f, "はい", "OK")))
                {
                    MonthFiles();
                    CommonProperties.ShopID = "";
                    Functions.SetRegistry("SHOP_ID", "");
                    form.Show();
                    // The first two text boxes in control order take the shop name and the phone
                    // number.
                    var boxes = All(form).OfType<TextBox>().ToList();
                    boxes[0].Text = "テスト店";
                    boxes[1].Text = "03-0000-0000";
                    Click(form, "保 存");

                    // Saving writes the shop as ID 1 in the master, sets CommonProperties.ShopID
                    // and stores the same ID in the registry.
                    Assert.Equal("テスト店", Value("SELECT NAME FROM M_SHOP WHERE ID = 1", ""));
                    Assert.Equal("1", CommonProperties.ShopID);
                    Assert.Equal("1", Functions.GetRegistry("SHOP_ID"));
                }
            }
            finally
            {
                // A missing earlier value is restored as an empty string.
                Functions.SetRegistry("SHOP_ID", previous?.ToString() ?? "");
            }
        }
    }
}
