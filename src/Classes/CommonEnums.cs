/*
 * Shared enumerations that stand for export formats, UI languages, discount kinds, licence states,
 * network capture and OCR modes.
 */
namespace ObtaFen.Net.Classes
{
    public enum AccountingCsvFormat
    {
        Yayoi,
        Freee,
        MoneyForward
    }

    public enum AppLanguage
    {
        Ja,
        ZhTw,
        ZhCn,
        En,
        Japanese = Ja
    }

    public enum CampaignDiscountType
    {
        /// <summary>
        /// NoticeOnly is the zero value, so an unassigned CampaignDiscountType field reads as
        /// NoticeOnly.
        /// </summary>
        NoticeOnly,
        FixedAmount,
        PercentRate
    }

    public enum LicenseStatusKind
    {
        ValidPermanent,
        ValidActive,
        GracePeriod,
        TrialActive,
        TrialExpired,
        Expired,
        InvalidDevice,
        ClockTampered,
        Valid = ValidPermanent
    }

    public enum NetworkCaptureMode
    {
        LocalWifiLan,
        IphoneTethering,
        Offline,
        ShopWiFiLan = LocalWifiLan
    }

    /// <summary>
    /// M_RESERVATION.STATUS: 0 未到着, 1 来店済, 2 キャンセル
    /// </summary>
    public enum ReservationStatus
    {
        Reserved = 0,
        Arrived = 1,
        Canceled = 2
    }

    public enum SmartOcrMode
    {
        CustomerCard,
        ExpenseReceipt,
        CustomerRegistration = CustomerCard,
        Card = CustomerCard
    }
}
