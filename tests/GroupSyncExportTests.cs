/*
 * Builds a month database with one accounted invoice, a detail row tied to staff 2 and an
 * attendance record for that staff member. It then checks that GroupSyncManager writes the shop's
 * day summary as JSON into the group folder, both when called directly and through the automatic
 * export run with a backup. The helper record it produces is compared field by field.
 */
using System.IO;
using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>A shop's daily export into the group folder, by hand and on backup.</summary>
    public class GroupSyncExportTests
    {
        [Fact]
        public void DailyExport_WritesTheDayFileWithHelperRows_AndOnBackup()
        {
            using (var dir = new TempWorkDir(copyTemplates: true))
            {
                const string tx = "202501.db";
                // Calls that pass no database name, such as the M_STAFF update below, go to this
                // master file.
                CommonProperties.MasterDatabase = "ShopMaster.db";
                ItemMasterMigration.EnsureMigrated();
                BusinessDayHelper.EnsureTransactionDbFile(tx);
                // The month file has to exist and be migrated before the T_ rows can be inserted
                // into it.
                ItemMasterMigration.EnsureTransactionDbMigrated(tx);
                DataAccess.Execute("UPDATE M_STAFF SET NAME = 'みく', STAFF_TYPE = 1, HOME_SHOP_NAME = '三号店' WHERE ID = 2");
                DataAccess.Execute("INSERT INTO T_INVOICE (INVOICE_ID, TOTAL_AMOUNT, ACCOUNTED) VALUES ('20250110001', 30000, 1)", tx);
                DataAccess.Execute("INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_NAME, PRICE, NOW_AMOUNT, TOTAL_AMOUNT, CAST_STAFF_ID) VALUES ('20250110001', 1, 97, 3, '場内指名', 2000, 1, 2000, 2)", tx);
                // The shift crosses midnight, 21:00 to 00:30, which is three and a half hours: the
                // 3.5 WorkHours expected below.
                DataAccess.Execute("INSERT INTO T_ATTENDANCE_RECORD (STAFF_ID, DATE, ENTER_TIME, EXIT_TIME, TOTAL) VALUES (2, '20250110', '21:00', '00:30', '03:30')", tx);
                string group = Path.Combine(dir.Root, "group");
                // The current settings are read first so the finally block can write them back
                // after SaveSettings replaces them.
                var saved = GroupSyncManager.LoadSettings();
                try
                {
                    CommonProperties.ShopID = "S1";
                    var res = GroupSyncManager.ExportDailySummary("", tx, "20250110", group);
                    Assert.True(res.Success, res.ErrorMessage);
                    // The file lands in a yyyyMM subfolder and is named from ShopID and the
                    // business date.
                    Assert.Equal(Path.Combine(group, "202501", "S1_20250110.json"), res.OutputPath);
                    var h = Assert.Single(res.Summary.HelperRecords);
                    Assert.Equal(new object[] { "三号店", "みく", 1, 3.5, 500 }, new object[] { h.HomeShopName, h.StageName, h.WorkDays, h.WorkHours, h.TotalBack });

                    // The backup's automatic export writes the day into the configured folder and never throws.
                    GroupSyncManager.SaveSettings(new GroupSyncSettings { Enabled = true, GroupDir = group });
                    Assert.True(GroupSyncManager.TryAutoExportOnBackup("", tx, "20250111"));
                    Assert.True(File.Exists(Path.Combine(group, "202501", "S1_20250111.json")));
                    // A malformed business date yields false instead of an exception.
                    Assert.False(GroupSyncManager.TryAutoExportOnBackup("", tx, "bad"));
                }
                finally
                {
                    CommonProperties.ShopID = null;
                    GroupSyncManager.SaveSettings(saved);
                }
            }
        }
    }
}
