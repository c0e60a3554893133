/*
 * Plain data types for the mobile link: settings with defaults, an order item as requested, an
 * internal item that pairs those ids with name, barcode, price and staff name, event arguments for
 * orders, seat calls and attendance, and an activity log entry. Nothing here holds shared state or
 * requires a call order. The only logic is in two computed DisplayMessage properties, which build
 * a one-line text from the other fields.
 */
using System;
using System.Collections.Generic;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// Defaults apply to any instance made with new; AutoPrintOrderSlip is the only switch off by
    /// default.
    /// </summary>
    public class MobileLinkSettings
    {
        public bool AutoStartOnLaunch { get; set; } = true;
        public int Port { get; set; } = 18080;
        public bool AllowHandyOrder { get; set; } = true;
        public bool AllowMobileTimeCard { get; set; } = true;
        public bool AutoPrintOrderSlip { get; set; } = false;
    }

    public class MobileOrderItemRequest
    {
        public int CategoryId { get; set; }
        public int SubId { get; set; }
        public int ItemId { get; set; }
        /// <summary>
        /// Starts at 1, so an item whose quantity is never set counts as one.
        /// </summary>
        public int Qty { get; set; } = 1;
        public int CastStaffId { get; set; }

    }

    /// <summary>
    /// Carries the request ids together with looked-up name, barcode, price and cast staff name;
    /// internal, so only this assembly sees it.
    /// </summary>
    internal sealed class ResolvedOrderItem
    {
        public int CategoryId;
        public int SubId;
        public int ItemId;
        public string ItemName;
        public string Barcode;
        public int Price;
        public int Qty;
        public int CastStaffId;
        public string CastStaffName;
    }

    public class MobileOrderEventArgs : EventArgs
    {
        /// <summary>
        /// Set from local time when the object is constructed, not when the event is raised.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string InvoiceId { get; set; } = string.Empty;
        public string SeatLabel { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public string SummaryText { get; set; } = string.Empty;
        public List<string> ItemLines { get; set; } = new List<string>();
        public long AddedAmount { get; set; }
        public long NewInvoiceTotal { get; set; }
    }

    public class MobileSeatCallEventArgs : EventArgs
    {
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string InvoiceId { get; set; } = string.Empty;
        public string SeatLabel { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public string CallType { get; set; } = "staff";
        public string Note { get; set; } = string.Empty;
        public string DisplayMessage
        {
            get
            {
                // Only the exact, case-sensitive value "checkout" picks this heading; any other
                // CallType, including null, falls through to the staff-call text. Note is appended
                // after " / " only when it is not blank.
                if (CallType == "checkout")
                    return "【お会計依頼】" + SeatLabel + "（" + CustomerName + "様）" + (string.IsNullOrWhiteSpace(Note) ? "" : " / " + Note);

                return "【スタッフ呼出】" + SeatLabel + "（" + CustomerName + "様）" + (string.IsNullOrWhiteSpace(Note) ? "" : " / " + Note);
            }
        }
    }

    public class MobileAttendanceEventArgs : EventArgs
    {
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string StaffName { get; set; } = string.Empty;
        public int StaffId { get; set; }
        public string Action { get; set; } = "in";
        public string TargetDate { get; set; } = string.Empty;
        public string TimeText { get; set; } = string.Empty;
        public string DisplayMessage
        {
            get
            {
                // Exact match on "in"; any other Action, such as "out" or "IN", produces the
                // clock-out text.
                if (Action == "in")
                    return "【スマホ出勤】" + StaffName + "（" + TimeText + "）";

                return "【スマホ退勤】" + StaffName + "（" + TimeText + "）";
            }
        }
    }

    public class MobileActivityEntry
    {
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public string Kind { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
    }
}
