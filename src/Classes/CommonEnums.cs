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
        En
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
        ClockTampered
    }

    public enum NetworkCaptureMode
    {
        LocalWifiLan,
        IphoneTethering,
        Offline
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
        ExpenseReceipt
    }
}
