/*
 * Drives the main POS form from a cold start on a temporary work directory with the shipped
 * templates. StartAndOpenTheDay shows FormPos and pumps messages until its close button becomes
 * enabled, and message boxes are answered by DialogAnswerer instances created before the form. The
 * first test checks what opening the day writes and the button states that follow. The second
 * saves a same-day coupon campaign, stamps a slip, and types the coupon through window messages as
 * a scanner would. It then checks that the coupon adds one discount line, that a repeat scan adds
 * none, and that deleting the line from the grid lets the coupon apply again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class StartTests
    {
        private const string DataKey = @"Software\ObtaFen\data";

        /// <summary>Sets a value under HKCU\Software\ObtaFen\data and puts the old one back afterwards.</summary>
        private sealed class RegValue : IDisposable
        {
            private readonly string _name;
            private readonly object _old;

            public RegValue(string name, object value)
            {
                _name = name;
                _old = Functions.GetRegistry(name);
                Registry.SetValue(@"HKEY_CURRENT_USER\" + DataKey, name, value);
            }

            public void Dispose()
            {
                using (var key = Registry.CurrentUser.OpenSubKey(DataKey, true))
                {
                    if (_old == null) key?.DeleteValue(_name, false);
                    else key?.SetValue(_name, _old);
                }
            }
        }

        private static T Field<T>(Form form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        /// <summary>
        /// Pumps messages until ButtonClose is enabled or 30 seconds pass; a timeout is not
        /// reported here, so the assertions that follow catch it.
        /// </summary>
        private static void StartAndOpenTheDay(FormPos pos)
        {
            pos.Show();
            var watch = Stopwatch.StartNew();
            while (!Field<Control>(pos, "ButtonClose").Enabled && watch.Elapsed < TimeSpan.FromSeconds(30))
                Application.DoEvents();
        }

        [Fact]
        public void FormPos_FirstStartOpensTheDay()
        {
            using (new TempWorkDir(copyTemplates: true))
            using (new RegValue("SHOP_ID", "1"))
            using (new RegValue("UPDATE_AUTO_CHECK", 0))
            using (var yes = DialogAnswerer<FormMessageBox>.Click("はい"))
            using (var pos = new FormPos())
            {
                StartAndOpenTheDay(pos);

                string day = CommonProperties.CurrentDate;
                Assert.Contains("営業を開始します", yes.LastText);
                // The current database must be the name BusinessDayHelper derives from the opened
                // business date.
                Assert.Equal(BusinessDayHelper.DateToDatabaseName(day), CommonProperties.CurrentDatabase);
                Assert.Equal("0", DataAccess.SelectOne("SELECT BILLED FROM M_INVOICE WHERE INVOICE_ID = @D", [DataAccess.CreateParameter("@D", day)]));
                Assert.False(Field<Control>(pos, "ButtonOpen").Enabled);
                Assert.True(Field<Control>(pos, "ButtonClose").Enabled);
                pos.Close();
            }
        }

        [Fact]
        public void FormPos_ScannedCouponGivesOneDiscountLine_AndDiscountFollowsIt()
        {
            using (new TempWorkDir(copyTemplates: true))
            using (new RegValue("SHOP_ID", "1"))
            using (new RegValue("UPDATE_AUTO_CHECK", 0))
            using (DialogAnswerer<FormMessageBox>.Click("はい"))
            using (var ok = DialogAnswerer<FormMessageBox>.Click("OK"))
            using (var pos = new FormPos())
            {
                StartAndOpenTheDay(pos);
                // A fixed 300 discount campaign, valid only today, redeemed by coupon code
                // CP000123.
                CampaignManager.SaveCampaign(new CampaignItem { Title = "冬", StartDate = DateTime.Today, EndDate = DateTime.Today, DiscountType = CampaignDiscountType.FixedAmount, DiscountValue = 300, CouponCode = "CP000123", Enabled = true });
                T Find<T>(string name) where T : Control => (T)pos.Controls.Find(name, true)[0];
                Find<ComboBox>("ComboBoxSeat").SelectedItem = "テーブル-1";
                var people = Find<NumericUpDown>("NumericPeople");
                people.Value = 2;
                Find<Button>("ButtonStamp").PerformClick();
                // Returns the invoice discount and the number of non-deleted detail lines carrying
                // the coupon barcode, for example "300|1".
                string discount() => DataAccess.SelectOne("SELECT DISCOUNT || '|' || (SELECT COUNT(*) FROM T_DETAIL WHERE BARCODE = @CODE AND DELETE_FLG = 0) FROM T_INVOICE",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@CODE", "CP000123") }, CommonProperties.CurrentDatabase);
                // After midnight the business day is still the day before; the slip prints the
                // campaigns of DateTime.Today.
                CommonProperties.CurrentDate = DateTime.Today.AddDays(-1).ToString("yyyyMMdd");
                // A scanner types into the focused control: each character goes through the
                // control's own WM_CHAR handling (and so the form's KeyPreview).
                var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                // Focuses the people box, descends to its innermost focused child, and sends each
                // character of the code, carriage return included, as WM_CHAR (0x0102).
                void scan()
                {
                    people.Focus();
                    Control focused = people;
                    while (focused.Controls.Cast<Control>().FirstOrDefault(c => c.ContainsFocus) is Control inner) focused = inner;
                    foreach (char ch in "CP000123\r")
                        wndProc.Invoke(focused, new object[] { Message.Create(focused.Handle, 0x0102, (IntPtr)ch, IntPtr.Zero) });
                    Application.DoEvents();
                }

                scan();
                // The scanned characters are taken by the form and do not change the focused
                // number box.
                Assert.Equal(2, people.Value);
                Assert.Equal("300|1", discount());
                scan();
                // A second scan of the same coupon only shows a message containing 適用済み, and the
                // count stays at 1.
                Assert.Contains("適用済み", ok.LastText);
                Assert.Equal("300|1", discount());

                // 削除 on the coupon line, through the grid's own event
                var grid = pos.Controls.Find("InsideDetail1", true)[0].Controls.OfType<DataGridView>().Single();
                // Finds the coupon row by its item-name prefix and raises the DELETE column's
                // content click through the grid's protected handler.
                int row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["ITEM_NAME"].Value.ToString().StartsWith("クーポン割引")).Index;
                typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns["DELETE"].Index, row) });
                Application.DoEvents();
                // Deleting the coupon line removes the discount, and a later scan applies it
                // again.
                Assert.Equal("0|0", discount());
                scan();
                Assert.Equal("300|1", discount());
            }
        }
    }
}
