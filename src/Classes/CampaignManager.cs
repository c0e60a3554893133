/*
 * Keeps campaigns and discount coupons in M_CAMPAIGN of the master database. Every public member
 * takes an optional master name ("" = CommonProperties.MasterDatabase) and creates the table on
 * first use, but never opens a master file that does not exist, since opening it would leave an
 * empty ShopMaster.db behind. Coupon codes are "CP" and six or more digits, so they never look like
 * a 12-digit item code, a 13-digit JAN or a "*" customer code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace ObtaFen.Net.Classes
{
    /// <summary>キャンペーン・割引クーポン（M_CAMPAIGN）の登録・取得・削除、クーポンコード採番とバーコード生成。</summary>
    public static class CampaignManager
    {
        /// <summary>
        /// The same prefix builds new codes in GenerateNextCouponCode and anchors the pattern in
        /// LooksLikeCouponCode.
        /// </summary>
        public const string CouponPrefix = "CP";
        /// <summary>
        /// Dates are stored as invariant yyyy-MM-dd text, so a plain string comparison in SQL
        /// orders them by date, which GetActiveCampaigns relies on.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>M_CAMPAIGN が無ければ作る（マスターDBファイルが無い場合は何もしない）</summary>
        public static void EnsureTable(string masterDb = "")
        {
            // The database name that Prepare returns is discarded; creating the table is the only
            // effect, and none happens when the master file is absent.
            Prepare(masterDb);
        }

        /// <summary>全キャンペーン（開始日の新しい順）</summary>
        public static List<CampaignItem> GetAllCampaigns(string masterDb = "")
        {
            string db = Prepare(masterDb);
            if (db == null) return new List<CampaignItem>();
            // Newest start date first, with the higher id first among campaigns that start on the
            // same day.
            return ToList(DataAccess.Select("SELECT * FROM M_CAMPAIGN ORDER BY START_DATE DESC, CAMPAIGN_ID DESC", db));
        }

        /// <summary>指定日に有効なキャンペーン（開始日順）</summary>
        public static List<CampaignItem> GetActiveCampaigns(DateTime date, string masterDb = "")
        {
            string db = Prepare(masterDb);
            if (db == null) return new List<CampaignItem>();
            // Both bounds use >= and <= on date-only text, so the start and end days are both
            // included and the time of day of date is ignored.
            return ToList(DataAccess.Select(
                "SELECT * FROM M_CAMPAIGN WHERE ENABLED = 1 AND START_DATE <= @D AND END_DATE >= @D ORDER BY START_DATE, CAMPAIGN_ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@D", date.ToString(DateFormat, CultureInfo.InvariantCulture)) },
                db));
        }

        /// <summary>保存（CampaignId が 0 以下なら新規登録）。保存したIDを返す（失敗時 0）。</summary>
        public static int SaveCampaign(CampaignItem item, string masterDb = "")
        {
            string db = Prepare(masterDb);
            // Returns 0 without writing anything when the master file is missing or item is null.
            if (db == null || item == null) return 0;
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var p = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@ID", item.CampaignId),
                DataAccess.CreateParameter("@TITLE", item.Title ?? string.Empty),
                DataAccess.CreateParameter("@BODY", item.Body ?? string.Empty),
                DataAccess.CreateParameter("@START", item.StartDate.ToString(DateFormat, CultureInfo.InvariantCulture)),
                DataAccess.CreateParameter("@END", item.EndDate.ToString(DateFormat, CultureInfo.InvariantCulture)),
                DataAccess.CreateParameter("@TYPE", (int)item.DiscountType),
                DataAccess.CreateParameter("@VALUE", item.DiscountValue),
                DataAccess.CreateParameter("@CODE", (item.CouponCode ?? string.Empty).Trim()),
                DataAccess.CreateParameter("@ENABLED", item.Enabled ? 1 : 0),
                DataAccess.CreateParameter("@NOW", now)
            };
            if (item.CampaignId > 0)
            {
                // The update keeps CREATED_AT and returns the existing id when DataAccess.Execute
                // reports success, or 0 otherwise.
                return DataAccess.Execute(@"UPDATE M_CAMPAIGN SET TITLE = @TITLE, BODY = @BODY, START_DATE = @START, END_DATE = @END,
DISCOUNT_TYPE = @TYPE, DISCOUNT_VALUE = @VALUE, COUPON_CODE = @CODE, ENABLED = @ENABLED, UPDATED_AT = @NOW WHERE CAMPAIGN_ID = @ID", p, db)
                    ? item.CampaignId : 0;
            }
            // The INSERT below has no @ID placeholder, so the first parameter, which must stay
            // @ID, is dropped.
            p.RemoveAt(0);
            int id = 0;
            // last_insert_rowid is per connection, so it is read inside the same transaction and
            // connection as the INSERT; if the transaction fails, id stays 0.
            DataAccess.ExecuteTransaction((conn, tx) =>
            {
                DataAccess.ExecuteInTransaction(conn, tx, @"INSERT INTO M_CAMPAIGN
(TITLE, BODY, START_DATE, END_DATE, DISCOUNT_TYPE, DISCOUNT_VALUE, COUPON_CODE, ENABLED, CREATED_AT, UPDATED_AT)
VALUES (@TITLE, @BODY, @START, @END, @TYPE, @VALUE, @CODE, @ENABLED, @NOW, @NOW)", p);
                id = Convert.ToInt32(DataAccess.SelectOneInTransaction(conn, tx, "SELECT last_insert_rowid()"));
            }, db);
            return id;
        }

        /// <summary>削除</summary>
        public static void DeleteCampaign(int campaignId, string masterDb = "")
        {
            string db = Prepare(masterDb);
            // Nothing is deleted, and no error is raised, when the master file is missing.
            if (db == null) return;
            DataAccess.Execute("DELETE FROM M_CAMPAIGN WHERE CAMPAIGN_ID = @ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", campaignId) }, db);
        }

        /// <summary>
        /// 次のクーポンコード（CP + 6桁）を返す。保存はしない。
        /// 削除済みキャンペーンのコードを再利用しないよう、採番済みIDの最大値も考慮する。
        /// </summary>
        public static string GenerateNextCouponCode(string masterDb = "")
        {
            string db = Prepare(masterDb);
            // max stays 0 when the master file is missing or the query result does not parse,
            // giving CP000001.
            long max = 0;
            if (db != null)
            {
                // Takes the larger of the AUTOINCREMENT high-water mark in sqlite_sequence, which
                // survives deletes, and the largest number after "CP" in stored codes. For
                // example, seq 12 and codes up to CP000015 give 15, so the next code is CP000016.
                long.TryParse(DataAccess.SelectOne(@"SELECT MAX(
IFNULL((SELECT seq FROM sqlite_sequence WHERE name = 'M_CAMPAIGN'), 0),
IFNULL((SELECT MAX(CAST(SUBSTR(COUPON_CODE, 3) AS INTEGER)) FROM M_CAMPAIGN WHERE COUPON_CODE LIKE 'CP%'), 0))", db), out max);
            }
            // "000000" pads to at least six digits; past 999999 it simply grows, so 1000000 gives
            // CP1000000, which LooksLikeCouponCode still accepts.
            return CouponPrefix + (max + 1).ToString("000000");
        }

        /// <summary>GenerateNextCouponCode の形式（CP + 数字6桁以上）か</summary>
        public static bool LooksLikeCouponCode(string code)
        {
            // The input is trimmed and the match ignores case, so " cp000042 " passes; "CP12345"
            // fails because it has only five digits.
            return !string.IsNullOrWhiteSpace(code) && Regex.IsMatch(code.Trim(), "^" + CouponPrefix + "[0-9]{6,}$", RegexOptions.IgnoreCase);
        }

        /// <summary>クーポンコードの CODE128 バーコード画像（空なら null）</summary>
        public static Bitmap CreateCouponBarcodeBitmap(string code, int width, int height)
        {
            // Returns null for null, empty or blank input, so callers must handle a missing image.
            if (string.IsNullOrWhiteSpace(code)) return null;
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.CODE_128;
            // PureBarcode renders bars only, without human-readable text, and the image keeps a
            // margin of 10 around the code.
            writer.Options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 10,
                PureBarcode = true
            };
            writer.Renderer = new BitmapRenderer();
            // The trimmed code is encoded, matching what SaveCampaign stores.
            return writer.Write(code.Trim());
        }

        /// <summary>DB名を解決してテーブルを用意する。マスターDBファイルが無ければ null。</summary>
        private static string Prepare(string masterDb)
        {
            // Null or empty selects CommonProperties.MasterDatabase; any other value is used as
            // given.
            string db = string.IsNullOrEmpty(masterDb) ? CommonProperties.MasterDatabase : masterDb;
            // Every public caller checks for this null before running SQL, and
            // GenerateNextCouponCode still returns a code without a database.
            if (!File.Exists(Functions.GetDatabaseFilePath(db))) return null;
            // CREATE TABLE IF NOT EXISTS runs on every call and leaves an existing table
            // unchanged; AUTOINCREMENT is what gives M_CAMPAIGN its sqlite_sequence row.
            DataAccess.Execute(@"CREATE TABLE IF NOT EXISTS M_CAMPAIGN (
    CAMPAIGN_ID    INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    TITLE          TEXT    NOT NULL DEFAULT '',
    BODY           TEXT    NOT NULL DEFAULT '',
    START_DATE     TEXT    NOT NULL,
    END_DATE       TEXT    NOT NULL,
    DISCOUNT_TYPE  INTEGER NOT NULL DEFAULT 0,
    DISCOUNT_VALUE INTEGER NOT NULL DEFAULT 0,
    COUPON_CODE    TEXT    NOT NULL DEFAULT '',
    ENABLED        INTEGER NOT NULL DEFAULT 1,
    CREATED_AT     TEXT    NOT NULL DEFAULT '',
    UPDATED_AT     TEXT    NOT NULL DEFAULT ''
)", db);
            return db;
        }

        /// <summary>
        /// Columns are read by name, so SELECT * is enough; any nonzero ENABLED maps to true.
        /// </summary>
        private static List<CampaignItem> ToList(DataTable dt)
        {
            var list = new List<CampaignItem>();
            foreach (DataRow r in dt.Rows)
            {
                list.Add(new CampaignItem
                {
                    CampaignId = Convert.ToInt32(r["CAMPAIGN_ID"]),
                    Title = r["TITLE"].ToString(),
                    Body = r["BODY"].ToString(),
                    StartDate = ParseDate(r["START_DATE"].ToString()),
                    EndDate = ParseDate(r["END_DATE"].ToString()),
                    DiscountType = (CampaignDiscountType)Convert.ToInt32(r["DISCOUNT_TYPE"]),
                    DiscountValue = Convert.ToInt32(r["DISCOUNT_VALUE"]),
                    CouponCode = r["COUPON_CODE"].ToString(),
                    Enabled = Convert.ToInt32(r["ENABLED"]) != 0
                });
            }
            return list;
        }

        /// <summary>
        /// Text that is not exactly yyyy-MM-dd becomes DateTime.MinValue; as an end date this makes
        /// the campaign count as ended, and as a start date it counts as always started.
        /// </summary>
        private static DateTime ParseDate(string s)
        {
            DateTime d;
            return DateTime.TryParseExact(s, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }
    }
}
