/*
 * The rest of CampaignItem: the labels in the current display language (AppLocalizer).
 */
using System;

namespace ObtaFen.Net.Classes
{
    public partial class CampaignItem
    {
        /// <summary>割引内容（現在の表示言語）</summary>
        public string GetDiscountLabelLocalized() => GetDiscountLabel(AppLocalizer.CurrentLanguage);

        /// <summary>状態（停止／終了／募集中／未開始）を現在の表示言語で返す。</summary>
        public string GetStatusLabelLocalized(DateTime today) => GetStatusLabel(AppLocalizer.CurrentLanguage, today);
    }
}
