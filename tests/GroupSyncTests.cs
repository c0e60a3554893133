/*
 * Covers two ways shop data crosses between shops. A staff QR payload is encoded by
 * GroupSyncManager as prefixed text, rendered as a bitmap and decoded again. The month report
 * reads each shop's day JSON files from a shared folder, keeps only the newest export per shop and
 * day, totals them and writes an Excel workbook.
 */
using System.IO;
using System.Linq;
using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>Helper staff QR codes and the group month report read from the shared folder.</summary>
    public class GroupSyncTests
    {
        [Fact]
        public void StaffQr_RoundTripsThroughTextAndImage_AndRefusesGarbage()
        {
            // JonaiBack is not set in this payload, yet the decoded result reports 500 for it.
            var p = new StaffQrPayload { SourceShopId = "7", HomeShopName = "二号店", StageName = "あい", NominationBack = 1500, DrinkBackAmount = 300, IssuedAt = "2025-01-10 20:00" };
            string text = GroupSyncManager.EncodeStaffQr(p);
            Assert.StartsWith("MPNSTAFF|v1|", text);

            // What a scanner reads from the printed code, with its trailing newline.
            string scanned;
            using (var bmp = GroupSyncManager.RenderQrBitmap(text, 280))
                scanned = new ZXing.BarcodeReader().Decode(bmp).Text;
            Assert.True(GroupSyncManager.TryDecodeStaffQr(scanned + "\r\n", out var back, out string err), err);
            Assert.Equal(new object[] { "7", "二号店", "あい", 1500, 500, 300, "2025-01-10 20:00" },
                new object[] { back.SourceShopId, back.HomeShopName, back.StageName, back.NominationBack, back.JonaiBack, back.DrinkBackAmount, back.IssuedAt });

            Assert.False(GroupSyncManager.TryDecodeStaffQr("hello", out _, out err));
            Assert.NotEmpty(err);
            // The right prefix followed by an undecodable body is still refused.
            Assert.False(GroupSyncManager.TryDecodeStaffQr("MPNSTAFF|v1|@@@", out _, out _));
            // A payload encoded correctly but with a whitespace-only StageName fails decoding, so
            // that check applies after the text is unpacked.
            Assert.False(GroupSyncManager.TryDecodeStaffQr(GroupSyncManager.EncodeStaffQr(new StaffQrPayload { StageName = " " }), out _, out _));
        }

        [Fact]
        public void MonthReport_LatestFilePerShopAndDay_StoresHelpersAndWarnings()
        {
            using (var dir = new TempWorkDir())
            {
                string m = Path.Combine(dir.Root, "202501");
                Directory.CreateDirectory(m);
                string helper(int hours, int back) => "[{\"StageName\":\"あい\",\"HomeShopName\":\"二号店\",\"WorkDays\":1,\"WorkHours\":" + hours + ",\"TotalBack\":" + back + "}]";
                string day(string shop, string name, string date, string at, long sales, string helpers) =>
                    "{\"ShopId\":\"" + shop + "\",\"ShopName\":\"" + name + "\",\"BusinessDate\":\"" + date + "\",\"ExportedAtUtc\":\"" + at +
                    "\",\"GroupCount\":2,\"TotalSalesTaxIncl\":" + sales + ",\"HelperRecords\":" + helpers + "}";
                File.WriteAllText(Path.Combine(m, "S1_20250110.json"), day("S1", "本店", "20250110", "2025-01-11T05:00:00Z", 100000, helper(5, 3000)));
                // Same shop and day as the file above but an earlier ExportedAtUtc; its sales of 1
                // must not appear in the totals.
                File.WriteAllText(Path.Combine(m, "S1_20250110_old.json"), day("S1", "本店", "20250110", "2025-01-11T01:00:00Z", 1, helper(1, 1)));
                File.WriteAllText(Path.Combine(m, "S1_20250111.json"), day("S1", "本店", "20250111", "2025-01-12T05:00:00Z", 50000, helper(4, 2000)));
                File.WriteAllText(Path.Combine(m, "S2_20250110.json"), day("S2", "二号店", "20250110", "2025-01-11T05:00:00Z", 70000, "[]"));
                // Unparsable JSON becomes the single warning; with the superseded file also
                // dropped, three of the five files count as loaded.
                File.WriteAllText(Path.Combine(m, "broken.json"), "{not json");

                var rep = GroupSyncManager.LoadGroupMonthSummaries(dir.Root, 2025, 1);
                Assert.Equal(3, rep.LoadedFileCount);
                Assert.Single(rep.Warnings);
                var s1 = rep.StoreRows.Single(x => x.ShopId == "S1");
                // S1 worked out: two days, GroupCount 2 + 2 = 4, sales 100000 + 50000 = 150000.
                Assert.Equal(new long[] { 2, 4, 150000 }, new long[] { s1.OperatingDays, s1.GroupCount, s1.TotalSalesTaxIncl });
                Assert.Equal("20250111", s1.LastBusinessDate);
                Assert.Equal(70000, rep.StoreRows.Single(x => x.ShopId == "S2").TotalSalesTaxIncl);
                // The two S1 helper entries merge into one row under the working shop's name: 5 +
                // 4 = 9 hours, 3000 + 2000 = 5000 back, 2 days; S2's empty list adds nothing.
                var h = rep.HelperRows.Single();
                Assert.Equal(new object[] { "本店", "二号店", "あい", 2, 9.0, 5000 }, new object[] { h.WorkShopName, h.HomeShopName, h.StageName, h.WorkDays, h.WorkHours, h.TotalBack });

                string xlsx = Path.Combine(dir.Root, "group.xlsx");
                GroupSyncManager.ExportGroupExcel(rep, xlsx);
                Assert.True(new FileInfo(xlsx).Length > 0);
                // An empty root yields an empty report instead of an exception.
                Assert.Equal(0, GroupSyncManager.LoadGroupMonthSummaries("", 2025, 1).LoadedFileCount);
            }
        }
    }
}
