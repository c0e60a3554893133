using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>The DB files the build makes from src/DB/*.sql, as a first start meets them.</summary>
    public class DatabaseTemplateTests
    {
        /// <summary>
        /// Returns the query's single value as text; queries go to the master file unless another
        /// file is named.
        /// </summary>
        private static string One(string sql, string db = "ShopMaster.db") => DataAccess.SelectOne(sql, db);

        [Fact]
        public void MasterTemplate_MigratesOnFirstAndLaterStartWithSeeds()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                CommonProperties.MasterDatabase = "ShopMaster.db";
                // The second run meets an already migrated file and must still report success.
                Assert.True(ItemMasterMigration.EnsureMigrated());
                Assert.True(ItemMasterMigration.EnsureMigrated());

                // These counts are the seed rows, so changing the seed SQL means changing them
                // here.
                Assert.Equal("8", One("SELECT COUNT(*) FROM M_SEAT"));
                Assert.Equal("10", One("SELECT COUNT(*) FROM M_STAFF"));
                Assert.Equal("9", One("SELECT COUNT(*) FROM M_SYSTEM_FEE"));
                Assert.Equal("96", One("SELECT COUNT(*) FROM M_ITEM"));
                // FormBottleKeep takes category 2 as the bottles.
                Assert.Equal("ボトル", One("SELECT NAME FROM M_ITEM_CATEGORY WHERE CATEGORY_ID = 2"));
                Assert.Equal("ご新規", One("SELECT NAME FROM M_CUSTOMER WHERE ID = 1"));
                Assert.Equal("クレジットカード", One("SELECT NAME FROM M_PAYMENT WHERE ID = 2"));
            }
        }

        [Fact]
        public void MonthFile_IsMadeFromDataTemplate_AndNumbersSlipsOfTheDay()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                CommonProperties.MasterDatabase = "ShopMaster.db";
                ItemMasterMigration.EnsureMigrated();
                // The month file is named by year and month and is made from the data template.
                BusinessDayHelper.EnsureTransactionDbFile("202501.db");
                foreach (var t in new[] { "T_INVOICE", "T_DETAIL", "T_ATTENDANCE_RECORD" })
                    Assert.True(DataAccess.Exists("SELECT 1 FROM sqlite_master WHERE name = @N", [DataAccess.CreateParameter("@N", t)], "202501.db"), t);
                // The migration added its columns (a failed query would give "").
                Assert.Equal("0", One("SELECT COUNT(NOMINATION_STAFF_ID) + COUNT(CAST_STAFF_ID) FROM T_INVOICE, T_DETAIL", "202501.db"));

                // A day not opened yet has no counter row: no exception, the count starts at 1.
                CommonProperties.CurrentDate = "20250101";
                // With no M_INVOICE row for 20250101 yet, the number is the date followed by 001.
                Assert.Equal("20250101001", Functions.GetInvoiceNumber());
                // Once the counter row exists at SUB_ID 0, the unasserted call uses up a number,
                // so the asserted call returns 002.
                DataAccess.Execute("INSERT INTO M_INVOICE (INVOICE_ID, SUB_ID, BILLED) VALUES (20250101, 0, 0)");
                Functions.GetInvoiceNumber();
                Assert.Equal("20250101002", Functions.GetInvoiceNumber());
            }
        }

        [Fact]
        public void DailyTotalling_SplitsCashCardAndUncollected()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                const string db = "data.db";
                // Worked case for 20250101: slip 001 is cash (10000), 002 is card (5000) and 003
                // is uncollected (3000). Slip 004 is not accounted, 005 is deleted and 006 belongs
                // to another day, so none of these count. The total is 10000 + 5000 + 3000 =
                // 18000.
                DataAccess.Execute(@"INSERT INTO T_INVOICE (INVOICE_ID, TOTAL_AMOUNT, USE_CARD_PAYMENT, ACCOUNTED, UNCOLLECTED, DELETE_FLG) VALUES
                    ('20250101001', 10000, 0, 1, 0, 0), ('20250101002', 5000, 1, 1, 0, 0), ('20250101003', 3000, 1, 0, 1, 0),
                    ('20250101004', 700, 0, 0, 0, 0), ('20250101005', 900, 0, 1, 0, 1), ('20250102001', 400, 0, 1, 0, 0)", db);
                Assert.Equal("20250101|10000|5000|3000|18000",
                    One("SELECT ID || '|' || CASH_TOTAL || '|' || CARD_TOTAL || '|' || UNCOLLECTED_TOTAL || '|' || TOTAL FROM V_DAILY_TOTALLING WHERE ID = '20250101'", db));

                // Staff 1 has no enter time, staff 2 has entered only, and staff 3 has entered and
                // left; the view rates these 0, 1 and 2, read back in STAFF_ID order.
                DataAccess.Execute("INSERT INTO T_ATTENDANCE_RECORD (STAFF_ID, DATE, ENTER_TIME, EXIT_TIME) VALUES (1, '20250101', '', ''), (2, '20250101', '20:00', ''), (3, '20250101', '20:00', '23:00')", db);
                Assert.Equal("0,1,2", One("SELECT GROUP_CONCAT(STATUS) FROM (SELECT STATUS FROM V_ATTENDANCE_RECORD ORDER BY STAFF_ID)", db));
            }
        }
    }
}
