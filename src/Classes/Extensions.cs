/*
 * Extension helpers for yyyyMMdd date strings, month boundaries and lenient integer parsing. The
 * date methods use ParseExact and throw FormatException on any other shape, while ToInt32 returns
 * zero instead of throwing.
 */
using System;
using System.Globalization;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// 拡張メソッドクラス
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// 日付文字列を年月日とともに曜日を表示する文字に変換する
        /// </summary>
        /// <param name="arg">日付（yyyyMMdd）すべて数字が連結された日付文字列</param>
        /// <returns>曜日付きの日付文字列</returns>
        internal static string ToDateString(this string arg)
        {
            // A null provider means the current culture, so the "ddd" day name follows the
            // machine's culture setting.
            var date = DateTime.ParseExact(arg, "yyyyMMdd", null);
            return date.ToString("yyyy/MM/dd(ddd)");
        }

        /// <summary>
        /// 日付文字列を日付型に変換する
        /// </summary>
        /// <param name="arg">日付（yyyyMMdd）すべて数字が連結された日付文字列</param>
        /// <returns>インスタンス化された日時</returns>
        internal static DateTime ToDateTime(this string arg)
        {
            // 文字列（6桁）を日付型に変換する（ただしdd=01）
            if (arg.Length == 6) return DateTime.ParseExact(arg + "01", "yyyyMMdd", null);

            // 文字列（8桁）を日付型に変換する
            return DateTime.ParseExact(arg, "yyyyMMdd", null);

        }

        /// <summary>
        /// 日付から、月初日を取得する
        /// </summary>
        /// <param name="arg">年月日が格納された日付</param>
        /// <returns>その月の初日</returns>
        internal static DateTime BeginOfMonth(this DateTime arg)
        {
            // Subtracts Day-1 days, so day 17 goes back 16 days to day 1; the time of day is kept.
            return arg.AddDays((arg.Day - 1) * (-1));
        }

        /// <summary>
        /// 日付から、末日を取得する
        /// </summary>
        /// <param name="arg">年月日が格納された日付</param>
        /// <returns>その月の末日</returns>
        internal static DateTime EndOfMonth(this DateTime arg)
        {
            // Builds a new date, so the time of day is dropped, unlike BeginOfMonth; DaysInMonth
            // handles leap years.
            return new DateTime(arg.Year, arg.Month, DateTime.DaysInMonth(arg.Year, arg.Month));
        }

        /// <summary>
        /// 文字列を数値型に変換する
        /// </summary>
        /// <param name="arg">数値（11桁の数値、マイナス1桁、3桁区切り）形式の文字列</param>
        /// <returns>数値に変換された値</returns>
        internal static int ToInt32(this string arg)
        {
            // -(マイナス)があるかどうかを調べ、あったらいったんなくする
            bool isNegative = arg.StartsWith("-");
            // TrimStart removes every leading minus, so "--5" becomes 5 and is returned as -5.
            if (isNegative) arg = arg.TrimStart('-');

            // 渡された変数が数値型に変換できるかどうかを調べ、できたら返却値に入れる
            int intOut;
            // Only thousands separators are allowed, so "1,234" gives 1234 and "-1,234" gives
            // -1234. Text such as "12a", blanks or values beyond the int range give 0.
            if (int.TryParse(arg, NumberStyles.AllowThousands, null, out intOut))
            {
                // -(マイナス)があるかどうかを調べ、もとの値に戻す
                return (isNegative) ? -intOut : intOut;
            }

            // 数値型に変換できる値でない場合はゼロを返す
            return 0;
        }
    }
}
