/*
 * Holds the decoded contents of a license token and the evaluated license or trial state, and
 * turns them into text in the current display language. LicenseStatus carries a kind, day counts
 * and an optional LicensePayload. CanRunPos and ShouldShowPosBanner derive gating and banner
 * decisions from the kind alone. GetShortSummary builds a one-line message that embeds the
 * payload's plan name, shop name and dates. Every text picks Traditional Chinese, Simplified
 * Chinese or English by AppLocalizer.CurrentLanguage and falls back to Japanese for any other
 * value.
 */
using System;
using System.Data.SQLite;
using System.Security.Cryptography;

namespace ObtaFen.Net.Classes
{
    /// <summary>認証トークンの内容</summary>
    public sealed class LicensePayload
    {
        /// <summary>
        /// These are plain settable properties with no validation, and any of them may be null. The
        /// text methods below tolerate a null plan code and null dates.
        /// </summary>
        public string TokenType     { get; set; }
        public string DeviceId      { get; set; }
        public string PlanCode      { get; set; }
        public DateTime? ExpiresDate { get; set; }
        public string LicenseNo     { get; set; }
        public string ShopName      { get; set; }
        public DateTime? ResetIssuedDate { get; set; }
        public string Nonce         { get; set; }
        public string RawToken      { get; set; }

        /// <summary>プラン表示名（利用中の言語で返す）</summary>
        public string GetPlanDisplayName()
        {
            // Read on every call, so the returned name follows a language change without
            // rebuilding the payload.
            var lg = AppLocalizer.CurrentLanguage;
            // Null becomes empty and the code is upper-cased invariantly, so "1y" and "1Y" both
            // reach the 1-year case, while null and empty both reach the default.
            switch ((PlanCode ?? string.Empty).ToUpperInvariant())
            {
                case "PERM":
                    return lg == AppLanguage.ZhTw ? "無期限（買斷）" :
                           lg == AppLanguage.ZhCn ? "无期限（买断）" :
                           lg == AppLanguage.En   ? "Permanent (Buyout)" : "無期限（買い切り）";
                case "1Y":
                    return lg == AppLanguage.ZhTw ? "1年續約方案" :
                           lg == AppLanguage.ZhCn ? "1年续费方案" :
                           lg == AppLanguage.En   ? "1-Year Plan" : "1年更新プラン";
                case "6M":
                    return lg == AppLanguage.ZhTw ? "6個月續約方案" :
                           lg == AppLanguage.ZhCn ? "6个月续费方案" :
                           lg == AppLanguage.En   ? "6-Month Plan" : "6か月更新プラン";
                case "3M":
                    return lg == AppLanguage.ZhTw ? "3個月續約方案" :
                           lg == AppLanguage.ZhCn ? "3个月续费方案" :
                           lg == AppLanguage.En   ? "3-Month Plan" : "3か月更新プラン";
                case "1M":
                    return lg == AppLanguage.ZhTw ? "1個月續約方案" :
                           lg == AppLanguage.ZhCn ? "1个月续费方案" :
                           lg == AppLanguage.En   ? "1-Month Plan" : "1か月更新プラン";
                case "CUSTOM":
                    return lg == AppLanguage.ZhTw ? "自訂期限方案" :
                           lg == AppLanguage.ZhCn ? "自定义期限方案" :
                           lg == AppLanguage.En   ? "Custom Period Plan" : "期間指定プラン";
                // An empty or null code yields a generic standard-license label. Any other unknown
                // code, for example "TRIAL2", is returned unchanged in its original case.
                default:
                    return string.IsNullOrEmpty(PlanCode) ? (lg == AppLanguage.ZhTw ? "正式授權" : lg == AppLanguage.ZhCn ? "正式授权" : lg == AppLanguage.En ? "Standard License" : "正規ライセンス") : PlanCode;
            }
        }
    }

    /// <summary>現在のライセンス・試用状態</summary>
    public sealed class LicenseStatus
    {
        /// <summary>
        /// Kind drives every member below; the day counts and the trial end date are only read for
        /// the kinds noted beside them.
        /// </summary>
        public LicenseStatusKind Kind { get; set; }
        public string DeviceId { get; set; }
        public LicensePayload Payload { get; set; }
        public int DaysRemaining { get; set; }          // ValidActive/TrialActive
        public int GraceDaysRemaining { get; set; }     // GracePeriod
        public DateTime? TrialEndsDate { get; set; }    // TrialActive
        public string Message { get; set; }

        /// <summary>POS操作が許可されるか</summary>
        public bool CanRunPos
        {
            get
            {
                // Four kinds allow selling. TrialExpired, Expired, InvalidDevice, ClockTampered
                // and any other kind return false.
                return Kind == LicenseStatusKind.ValidPermanent
                    || Kind == LicenseStatusKind.ValidActive
                    || Kind == LicenseStatusKind.GracePeriod
                    || Kind == LicenseStatusKind.TrialActive;
            }
        }

        /// <summary>POS画面に常時バナー表示するか</summary>
        public bool ShouldShowPosBanner
        {
            get
            {
                if (Kind == LicenseStatusKind.TrialActive) return true;   // 試用は常時
                if (Kind == LicenseStatusKind.GracePeriod) return true;   // 猶予中は常時
                // Uses <= so exactly 14 days left shows the banner while 15 does not; a zero or
                // negative count also shows it.
                if (Kind == LicenseStatusKind.ValidActive && DaysRemaining <= 14) return true; // 残り14日以内
                return false;
            }
        }

