/*
 * Opens the tax report form over a month of sample data that OwnerReportTests.SetUpMonth writes
 * into a temporary working folder holding the template databases, then checks the month list, the
 * total label and the daily grid.
 */
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class TaxReportFormTests
    {
        [Fact]
        public void FormTaxReport_ListsMonthsNewestFirstAndShowsTheMonth()
        {
            using (var wd = new TempWorkDir(copyTemplates: true))
            {
                OwnerReportTests.SetUpMonth(wd.Root);
                using (var f = new FormTaxReport())
                {
                    f.Show();
                    // Pumps queued window messages so the shown form has finished its start-up
                    // work before its controls are read.
                    Application.DoEvents();
                    var all = DialogAnswerer<Form>.AllControls(f).ToList();
                    // Months appear as yyyy/MM, newest first.
                    Assert.Equal(new[] { "2026/01", "2025/12" }, all.OfType<ComboBox>().Single().Items.Cast<string>());
                    Assert.Contains(all.OfType<Label>(), l => l.Text.StartsWith("¥22,000"));
                    // 2日分と月間合計
                    Assert.Equal(3, all.OfType<DataGridView>().First().Rows.Count);
                }
            }
        }
    }
}
