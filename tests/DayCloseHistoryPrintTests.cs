using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>History (FormHistory) and reissue from a month file; needs Print in the build.</summary>
    public class DayCloseHistoryPrintTests
    {
        private static string Texts(ReceiptDirectPrinter printer) => string.Join("\n",
            ((IEnumerable)typeof(ReceiptDirectPrinter).GetField("_elements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(printer)).Cast<object>()
                .SelectMany(e => e.GetType().GetFields().Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(e))));

        [Fact]
        public void History_ListsAnEarlierMonthsSlipsAndReissuesFromItsFile()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                DayCloseHistoryTests.MonthFiles("202412.db", "202501.db");
                CommonProperties.CurrentDate = "20250115";
                CommonProperties.CurrentDatabase = "202501.db";
                DayCloseHistoryTests.Slip("202412.db", "20241230001", 1, 0, 7000);
                DayCloseHistoryTests.Slip("202412.db", "20241230002", 0, 1, 2000);
                DayCloseHistoryTests.Slip("202412.db", "20241230003", 0, 0, 9000); // still open
                DataAccess.Execute("INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_ID, ITEM_NAME, PRICE, NOW_AMOUNT, TOTAL_AMOUNT) VALUES ('20241230001', 1, 1, 1, 1, 'ハイボール', 7000, 1, 7000)", "202412.db");

                using (var form = new FormHistory())
                {
                    form.Show();
                    var combo = DialogAnswerer<FormHistory>.AllControls(form).OfType<ComboBox>().First();
                    Assert.Equal(new[] { "202501.db", "202412.db" }, combo.Items.Cast<string>());
                    combo.SelectedIndex = 1;
                    var grids = DialogAnswerer<FormHistory>.AllControls(form).OfType<DataGridView>().ToList();
                    Assert.Equal(new[] { "20241230002", "20241230001" }, grids[0].Rows.Cast<DataGridViewRow>().Select(r => r.Cells["伝票No"].Value.ToString()));
                    grids[0].CurrentCell = grids[0].Rows[1].Cells[0];
                    Assert.Equal("ハイボール", grids[1].Rows[0].Cells["品名"].Value);
                }
                using (var receipt = Print.BuildReceipt("20241230001", FormAccounting.mode.Private, false, "202412.db"))
                    Assert.Contains("7,000", Texts(receipt));
                using (var slip = Print.BuildPurchaseSlip("20241230001", "202412.db"))
                    Assert.Contains("ハイボール", Texts(slip));
            }
        }
    }
}