        /// <summary>バナー等に出す短い説明文</summary>
        public string GetShortSummary()
        {
            // The language is read per call, as in GetPlanDisplayName, and Payload may be null in
            // every branch.
            var lg = AppLocalizer.CurrentLanguage;
            switch (Kind)
            {
                case LicenseStatusKind.ValidPermanent:
                    // Payload?.ShopName is null when Payload or the name is missing, and
                    // concatenation turns it into nothing, giving for example "Licensed (Permanent
                    // / )".
                    return lg == AppLanguage.ZhTw ? "正式授權（無期限 / " + (Payload?.ShopName) + "）" :
                           lg == AppLanguage.ZhCn ? "正式授权（无期限 / " + (Payload?.ShopName) + "）" :
                           lg == AppLanguage.En   ? "Licensed (Permanent / " + (Payload?.ShopName) + ")" : "正規ライセンス（無期限 / " + (Payload?.ShopName) + "）";
                case LicenseStatusKind.ValidActive:
                    // A null Payload or ExpiresDate formats as empty in the interpolation, so the
                    // date slot is left blank instead of throwing. The plan name comes from
                    // GetPlanDisplayName, which is in the same language.
                    return lg == AppLanguage.ZhTw ? $"正式授權（{Payload?.GetPlanDisplayName()} / 至 {Payload?.ExpiresDate:yyyy/MM/dd}・剩{DaysRemaining}天）" :
                           lg == AppLanguage.ZhCn ? $"正式授权（{Payload?.GetPlanDisplayName()} / 至 {Payload?.ExpiresDate:yyyy/MM/dd}・剩{DaysRemaining}天）" :
                           lg == AppLanguage.En   ? $"Licensed ({Payload?.GetPlanDisplayName()} / Until {Payload?.ExpiresDate:yyyy/MM/dd}, {DaysRemaining}d left)" : $"正規ライセンス（{Payload?.GetPlanDisplayName()} / 期限 {Payload?.ExpiresDate:yyyy/MM/dd}・残{DaysRemaining}日）";
                case LicenseStatusKind.GracePeriod:
                    // Shows GraceDaysRemaining, not DaysRemaining, which matches the note on
                    // GracePeriod at the property.
                    return lg == AppLanguage.ZhTw ? $"已逾期・寬限中（剩{GraceDaysRemaining}天 / 到期 {Payload?.ExpiresDate:yyyy/MM/dd}）" :
                           lg == AppLanguage.ZhCn ? $"已逾期・宽限中（剩{GraceDaysRemaining}天 / 到期 {Payload?.ExpiresDate:yyyy/MM/dd}）" :
                           lg == AppLanguage.En   ? $"Grace Period ({GraceDaysRemaining}d left / Expired {Payload?.ExpiresDate:yyyy/MM/dd})" : $"期限超過・猶予中（猶予残{GraceDaysRemaining}日 / 期限 {Payload?.ExpiresDate:yyyy/MM/dd}）";
                case LicenseStatusKind.TrialActive:
                    // The days and end date come from this status's own properties rather than
                    // from Payload, so this text still renders when Payload is null.
                    return lg == AppLanguage.ZhTw ? $"試用模式（剩餘{DaysRemaining}天 / 至 {TrialEndsDate:yyyy/MM/dd}）" :
                           lg == AppLanguage.ZhCn ? $"试用模式（剩余{DaysRemaining}天 / 至 {TrialEndsDate:yyyy/MM/dd}）" :
                           lg == AppLanguage.En   ? $"Trial Mode ({DaysRemaining}d left / Until {TrialEndsDate:yyyy/MM/dd})" : $"試用モード（残り{DaysRemaining}日 / {TrialEndsDate:yyyy/MM/dd}まで）";
                case LicenseStatusKind.TrialExpired:
                    return lg == AppLanguage.ZhTw ? "試用期結束（需授權認證）" :
                           lg == AppLanguage.ZhCn ? "试用期结束（需授权认证）" :
                           lg == AppLanguage.En   ? "Trial Expired (Activation Required)" : "試用期間終了（要アクティベーション）";
                case LicenseStatusKind.Expired:
                    return lg == AppLanguage.ZhTw ? $"授權已過期（{Payload?.ExpiresDate:yyyy/MM/dd}）" :
                           lg == AppLanguage.ZhCn ? $"授权已过期（{Payload?.ExpiresDate:yyyy/MM/dd}）" :
                           lg == AppLanguage.En   ? $"License Expired ({Payload?.ExpiresDate:yyyy/MM/dd})" : $"ライセンス期限切れ（{Payload?.ExpiresDate:yyyy/MM/dd}）";
                case LicenseStatusKind.InvalidDevice:
                    return lg == AppLanguage.ZhTw ? "其他裝置的授權（需重新認證）" :
                           lg == AppLanguage.ZhCn ? "其他设备的授权（需重新认证）" :
                           lg == AppLanguage.En   ? "Invalid Device License" : "別端末のライセンス（要再認証）";
                case LicenseStatusKind.ClockTampered:
                    return lg == AppLanguage.ZhTw ? "電腦時間異常（請校正時間）" :
                           lg == AppLanguage.ZhCn ? "电脑时间异常（请校正时间）" :
                           lg == AppLanguage.En   ? "Clock Error Detected" : "PC日時異常検知（要時計確認）";
                // Any kind without its own case above is shown as not activated.
                default:
                    return lg == AppLanguage.ZhTw ? "未認證" : lg == AppLanguage.ZhCn ? "未认证" : lg == AppLanguage.En ? "Unactivated" : "未認証";
            }
        }
    }
}
