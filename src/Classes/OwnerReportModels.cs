/*
 * Settings and data types of the owner link (daily report, mid-shift snapshot, monthly pack, and
 * sending by LINE, Slack and mail). OwnerReportManager fills them in; FormOwnerReport, FormPos and
 * FormMobileLinkHub show and send them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ObtaFen.Net.Classes
{
    /// <summary>オーナー連携設定（レジストリ未保存時はこの既定値）</summary>
    public class OwnerReportSettings
    {
        /// <summary>締め（CLOSE）時に日報を自動保存・送信する</summary>
        public bool AutoSendOnClose { get; set; }
        /// <summary>保存先フォルダ（AUTO_CLOUD＝クラウド同期フォルダ自動検出）</summary>
        public string OwnerFolderDir { get; set; } = "AUTO_CLOUD";

        public bool LineOwnerNotifyEnabled { get; set; }
        public bool LineBroadcastEnabled { get; set; }
        /// <summary>営業中速報の自動送信間隔（分）。0=OFF / 60 / 120</summary>
        public int LineLiveReportIntervalMinutes { get; set; } = 0;
        public string LineChannelAccessToken { get; set; } = string.Empty;
        public string LineOwnerTargetId { get; set; } = string.Empty;

        public bool SlackNotifyEnabled { get; set; }
        public string SlackWebhookUrl { get; set; } = string.Empty;

        public bool SmtpNotifyEnabled { get; set; }
        public string SmtpHost { get; set; } = string.Empty;
        /// <summary>
        /// Port 587 and SSL on are the defaults used until saved settings replace them.
        /// </summary>
        public int SmtpPort { get; set; } = 587;
        public bool SmtpEnableSsl { get; set; } = true;
        public string SmtpUser { get; set; } = string.Empty;
        public string SmtpPassword { get; set; } = string.Empty;
        public string SmtpFrom { get; set; } = string.Empty;
        public string SmtpTo { get; set; } = string.Empty;
    }

    /// <summary>オーナー向け営業日報</summary>
    public class DailyOwnerReport
    {
        /// <summary>
        /// `GroupSyncManager` uses `ShopId` as the file-name key of the group export, falling back
        /// to "shop" when it is blank.
        /// </summary>
        public string ShopId { get; set; } = string.Empty;
        public string ShopName { get; set; } = string.Empty;
        /// <summary>営業日（yyyyMMdd）</summary>
        public string BusinessDate { get; set; } = string.Empty;
        /// <summary>
        /// `GeneratedAt` is printed exactly as stored at the end of both the text and HTML output.
        /// </summary>
        public string GeneratedAt { get; set; } = string.Empty;
        public string ManagerMemo { get; set; } = string.Empty;

        public int GroupCount { get; set; }
        public int PeopleCount { get; set; }
        /// <summary>
        /// Amounts are whole yen, and `Tax10` is shown as the tax included in `TotalSalesTaxIncl`,
        /// not added to it.
        /// </summary>
        public long TotalSalesTaxIncl { get; set; }
        public long Tax10 { get; set; }
        public long DiscountTotal { get; set; }
        public long UncollectedSales { get; set; }
        public long CardSales { get; set; }
        public long CashSales { get; set; }

        /// <summary>
        /// Deleted invoices are reported only as a count and an amount on one row.
        /// </summary>
        public int DeletedInvoiceCount { get; set; }
        public long DeletedInvoiceAmount { get; set; }

        /// <summary>未収（ツケ）伝票の明細行</summary>
        public List<string> UncollectedDetails { get; } = new List<string>();
        /// <summary>応援（ヘルプ）キャストの明細行</summary>
        public List<string> HelperDetails { get; } = new List<string>();

        /// <summary>
        /// `GroupSyncManager` copies `ExpenseTotalToday` and `PurchaseTotalToday` into the daily
        /// summary as its expense and purchase totals.
        /// </summary>
        public long ExpenseTotalToday { get; set; }
        public long CashExpenseToday { get; set; }
        public long PurchaseTotalToday { get; set; }
        public long CastBackTotal { get; set; }

        /// <summary>
        /// Each count here is printed on the report as its own figure next to its label.
        /// </summary>
        public int WorkingStaffCount { get; set; }
        public int HelperStaffCount { get; set; }
        public int LowStockCount { get; set; }
        public int OutOfStockCount { get; set; }

        /// <summary>営業日の表示形式（yyyy/MM/dd）</summary>
        private string DateLabel => BusinessDate != null && BusinessDate.Length >= 8
            ? BusinessDate.Substring(0, 4) + "/" + BusinessDate.Substring(4, 2) + "/" + BusinessDate.Substring(6, 2)
            : BusinessDate ?? string.Empty;

        /// <summary>見出しと値の組（テキスト・HTML共通）。値が null の行は区切り見出し</summary>
        private List<KeyValuePair<string, string>> Lines()
        {
            // The order of the entries fixes the row order of both the text and the HTML report,
            // so new rows must be added here to appear in both.
            var l = new List<KeyValuePair<string, string>>();
            // `a` is a shorthand for appending one key and value pair.
            Action<string, string> a = (k, v) => l.Add(new KeyValuePair<string, string>(k, v));
            // A null value marks a section heading.
            a("■ 売上", null);
            // For example, a total of 12345 with tax of 1122 prints "¥12,345（うち消費税 ¥1,122）"; `N0`
            // uses the current culture's group separator.
            a("売上合計（税込）", string.Format("¥{0:N0}（うち消費税 ¥{1:N0}）", TotalSalesTaxIncl, Tax10));
            a("組数 / 客数", string.Format("{0}組 / {1}名", GroupCount, PeopleCount));
            a("現金 / カード / 未収", string.Format("¥{0:N0} / ¥{1:N0} / ¥{2:N0}", CashSales, CardSales, UncollectedSales));
            a("値引合計", string.Format("¥{0:N0}", DiscountTotal));
            a("削除伝票", string.Format("{0}件 ¥{1:N0}", DeletedInvoiceCount, DeletedInvoiceAmount));
            // Each detail string becomes its own row under a key indented with a full-width space.
            foreach (string s in UncollectedDetails) a("　未収", s);
            a("■ 経費・仕入・バック", null);
            a("本日経費", string.Format("¥{0:N0}（うち現金 ¥{1:N0}）", ExpenseTotalToday, CashExpenseToday));
            a("本日仕入", string.Format("¥{0:N0}", PurchaseTotalToday));
            a("キャストバック", string.Format("¥{0:N0}", CastBackTotal));
            a("■ スタッフ・在庫", null);
            a("出勤 / 応援", string.Format("{0}名 / {1}名", WorkingStaffCount, HelperStaffCount));
            // Helper details are listed under the staff section, right after the attendance
            // counts.
            foreach (string s in HelperDetails) a("　応援", s);
            a("在庫アラート", string.Format("残少 {0}件 / 欠品 {1}件", LowStockCount, OutOfStockCount));
            return l;
        }

        /// <summary>LINE・Slack・メール本文および .txt 保存用のプレーンテキスト</summary>
        public string FormatReportText()
        {
            var sb = new StringBuilder();
            // `DateLabel` turns "yyyyMMdd" into "yyyy/MM/dd"; a value shorter than eight
            // characters is shown unchanged.
            sb.AppendLine("【営業日報】" + ShopName + "（" + DateLabel + "）");
            foreach (var kv in Lines())
            {
                // A blank line comes before each section heading; normal rows use the full-width
                // colon "：".
                if (kv.Value == null) sb.AppendLine().AppendLine(kv.Key);
                else sb.AppendLine(kv.Key + "：" + kv.Value);
            }
            // The memo section appears only when the memo has non-blank text, and the memo is
            // trimmed.
            if (!string.IsNullOrWhiteSpace(ManagerMemo))
            {
                sb.AppendLine().AppendLine("■ 店長メモ").AppendLine(ManagerMemo.Trim());
            }
            sb.AppendLine().AppendLine("作成：" + GeneratedAt);
            return sb.ToString();
        }

        /// <summary>.html 保存用（UTF-8・単体で開けるHTML。入力文字列はエスケープ）</summary>
        public string FormatReportHtml()
        {
            // &, <, >, " のみ実体参照にする（日本語はそのまま UTF-8）
            Func<string, string> h = t => (t ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
            var sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html><html lang=\"ja\"><head><meta charset=\"utf-8\">");
            // The shop name and date are escaped wherever they appear in the page, both in the
            // title and in the heading.
            sb.AppendLine("<title>営業日報 " + h(ShopName) + " " + h(DateLabel) + "</title>");
            sb.AppendLine("<style>body{font-family:sans-serif;margin:20px}table{border-collapse:collapse}td,th{border:1px solid #999;padding:4px 10px;text-align:left}th{background:#e2e8f0}</style></head><body>");
            sb.AppendLine("<h1>【営業日報】" + h(ShopName) + "（" + h(DateLabel) + "）</h1><table>");
            foreach (var kv in Lines())
            {
                // Heading rows span both columns as a single `th` cell.
                if (kv.Value == null) sb.AppendLine("<tr><th colspan=\"2\">" + h(kv.Key) + "</th></tr>");
                else sb.AppendLine("<tr><td>" + h(kv.Key) + "</td><td>" + h(kv.Value) + "</td></tr>");
            }
            sb.AppendLine("</table>");
            // The memo is escaped first and the newlines are replaced afterwards, so the inserted
            // `<br>` tags are not escaped themselves.
            if (!string.IsNullOrWhiteSpace(ManagerMemo))
                sb.AppendLine("<h2>店長メモ</h2><p>" + h(ManagerMemo.Trim()).Replace("\n", "<br>") + "</p>");
            sb.AppendLine("<p>作成：" + h(GeneratedAt) + "</p></body></html>");
            return sb.ToString();
        }
    }

    /// <summary>日報の保存・送信結果</summary>
    public class DailySendSummaryResult
    {
        public bool IsOnline { get; set; }
        public bool SavedToFolder { get; set; }
        public string SavedTextPath { get; set; } = string.Empty;
        public string SavedHtmlPath { get; set; } = string.Empty;
        /// <summary>
        /// `SentChannels` and `Warnings` are initialized and have no setter, so they are never null
        /// and callers add to them.
        /// </summary>
        public List<string> SentChannels { get; } = new List<string>();
        public List<string> Warnings { get; } = new List<string>();
    }

    /// <summary>営業中のリアルタイム速報</summary>
    public class LiveMidShiftSnapshot
    {
        public string ShopName { get; set; } = string.Empty;
        public string BusinessDate { get; set; } = string.Empty;
        public string SnapshotTime { get; set; } = string.Empty;
        public int OpenSeatCount { get; set; }
        public int OpenGuestCount { get; set; }
        public long OpenSeatEstimatedSubtotal { get; set; }
        public int ConfirmedGroupCount { get; set; }
        public int ConfirmedGuestCount { get; set; }
        public long ConfirmedSalesTaxIncl { get; set; }
        public long UncollectedTodayAmount { get; set; }
        public List<string> ClockedInStaffNames { get; } = new List<string>();
        /// <summary>
        /// The count is kept apart from `ClockedInStaffNames`, and the message prints the two
        /// independently.
        /// </summary>
        public int ClockedInStaffCount { get; set; }

        /// <summary>LINE送信用の本文（isAuto=true は自動送信の見出し）</summary>
        public string FormatLineMessage(bool isAuto = false)
        {
            var sb = new StringBuilder();
            // `isAuto` changes only the heading; the body is the same either way.
            sb.AppendLine((isAuto ? "【自動速報】" : "【営業中速報】") + ShopName);
            sb.AppendLine("時刻：" + SnapshotTime);
            sb.AppendLine(string.Format("在席：{0}卓 / {1}名（概算 ¥{2:N0}）", OpenSeatCount, OpenGuestCount, OpenSeatEstimatedSubtotal));
            sb.AppendLine(string.Format("会計済：{0}組 / {1}名 ¥{2:N0}", ConfirmedGroupCount, ConfirmedGuestCount, ConfirmedSalesTaxIncl));
            sb.AppendLine(string.Format("本日ツケ：¥{0:N0}", UncollectedTodayAmount));
            // `Append` rather than `AppendLine` is used, so the message has no trailing newline.
            sb.Append(string.Format("出勤中：{0}名", ClockedInStaffCount));
            // Names are added in brackets, joined by "、", only when the list is not empty.
            if (ClockedInStaffNames.Count > 0) sb.Append("（" + string.Join("、", ClockedInStaffNames) + "）");
            return sb.ToString();
        }
    }

    /// <summary>オーナー月次パックの出力結果</summary>
    public class MonthlyOwnerPackResult
    {
        public bool Success { get; set; }
        /// <summary>
        /// `ErrorMessage` is empty by default rather than null.
        /// </summary>
        public string ErrorMessage { get; set; } = string.Empty;
        public string PackFolder { get; set; } = string.Empty;
        public string SummaryExcelPath { get; set; } = string.Empty;
        public string ZipPath { get; set; } = string.Empty;
        /// <summary>
        /// `GeneratedFiles` is read-only and starts empty, ready for the pack builder to add paths.
        /// </summary>
        public List<string> GeneratedFiles { get; } = new List<string>();
    }
}
