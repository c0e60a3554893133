using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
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

                // Switching a 1,000 yen coupon to a percentage resets it to 10%, not 100%.
                using (var form = new FormCampaign())
                {
                    var radios = DialogAnswerer<Form>.AllControls(form).OfType<RadioButton>().ToList();
                    var value = DialogAnswerer<Form>.AllControls(form).OfType<NumericUpDown>().Single();
                    radios.Single(r => r.Text.StartsWith("定額割引")).Checked = true;
                    Assert.Equal(1000, value.Value);
                    radios.Single(r => r.Text.StartsWith("割引率")).Checked = true;
                    Assert.Equal(10, value.Value);
                }
            }
        }
    }
}
