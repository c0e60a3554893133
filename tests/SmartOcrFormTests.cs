// Expense screen and smart OCR dialog.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class SmartOcrFormTests
    {
        /// <summary>
        /// Reads a private instance field by reflection; a wrong name makes GetField return null
        /// and the cast or call throw.
        /// </summary>
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Runs an async UI method to its end, its continuations on this thread.</summary>
        private static void Pump(Func<Task> start)
        {
            var previous = SynchronizationContext.Current;
            var ctx = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(ctx);
            try
            {
                Task t = start();
                // Loops until the task is done and nothing is queued, running queued callbacks and
                // Windows messages between short sleeps.
                while (!t.IsCompleted || ctx.Queue.Count > 0)
                {
                    while (ctx.Queue.TryDequeue(out var w)) w.Item1(w.Item2);
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // Rethrows any exception of the task; the finally block puts the previous context
                // back either way.
                t.GetAwaiter().GetResult();
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        /// <summary>
        /// Only Post is overridden: posted work is queued instead of running on a thread-pool
        /// thread.
        /// </summary>
        private sealed class QueueContext : SynchronizationContext
        {
            public readonly System.Collections.Concurrent.ConcurrentQueue<Tuple<SendOrPostCallback, object>> Queue =
                new System.Collections.Concurrent.ConcurrentQueue<Tuple<SendOrPostCallback, object>>();
            public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue(Tuple.Create(d, state));
        }

        [Fact]
        public void FormExpense_SavesAnEntryAndListsTheMonthTotal()
        {
            // A work directory without templates; every message box shown during the test is
            // closed by its OK or はい button.
            using (new TempWorkDir())
            using (var form = new FormExpense("202601"))
            using (new DialogAnswerer<FormMessageBox>(f => DialogAnswerer<FormMessageBox>.AllControls(f).OfType<Button>()
                .FirstOrDefault(b => b.Text == "OK" || b.Text == "はい")?.PerformClick()))
            {
                form.Show();
                Application.DoEvents();
                Field<DateTimePicker>(form, "_dtDate").Value = new DateTime(2026, 1, 20);
                Field<TextBox>(form, "_txtVendor").Text = "テスト商店";
                Field<NumericUpDown>(form, "_numAmount").Value = 1100;
                // The registration number is entered in full-width digits; the grid shows it as T
                // plus half-width digits.
                Field<TextBox>(form, "_txtInvoiceNo").Text = "１２３４５６７８９０１２３";
                Field<Button>(form, "_btnSave").PerformClick();

                var row = Field<DataGridView>(form, "_dgv").Rows.Cast<DataGridViewRow>().Single();
                // The row shows the default account category and a 10% rate, neither of which the
                // test set.
                Assert.Equal(new object[] { "2026/01/20", "消耗品費", "テスト商店", "¥1,100", "10%", "T1234567890123" },
                    row.Cells.Cast<DataGridViewCell>().Select(x => x.Value).ToArray());
                Assert.Contains("月間経費合計：¥1,100　（1件 ／ インボイス登録済 1件）", Field<Label>(form, "_lblSummary").Text);
                Assert.Single(ExpenseManager.GetExpensesByMonth("202601"));
                Assert.Empty(ExpenseManager.GetExpensesByMonth("202602"));

                // 翌月 leaves the saved January entry behind, so 削除 has nothing to delete.
                DialogAnswerer<FormMessageBox>.AllControls(form).OfType<Button>().Single(b => b.Text == "翌月 ▶").PerformClick();
                Field<Button>(form, "_btnDelete").PerformClick();
                Assert.Single(ExpenseManager.GetExpensesByMonth("202601"));
            }
        }

        [Fact]
        public void FormSmartOcrImport_FillsExpenseFieldsFromAReceiptPhotoWithAQr()
        {
            // The drawn image carries a QR code with pipe-separated expense fields; the assertions
            // below expect each of them to reach ExpenseResult.
            string img = SmartOcrTests.DrawImage(new[] { "領収書" }, "MPNEXP|v1|2026/01/15|テスト商店|1100|8|会議費|振込|T1234567890123|打合せ");
            try
            {
                using (var form = new FormSmartOcrImport(SmartOcrMode.ExpenseReceipt))
                {
                    form.Show();
                    // The private ProcessImageBytesAsync is invoked by reflection and run to
                    // completion through Pump.
                    var process = typeof(FormSmartOcrImport).GetMethod("ProcessImageBytesAsync", BindingFlags.NonPublic | BindingFlags.Instance);
                    Pump(() => (Task)process.Invoke(form, new object[] { File.ReadAllBytes(img) }));
                    Assert.Equal("テスト商店", Field<TextBox>(form, "_txtExpVendor").Text);
                    // Apply copies the form's fields into ExpenseResult and keeps the photo bytes.
                    Field<Button>(form, "_btnApply").PerformClick();

                    var r = form.ExpenseResult;
                    Assert.Equal(("2026/01/15", "テスト商店", 1100, 8, "会議費", "振込", "T1234567890123", "打合せ"),
                        (r.ExpenseDate, r.VendorName, r.Amount, r.TaxRate, r.AccountCategory, r.PaymentMethod, r.InvoiceRegNo, r.Memo));
                    Assert.NotEmpty(form.CapturedImageBytes);
                }
            }
            finally { File.Delete(img); }
        }
    }
}
