/*
 * Holds one staff member's shift for one day and turns it into grid text, a canonical stored
 * string or a count of hours worked. IsOff, IsDohan and IsWorking are derived from ShiftText and
 * StartTime on every read, and each output method checks them in the same order: off first, then a
 * start time, then the raw ShiftText.
 */
using System;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// シフト時刻入力に使う共通モデル。
    /// </summary>
    public class ShiftTimeEntry
    {
        /// <summary>日（1〜31）</summary>
        public int Day { get; set; }

        /// <summary>スタッフID</summary>
        public int StaffId { get; set; }

        /// <summary>出勤時刻（HH:mm 形式）</summary>
        public string StartTime { get; set; } = string.Empty;

        /// <summary>退勤時刻（HH:mm 形式・空欄は閉店／LAST扱い）</summary>
        public string EndTime { get; set; } = string.Empty;

        /// <summary>出勤文言（「同伴」「休み」「19:00」など）</summary>
        public string ShiftText { get; set; } = string.Empty;

        /// <summary>休み判定</summary>
        public bool IsOff { get => !string.IsNullOrWhiteSpace(ShiftText) &&
            (ShiftText.Trim() == "休" || ShiftText.Trim() == "休み" || ShiftText.Trim() == "公休" || ShiftText.Trim() == "×"); }

        /// <summary>同伴出勤判定</summary>
        public bool IsDohan { get => !string.IsNullOrWhiteSpace(ShiftText) && ShiftText.Contains("同伴"); }

        /// <summary>出勤判定（休み以外）</summary>
        public bool IsWorking { get => !IsOff && (!string.IsNullOrWhiteSpace(StartTime) ||
            !string.IsNullOrWhiteSpace(ShiftText)); }

        /// <summary>グリッド表示用文字列（休み／出勤時刻・退勤は下段折り返し表示「〜退勤」）</summary>
        public string ToGridDisplay()
        {
            // Off takes priority, so a start time is ignored when ShiftText is one of the off
            // words.
            if (IsOff) return "休";
            if (!string.IsNullOrWhiteSpace(StartTime))
            {
                // For example, StartTime "20:00", EndTime "02:00" and ShiftText "同伴" give
                // "同20:00", a line break, and then "〜02:00".
                string prefix = IsDohan ? "同" : "";
                string end = string.IsNullOrWhiteSpace(EndTime) ? "" : EndTime;
                return string.IsNullOrEmpty(end) ? prefix + StartTime : prefix + StartTime + "\n〜" + end;
            }
            return ShiftText ?? string.Empty;
        }

        /// <summary>DB（M_STAFF_SHIFT.SHIFT_TEXT）保存用の正規文字列</summary>
        public string ToCanonicalText()
        {
            if (IsOff) return "休";
            if (!string.IsNullOrWhiteSpace(StartTime))
            {
                // The same example gives "同伴 20:00-02:00"; with no end time it gives "同伴 20:00".
                string core = string.IsNullOrWhiteSpace(EndTime) ? StartTime : StartTime + "-" + EndTime;
                return IsDohan ? "同伴 " + core : core;
            }
            return ShiftText ?? string.Empty;
        }

        /// <summary>勤務時間を計算（時間単位・終了時刻が LAST／空欄なら closeTime を使用）</summary>
        public double CalcHours(string shopCloseTime = "05:00")
        {
            // A shift with only text, such as "同伴" and no start time, counts as working but yields
            // 0 hours.
            if (!IsWorking || string.IsNullOrWhiteSpace(StartTime)) return 0;

            string end = string.IsNullOrWhiteSpace(EndTime) ? shopCloseTime : EndTime.Trim();
            // "LAST" in any case falls back to the shop closing time, or to 05:00 when that is
            // blank. A blank EndTime with a blank shopCloseTime fails to parse and yields 0.
            if (string.Equals(end, "LAST", StringComparison.OrdinalIgnoreCase))
                end = string.IsNullOrWhiteSpace(shopCloseTime) ? "05:00" : shopCloseTime.Trim();

            TimeSpan start, stop;
            if (!TryParseTimeOfDay(StartTime, out start)) return 0;
            if (!TryParseTimeOfDay(end, out stop)) return 0;

            TimeSpan diff = stop - start;
            // A shift that ends at or before its start is treated as crossing midnight. For
            // example, 20:00 to 05:00 gives −15 h + 24 = 9, and equal times give 24.
            if (diff <= TimeSpan.Zero) diff = diff.Add(TimeSpan.FromHours(24)); // 深夜またぎ
            // Rounded to two places: for example, 19:00 to 01:20 is 6.333… hours, returned as
            // 6.33.
            return Math.Round(diff.TotalHours, 2);
        }

        /// <summary>時刻文字列（HH:mm）を TimeSpan へ</summary>
        public static bool TryParseTimeOfDay(string text, out TimeSpan tod)
        {
            tod = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(text)) return false;
            DateTime dt;
            // Parsing follows the current culture, and only the time of day is kept; a value that
            // fails to parse, such as "25:00", returns false with tod left at zero.
            if (DateTime.TryParse(text.Trim(), out dt))
            {
                tod = dt.TimeOfDay;
                return true;
            }
            return false;
        }
    }
}
