// The slip panel InsideDetail as Inside hosts it, on a temporary DB made from the shipped
// templates; the dialogs it opens are answered by the tests.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>
    /// Each test gets a new instance, so the constructor builds a fresh database set, host form and
    /// panel per test, and Dispose tears them down again.
    /// </summary>
    public sealed class SlipPanelTests : IDisposable
    {
        /// <summary>
        /// Copies the templates into a temporary working directory; every database path set below
        /// resolves inside it, and it is removed only after the host form is disposed.
        /// </summary>
        private readonly TempWorkDir _dir = new TempWorkDir(copyTemplates: true);
        private readonly Form _host = new Form { Size = new System.Drawing.Size(1920, 1146) };
        private readonly Inside _inside = new Inside();
        private readonly InsideDetail _detail;
        /// <summary>
        /// Business date as yyyyMMdd; its first six characters, the year and month, name the
        /// transaction database, so one file holds a whole month of slips.
        /// </summary>
        private readonly string _today = DateTime.Today.ToString("yyyyMMdd");

        public SlipPanelTests()
        {
            // The master database and its migration come first, because the transaction file and
            // the panel's initialization read master tables.
            CommonProperties.MasterDatabase = "ShopMaster.db";
            ItemMasterMigration.EnsureMigrated("ShopMaster.db");
            CommonProperties.CurrentDate = _today;
            CommonProperties.CurrentDatabase = _today.Substring(0, 6) + ".db";
            BusinessDayHelper.EnsureTransactionDbFile(CommonProperties.CurrentDatabase);
            ReceiptDirectPrinter.SuppressPreviewUiForTest = true;
            // Turns on shop setting 91 and sets fee 91/2 to 500; with two guests this yields the
            // 1000 table charge asserted in the stamp test.
            Master("UPDATE M_SHOP_SETTING SET USE = 1, USE2 = 1 WHERE ID = 91");
            Master("UPDATE M_SYSTEM_FEE SET PRICE = 500 WHERE FEE_TYPE_ID = 91 AND FEE_SUB_ID = 2");
            // Order matters: Inside is parented and opened, and the host shown so handles exist,
            // before the single InsideDetail child is taken and Initialize runs.
            _host.Controls.Add(_inside);
            _inside.IsOpen = true;
            _host.Show();
            // Single() throws if Inside holds no InsideDetail or more than one, so the layout
            // assumption is checked here.
            _detail = _inside.Controls.OfType<InsideDetail>().Single();
            _inside.Initialize();
        }

        public void Dispose()
        {
            _host.Dispose();
            _dir.Dispose();
        }

        /// <summary>
        /// Asserts that the statement reported success, so a failing setup statement stops the test
        /// at its source rather than at a later assertion.
        /// </summary>
        private static void Master(string sql, params SQLiteParameter[] p) => Assert.True(DataAccess.Execute(sql, p.ToList(), ""));
        /// <summary>
        /// Returns the first value of a query against the month's transaction database.
        /// </summary>
        private static string Tx(string sql, params SQLiteParameter[] p) => DataAccess.SelectOne(sql, p.ToList(), CommonProperties.CurrentDatabase);
        /// <summary>
        /// Searches nested children too; Single() makes a missing or duplicated control name fail
        /// immediately.
        /// </summary>
        private T Find<T>(string name) where T : Control => (T)_detail.Controls.Find(name, true).Single();
        private void Click(string name) => Find<Button>(name).PerformClick();

        /// <summary>Opens the day and stamps a slip for two on テーブル-1.</summary>
        private string Stamp()
        {
            // A today row in M_INVOICE with BILLED 0 is what opens the day; INSERT OR REPLACE
            // keeps this repeatable within one test.
            Master("INSERT OR REPLACE INTO M_INVOICE (INVOICE_ID, SUB_ID, BILLED) VALUES (@D, 0, 0)", DataAccess.CreateParameter("@D", _today));
            Find<ComboBox>("ComboBoxSeat").SelectedItem = "テーブル-1";
            Find<NumericUpDown>("NumericPeople").Value = 2;
            Click("ButtonStamp");
            // The panel's invoice number after stamping; the first slip of the day is today plus
            // "001".
            return _detail.InvoiceNumber;
        }

        /// <summary>Orders <paramref name="count"/> of the first drink through FormMenu's result.</summary>
        private int Order(int count)
        {
            // Builds a one-row table shaped like FormMenu's result from the first item of category
            // 1, sub 1; only COUNT is changed afterwards.
            DataTable rows = DataAccess.Select("SELECT 0 AS NO, *, 1 AS COUNT, PRICE AS TOTAL, 0 AS CAST_STAFF_ID, '' AS CAST_STAFF_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = 1 AND SUB_ID = 1 ORDER BY ITEM_ID LIMIT 1", "");
            rows.Rows[0]["COUNT"] = count;
            // While the answerer is alive, the FormMenu opened by the click gets this table and
            // closes with OK.
            using (new DialogAnswerer<FormMenu>(f => { f.ResultData = rows; f.DialogResult = DialogResult.OK; }))
                Click("ButtonOrder");
            // Unit price of the ordered item, from which the tests compute expected totals.
            return rows.Rows[0]["PRICE"].ToString().ToInt32();
        }

        /// <summary>
        /// Returns null when no strip button carries the invoice, which is how removal is asserted.
        /// </summary>
        private RadioButtonSeat StripButton(string invoice) =>
            _inside.Controls.Find("PanelEx1", true)[0].Controls.OfType<RadioButtonSeat>().FirstOrDefault(b => b.InvoiceNumber == invoice);

        [Fact]
        public void Stamp_NeedsTheOpenDay_ThenWritesTheSlipAndAddsAStripButton()
        {
            // No M_INVOICE row exists for today yet, so stamping must show a message box instead
            // of writing; OK answers it and LastText keeps its text.
            using (var box = DialogAnswerer<FormMessageBox>.Click("OK"))
            {
                Click("ButtonStamp");
                Assert.Contains("営業が開始されていません", box.LastText);
            }
            Assert.Equal("0", Tx("SELECT COUNT(*) FROM T_INVOICE"));

            string inv = Stamp();
            Assert.Equal(_today + "001", inv);
            // Besides the chosen seat text and people count, the slip stores the seat's short text
            // and its type (5).
            Assert.Equal("テーブル-1|T-1|5|2", Tx("SELECT SEAT_TEXT || '|' || SEAT_SHORT_TEXT || '|' || SEAT_TYPE || '|' || PEOPLE_COUNT FROM T_INVOICE WHERE INVOICE_ID = @I", DataAccess.CreateParameter("@I", inv)));
            Assert.True(HourlyRateHelper.TryParseVisitTime(Tx("SELECT VISIT_TIME FROM T_INVOICE"), out _));
            // the table charge (setting 91, table) for two people
            Assert.Equal("2|1000", Tx("SELECT NOW_AMOUNT || '|' || TOTAL_AMOUNT FROM T_DETAIL WHERE CATEGORY_ID = 91 AND SUB_ID = 2"));
            // The invoice total is just the table charge at this point: 2 guests × 500 = 1000.
            Assert.Equal("1000", Tx("SELECT TOTAL_AMOUNT FROM T_INVOICE"));
            Assert.Equal("在席", DataAccess.SelectOne("SELECT STATUS FROM M_SEAT WHERE SEAT_NAME = 'テーブル-1'"));
            Assert.Equal("T-1", StripButton(inv).Text);
            Assert.True(StripButton(inv).Checked);
            // After stamping, the occupied seat is no longer offered among the combo items past
            // the first.
            Assert.DoesNotContain("テーブル-1", Find<ComboBox>("ComboBoxSeat").Items.Cast<string>().Skip(1));
        }

        [Fact]
        public void Order_MergesIntoTheSameLineAndRecomputesTheTotal()
        {
            string inv = Stamp();
            int price = Order(2);
            Order(1);
            // The second order joins the existing line: with price 600, LAST_AMOUNT is 2,
            // NOW_AMOUNT 3 and TOTAL_AMOUNT 1800.
            Assert.Equal($"2|3|{price * 3}", Tx("SELECT LAST_AMOUNT || '|' || NOW_AMOUNT || '|' || TOTAL_AMOUNT FROM T_DETAIL WHERE CATEGORY_ID = 1 AND DELETE_FLG = 0"));
            // Invoice total is the table charge plus the merged drink line, for example 1000 + 600
            // × 3 = 2800.
            Assert.Equal((1000 + price * 3).ToString(), Tx("SELECT TOTAL_AMOUNT FROM T_INVOICE"));
        }

        [Fact]
        public void Settle_ByCard_WritesFeesPaymentAndStock_AndFreesTheSeat()
        {
            // Fee 93 is set to 10 and fee 95 to 5, and both settings are turned on, so the
            // settlement below adds two extra lines.
            Master("UPDATE M_SYSTEM_FEE SET PRICE = 10 WHERE FEE_TYPE_ID = 93 AND FEE_SUB_ID = 1");
            Master("UPDATE M_SHOP_SETTING SET USE = 1 WHERE ID IN (93, 95)");
            Master("UPDATE M_SYSTEM_FEE SET PRICE = 5 WHERE FEE_TYPE_ID = 95 AND FEE_SUB_ID = 1");
            string inv = Stamp();
            int price = Order(2);
            string itemId = Tx("SELECT ITEM_ID FROM T_DETAIL WHERE CATEGORY_ID = 1");
            // Stock tracking starts at 10; settling the two-item order must leave 8.
            Master("UPDATE M_ITEM SET STOCK_MANAGE_FLG = 1, STOCK_QTY = 10 WHERE ITEM_ID = @I", DataAccess.CreateParameter("@I", itemId));

            // The FormAccounting answer picks payment type value 2, card per the stored
            // PAYMENT_TYPE, and presses the dialog's own settle button.
            using (new DialogAnswerer<FormAccounting>(f =>
            {
                ((ComboBox)f.Controls.Find("ComboBoxPaymentType", true)[0]).SelectedValue = 2L;
                ((Button)f.Controls.Find("ButtonAccounting", true)[0]).PerformClick();
            }))
                Click("ButtonAccounting");

            // Integer arithmetic as the expected rows use it: with price 500, items = 2000,
            // service = 200, fee = 2200 × 5 / 100 = 110, total 2310.
            int items = 1000 + price * 2, service = items / 10, fee = (items + service) * 5 / 100;
            Assert.Equal($"1|{items + service + fee}|2|クレジットカード|1", Tx("SELECT ACCOUNTED || '|' || TOTAL_AMOUNT || '|' || PAYMENT_TYPE_ID || '|' || PAYMENT_TYPE || '|' || USE_CARD_PAYMENT FROM T_INVOICE"));
            Assert.Equal($"10|{service}", Tx("SELECT PRICE || '|' || TOTAL_AMOUNT FROM T_DETAIL WHERE CATEGORY_ID = 93"));
            Assert.Equal($"5|{fee}", Tx("SELECT PRICE || '|' || TOTAL_AMOUNT FROM T_DETAIL WHERE CATEGORY_ID = 95"));
            Assert.Equal("8", DataAccess.SelectOne("SELECT STOCK_QTY FROM M_ITEM WHERE ITEM_ID = @I", [DataAccess.CreateParameter("@I", itemId)]));
            Assert.Equal("空席", DataAccess.SelectOne("SELECT STATUS FROM M_SEAT WHERE SEAT_NAME = 'テーブル-1'"));
            Assert.Null(StripButton(inv));
            // After settlement the panel is no longer started, its slip is gone from the strip and
            // its seat is free again.
            Assert.False(_detail.IsStarted);
            // Settlement writes a statement and a receipt image named after the invoice into
            // subfolders of the desktop directory.
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Assert.True(File.Exists(Path.Combine(desktop, "明細書", "明細書_" + inv + ".png")));
            Assert.True(File.Exists(Path.Combine(desktop, "領収書", "領収書_" + inv + ".png")));
        }

        [Fact]
        public void Settle_CardFeeExcluded_WritesNoFeeLine()
        {
            Master("UPDATE M_SHOP_SETTING SET USE = 1 WHERE ID = 95");
            Master("UPDATE M_SYSTEM_FEE SET PRICE = 5 WHERE FEE_TYPE_ID = 95 AND FEE_SUB_ID = 1");
            Stamp();
            // A stored guest count of 0 is read as one guest: no split, and the dialog still opens.
            Assert.True(DataAccess.Execute("UPDATE T_INVOICE SET PEOPLE_COUNT = 0", CommonProperties.CurrentDatabase));
            // Starts true so the false assertion below can only pass if the dialog really opened
            // and read the panel's Enabled state.
            bool split = true;
            using (new DialogAnswerer<FormAccounting>(f =>
            {
                split = f.Controls.Find("PanelExDivision", true)[0].Enabled;
                ((ComboBox)f.Controls.Find("ComboBoxPaymentType", true)[0]).SelectedValue = 2L;
                ((CheckBox)f.Controls.Find("CheckBoxExExclusion", true)[0]).Checked = true;
                ((Button)f.Controls.Find("ButtonAccounting", true)[0]).PerformClick();
            }))
                Click("ButtonAccounting");
            Assert.False(split);
            // With the card fee excluded the total stays at the 1000 table charge written at
            // stamping time, and no category 95 line exists.
            Assert.Equal("1|1000", Tx("SELECT ACCOUNTED || '|' || TOTAL_AMOUNT FROM T_INVOICE"));
            Assert.Equal("0", Tx("SELECT COUNT(*) FROM T_DETAIL WHERE CATEGORY_ID = 95"));
        }

        [Fact]
        public void Discard_MarksTheSlipDeleted_AndFreesSeatAndButton()
        {
            string inv = Stamp();
            // Discarding asks for confirmation; the answerer clicks the はい button.
            using (DialogAnswerer<FormMessageBox>.Click("はい"))
                Click("ButtonDispose");
            Assert.Equal("1", Tx("SELECT DELETE_FLG FROM T_INVOICE"));
            Assert.Equal("空席", DataAccess.SelectOne("SELECT STATUS FROM M_SEAT WHERE SEAT_NAME = 'テーブル-1'"));
            Assert.Null(StripButton(inv));
            // The panel clears its invoice number once the slip is discarded.
            Assert.Null(_detail.InvoiceNumber);
        }

        [Fact]
        public void SeatStrip_ShowsSlipsAndFreesTheirSlots()
        {
            // The strip is tested on its own, without a host form.
            using (var strip = new RadioButtonList())
            {
                strip.Append("T-1", "20250131001", 5);
                strip.Append("出前", "20250131002", 3);
                // Appending with seat type 3 puts that button into Delivery mode.
                Assert.Equal(RadioButtonSeat.SeatMode.Delivery, ((RadioButtonSeat)strip.Controls.Find("RadioButtonSeat3", true)[0]).State);

                // Deleting by invoice number empties the slot the first slip took.
                strip.Delete("20250131001");
                // The freed slot is the next one used.
                Assert.Equal(1, strip.GetNextIndex());
            }
        }

        [Fact]
        public void SlipPreview_DrawsTextAtItsPlaceOnTheRoll()
        {
            // On Mono, text drawn in millimetre page units used to land in the top-left corner.
            using (var p = new ReceiptDirectPrinter())
            {
                // The spacer pushes the centred text down, so some of its ink should fall in the
                // lower-right quarter of the rendered roll.
                p.AddSpacer(20f);
                p.AddText("★ 周年祭キャンペーン ★", 9.5f, true, ReceiptDirectPrinter.TextAlign.Center);
                using (var bmp = p.RenderToBitmap())
                {
                    bool inkLowerRight = false;
                    // Scans the lower-right quarter for any pixel with red below 128, stopping at
                    // the first one; text drawn at the top-left corner would leave this area
                    // blank.
                    for (int x = bmp.Width / 2; x < bmp.Width && !inkLowerRight; x++)
                        for (int y = bmp.Height / 2; y < bmp.Height && !inkLowerRight; y++)
                            inkLowerRight = bmp.GetPixel(x, y).R < 128;
                    Assert.True(inkLowerRight);
                }
            }
        }
    }
}
