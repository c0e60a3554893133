// Items, JAN catalog, inventory, reservations and holidays.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>
    /// Drives the real forms and reaches their private controls by field name through reflection,
    /// so renaming a designer field breaks these tests only when they run.
    /// </summary>
    public class ItemsReservationsTests
    {
        /// <summary>
        /// Only non-public instance fields are searched; a missing name makes GetField return null
        /// and the call fails with a NullReferenceException.
        /// </summary>
        private static T F<T>(object o, string field) =>
            (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static void NewMaster()
        {
            CommonProperties.MasterDatabase = "ShopMaster.db";
            // The migration must report success, since later steps read seeded master rows such as
            // staff 2.
            Assert.True(ItemMasterMigration.EnsureMigrated(""));
        }

        [Fact]
        public void JanLookup_LocalCatalog_ThenOnlineStandIn_WritesBack()
        {
            // Registry values under this key redirect both online lookups to the local stub; they
            // are removed again in the finally block.
            const string data = @"HKEY_CURRENT_USER\Software\ObtaFen\data";
            var saved = SmartOcrManager.LoadSettings();
            using (new TempWorkDir(copyTemplates: true))
            using (var stub = new StubServers.JanLookupStub().Start())
            {
                try
                {
                    DataAccess.Execute("INSERT INTO M_JAN_CATALOG (JAN_CODE, GENRE, ITEM_NAME, MAKER_NAME, VOLUME) VALUES ('4901111111110', '焼酎', 'ローカル焼酎', '見本', '720ml')", "jan_catalog.db");
                    // Offline forcing is turned off so the online fallback can reach the stub.
                    JanCatalogManager.ForceOfflineForTest = false;
                    Registry.SetValue(data, "JAN_YAHOO_API_URL", stub.BaseUrl + "ShoppingWebService/V3/itemSearch");
                    Registry.SetValue(data, "JAN_LOOKUP_API_URL", stub.BaseUrl);
                    SmartOcrManager.SaveSettings(new OcrIntegrationSettings { YahooClientId = "yahoo-id", JanLookupAppId = "lookup-id" });

                    // The code is typed in full-width digits yet finds the row stored with
                    // half-width ones, so the lookup normalizes its input first.
                    var local = JanCatalogManager.FindByJanWithOnlineFallback("４９０１１１１１１１１１０", out string note);
                    Assert.Equal("ローカル焼酎", local.ItemName);
                    Assert.False(local.FromOnlineApi);
                    // DetailSummary joins genre, maker and volume with " / ".
                    Assert.Equal("焼酎 / 見本 / 720ml", local.DetailSummary);

                    // Yahoo! shape first; the hit is cached in the local catalog.
                    var online = JanCatalogManager.FindByJanWithOnlineFallback("4900000001013", out note);
                    Assert.True(online.FromOnlineApi);
                    Assert.Equal("Yahoo!ショッピングAPI", online.ApiSourceName);
                    Assert.Contains("ウイスキー", online.DetailSummary);
                    Assert.Contains("差分登録", note);
                    Assert.Equal("ウイスキー", JanCatalogManager.FindByJan("4900000001013").Genre);

                    // JANCODE LOOKUP shape when no Yahoo key is set; unknown codes come back empty.
                    SmartOcrManager.SaveSettings(new OcrIntegrationSettings { JanLookupAppId = "lookup-id" });
                    var lookup = JanCatalogManager.FindByJanWithOnlineFallback("4900000001020", out note);
                    Assert.Equal("JANCODE LOOKUP API", lookup.ApiSourceName);
                    Assert.Equal("25%", lookup.Alcohol);
                    // An unknown code returns null, with the reason given only in note.
                    Assert.Null(JanCatalogManager.FindByJanWithOnlineFallback("4900000009995", out note));
                    Assert.Equal("公式APIでも該当商品が見つかりませんでした", note);
                }
                finally
                {
                    SmartOcrManager.SaveSettings(saved);
                    // The key is opened writable; k?. copes with a missing key, and DeleteValue
                    // with false ignores an absent value.
                    using (var k = Registry.CurrentUser.OpenSubKey(@"Software\ObtaFen\data", true))
                    {
                        k?.DeleteValue("JAN_YAHOO_API_URL", false);
                        k?.DeleteValue("JAN_LOOKUP_API_URL", false);
                    }
                }
            }
        }

        [Fact]
        public void Reservation_SavedThroughDayList_ShowsInListAndCalendar_WithHolidays()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                NewMaster();
                // CurrentDate lies before the reservation day chosen below.
                CommonProperties.CurrentDate = "20300910";
                // Staff 2's name is what both the cast column and the calendar text must show.
                string cast = DataAccess.SelectOne("SELECT NAME FROM M_STAFF WHERE ID = 2");
                using (var list = new FormReservationDetailList { SelectDate = new DateTime(2030, 9, 20), LabelDate = "2030年09月20日(金)" })
                {
                    list.Show();
                    // The flag confines filling and submitting the form to the handler's first
                    // call.
                    bool answered = false;
                    using (DialogAnswerer<FormCastPicker>.Click("決 定"))
                    using (new DialogAnswerer<FormReservation>(f =>
                    {
                        if (answered) return;
                        answered = true;
                        F<TextBox>(f, "TextBoxName").Text = "山田";
                        F<ComboBox>(f, "ComboBoxStart").Text = "9:00";
                        F<NumericUpDown>(f, "NumericHeadCount").Value = 3;
                        // CastStaffId is set before ButtonCast is clicked; the picker that opens
                        // is closed by the 決 定 answerer registered above.
                        f.CastStaffId = 2;
                        F<Button>(f, "ButtonCast").PerformClick();
                        F<Button>(f, "ButtonOK").PerformClick();
                    }))
                    {
                        // Both answerers are active while the add button opens the reservation
                        // dialog and are disposed right after, before the grid is read.
                        F<Button>(list, "AddNewReservationButton").PerformClick();
                    }
                    var grid = F<DataGridView>(list, "DataGridView1");
                    Assert.Equal(1, grid.Rows.Count);
                    Assert.Equal("山田", grid.Rows[0].Cells["NAME1"].Value);
                    Assert.Equal(cast, grid.Rows[0].Cells["CAST1"].Value);
                }
                // The start typed as 9:00 is stored zero-padded, while the calendar below shows it
                // unpadded.
                Assert.Equal("09:00", DataAccess.SelectOne("SELECT START_TIME FROM M_RESERVATION WHERE RESERVATION_DATE = '20300920'"));

                using (var cal = new FormReservationCalendar())
                {
                    cal.Show();
                    var right = F<DataGridView>(cal, "DataGridView2");
                    // Rows are found by the date text ending in a hyphen and the day number.
                    DataGridViewRow Day(int d) => right.Rows.Cast<DataGridViewRow>().First(r => r.Cells["CALENDAR_DATE2"].Value.ToString().EndsWith("-" + d));
                    Assert.Equal("9:00 山田様 3名 [" + cast + "]", Day(20).Cells["RESERVATION_CONTENT2"].Value);
                    // 2030-09-23 (Mon) is 秋分の日; 09-24 is an ordinary Tuesday.
                    Assert.Equal(Color.LavenderBlush, Day(23).DefaultCellStyle.BackColor);
                    Assert.NotEqual(Color.LavenderBlush, Day(24).DefaultCellStyle.BackColor);
                }
            }
        }

        [Fact]
        public void Inventory_PurchaseAndStocktake_ChangeStockAndHistory()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                NewMaster();
                var item = InventoryManager.GetAllItems().First();
                // Six units at 1500 each: the log's TotalCost is 6 × 1500 = 9000.
                Assert.True(InventoryManager.RecordPurchase(item.ItemId, 6, 1500, "酒屋"));
                var bought = InventoryManager.GetAllItems().First(i => i.ItemId == item.ItemId);
                Assert.Equal(item.StockQty + 6, bought.StockQty);
                // Recording a purchase also turns on stock management for the item.
                Assert.True(bought.StockManageFlg);
                Assert.Equal(9000, InventoryManager.GetPurchaseLogs().Single().TotalCost);

                // The stock becomes 4 whatever BookQty was, and one entry yields a return value of
                // 1.
                int n = InventoryManager.ApplyStocktake(new List<StocktakeEntry>
                {
                    new StocktakeEntry { ItemId = item.ItemId, ItemName = item.ItemName, BookQty = bought.StockQty, ActualQty = 4 }
                });
                Assert.Equal(1, n);
                Assert.Equal(4, InventoryManager.GetAllItems().First(i => i.ItemId == item.ItemId).StockQty);
                var history = InventoryManager.GetStockHistory();
                // History keeps both events: the purchase as a +6 delta and the stocktake by its
                // resulting quantity.
                Assert.Contains(history, h => h.EventType == "仕入" && h.DeltaQty == 6);
                Assert.Contains(history, h => h.EventType == "棚卸" && h.AfterQty == 4);
            }
        }

        [Fact]
        public void Stocktake_CountConfirmedWithEnterOnTheFirstRow_KeepsTheFormAndTheCount()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                NewMaster();
                // Buying five of each of the first two items makes them stock-managed, which is
                // what the load-all-managed button picks up.
                foreach (var item in InventoryManager.GetAllItems().Take(2)) InventoryManager.RecordPurchase(item.ItemId, 5, 100, "");
                using (var form = new FormInventory())
                {
                    form.Show();
                    F<Button>(form, "_btnTabStocktake").PerformClick();
                    F<Button>(form, "_btnCntLoadAllManaged").PerformClick();
                    var grid = F<DataGridView>(form, "_dgvStocktake");
                    // Column 4 is the cell whose edit feeds ActualQty, as the assertions below
                    // show.
                    grid.CurrentCell = grid.Rows[0].Cells[4];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "3";
                    // Enter in the edit box, as typed: it ends the edit and moves to the next row.
                    typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid.EditingControl, new object[] { Keys.Enter });
                    // DoEvents lets any messages queued by the Enter run before the checks.
                    Application.DoEvents();

                    // The form staying visible shows the Enter did not trigger an accept or a
                    // close.
                    Assert.True(form.Visible);
                    Assert.Equal(3, F<List<StocktakeEntry>>(form, "_stocktakeEntries")[0].ActualQty);
                    Assert.Equal("3", grid.Rows[0].Cells[4].Value.ToString());
                }
            }
        }
    }
}
