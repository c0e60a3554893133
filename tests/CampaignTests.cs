using System;
using System.IO;
using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class CampaignTests
    {
        private static CampaignItem Coupon(DateTime start, DateTime end, bool enabled = true) => new CampaignItem
        {
            Title = "周年祭", Body = "1行目\n2行目", StartDate = start, EndDate = end,
            DiscountType = CampaignDiscountType.FixedAmount, DiscountValue = 1000, CouponCode = "CP000001", Enabled = enabled
        };

        [Fact]
        public void Campaign_SavesListsUpdatesAndDeletes()
        {
            using (new TempWorkDir())
            {
                // No master file: nothing is created.
                CampaignManager.EnsureTable("ShopMaster.db");
                Assert.False(File.Exists(Path.Combine("DB", "ShopMaster.db")));
            }
            using (new TempWorkDir(copyTemplates: true))
            {
                CommonProperties.MasterDatabase = "ShopMaster.db";
                string code = CampaignManager.GenerateNextCouponCode();
                Assert.Equal(code, CampaignManager.GenerateNextCouponCode());
                Assert.True(CampaignManager.LooksLikeCouponCode(code));
                var c = Coupon(new DateTime(2025, 1, 10), new DateTime(2025, 1, 20));
                c.CouponCode = code;
                int id = CampaignManager.SaveCampaign(c);
                Assert.True(id > 0);
                Assert.NotEqual(code, CampaignManager.GenerateNextCouponCode());

                var all = CampaignManager.GetAllCampaigns();
                Assert.Single(all);
                Assert.Equal(new DateTime(2025, 1, 20), all[0].EndDate);
                Assert.Equal(code, all[0].CouponCode);
                Assert.True(all[0].IsCoupon);
                Assert.Equal("1,000円引き", all[0].GetDiscountLabelJa());

                Assert.Single(CampaignManager.GetActiveCampaigns(new DateTime(2025, 1, 20)));
                Assert.Empty(CampaignManager.GetActiveCampaigns(new DateTime(2025, 1, 21)));
                all[0].Enabled = false;
                Assert.Equal(id, CampaignManager.SaveCampaign(all[0]));
                Assert.Empty(CampaignManager.GetActiveCampaigns(new DateTime(2025, 1, 15)));

                CampaignManager.DeleteCampaign(id);
                Assert.Empty(CampaignManager.GetAllCampaigns());
                // A deleted campaign's code is not handed out again.
                Assert.NotEqual(code, CampaignManager.GenerateNextCouponCode());
            }
        }

        [Fact]
        public void StatusLabel_FollowsDatesAndEnabledFlag()
        {
            var c = Coupon(new DateTime(2025, 1, 10), new DateTime(2025, 1, 20));
            Assert.Equal("未開始", c.GetStatusLabel(AppLanguage.Ja, new DateTime(2025, 1, 9)));
            Assert.Equal("募集中", c.GetStatusLabel(AppLanguage.Ja, new DateTime(2025, 1, 20, 23, 0, 0)));
            Assert.Equal("終了", c.GetStatusLabel(AppLanguage.Ja, new DateTime(2025, 1, 21)));
            c.Enabled = false;
            Assert.Equal("Paused", c.GetStatusLabel(AppLanguage.En, new DateTime(2025, 1, 15)));
        }

        [Fact]
        public void CouponCode_OnlyGeneratedCodesAreTakenFromTheScanner()
        {
            Assert.True(CampaignManager.LooksLikeCouponCode("CP000012"));
            Assert.False(CampaignManager.LooksLikeCouponCode("001001000001"));
            Assert.False(CampaignManager.LooksLikeCouponCode("4901234567894"));
            Assert.False(CampaignManager.LooksLikeCouponCode("*00000000001"));
            Assert.False(CampaignManager.LooksLikeCouponCode(""));
            // The printed barcode scans back to the code.
            Assert.Equal("CP000012", new ZXing.BarcodeReader().Decode(CampaignManager.CreateCouponBarcodeBitmap("CP000012", 420, 110)).Text);
        }

        [Fact]
        public void SlipPreview_DrawsTextAtItsPlaceOnTheRoll()
        {
            // On Mono, text drawn in millimetre page units used to land in the top-left corner.
            using (var p = new ReceiptDirectPrinter())
            {
                p.AddSpacer(20f);
                p.AddText("★ 周年祭キャンペーン ★", 9.5f, true, ReceiptDirectPrinter.TextAlign.Center);
                using (var bmp = p.RenderToBitmap())
                {
                    bool inkLowerRight = false;
                    for (int x = bmp.Width / 2; x < bmp.Width && !inkLowerRight; x++)
                        for (int y = bmp.Height / 2; y < bmp.Height && !inkLowerRight; y++)
                            inkLowerRight = bmp.GetPixel(x, y).R < 128;
                    Assert.True(inkLowerRight);
                }
            }
        }
    }
}
