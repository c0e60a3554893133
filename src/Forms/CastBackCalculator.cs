/*
 * Computes cast backs (nomination, drink and bottle) from the slip lines of one month file,
 * optionally limited to one business day. Only lines that carry a cast (T_DETAIL.CAST_STAFF_ID)
 * on slips that are not deleted and are settled or uncollected count. Unit prices and rates come
 * from M_STAFF in the master; whether drink and bottle backs are a rate or a flat amount per
 * glass/bottle is the shop-wide BackCalcSetting. The result carries one summary per staff member
 * and one detail row per counted line; FormCastBackReport, PayrollManager and OwnerReportManager
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>キャスト別バック集計（1スタッフ1行）</summary>
    public class CastBackSummary
    {
        public int StaffId { get; set; }
        public string StaffName { get; set; } = string.Empty;
        /// <summary>0=自店／1=応援</summary>
        public int StaffType { get; set; }
        public string HomeShopName { get; set; } = string.Empty;
        /// <summary>
        /// Any StaffType other than 1 reads as own shop. Type 1 shows the home shop name in
        /// brackets, or the generic help label when that name is blank.
        /// </summary>
        public string StaffTypeLabel => StaffType != 1 ? "自店"
            : (string.IsNullOrWhiteSpace(HomeShopName) ? "応援（ヘルプ）" : "応援（" + HomeShopName + "）");

        public int HonShimeiCount { get; set; }
        public int JonaiCount { get; set; }
        public int DohanCount { get; set; }
        public int NominationUnitBack { get; set; }
        public int JonaiUnitBack { get; set; }
        public int DohanUnitBack { get; set; }
        /// <summary>
        /// Shows the three per-count backs in the order nomination/jonai/dohan. For example, 1000,
        /// 500 and 2000 become "1,000/500/2,000".
        /// </summary>
        public string NominationUnitText => string.Format("{0:N0}/{1:N0}/{2:N0}", NominationUnitBack, JonaiUnitBack, DohanUnitBack);
        /// <summary>
        /// Sum of the 本指名, 場内指名 and 同伴 backs; Calculate adds to it in all three nomination cases.
        /// </summary>
        public int NominationBack { get; set; }

        public int DrinkSales { get; set; }
        public string DrinkRateText { get; set; } = string.Empty;
        public int DrinkBack { get; set; }
        public int BottleSales { get; set; }
        public string BottleRateText { get; set; } = string.Empty;
        public int BottleBack { get; set; }
        /// <summary>
        /// Derived rather than stored; Calculate sorts the summaries by it.
        /// </summary>
        public int TotalBack => NominationBack + DrinkBack + BottleBack;
    }

    /// <summary>バック対象となった伝票明細1行</summary>
    public class CastBackDetailRow
    {
        public int StaffId { get; set; }
        /// <summary>yyyy/MM/dd</summary>
        public string BusinessDate { get; set; } = string.Empty;
        public string InvoiceId { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public string KindLabel { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int SalesAmount { get; set; }
        public int BackAmount { get; set; }
    }

    public class CastBackReport
    {
        public List<CastBackSummary> Summaries { get; set; } = new List<CastBackSummary>();
        public List<CastBackDetailRow> Details { get; set; } = new List<CastBackDetailRow>();
    }

    /// <summary>集計結果（CastBackReport と同じ内容）</summary>
    public class CastBackCalculationResult : CastBackReport
    {
    }

    /// <summary>
    /// Reads the shop-wide mode, the bottle categories and the per-staff units from the master,
    /// then walks the qualifying slip lines once. Each line updates one staff summary and adds one
    /// detail row.
    /// </summary>
    public static class CastBackCalculator
    {
        /// <summary>スタッフ別のバック単価・率（M_STAFF）</summary>
        private class StaffUnit
        {
            public string Name = string.Empty;
            public int StaffType;
            public string HomeShopName = string.Empty;
            /// <summary>
            /// These defaults only take effect for cast IDs that have no M_STAFF row (created where
            /// the lookup misses). Staff loaded from M_STAFF get every field from its columns.
            /// </summary>
            public int Nomination = 1000, Jonai = 500, Dohan = 2000;
            public int DrinkRate = 10, DrinkAmount = 200, BottleRate = 10, BottleAmount = 1000;
        }

        /// <summary>
        /// 月次DB（yyyyMM.db）の伝票明細からキャストバックを集計する。businessDay（yyyyMMdd）指定時はその営業日のみ。
        /// </summary>
        public static CastBackCalculationResult Calculate(string masterDb, string txDb, string businessDay)
        {
            var result = new CastBackCalculationResult();
            // An empty master name falls back to the shared master database.
            if (string.IsNullOrEmpty(masterDb)) masterDb = CommonProperties.MasterDatabase;
            // A blank month name, or a month file that does not exist, yields an empty result
            // instead of an error. ".db" is appended so the name works with or without the
            // extension.
            if (string.IsNullOrWhiteSpace(txDb)) return result;
            if (!txDb.EndsWith(".db", StringComparison.OrdinalIgnoreCase)) txDb += ".db";
            if (!File.Exists(Functions.GetDatabaseFilePath(txDb))) return result;

            try
            {
                // Adds the staff back columns and migrates the month file so the later SELECTs
                // find the columns they name. Any failure here is swallowed and the queries run
                // anyway.
                ItemMasterMigration.EnsureStaffBackColumns(masterDb);
                ItemMasterMigration.EnsureTransactionDbMigrated(txDb);
            }
            catch { }

            BackCalcSetting mode = BackCalcSetting.Load(masterDb);

            // ボトル扱いのカテゴリ（ID 2 または名称に「ボトル」を含む）
            var bottleCats = new HashSet<int> { 2 };
            // Category 2 is always treated as bottle. Every category whose name contains ボトル is
            // added to it.
            foreach (DataRow r in DataAccess.Select("SELECT CATEGORY_ID FROM M_ITEM_CATEGORY WHERE NAME LIKE '%ボトル%'", masterDb).Rows)
                bottleCats.Add(r["CATEGORY_ID"].ToString().ToInt32());

            // スタッフ別単価（退職者も含む）
            var units = new Dictionary<int, StaffUnit>();
            // Loads every M_STAFF row with no filter. Later rows for the same ID overwrite earlier
            // ones in the dictionary.
            DataTable staffDt = DataAccess.Select(@"SELECT ID, NAME, IFNULL(STAFF_TYPE, 0) AS STAFF_TYPE, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME,
                NOMINATION_BACK_AMOUNT, JONAI_BACK_AMOUNT, DOHAN_BACK_AMOUNT, DRINK_BACK_RATE, DRINK_BACK_AMOUNT, BOTTLE_BACK_RATE, BOTTLE_BACK_AMOUNT
                FROM M_STAFF", masterDb);
            foreach (DataRow r in staffDt.Rows)
            {
                units[r["ID"].ToString().ToInt32()] = new StaffUnit
                {
                    Name = r["NAME"].ToString(),
                    StaffType = r["STAFF_TYPE"].ToString().ToInt32(),
                    HomeShopName = r["HOME_SHOP_NAME"].ToString(),
                    Nomination = r["NOMINATION_BACK_AMOUNT"].ToString().ToInt32(),
                    Jonai = r["JONAI_BACK_AMOUNT"].ToString().ToInt32(),
                    Dohan = r["DOHAN_BACK_AMOUNT"].ToString().ToInt32(),
                    DrinkRate = r["DRINK_BACK_RATE"].ToString().ToInt32(),
                    DrinkAmount = r["DRINK_BACK_AMOUNT"].ToString().ToInt32(),
                    BottleRate = r["BOTTLE_BACK_RATE"].ToString().ToInt32(),
                    BottleAmount = r["BOTTLE_BACK_AMOUNT"].ToString().ToInt32()
                };
            }

            // 対象明細：削除なし・会計済または未収の伝票、削除なし・サービスでない・空き枠でない・担当キャストありの明細
            string sql = @"SELECT D.INVOICE_ID, D.CATEGORY_ID, D.SUB_ID, IFNULL(D.ITEM_NAME, '') AS ITEM_NAME, D.NOW_AMOUNT,
                IFNULL(D.TOTAL_AMOUNT, 0) AS TOTAL_AMOUNT, D.CAST_STAFF_ID, IFNULL(D.CAST_STAFF_NAME, '') AS CAST_STAFF_NAME,
                IFNULL(I.CUSTOMER_NAME, '') AS CUSTOMER_NAME
                FROM T_DETAIL D INNER JOIN T_INVOICE I ON I.INVOICE_ID = D.INVOICE_ID
                WHERE I.DELETE_FLG = 0 AND (I.ACCOUNTED = 1 OR I.UNCOLLECTED = 1)
                AND D.DELETE_FLG = 0 AND D.SERVICE_FLG = 0 AND D.CATEGORY_ID <> -1 AND IFNULL(D.CAST_STAFF_ID, 0) > 0";
            var prms = new List<System.Data.SQLite.SQLiteParameter>();
            if (!string.IsNullOrEmpty(businessDay))
            {
                // Filters on the first 8 characters of the invoice ID, which the code treats as
                // the yyyyMMdd business day (the same characters become BusinessDate below).
                sql += " AND SUBSTR(I.INVOICE_ID, 1, 8) = @BDAY";
                prms.Add(DataAccess.CreateParameter("@BDAY", businessDay));
            }
            // Ordered by invoice and detail number so the detail rows come out in slip order.
            sql += " ORDER BY D.INVOICE_ID, D.DETAIL_NO";

            var summaries = new Dictionary<int, CastBackSummary>();
            foreach (DataRow r in DataAccess.Select(sql, prms, txDb).Rows)
            {
                int cat = r["CATEGORY_ID"].ToString().ToInt32();
                int sub = r["SUB_ID"].ToString().ToInt32();
                int qty = r["NOW_AMOUNT"].ToString().ToInt32();
                int amount = r["TOTAL_AMOUNT"].ToString().ToInt32();
                int sid = r["CAST_STAFF_ID"].ToString().ToInt32();
                string itemName = r["ITEM_NAME"].ToString();

                string kind;
                // Category 97 with sub 1, 2 or 3 is a nomination kind, category 1 is drink, and
                // the bottle set is bottle. Any other line, including category 97 with another
                // sub, is skipped before it can create a summary.
                if (cat == 97 && sub == 1) kind = "同伴";
                else if (cat == 97 && sub == 2) kind = "本指名";
                else if (cat == 97 && sub == 3) kind = "場内指名";
                else if (cat == 1) kind = "ドリンク";
                else if (bottleCats.Contains(cat)) kind = "ボトル";
                else continue;

                // A cast ID missing from M_STAFF gets default units and the slip's cast name, or
                // "スタッフ{id}" when that name is blank. It is cached, so later lines reuse the same
                // units.
                if (!units.TryGetValue(sid, out StaffUnit u))
                {
                    string castName = r["CAST_STAFF_NAME"].ToString();
                    u = new StaffUnit { Name = string.IsNullOrWhiteSpace(castName) ? string.Format("スタッフ{0}", sid) : castName };
                    units[sid] = u;
                }
                // A summary is created on a staff member's first counted line. The rate texts are
                // fixed then from the units and the mode.
                if (!summaries.TryGetValue(sid, out CastBackSummary s))
                {
                    s = new CastBackSummary
                    {
                        StaffId = sid,
                        StaffName = u.Name,
                        StaffType = u.StaffType,
                        HomeShopName = u.HomeShopName,
                        NominationUnitBack = u.Nomination,
                        JonaiUnitBack = u.Jonai,
                        DohanUnitBack = u.Dohan,
                        DrinkRateText = mode.DrinkIsFlat ? string.Format("{0:N0}円", u.DrinkAmount) : u.DrinkRate + "%",
                        BottleRateText = mode.BottleIsFlat ? string.Format("{0:N0}円", u.BottleAmount) : u.BottleRate + "%"
                    };
                    summaries[sid] = s;
                }

                int back;
                string rule;
                switch (kind)
                {
                    case "同伴":
                        // Nomination kinds pay quantity × unit back regardless of the line amount.
                        // For example, 2 同伴 at 2,000 gives 4,000, added to NominationBack.
                        s.DohanCount += qty; back = qty * u.Dohan; rule = string.Format("@{0:N0}円", u.Dohan);
                        s.NominationBack += back;
                        break;
                    case "本指名":
                        s.HonShimeiCount += qty; back = qty * u.Nomination; rule = string.Format("@{0:N0}円", u.Nomination);
                        s.NominationBack += back;
                        break;
                    case "場内指名":
                        s.JonaiCount += qty; back = qty * u.Jonai; rule = string.Format("@{0:N0}円", u.Jonai);
                        s.NominationBack += back;
                        break;
                    case "ドリンク":
                        // In rate mode the back is the floor of amount × rate / 100, so 3,333 at
                        // 10% gives 333. In flat mode it is quantity × amount, so 3 glasses at 200
                        // give 600 and the sales amount is ignored.
                        back = mode.DrinkIsFlat ? qty * u.DrinkAmount : (int)Math.Floor(amount * u.DrinkRate / 100.0);
                        rule = mode.DrinkIsFlat ? string.Format("定額{0:N0}円", u.DrinkAmount) : u.DrinkRate + "%";
                        // Drink sales accumulate the line amount in both modes.
                        s.DrinkSales += amount;
                        s.DrinkBack += back;
                        break;
                    default:
                        // Only bottle lines reach the default branch, because every other kind
                        // either matched a case above or was skipped earlier. The arithmetic
                        // mirrors the drink case with the bottle settings.
                        back = mode.BottleIsFlat ? qty * u.BottleAmount : (int)Math.Floor(amount * u.BottleRate / 100.0);
                        rule = mode.BottleIsFlat ? string.Format("定額{0:N0}円", u.BottleAmount) : u.BottleRate + "%";
                        s.BottleSales += amount;
                        s.BottleBack += back;
                        break;
                }

                string invoiceId = r["INVOICE_ID"].ToString();
                result.Details.Add(new CastBackDetailRow
                {
                    StaffId = sid,
                    BusinessDate = invoiceId.Length >= 8 ? invoiceId.Substring(0, 4) + "/" + invoiceId.Substring(4, 2) + "/" + invoiceId.Substring(6, 2) : invoiceId,
                    InvoiceId = invoiceId,
                    CustomerName = r["CUSTOMER_NAME"].ToString(),
                    KindLabel = kind,
                    Description = string.Format("{0} ×{1}（{2}）", itemName, qty, rule),
                    SalesAmount = amount,
                    BackAmount = back
                });
            }

            // Highest total back first; ties are ordered by staff ID so the order is stable.
            result.Summaries = summaries.Values.OrderByDescending(x => x.TotalBack).ThenBy(x => x.StaffId).ToList();
            return result;
        }
    }
}
