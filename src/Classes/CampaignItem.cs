/*
 * One row of M_CAMPAIGN (see CampaignManager). Dates are whole days and the end date is
 * inclusive. A campaign is a coupon only when it has a discount type and a code; the labels
 * follow the four display languages of AppLocalizer.
 */
using System;

namespace ObtaFen.Net.Classes
{
    /// <summary>キャンペーン・割引クーポン（M_CAMPAIGN 1行分）</summary>
    public class CampaignItem
    {
        /// <summary>
        /// A value of 0 or less marks an unsaved campaign; CampaignManager.SaveCampaign inserts
        /// such an item and updates any item with a positive id.
        /// </summary>
        public int CampaignId { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        /// <summary>
        /// Both dates default to today, so a new item covers exactly one day until they are
        /// changed; only the date part is compared.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Today;
        public DateTime EndDate { get; set; } = DateTime.Today;
        public CampaignDiscountType DiscountType { get; set; }
        /// <summary>定額なら円、割引率なら％</summary>
        public int DiscountValue { get; set; }
        /// <summary>
        /// SaveCampaign stores this trimmed, and InsideDetail matches it trimmed and
        /// case-insensitively against a scanned code.
        /// </summary>
        public string CouponCode { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;

        /// <summary>割引付きでクーポンコードを持つか</summary>
        public bool IsCoupon => DiscountType != CampaignDiscountType.NoticeOnly && !string.IsNullOrWhiteSpace(CouponCode);

        /// <summary>指定日に有効（有効かつ期間内）か</summary>
        public bool IsActiveOn(DateTime date) => Enabled && StartDate.Date <= date.Date && date.Date <= EndDate.Date;

        /// <summary>割引内容（日本語）。例：1,000円引き／10%引き</summary>
        public string GetDiscountLabelJa() => GetDiscountLabel(AppLanguage.Ja);

        /// <summary>割引内容（現在の表示言語）</summary>
        public string GetDiscountLabelLocalized() => GetDiscountLabel(AppLocalizer.CurrentLanguage);

        /// <summary>状態（停止／終了／募集中／未開始）を現在の表示言語で返す。</summary>
        public string GetStatusLabelLocalized(DateTime today) => GetStatusLabel(AppLocalizer.CurrentLanguage, today);

        /// <summary>状態ラベル。一覧の色分け（FormCampaign）と同じ順に判定する。</summary>
        internal string GetStatusLabel(AppLanguage lang, DateTime today)
        {
            // The order of checks decides overlaps: a disabled campaign shows Paused even if it
            // has ended, and Ended is tested before IsActiveOn.
            if (!Enabled) return L(lang, "停止", "停用", "停用", "Paused");
            if (today.Date > EndDate.Date) return L(lang, "終了", "已結束", "已结束", "Ended");
            if (IsActiveOn(today)) return L(lang, "募集中", "進行中", "进行中", "Active");
            // Only an enabled campaign whose start date is still after today reaches this line;
            // for example, start on day 10, end on day 20 and today day 1 gives Upcoming.
            return L(lang, "未開始", "未開始", "未开始", "Upcoming");
        }

        private string GetDiscountLabel(AppLanguage lang)
        {
            // "#,0" groups thousands with no decimals, so 1000 becomes "1,000" and 10 stays "10".
            string v = DiscountValue.ToString("#,0");
            switch (DiscountType)
            {
                case CampaignDiscountType.FixedAmount:
                    return L(lang, v + "円引き", "折抵 " + v + " 日圓", "减免 " + v + " 日元", "JPY " + v + " OFF");
                case CampaignDiscountType.PercentRate:
                    return L(lang, v + "%引き", v + "% OFF", v + "% OFF", v + "% OFF");
                // NoticeOnly and any other enum value fall through to the notice label.
                default:
                    return L(lang, "告知のみ", "僅公告", "仅公告", "Notice Only");
            }
        }

        /// <summary>
        /// Arguments are in the order ja, zh-TW, zh-CN, en; any language value other than the three
        /// listed falls back to Japanese.
        /// </summary>
        private static string L(AppLanguage lang, string ja, string zhTw, string zhCn, string en)
        {
            switch (lang)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En: return en;
                default: return ja;
            }
        }
    }
}
