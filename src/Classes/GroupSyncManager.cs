/*
 * Declares the data passed around when shops share results. It covers a staff QR payload with
 * per-staff back settings, the sharing settings, a per-day store summary holding one record per
 * staff member, the outcome of writing that summary, and a month report with per-store rows,
 * per-staff rows and warnings. The types hold no logic. Money totals are long, counts and
 * per-staff amounts are int, strings start empty, and lists start as empty lists, so new objects
 * need no null checks.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;

// System.Windows.Forms.Keys と StoreInfo曖昧参照を避ける
using CommonProperties = ObtaFen.Net.Classes.CommonProperties;

namespace ObtaFen.Net.Classes
{
    /// <summary>スタッフQR情報</summary>
    public class StaffQrPayload
    {
        /// <summary>
        /// Identifies the issuing shop and the staff member; all three start empty rather than
        /// null.
        /// </summary>
        public string SourceShopId { get; set; } = string.Empty;
        public string HomeShopName { get; set; } = string.Empty;
        public string StageName { get; set; } = string.Empty;

        /// <summary>指名バック</summary>
        public int NominationBack { get; set; } = 1000;

        /// <summary>場内バック</summary>
        public int JonaiBack { get; set; } = 500;

        /// <summary>同伴バック</summary>
        public int DohanBack { get; set; } = 2000;

        /// <summary>ドリンクバック（%）</summary>
        public int DrinkBackRate { get; set; } = 10;

        /// <summary>ボトルバック（%）</summary>
        public int BottleBackRate { get; set; } = 10;

        /// <summary>
        /// Fixed-amount counterparts to DrinkBackRate and BottleBackRate, with their own defaults
        /// of 200 and 1,000.
        /// </summary>
        public int DrinkBackAmount { get; set; } = 200;
        public int BottleBackAmount { get; set; } = 1000;
        /// <summary>
        /// Kept as text rather than a DateTime, like the other date fields in these types.
        /// </summary>
        public string IssuedAt { get; set; } = string.Empty;
    }

    /// <summary>集計共有の設定</summary>
    public class GroupSyncSettings
    {
        /// <summary>自動連動</summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// 共有フォルダパス（既定値 "AUTO_CLOUD"）。
        /// </summary>
        public string GroupDir { get; set; } = "AUTO_CLOUD";

        /// <summary>最終書き出しの概要（表示用）</summary>
        public string LastExportSummary { get; set; } = string.Empty;
    }

    /// <summary>スタッフ日次集計レコード（1スタッフ1日分）</summary>
    public class HelperDailyRecord
    {
        public int StaffId { get; set; }
        public string StageName { get; set; } = string.Empty;
        public string HomeShopName { get; set; } = string.Empty;
        public int WorkDays { get; set; }
        /// <summary>
        /// A double, so fractional hours are kept, unlike the integer counts beside it.
        /// </summary>
        public double WorkHours { get; set; }
        public int HonShimeiCount { get; set; }
        public int JonaiCount { get; set; }
        public int DohanCount { get; set; }
        public int NominationBack { get; set; }
        public int DrinkBack { get; set; }
        public int BottleBack { get; set; }
        public int TotalBack { get; set; }
    }

    /// <summary>
    /// 1営業日分の「店の集計」＋「スタッフ別日次集計」を表す DTO。
    /// </summary>
    public class DailyStoreSummary
    {
        /// <summary>
        /// Starts at 1 in every new summary.
        /// </summary>
        public int SchemaVersion { get; set; } = 1;
        public string ShopId { get; set; } = string.Empty;
        public string ShopName { get; set; } = string.Empty;
        /// <summary>
        /// Stored as text; nothing in this type fixes its format.
        /// </summary>
        public string BusinessDate { get; set; } = string.Empty;
        public bool IsClosed { get; set; }
        public string ExportedAtUtc { get; set; } = string.Empty;

        public int GroupCount { get; set; }
        public int PeopleCount { get; set; }

        /// <summary>
        /// Money totals are long, while group and people counts above are int.
        /// </summary>
        public long TotalSalesTaxIncl { get; set; }
        public long CashSales { get; set; }
        public long CardSales { get; set; }
        public long UncollectedSales { get; set; }
        public long DiscountTotal { get; set; }

        public long ExpenseTotal { get; set; }
        public long PurchaseTotal { get; set; }
        public long CastBackTotal { get; set; }

        /// <summary>スタッフ別の当日集計</summary>
        public List<HelperDailyRecord> HelperRecords { get; set; } = new List<HelperDailyRecord>();
    }

    /// <summary>書き出し処理の結果を表す DTO</summary>
    public class DailyExportResult
    {
        public bool Success { get; set; }
        public string OutputPath { get; set; } = string.Empty;
        public string ErrorMessage { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the string members, which start empty, Summary starts null, so readers must check
        /// it before use.
        /// </summary>
        public DailyStoreSummary Summary { get; set; }
    }

    /// <summary>月次集計用 店舗レコード</summary>
    public class GroupStoreMonthSummary
    {
        public string ShopId { get; set; } = string.Empty;
        public string ShopName { get; set; } = string.Empty;
        public int OperatingDays { get; set; }
        /// <summary>
        /// Text like the daily BusinessDate, so the latest date is whatever string the filler
        /// stores.
        /// </summary>
        public string LastBusinessDate { get; set; } = string.Empty;

        public int GroupCount { get; set; }
        public int PeopleCount { get; set; }

        public long TotalSalesTaxIncl { get; set; }
        public long CashSales { get; set; }
        public long CardSales { get; set; }
        public long UncollectedSales { get; set; }
        public long DiscountTotal { get; set; }

        public long ExpenseTotal { get; set; }
        public long PurchaseTotal { get; set; }
        public long CastBackTotal { get; set; }
    }

    /// <summary>月次集計用 スタッフ別レコード</summary>
    public class GroupHelperSettlementRow
    {
        /// <summary>
        /// Holds the shop worked at and the staff member's home shop as separate fields.
        /// </summary>
        public string WorkShopId { get; set; } = string.Empty;
        public string WorkShopName { get; set; } = string.Empty;
        public string HomeShopName { get; set; } = string.Empty;
        public string StageName { get; set; } = string.Empty;

        public int WorkDays { get; set; }
        /// <summary>
        /// A double, so fractional hours are kept, unlike the integer counts beside it.
        /// </summary>
        public double WorkHours { get; set; }

        public int HonShimeiCount { get; set; }
        public int JonaiCount { get; set; }
        public int DohanCount { get; set; }

        public int NominationBack { get; set; }
        public int DrinkBack { get; set; }
        public int BottleBack { get; set; }
        public int TotalBack { get; set; }
    }

    /// <summary>1ヶ月の集計結果全体</summary>
    public class GroupMonthReport
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public string SourceFolder { get; set; } = string.Empty;
        /// <summary>
        /// Starts at 0, alongside an empty SourceFolder.
        /// </summary>
        public int LoadedFileCount { get; set; }

        /// <summary>
        /// These lists start empty, so a report with nothing loaded still has non-null StoreRows,
        /// HelperRows and Warnings.
        /// </summary>
        public List<GroupStoreMonthSummary> StoreRows { get; set; } = new List<GroupStoreMonthSummary>();
        public List<GroupHelperSettlementRow> HelperRows { get; set; } = new List<GroupHelperSettlementRow>();
        public List<string> Warnings { get; set; } = new List<string>();
    }
}
