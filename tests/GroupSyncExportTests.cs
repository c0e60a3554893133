using System.IO;
using System.Linq;
using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>Daily exports of two shops into one group folder, read back as the month report.</summary>
    public class GroupSyncExportTests
    {
        [Fact]
        public void TwoShopsDailyExports_LoadAsOneMonth_WithHelperRows()
        {
            using (var dir = new TempWorkDir(copyTemplates: true))
            {
                const string tx = "202501.db";
                CommonProperties.MasterDatabase = "ShopMaster.db";
                ItemMasterMigration.EnsureMigrated();
                BusinessDayHelper.EnsureTransactionDbFile(tx);
                ItemMasterMigration.EnsureTransactionDbMigrated(tx);
                DataAccess.Execute("UPDATE M_STAFF SET NAME = 'みく', STAFF_TYPE = 1, HOME_SHOP_NAME = '三号店' WHERE ID = 2");
                DataAccess.Execute("INSERT INTO T_INVOICE (INVOICE_ID, TOTAL_AMOUNT, ACCOUNTED) VALUES ('20250110001', 30000, 1)", tx);
                DataAccess.Execute("INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_NAME, PRICE, NOW_AMOUNT, TOTAL_AMOUNT, CAST_STAFF_ID) VALUES ('20250110001', 1, 97, 3, '場内指名', 2000, 1, 2000, 2)", tx);
                DataAccess.Execute("INSERT INTO T_ATTENDANCE_RECORD (STAFF_ID, DATE, ENTER_TIME, EXIT_TIME, TOTAL) VALUES (2, '20250110', '21:00', '00:30', '03:30')", tx);
                string group = Path.Combine(dir.Root, "group");
                try
                {
                    foreach (var shop in new[] { "S1", "S2" })
                    {
                        CommonProperties.ShopID = shop;
                        var res = GroupSyncManager.ExportDailySummary("", tx, "20250110", group);
                        Assert.True(res.Success, res.ErrorMessage);
                        Assert.Equal(Path.Combine(group, "202501", shop + "_20250110.json"), res.OutputPath);
                        Assert.Single(res.Summary.HelperRecords);
                    }

                    var rep = GroupSyncManager.LoadGroupMonthSummaries(group, 2025, 1);
                    Assert.Equal(new[] { "S1", "S2" }, rep.StoreRows.Select(x => x.ShopId));
                    Assert.Equal(2, rep.HelperRows.Count);
                    var h = rep.HelperRows.First();
                    Assert.Equal(new object[] { "S1", "三号店", "みく", 1, 3.5, 500 }, new object[] { h.WorkShopId, h.HomeShopName, h.StageName, h.WorkDays, h.WorkHours, h.TotalBack });

                    // The backup's automatic export writes the day into the configured folder and never throws.
                    GroupSyncManager.DisableRegistryForTest = true;
                    GroupSyncManager.CustomGroupDirForTest = group;
                    Assert.True(GroupSyncManager.TryAutoExportOnBackup("", tx, "20250111"));
                    Assert.True(File.Exists(Path.Combine(group, "202501", "S2_20250111.json")));
                    Assert.False(GroupSyncManager.TryAutoExportOnBackup("", tx, "bad"));
                }
                finally
                {
                    CommonProperties.ShopID = null;
                    GroupSyncManager.DisableRegistryForTest = false;
                    GroupSyncManager.CustomGroupDirForTest = string.Empty;
                }
            }
        }
    }
}
