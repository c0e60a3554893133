/*
 * Keeps per-item stock in the master database's M_ITEM table and records every change to it.
 * Lookups by scanned JAN or 12-digit short code, JAN binding, item creation and setting edits
 * write M_ITEM directly. Purchases, stocktakes and post-sale deductions also append T_PURCHASE_LOG
 * or T_STOCK_HISTORY rows, each batch sharing one connection and transaction. Every public entry
 * point resolves the master database path the same way, and most run the schema check before
 * reading inventory columns. Successful writes raise the static StockChanged event. Low-stock rows
 * can then be summarised, printed as a supplier-grouped slip, or written to .xlsx sheets with
 * NPOI.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// 在庫管理ロジック
    /// JAN登録、入庫登録、棚卸し、および低在庫アラートを担当
    /// </summary>
    public static class InventoryManager
    {
        /// <summary>
        /// Static, so subscribers stay attached for the life of the process. It is raised with a
        /// null sender and empty args, only after a write succeeds and never by the read methods.
        /// </summary>
        public static event EventHandler StockChanged;

        /// <summary>
        /// A null or empty argument falls back to CommonProperties.MasterDatabase, so callers pass
        /// "" to mean the default master database. Any other value is used as the path unchanged.
        /// </summary>
        private static string ResolveMasterDb(string masterDb)
        {
            return string.IsNullOrEmpty(masterDb) ? CommonProperties.MasterDatabase : masterDb;
        }

        /// <summary>
        /// Handler exceptions are swallowed, so a throwing subscriber never turns a committed stock
        /// write into a reported failure. A throw still stops the remaining handlers in the
        /// invocation list from running.
        /// </summary>
        public static void NotifyStockChanged()
        {
            try { StockChanged?.Invoke(null, EventArgs.Empty); }
            catch { }
        }

        /// <summary>
        /// Filters combine with AND on top of DELETE_FLG = 0. managedOnly keeps rows whose flag is
        /// exactly 1, the category filter applies only above 0, and the keyword is matched as a
        /// substring.
        /// </summary>
        public static List<InventoryItemRow> GetAllItems(string masterDb = "", bool managedOnly = false, string keyword = "", int? categoryId = null)
        {
            string db = ResolveMasterDb(masterDb);
            // Runs on every call, before the query that reads the inventory columns.
            ItemMasterMigration.EnsureInventorySchema(db);

            List<InventoryItemRow> list = new List<InventoryItemRow>();
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            string sql = @"
SELECT
	I.ITEM_ID,
	I.CATEGORY_ID,
	IFNULL(C.NAME, '') AS CATEGORY_NAME,
	IFNULL(I.ITEM_NAME, '') AS ITEM_NAME,
	IFNULL(I.PRICE, 0) AS PRICE,
	IFNULL(I.JAN_CODE, '') AS JAN_CODE,
	IFNULL(I.COST_PRICE, 0) AS COST_PRICE,
	IFNULL(I.STOCK_MANAGE_FLG, 0) AS STOCK_MANAGE_FLG,
	IFNULL(I.STOCK_QTY, 0) AS STOCK_QTY,
	IFNULL(I.MIN_STOCK_QTY, 0) AS MIN_STOCK_QTY,
	IFNULL(I.TARGET_STOCK_QTY, 0) AS TARGET_STOCK_QTY,
	IFNULL(I.SUPPLIER_NAME, '') AS SUPPLIER_NAME
FROM M_ITEM AS I
LEFT JOIN M_ITEM_CATEGORY AS C ON C.CATEGORY_ID = I.CATEGORY_ID
WHERE I.DELETE_FLG = 0";

            if (managedOnly)
                sql += " AND IFNULL(I.STOCK_MANAGE_FLG, 0) = 1";

            // A null, 0 or negative categoryId means all categories.
            if (categoryId.HasValue && categoryId.Value > 0)
            {
                sql += " AND I.CATEGORY_ID = @CAT_ID";
                ps.Add(DataAccess.CreateParameter("@CAT_ID", categoryId.Value));
            }

            // The trimmed keyword is wrapped in % on both sides and tested against name, JAN,
            // supplier and category name. SQLite's LIKE ignores case only for ASCII letters, and a
            // % or _ typed by the user acts as a wildcard. Example: "cola" matches an item named
            // "Diet Cola".
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                sql += " AND (I.ITEM_NAME LIKE @KW OR IFNULL(I.JAN_CODE, '') LIKE @KW OR IFNULL(I.SUPPLIER_NAME, '') LIKE @KW OR IFNULL(C.NAME, '') LIKE @KW)";
                ps.Add(DataAccess.CreateParameter("@KW", "%" + keyword.Trim() + "%"));
            }

            // Rows come back by category id, then item id; GetLowStockAlertSummary re-sorts them
            // for alerts.
            sql += " ORDER BY I.CATEGORY_ID ASC, I.ITEM_ID ASC";

            DataTable dt = DataAccess.Select(sql, ps, db);
            foreach (DataRow r in dt.Rows)
            {
                // Each row is mapped by MapItemRow, the same mapper the barcode lookups use.
                list.Add(MapItemRow(r));
            }
            return list;
        }

        /// <summary>
        /// Shared by GetAllItems and both barcode queries, so all three SELECTs must return the
        /// same aliased column names. StockManageFlg is true only for a stored value of exactly 1.
        /// </summary>
        private static InventoryItemRow MapItemRow(DataRow r)
        {
            return new InventoryItemRow
            {
                ItemId = r["ITEM_ID"].ToString().ToInt32(),
                CategoryId = r["CATEGORY_ID"].ToString().ToInt32(),
                CategoryName = r["CATEGORY_NAME"]?.ToString() ?? string.Empty,
                ItemName = r["ITEM_NAME"]?.ToString() ?? string.Empty,
                Price = r["PRICE"].ToString().ToInt32(),
                JanCode = r["JAN_CODE"]?.ToString() ?? string.Empty,
                CostPrice = r["COST_PRICE"].ToString().ToInt32(),
                StockManageFlg = r["STOCK_MANAGE_FLG"].ToString().ToInt32() == 1,
                StockQty = r["STOCK_QTY"].ToString().ToInt32(),
                MinStockQty = r["MIN_STOCK_QTY"].ToString().ToInt32(),
                TargetStockQty = r["TARGET_STOCK_QTY"].ToString().ToInt32(),
                SupplierName = r["SUPPLIER_NAME"]?.ToString() ?? string.Empty
            };
        }

        /// <summary>
        /// スキャンされたバーコードを解析して該当する商品を特定します。
        /// 標準 JAN コード または ショートコード (12桁: CATEGORY_ID(3桁) + "001" + ITEM_ID(6桁)) に対応。
        /// 全角などのスキャナ入力も正規化して処理します。
        /// </summary>
        public static InventoryItemRow FindItemByBarcode(string rawCode, string masterDb = "")
        {
            // Blank input returns null before the schema check runs.
            if (string.IsNullOrWhiteSpace(rawCode)) return null;
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);

            // Normalising first makes full-width scanner output and *-wrapped codes compare equal
            // to stored JAN_CODE values. BindJanCodeToItem, CreateItemFromCatalog and
            // UpdateItemInventorySettings store those values in the same normalised form.
            string code = NormalizeBarcode(rawCode);
            // Input made only of asterisks ends here, because normalising empties it.
            if (string.IsNullOrEmpty(code)) return null;

            string sql = @"
SELECT
	I.ITEM_ID, I.CATEGORY_ID, IFNULL(C.NAME, '') AS CATEGORY_NAME,
	IFNULL(I.ITEM_NAME, '') AS ITEM_NAME, IFNULL(I.PRICE, 0) AS PRICE,
	IFNULL(I.JAN_CODE, '') AS JAN_CODE, IFNULL(I.COST_PRICE, 0) AS COST_PRICE,
	IFNULL(I.STOCK_MANAGE_FLG, 0) AS STOCK_MANAGE_FLG, IFNULL(I.STOCK_QTY, 0) AS STOCK_QTY,
	IFNULL(I.MIN_STOCK_QTY, 0) AS MIN_STOCK_QTY, IFNULL(I.TARGET_STOCK_QTY, 0) AS TARGET_STOCK_QTY,
	IFNULL(I.SUPPLIER_NAME, '') AS SUPPLIER_NAME
FROM M_ITEM AS I
LEFT JOIN M_ITEM_CATEGORY AS C ON C.CATEGORY_ID = I.CATEGORY_ID
WHERE I.DELETE_FLG = 0 AND I.JAN_CODE = @CODE
LIMIT 1";

            // An exact JAN match wins over the short-code path, so a stored JAN that fits the
            // 12-digit pattern always resolves as a JAN. LIMIT 1 picks a single row if two active
            // items share a code.
            DataTable dtJan = DataAccess.Select(sql, new List<SQLiteParameter> { DataAccess.CreateParameter("@CODE", code) }, db);
            if (dtJan.Rows.Count > 0)
                return MapItemRow(dtJan.Rows[0]);

            // 12桁ショートコード逆算
            if (code.Length == 12 && code.Substring(3, 3) == "001")
            {
                // Digits 1–3 give CATEGORY_ID, digits 4–6 must be "001", and digits 7–12 give
                // ITEM_ID. Example: "005001000123" → category 5, item 123. An item id of 0 is
                // rejected, and parts that fail TryParse fall through to null.
                if (int.TryParse(code.Substring(0, 3), out int catId) && int.TryParse(code.Substring(6, 6), out int itemId) && itemId > 0)
                {
                    string sqlInter = @"
SELECT
	I.ITEM_ID, I.CATEGORY_ID, IFNULL(C.NAME, '') AS CATEGORY_NAME,
	IFNULL(I.ITEM_NAME, '') AS ITEM_NAME, IFNULL(I.PRICE, 0) AS PRICE,
	IFNULL(I.JAN_CODE, '') AS JAN_CODE, IFNULL(I.COST_PRICE, 0) AS COST_PRICE,
	IFNULL(I.STOCK_MANAGE_FLG, 0) AS STOCK_MANAGE_FLG, IFNULL(I.STOCK_QTY, 0) AS STOCK_QTY,
	IFNULL(I.MIN_STOCK_QTY, 0) AS MIN_STOCK_QTY, IFNULL(I.TARGET_STOCK_QTY, 0) AS TARGET_STOCK_QTY,
	IFNULL(I.SUPPLIER_NAME, '') AS SUPPLIER_NAME
FROM M_ITEM AS I
LEFT JOIN M_ITEM_CATEGORY AS C ON C.CATEGORY_ID = I.CATEGORY_ID
WHERE I.DELETE_FLG = 0 AND I.ITEM_ID = @ITEM_ID AND I.CATEGORY_ID = @CAT_ID
LIMIT 1";
                    // Both ids must match one active row, so a short code carrying the wrong
                    // category finds nothing.
                    DataTable dtInter = DataAccess.Select(sqlInter, new List<SQLiteParameter> {
                        DataAccess.CreateParameter("@ITEM_ID", itemId),
                        DataAccess.CreateParameter("@CAT_ID", catId)
                    }, db);
                    if (dtInter.Rows.Count > 0)
                        return MapItemRow(dtInter.Rows[0]);
                }
            }
            // Null means neither a JAN nor a valid short code matched an active item.
            return null;
        }

        /// <summary>
        /// 全角数字などを半角に、*付きコードを正規化するヘルパー
        /// </summary>
        public static string NormalizeBarcode(string rawCode)
        {
            // Blank input gives an empty string, which every caller treats as no code.
            if (string.IsNullOrWhiteSpace(rawCode)) return string.Empty;
            char[] chars = rawCode.Trim().ToCharArray();
            // Full-width digits and Latin letters map to ASCII by taking their offset from the
            // block start. Example: "１２Ａ" → "12A". Other characters, such as a full-width
            // asterisk, pass through unchanged.
            for (int i = 0; i < chars.Length; i++)
            {
                // 全角数字 (０-９) -> 半角 (0-9)
                if (chars[i] >= '\uFF10' && chars[i] <= '\uFF19')
                    chars[i] = (char)(chars[i] - '\uFF10' + '0');
                // 全角大文字 (Ａ-Ｚ) -> 半角 (A-Z)
                else if (chars[i] >= '\uFF21' && chars[i] <= '\uFF3A')
                    chars[i] = (char)(chars[i] - '\uFF21' + 'A');
                // 全角小文字 (ａ-ｚ) -> 半角 (a-z)
                else if (chars[i] >= '\uFF41' && chars[i] <= '\uFF5A')
                    chars[i] = (char)(chars[i] - '\uFF41' + 'a');
            }
            // Whitespace is trimmed before the asterisks, so " *123* " → "123". "* 123 *" keeps
            // its inner spaces as " 123 ", because inner characters are never removed.
            string normalized = new string(chars).Trim().Trim('*');
            return normalized;
        }

        /// <summary>
        /// Normalises the scanned code exactly as FindItemByBarcode does, so the stored value is
        /// found on the next scan. By default it also switches stock management on.
        /// </summary>
        public static bool BindJanCodeToItem(int itemId, string rawJanCode, bool enableStockManage = true, string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);
            string jan = NormalizeBarcode(rawJanCode);
            // An id of 0 or less, or a code that normalises to empty, returns false without
            // writing. The schema check above has already run by then.
            if (itemId <= 0 || string.IsNullOrEmpty(jan)) return false;

            // With enableStockManage false, only the JAN changes and the item's management flag
            // stays as it was.
            bool ok = DataAccess.Execute(
                enableStockManage
                    ? "UPDATE M_ITEM SET JAN_CODE = @JAN, STOCK_MANAGE_FLG = 1 WHERE ITEM_ID = @ID"
                    : "UPDATE M_ITEM SET JAN_CODE = @JAN WHERE ITEM_ID = @ID",
                new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@JAN", jan),
                    DataAccess.CreateParameter("@ID", itemId)
                }, db);
            // The event is raised only when the update reports success.
            if (ok) NotifyStockChanged();
            return ok;
        }

        /// <summary>
        /// Reads categories without the schema check and returns them in id order. Ids of 0 or less
        /// are dropped, and a null name becomes empty.
        /// </summary>
        public static List<KeyValuePair<int, string>> GetActiveCategories(string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            DataTable dt = DataAccess.Select("SELECT CATEGORY_ID, IFNULL(NAME, '') AS NAME FROM M_ITEM_CATEGORY WHERE DELETE_FLG = 0 ORDER BY CATEGORY_ID ASC", null, db);
            foreach (DataRow r in dt.Rows)
            {
                int cid = r["CATEGORY_ID"].ToString().ToInt32();
                string name = r["NAME"]?.ToString() ?? string.Empty;
                if (cid > 0) list.Add(new KeyValuePair<int, string>(cid, name));
            }
            return list;
        }

        /// <summary>
        /// Returns null without writing when categoryId is 0 or less or the trimmed name is empty.
        /// A blank JAN is allowed and stored as an empty string.
        /// </summary>
        public static InventoryItemRow CreateItemFromCatalog(int categoryId, string itemName, int price, string rawJanCode, int costPrice, int minStockQty, string supplierName = "", bool enableStockManage = true, string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);
            string name = (itemName ?? string.Empty).Trim();
            string jan = NormalizeBarcode(rawJanCode);
            if (categoryId <= 0 || string.IsNullOrEmpty(name)) return null;

            // Negative price, cost and threshold inputs clamp to 0. The target is twice the
            // minimum: min 5 gives target 10, and min 0 gives target 0.
            int safePrice = Math.Max(0, price);
            int safeCost = Math.Max(0, costPrice);
            int safeMin = Math.Max(0, minStockQty);
            int safeTarget = safeMin > 0 ? safeMin * 2 : 0;
            string sup = (supplierName ?? string.Empty).Trim();

            // New items always start with STOCK_QTY 0 and DELETE_FLG 0. NORMAL, DELIVERY and
            // FAVORITE get the fixed values 1, 0 and 0.
            string sql = @"
INSERT INTO M_ITEM
	(CATEGORY_ID, ITEM_NAME, PRICE, NORMAL, DELIVERY, FAVORITE, DELETE_FLG,
	 JAN_CODE, COST_PRICE, STOCK_MANAGE_FLG, STOCK_QTY, MIN_STOCK_QTY, TARGET_STOCK_QTY, SUPPLIER_NAME)
VALUES
	(@CAT_ID, @NAME, @PRICE, 1, 0, 0, 0,
	 @JAN, @COST, @MANAGE, 0, @MIN, @TARGET, @SUP)";

            bool ok = DataAccess.Execute(sql, new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@CAT_ID", categoryId),
                DataAccess.CreateParameter("@NAME", name),
                DataAccess.CreateParameter("@PRICE", safePrice),
                DataAccess.CreateParameter("@JAN", jan),
                DataAccess.CreateParameter("@COST", safeCost),
                DataAccess.CreateParameter("@MANAGE", enableStockManage ? 1 : 0),
                DataAccess.CreateParameter("@MIN", safeMin),
                DataAccess.CreateParameter("@TARGET", safeTarget),
                DataAccess.CreateParameter("@SUP", sup)
            }, db);

            // An insert failure returns null and raises no event.
            if (!ok) return null;
            // Raised right after the insert, before the new row is read back.
            NotifyStockChanged();

            // With a JAN, the row is re-read through FindItemByBarcode so the caller gets the
            // joined category name. Otherwise the highest ITEM_ID is taken as the new row.
            if (!string.IsNullOrEmpty(jan))
            {
                var found = FindItemByBarcode(jan, db);
                if (found != null) return found;
            }
            // MAX over all rows, deleted ones included, with 0 when the table is empty.
            int newId = DataAccess.SelectOne("SELECT IFNULL(MAX(ITEM_ID), 0) FROM M_ITEM", null, db).ToInt32();
            // db is passed as masterDb. FirstOrDefault returns null when the highest id belongs to
            // a deleted row.
            return GetAllItems(db).FirstOrDefault(x => x.ItemId == newId);
        }

        public static bool UpdateItemInventorySettings(int itemId, string janCode, int costPrice, bool stockManage, int minStockQty, int targetStockQty, string supplierName, int? overrideStockQty = null, string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);
            // A blank janCode normalises to empty and clears the stored JAN. That row then never
            // matches a scan, because FindItemByBarcode rejects blank input.
            string jan = NormalizeBarcode(janCode);
            int safeCost = Math.Max(0, costPrice);
            int safeMin = Math.Max(0, minStockQty);
            int safeTarget = Math.Max(0, targetStockQty);
            string sup = (supplierName ?? string.Empty).Trim();

            // With an override, the old quantity and name are read before the update, so the
            // adjustment row can record before, after and delta. Example: stored 8, override 5 →
            // STOCK_QTY 5 and a 調整 row with delta -3. The override is not clamped, so negative
            // counts are stored as given.
            if (overrideStockQty.HasValue)
            {
                int oldQty = DataAccess.SelectOne("SELECT IFNULL(STOCK_QTY, 0) FROM M_ITEM WHERE ITEM_ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", itemId) }, db).ToInt32();
                string itemName = DataAccess.SelectOne("SELECT IFNULL(ITEM_NAME, '') FROM M_ITEM WHERE ITEM_ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", itemId) }, db) ?? string.Empty;
                int safeQty = overrideStockQty.Value;

                bool updated = DataAccess.Execute(@"
UPDATE M_ITEM SET
	JAN_CODE = @JAN,
	COST_PRICE = @COST,
	STOCK_MANAGE_FLG = @MANAGE,
	STOCK_QTY = @QTY,
	MIN_STOCK_QTY = @MIN_QTY,
	TARGET_STOCK_QTY = @TARGET_QTY,
	SUPPLIER_NAME = @SUPPLIER
WHERE ITEM_ID = @ID", new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@JAN", jan),
                    DataAccess.CreateParameter("@COST", safeCost),
                    DataAccess.CreateParameter("@MANAGE", stockManage ? 1 : 0),
                    DataAccess.CreateParameter("@QTY", safeQty),
                    DataAccess.CreateParameter("@MIN_QTY", safeMin),
                    DataAccess.CreateParameter("@TARGET_QTY", safeTarget),
                    DataAccess.CreateParameter("@SUPPLIER", sup),
                    DataAccess.CreateParameter("@ID", itemId)
                }, db);
                // History is written only when the update succeeded and the number actually
                // changed. It goes in as a separate statement through InsertStockHistory, outside
                // any transaction with the update.
                if (updated && safeQty != oldQty)
                {
                    InsertStockHistory(db, "調整", itemId, itemName, safeQty - oldQty, oldQty, safeQty, "", "マスタ直接変更");
                }
                if (updated) NotifyStockChanged();
                return updated;
            }

            // Without an override, STOCK_QTY is left alone and no history row is written; only the
            // settings change.
            bool ok = DataAccess.Execute(@"
UPDATE M_ITEM SET
	JAN_CODE = @JAN,
	COST_PRICE = @COST,
	STOCK_MANAGE_FLG = @MANAGE,
	MIN_STOCK_QTY = @MIN_QTY,
	TARGET_STOCK_QTY = @TARGET_QTY,
	SUPPLIER_NAME = @SUPPLIER
WHERE ITEM_ID = @ID", new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@JAN", jan),
                DataAccess.CreateParameter("@COST", safeCost),
                DataAccess.CreateParameter("@MANAGE", stockManage ? 1 : 0),
                DataAccess.CreateParameter("@MIN_QTY", safeMin),
                DataAccess.CreateParameter("@TARGET_QTY", safeTarget),
                DataAccess.CreateParameter("@SUPPLIER", sup),
                DataAccess.CreateParameter("@ID", itemId)
            }, db);
            if (ok) NotifyStockChanged();
            return ok;
        }

        // ============================================================
        // アラート ＆ 発注
        // ============================================================

        public static LowStockAlertSummary GetLowStockAlertSummary(string masterDb = "")
        {
            // The summary is created first, so a failure below still returns an object. Its Items
            // and counts are then left at whatever the constructor sets.
            LowStockAlertSummary summary = new LowStockAlertSummary();
            try
            {
                // Keeps only managed items that InventoryItemRow reports as low stock.
                // Out-of-stock rows come first, because true sorts after false and the order is
                // descending. Then rows sort by supplier, category id and item id. A blank
                // supplier sorts under a fixed placeholder key rather than an empty one, which
                // would put it ahead of every named supplier.
                List<InventoryItemRow> items = GetAllItems(masterDb, true)
                    .Where(x => x.IsLowStock)
                    .OrderByDescending(x => x.IsOutOfStock)
                    .ThenBy(x => string.IsNullOrWhiteSpace(x.SupplierName) ? "んんん" : x.SupplierName)
                    .ThenBy(x => x.CategoryId)
                    .ThenBy(x => x.ItemId)
                    .ToList();

                summary.Items = items;
                summary.LowStockCount = items.Count;
                // LowStockCount includes the out-of-stock items, and OutOfStockCount is that
                // subset.
                summary.OutOfStockCount = items.Count(x => x.IsOutOfStock);
            }
            catch { }
            return summary;
        }

        public static bool RecordPurchase(int itemId, int qty, int unitCost, string supplierName, string purchaseDate = "", string memo = "", string masterDb = "")
        {
            // A zero or negative quantity or id returns false before any database work, so
            // receipts only ever add stock.
            if (itemId <= 0 || qty <= 0) return false;
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);

            // A blank date defaults to today as yyyy/MM/dd, the form GetPurchaseLogs matches by
            // month. A supplied date is trimmed but not reformatted.
            string pDate = string.IsNullOrWhiteSpace(purchaseDate) ? DateTime.Today.ToString("yyyy/MM/dd") : purchaseDate.Trim();
            int safeCost = Math.Max(0, unitCost);
            // Widened to long before multiplying: qty 100000 at cost 50000 is 5,000,000,000, past
            // int's range.
            long totalCost = (long)qty * safeCost;
            string sup = (supplierName ?? string.Empty).Trim();
            string safeMemo = (memo ?? string.Empty).Trim();
            string nowStr = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            // The item is read before the transaction opens, with no DELETE_FLG filter. The before
            // quantity used for history comes from this read.
            DataTable dtItem = DataAccess.Select("SELECT ITEM_NAME, IFNULL(JAN_CODE, '') AS JAN_CODE, IFNULL(STOCK_QTY, 0) AS STOCK_QTY, IFNULL(COST_PRICE, 0) AS COST_PRICE, IFNULL(SUPPLIER_NAME, '') AS SUPPLIER_NAME FROM M_ITEM WHERE ITEM_ID = @ID", new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", itemId) }, db);
            // An unknown id returns false and writes nothing.
            if (dtItem.Rows.Count == 0) return false;

            string itemName = dtItem.Rows[0]["ITEM_NAME"].ToString();
            string janCode = dtItem.Rows[0]["JAN_CODE"].ToString();
            int beforeQty = dtItem.Rows[0]["STOCK_QTY"].ToString().ToInt32();
            // Example: 4 on hand plus 12 received gives afterQty 16.
            int afterQty = beforeQty + qty;
            // A unit cost of 0 keeps the item's existing cost price, and a blank supplier keeps
            // the stored supplier. The log row itself still records the passed cost, even when it
            // is 0.
            int updatedCost = safeCost > 0 ? safeCost : dtItem.Rows[0]["COST_PRICE"].ToString().ToInt32();
            string updatedSupplier = !string.IsNullOrEmpty(sup) ? sup : dtItem.Rows[0]["SUPPLIER_NAME"].ToString();

            // The purchase log row, the M_ITEM update and the 仕入 history row share one connection
            // and transaction from ExecuteTransaction. Its result is what this method returns.
            bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
            {
                DataAccess.ExecuteInTransaction(conn, tx, @"
INSERT INTO T_PURCHASE_LOG
	(PURCHASE_DATE, ITEM_ID, ITEM_NAME, JAN_CODE, QTY, UNIT_COST, TOTAL_COST, SUPPLIER_NAME, MEMO, CREATED_AT)
VALUES
	(@PDATE, @ITEM_ID, @ITEM_NAME, @JAN, @QTY, @UCOST, @TCOST, @SUPPLIER, @MEMO, @CREATED)", new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@PDATE", pDate),
                    DataAccess.CreateParameter("@ITEM_ID", itemId),
                    DataAccess.CreateParameter("@ITEM_NAME", itemName),
                    DataAccess.CreateParameter("@JAN", janCode),
                    DataAccess.CreateParameter("@QTY", qty),
                    DataAccess.CreateParameter("@UCOST", safeCost),
                    DataAccess.CreateParameter("@TCOST", totalCost),
                    DataAccess.CreateParameter("@SUPPLIER", updatedSupplier),
                    DataAccess.CreateParameter("@MEMO", safeMemo),
                    DataAccess.CreateParameter("@CREATED", nowStr)
                });

                // Receiving stock turns stock management on for the item, even if it was off.
                DataAccess.ExecuteInTransaction(conn, tx, @"
UPDATE M_ITEM SET
	STOCK_MANAGE_FLG = 1,
	STOCK_QTY = @AFTER_QTY,
	COST_PRICE = @COST,
	SUPPLIER_NAME = @SUPPLIER
WHERE ITEM_ID = @ITEM_ID", new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@AFTER_QTY", afterQty),
                    DataAccess.CreateParameter("@COST", updatedCost),
                    DataAccess.CreateParameter("@SUPPLIER", updatedSupplier),
                    DataAccess.CreateParameter("@ITEM_ID", itemId)
                });

                // REF_ID holds the purchase date. The memo is prefixed with 仕入先: and the supplier
                // when one is known. Example: supplier "A", memo "" → "仕入先:A". With no supplier,
                // the memo is stored as given.
                DataAccess.ExecuteInTransaction(conn, tx, @"
INSERT INTO T_STOCK_HISTORY
	(EVENT_TIME, EVENT_TYPE, ITEM_ID, ITEM_NAME, DELTA_QTY, BEFORE_QTY, AFTER_QTY, REF_ID, MEMO)
VALUES
	(@ETIME, '仕入', @ITEM_ID, @ITEM_NAME, @DELTA, @BEFORE, @AFTER, @REF, @MEMO)", new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@ETIME", nowStr),
                    DataAccess.CreateParameter("@ITEM_ID", itemId),
                    DataAccess.CreateParameter("@ITEM_NAME", itemName),
                    DataAccess.CreateParameter("@DELTA", qty),
                    DataAccess.CreateParameter("@BEFORE", beforeQty),
                    DataAccess.CreateParameter("@AFTER", afterQty),
                    DataAccess.CreateParameter("@REF", pDate),
                    DataAccess.CreateParameter("@MEMO", string.IsNullOrEmpty(updatedSupplier) ? safeMemo : ("仕入先:" + updatedSupplier + " " + safeMemo).Trim())
                });
            }, db, true);

            // Subscribers are notified only when the transaction reports success.
            if (ok) NotifyStockChanged();
            return ok;
        }

        public static int ApplyStocktake(List<StocktakeEntry> entries, string memo = "", string masterDb = "")
        {
            // A null or empty list returns 0 without touching the database.
            if (entries == null || entries.Count == 0) return 0;
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);

            string nowStr = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            // A blank memo defaults to a fixed confirmation text. The memo and nowStr are shared
            // by every history row in this batch.
            string safeMemo = string.IsNullOrWhiteSpace(memo) ? "実地棚卸確定" : memo.Trim();
            int updatedCount = 0;

            bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
            {
                foreach (var e in entries)
                {
                    // Ids of 0 or less are skipped and not counted.
                    if (e.ItemId <= 0) continue;

                    int currentQty = 0;
                    // The read uses the transaction's own connection. A second entry for the same
                    // item in one batch therefore sees the quantity the first entry just set.
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT IFNULL(STOCK_QTY, 0) FROM M_ITEM WHERE ITEM_ID = @ID", conn, tx))
                    {
                        cmd.Parameters.AddWithValue("@ID", e.ItemId);
                        object scalar = cmd.ExecuteScalar();
                        // A missing row or null value leaves currentQty at 0.
                        if (scalar != null && scalar != DBNull.Value)
                            int.TryParse(scalar.ToString(), out currentQty);
                    }

                    // Example: stored 10, counted 7 → delta -3, STOCK_QTY becomes 7, and the
                    // history row shows before 10 and after 7. Counted values are not clamped.
                    int deltaQty = e.ActualQty - currentQty;

                    // 差異が 0 の場合は、監査ログを増やさないように更新・履歴挿入をスキップする。
                    if (deltaQty == 0) continue;

                    // Confirming a count also turns stock management on.
                    DataAccess.ExecuteInTransaction(conn, tx, "UPDATE M_ITEM SET STOCK_QTY = @QTY, STOCK_MANAGE_FLG = 1 WHERE ITEM_ID = @ID", new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@QTY", e.ActualQty),
                        DataAccess.CreateParameter("@ID", e.ItemId)
                    });

                    // REF_ID is today's date as yyyyMMdd, so all rows of one stocktake share it.
                    // ITEM_NAME comes from the entry, not the database.
                    DataAccess.ExecuteInTransaction(conn, tx, @"
INSERT INTO T_STOCK_HISTORY
	(EVENT_TIME, EVENT_TYPE, ITEM_ID, ITEM_NAME, DELTA_QTY, BEFORE_QTY, AFTER_QTY, REF_ID, MEMO)
VALUES
	(@ETIME, '棚卸', @ITEM_ID, @ITEM_NAME, @DELTA, @BEFORE, @AFTER, @REF, @MEMO)", new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@ETIME", nowStr),
                        DataAccess.CreateParameter("@ITEM_ID", e.ItemId),
                        DataAccess.CreateParameter("@ITEM_NAME", e.ItemName ?? string.Empty),
                        DataAccess.CreateParameter("@DELTA", deltaQty),
                        DataAccess.CreateParameter("@BEFORE", currentQty),
                        DataAccess.CreateParameter("@AFTER", e.ActualQty),
                        DataAccess.CreateParameter("@REF", DateTime.Today.ToString("yyyyMMdd")),
                        DataAccess.CreateParameter("@MEMO", safeMemo)
                    });
                    // Counts only entries with a non-zero delta.
                    updatedCount++;
                }
            }, db, true);

            if (ok && updatedCount > 0) NotifyStockChanged();
            // If the transaction reports failure, 0 is returned even though updatedCount was
            // incremented inside it.
            return ok ? updatedCount : 0;
        }

        /// <summary>
        /// 伝票の明細から、在庫管理フラグ（STOCK_MANAGE_FLG = 1）が有効な商品のみ、在庫数を減算します。
        /// txDb は取引DB、masterDb は商品マスタDB。
        /// </summary>
        public static int DeductStockForInvoice(string invoiceId, string txDb = "", string masterDb = "")
        {
            // Returns the number of items whose stock was lowered. It returns 0 for a blank id,
            // missing databases, an invoice already processed, no qualifying lines, or any
            // exception.
            if (string.IsNullOrWhiteSpace(invoiceId)) return 0;

            string db = ResolveMasterDb(masterDb);
            // Invoice lines are read from the transaction database, which defaults to
            // CommonProperties.CurrentDatabase. Stock is read and written in the master database.
            string tDb = string.IsNullOrEmpty(txDb) ? CommonProperties.CurrentDatabase : txDb;
            if (string.IsNullOrEmpty(db) || string.IsNullOrEmpty(tDb)) return 0;

            try
            {
                ItemMasterMigration.EnsureInventorySchema(db);

                // Any existing 販売 history row with this invoice id as REF_ID means the invoice was
                // already deducted, so a second call lowers stock only once. That marker exists
                // only if at least one managed item was deducted.
                if (DataAccess.Exists("SELECT 1 FROM T_STOCK_HISTORY WHERE EVENT_TYPE = '販売' AND REF_ID = @REF",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@REF", invoiceId) }, db))
                {
                    return 0; // 既に減算済
                }

                // Quantities are summed per ITEM_ID over non-deleted lines with CATEGORY_ID from 1
                // to 89, SUB_ID 1 and ITEM_ID above 0. Other lines never affect stock. Example:
                // two lines of item 42 with 2 and 3 give one row with TOTAL_QTY 5.
                DataTable dtDetail = DataAccess.Select(@"
SELECT ITEM_ID, SUM(IFNULL(NOW_AMOUNT, 0)) AS TOTAL_QTY
FROM T_DETAIL
WHERE INVOICE_ID = @INV
  AND IFNULL(DELETE_FLG, 0) = 0
  AND CATEGORY_ID > 0 AND CATEGORY_ID < 90
  AND SUB_ID = 1 AND ITEM_ID > 0
GROUP BY ITEM_ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", invoiceId) }, tDb);

                if (dtDetail.Rows.Count == 0) return 0;

                string nowStr = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                int deductedItems = 0;

                // Detail rows were read outside this transaction; only master reads and writes
                // happen inside it.
                bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
                {
                    foreach (DataRow row in dtDetail.Rows)
                    {
                        int itemId = row["ITEM_ID"].ToString().ToInt32();
                        int soldQty = row["TOTAL_QTY"].ToString().ToInt32();
                        // Items whose summed quantity is 0 or less are skipped, so lines that net
                        // to nothing leave stock alone.
                        if (itemId <= 0 || soldQty <= 0) continue;

                        int isManaged = 0;
                        int currentQty = 0;
                        string itemName = string.Empty;

                        // A deleted or missing item yields no row, which leaves isManaged at 0 and
                        // skips the item.
                        using (SQLiteCommand cmdM = new SQLiteCommand("SELECT IFNULL(STOCK_MANAGE_FLG, 0), IFNULL(STOCK_QTY, 0), IFNULL(ITEM_NAME, '') FROM M_ITEM WHERE ITEM_ID = @ID AND DELETE_FLG = 0", conn, tx))
                        {
                            cmdM.Parameters.AddWithValue("@ID", itemId);
                            using (SQLiteDataReader rdr = cmdM.ExecuteReader())
                            {
                                if (rdr.Read())
                                {
                                    isManaged = rdr.GetInt32(0);
                                    currentQty = rdr.GetInt32(1);
                                    itemName = rdr.GetString(2);
                                }
                            }
                        }

                        if (isManaged == 1)
                        {
                            // Stock has no floor at 0: 2 on hand with 5 sold becomes -3.
                            // GetAllItems then reports that value as it is.
                            int afterQty = currentQty - soldQty;
                            DataAccess.ExecuteInTransaction(conn, tx, "UPDATE M_ITEM SET STOCK_QTY = @QTY WHERE ITEM_ID = @ID", new List<SQLiteParameter>
                            {
                                DataAccess.CreateParameter("@QTY", afterQty),
                                DataAccess.CreateParameter("@ID", itemId)
                            });

                            // REF_ID is the invoice id, which is what the guard above looks for on
                            // later calls. The item-42 example writes a single row with delta -5.
                            DataAccess.ExecuteInTransaction(conn, tx, @"
INSERT INTO T_STOCK_HISTORY
	(EVENT_TIME, EVENT_TYPE, ITEM_ID, ITEM_NAME, DELTA_QTY, BEFORE_QTY, AFTER_QTY, REF_ID, MEMO)
VALUES
	(@ETIME, '販売', @ITEM_ID, @ITEM_NAME, @DELTA, @BEFORE, @AFTER, @REF, 'POS会計自動減算')", new List<SQLiteParameter>
                            {
                                DataAccess.CreateParameter("@ETIME", nowStr),
                                DataAccess.CreateParameter("@ITEM_ID", itemId),
                                DataAccess.CreateParameter("@ITEM_NAME", itemName),
                                DataAccess.CreateParameter("@DELTA", -soldQty),
                                DataAccess.CreateParameter("@BEFORE", currentQty),
                                DataAccess.CreateParameter("@AFTER", afterQty),
                                DataAccess.CreateParameter("@REF", invoiceId)
                            });
                            deductedItems++;
                        }
                    }
                }, db, true);

                // The event fires only if something was actually lowered.
                if (ok && deductedItems > 0) NotifyStockChanged();
                return ok ? deductedItems : 0;
            }
            catch
            {
                // Any exception, including one from the schema check or the detail query, returns
                // 0 and raises no event.
                return 0;
            }
        }

        /// <summary>
        /// Returns the newest purchases first, by date then id, capped at limit rows.
        /// </summary>
        public static List<PurchaseLogRow> GetPurchaseLogs(string masterDb = "", string yearMonth = "", int limit = 500)
        {
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);
            List<PurchaseLogRow> list = new List<PurchaseLogRow>();
            List<SQLiteParameter> ps = new List<SQLiteParameter>();
            string sql = "SELECT ID, PURCHASE_DATE, ITEM_ID, ITEM_NAME, JAN_CODE, QTY, UNIT_COST, TOTAL_COST, SUPPLIER_NAME, MEMO, CREATED_AT FROM T_PURCHASE_LOG WHERE 1 = 1";

            // yearMonth is read as yyyyMM from its first six characters and turned into a yyyy/MM%
            // prefix. That prefix matches the dates RecordPurchase writes. Shorter or blank input
            // returns all months.
            if (!string.IsNullOrWhiteSpace(yearMonth) && yearMonth.Length >= 6)
            {
                string ymPattern = yearMonth.Substring(0, 4) + "/" + yearMonth.Substring(4, 2) + "%";
                sql += " AND PURCHASE_DATE LIKE @YM";
                ps.Add(DataAccess.CreateParameter("@YM", ymPattern));
            }
            // limit is clamped to at least 1 and formatted in as an int.
            sql += string.Format(" ORDER BY PURCHASE_DATE DESC, ID DESC LIMIT {0}", Math.Max(1, limit));

            DataTable dt = DataAccess.Select(sql, ps, db);
            foreach (DataRow r in dt.Rows)
            {
                list.Add(new PurchaseLogRow
                {
                    Id = r["ID"].ToString().ToInt32(),
                    PurchaseDate = r["PURCHASE_DATE"]?.ToString() ?? string.Empty,
                    ItemId = r["ITEM_ID"].ToString().ToInt32(),
                    ItemName = r["ITEM_NAME"]?.ToString() ?? string.Empty,
                    JanCode = r["JAN_CODE"]?.ToString() ?? string.Empty,
                    Qty = r["QTY"].ToString().ToInt32(),
                    UnitCost = r["UNIT_COST"].ToString().ToInt32(),
                    TotalCost = long.TryParse(r["TOTAL_COST"]?.ToString(), out long tc) ? tc : 0,
                    SupplierName = r["SUPPLIER_NAME"]?.ToString() ?? string.Empty,
                    Memo = r["MEMO"]?.ToString() ?? string.Empty,
                    CreatedAt = r["CREATED_AT"]?.ToString() ?? string.Empty
                });
            }
            return list;
        }

        /// <summary>
        /// Returns the newest events first by ID, at most limit rows; 0 or negative becomes 1.
        /// </summary>
        public static List<StockHistoryRow> GetStockHistory(string masterDb = "", int limit = 300)
        {
            string db = ResolveMasterDb(masterDb);
            ItemMasterMigration.EnsureInventorySchema(db);
            List<StockHistoryRow> list = new List<StockHistoryRow>();
            DataTable dt = DataAccess.Select($"SELECT ID, EVENT_TIME, EVENT_TYPE, ITEM_ID, ITEM_NAME, DELTA_QTY, BEFORE_QTY, AFTER_QTY, REF_ID, MEMO FROM T_STOCK_HISTORY ORDER BY ID DESC LIMIT {Math.Max(1, limit)}", db);
            foreach (DataRow r in dt.Rows)
            {
                list.Add(new StockHistoryRow
                {
                    Id = r["ID"].ToString().ToInt32(),
                    EventTime = r["EVENT_TIME"]?.ToString() ?? string.Empty,
                    EventType = r["EVENT_TYPE"]?.ToString() ?? string.Empty,
                    ItemId = r["ITEM_ID"].ToString().ToInt32(),
                    ItemName = r["ITEM_NAME"]?.ToString() ?? string.Empty,
                    DeltaQty = r["DELTA_QTY"].ToString().ToInt32(),
                    BeforeQty = r["BEFORE_QTY"].ToString().ToInt32(),
                    AfterQty = r["AFTER_QTY"].ToString().ToInt32(),
                    RefId = r["REF_ID"]?.ToString() ?? string.Empty,
                    Memo = r["MEMO"]?.ToString() ?? string.Empty
                });
            }
            return list;
        }

        /// <summary>
        /// Writes one history row as its own statement, stamped with the current time. Its only
        /// caller here is the quantity override in UpdateItemInventorySettings. Purchases,
        /// stocktakes and sales insert their rows inside their own transactions instead.
        /// </summary>
        private static void InsertStockHistory(string db, string eventType, int itemId, string itemName, int delta, int beforeQty, int afterQty, string refId, string memo)
        {
            DataAccess.Execute(@"
INSERT INTO T_STOCK_HISTORY
	(EVENT_TIME, EVENT_TYPE, ITEM_ID, ITEM_NAME, DELTA_QTY, BEFORE_QTY, AFTER_QTY, REF_ID, MEMO)
VALUES
	(@ETIME, @ETYPE, @ITEM_ID, @ITEM_NAME, @DELTA, @BEFORE, @AFTER, @REF, @MEMO)", new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@ETIME", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                DataAccess.CreateParameter("@ETYPE", eventType),
                DataAccess.CreateParameter("@ITEM_ID", itemId),
                DataAccess.CreateParameter("@ITEM_NAME", itemName),
                DataAccess.CreateParameter("@DELTA", delta),
                DataAccess.CreateParameter("@BEFORE", beforeQty),
                DataAccess.CreateParameter("@AFTER", afterQty),
                DataAccess.CreateParameter("@REF", refId ?? string.Empty),
                DataAccess.CreateParameter("@MEMO", memo ?? string.Empty)
            }, db);
        }

        // ============================================================
        // 印刷・Excelエクスポート
        // ============================================================

        public static void PrintRestockOrderSlip(List<InventoryItemRow> items, string masterDb = "", string fallbackPreviewPath = null)
        {
            // The printer is disposed after printing or previewing, and fallbackPreviewPath is
            // passed straight through.
            using (var p = BuildRestockOrderPrinter(items, masterDb))
                p.PrintOrPreview("発注メモ", fallbackPreviewPath, true);
        }

        /// <summary>
        /// Returns an undisposed printer that the caller owns; PrintRestockOrderSlip wraps it in
        /// using. Items are printed as given, with no low-stock filter here.
        /// </summary>
        public static ReceiptDirectPrinter BuildRestockOrderPrinter(List<InventoryItemRow> items, string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            string shopName = DataAccess.SelectOne("SELECT IFNULL(NAME, '') FROM M_SHOP LIMIT 1", db) ?? string.Empty;
            var p = new ReceiptDirectPrinter();

            // ヘッダー
            p.AddText("【 要発注・入荷メモ 】", 11.5f, true, ReceiptDirectPrinter.TextAlign.Center, padBefore: 1f, padAfter: 1f);
            // The shop name line appears only when M_SHOP yields a non-empty name.
            if (!string.IsNullOrEmpty(shopName))
                p.AddText(shopName, 9f, false, ReceiptDirectPrinter.TextAlign.Center, padBefore: 0.2f, padAfter: 0.5f);
            p.AddKeyValue("出力日時", DateTime.Now.ToString("yyyy/MM/dd HH:mm"), 8f, 8f, false, false,
                labelRatio: 0.35f, padBefore: 0.4f, padAfter: 0.6f);
            p.AddRule(ReceiptDirectPrinter.RuleStyle.Double, padBefore: 0.4f, padAfter: 0.8f);

            // A null or empty list prints a single message in place of groups and totals.
            if (items == null || items.Count == 0)
            {
                p.AddText("閾値割れ商品はありません。", 9f, true, ReceiptDirectPrinter.TextAlign.Center, padBefore: 2f, padAfter: 2f);
            }
            else
            {
                // Items are grouped by trimmed supplier name, with blank suppliers under one
                // placeholder, and groups are ordered by key. Within a group, items keep their
                // input order.
                var groups = items
                    .GroupBy(x => string.IsNullOrWhiteSpace(x.SupplierName) ? "（仕入先未設定）" : x.SupplierName.Trim())
                    .OrderBy(g => g.Key);

                // Totals run across all groups, adding each row's RecommendedOrderQty and
                // EstimatedOrderCost.
                long totalOrderYen = 0;
                int totalOrderQty = 0;
                foreach (var grp in groups)
                {
                    p.AddText("■ " + grp.Key, 9f, true, ReceiptDirectPrinter.TextAlign.Left, 0.8f, 0.4f, true);
                    p.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, padBefore: 0.1f, padAfter: 0.4f);
                    foreach (var it in grp)
                    {
                        // Out-of-stock rows are tagged 欠品, and every other row is tagged 要発注.
                        string statusStr = it.IsOutOfStock ? "[欠品]" : "[要発注]";
                        p.AddText(statusStr + " " + it.ItemName, 8.5f, true, ReceiptDirectPrinter.TextAlign.Left, 0.5f, 0.2f, true);
                        string leftStr = string.Format("在庫:{0} / 閾値:{1}", it.StockQty, it.MinStockQty);
                        string rightStr = string.Format("発注:{0}本", it.RecommendedOrderQty);
                        p.AddKeyValue(leftStr, rightStr, 8f, 8.5f, leftBold: false, rightBold: true,
                            labelRatio: 0.58f, padBefore: 0.1f, padAfter: 0.4f);
                        if (!string.IsNullOrWhiteSpace(it.JanCode))
                            p.AddText("JAN: " + it.JanCode, 7f, false, ReceiptDirectPrinter.TextAlign.Left, padBefore: 0f, padAfter: 0.4f);
                        totalOrderYen += it.EstimatedOrderCost;
                        totalOrderQty += it.RecommendedOrderQty;
                    }
                    p.AddSpacer(1f);
                }

                p.AddRule(ReceiptDirectPrinter.RuleStyle.Double, padBefore: 0.4f, padAfter: 0.6f);
                // The item count is the whole input list, not a count per group.
                p.AddKeyValue("要発注品目数", string.Format("{0} 品目", items.Count), 8.5f, 8.5f, leftBold: false, rightBold: true, labelRatio: 0.55f, padBefore: 0.3f, padAfter: 0.3f);
                p.AddKeyValue("推奨発注合計", string.Format("{0} 本", totalOrderQty), 8.5f, 9.5f, leftBold: false, rightBold: true, labelRatio: 0.55f, padBefore: 0.3f, padAfter: 0.3f);
                // The estimated cost line is omitted when the total is 0.
                if (totalOrderYen > 0)
                {
                    p.AddKeyValue("概算仕入金額", string.Format("¥{0:N0}", totalOrderYen), 8.5f, 9.5f, leftBold: false, rightBold: true, labelRatio: 0.55f,
                        padBefore: 0.3f, padAfter: 0.5f);
                }
            }

            // Every slip ends with a cut feed, including the empty one.
            p.AddCutFeed();
            return p;
        }

        /// <summary>
        /// Writes one sheet: title on row 0 and timestamp on row 1, both merged across ten columns.
        /// Headers sit on row 3, one row per item follows from row 4, then a totals row. items must
        /// not be null, since its Count is read unconditionally.
        /// </summary>
        public static void ExportRestockOrderExcel(List<InventoryItemRow> items, string outputPath, string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            string shopName = DataAccess.SelectOne("SELECT IFNULL(NAME, '') FROM M_SHOP LIMIT 1", db) ?? string.Empty;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("発注リスト");

            // Fonts and styles are created once here and shared by every cell, instead of per
            // cell.
            IFont titleFont = workbook.CreateFont();
            titleFont.FontName = "メイリオ"; titleFont.FontHeightInPoints = 14; titleFont.IsBold = true;

            IFont colHeaderFont = workbook.CreateFont();
            colHeaderFont.FontName = "メイリオ"; colHeaderFont.FontHeightInPoints = 9.5; colHeaderFont.IsBold = true; colHeaderFont.Color = IndexedColors.White.Index;

            IFont normalFont = workbook.CreateFont();
            normalFont.FontName = "メイリオ"; normalFont.FontHeightInPoints = 9.5;

            IFont outFont = workbook.CreateFont();
            outFont.FontName = "メイリオ"; outFont.FontHeightInPoints = 9.5; outFont.IsBold = true;

            IDataFormat dataFormat = workbook.CreateDataFormat();
            // The #,##0 format shows thousands separators with no decimals, for quantities and
            // yen.
            short fmtNumComma = dataFormat.GetFormat("#,##0");

            ICellStyle titleStyle = workbook.CreateCellStyle();
            titleStyle.SetFont(titleFont);

            ICellStyle colHeaderStyle = MakeStyle(workbook, colHeaderFont, IndexedColors.Grey80Percent.Index, HorizontalAlignment.Center);
            ICellStyle bodyCenter = MakeStyle(workbook, normalFont, IndexedColors.White.Index, HorizontalAlignment.Center);
            ICellStyle bodyLeft = MakeStyle(workbook, normalFont, IndexedColors.White.Index, HorizontalAlignment.Left);
            ICellStyle bodyNumRight = MakeStyle(workbook, normalFont, IndexedColors.White.Index, HorizontalAlignment.Right, fmtNumComma);
            ICellStyle outStyle = MakeStyle(workbook, outFont, IndexedColors.Rose.Index, HorizontalAlignment.Center);
            ICellStyle lowStyle = MakeStyle(workbook, outFont, IndexedColors.LightYellow.Index, HorizontalAlignment.Center);
            ICellStyle totalNumStyle = MakeStyle(workbook, outFont, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Right, fmtNumComma);
            ICellStyle totalCellS = MakeStyle(workbook, outFont, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Center);

            IRow r0 = sheet.CreateRow(0);
            r0.HeightInPoints = 24;
            ICell cT = r0.CreateCell(0);
            cT.SetCellValue("発注推奨リスト（要入荷一覧）  " + shopName);
            cT.CellStyle = titleStyle;
            // Merges columns A to J so the title spans the ten data columns.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 9));

            IRow r1 = sheet.CreateRow(1);
            r1.HeightInPoints = 18;
            r1.CreateCell(0).SetCellValue(string.Format("出力日時：{0:yyyy/MM/dd HH:mm}　対象：{1}品目", DateTime.Now, items.Count));
            sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, 9));

            string[] headers = { "状態", "仕入先", "カテゴリ", "商品名", "JANコード", "現在庫", "発注閾値", "推奨発注数", "仕入単価", "概算仕入額" };
            IRow hRow = sheet.CreateRow(3);
            hRow.HeightInPoints = 22;
            for (int i = 0; i < headers.Length; i++)
            {
                ICell cell = hRow.CreateCell(i);
                cell.SetCellValue(headers[i]);
                cell.CellStyle = colHeaderStyle;
            }

            // Row 2 is left empty as a gap, and data starts at row 4, directly under the headers.
            int rIdx = 4;
            int totalOrderQty = 0;
            long totalYen = 0;
            foreach (var it in items)
            {
                IRow dataRow = sheet.CreateRow(rIdx++);
                dataRow.HeightInPoints = 20;
                ICell sCell = dataRow.CreateCell(0);
                sCell.SetCellValue(it.StatusText);
                // Out-of-stock rows get the rose status cell, and all others get the yellow one.
                sCell.CellStyle = it.IsOutOfStock ? outStyle : lowStyle;

                SetCellStr(dataRow, 1, string.IsNullOrWhiteSpace(it.SupplierName) ? "（未設定）" : it.SupplierName, bodyLeft);
                SetCellStr(dataRow, 2, it.CategoryName, bodyLeft);
                SetCellStr(dataRow, 3, it.ItemName, bodyLeft);
                SetCellStr(dataRow, 4, it.JanCode, bodyCenter);
                SetCellNum(dataRow, 5, it.StockQty, bodyNumRight);
                SetCellNum(dataRow, 6, it.MinStockQty, bodyNumRight);
                SetCellNum(dataRow, 7, it.RecommendedOrderQty, bodyNumRight);
                SetCellNum(dataRow, 8, it.CostPrice, bodyNumRight);
                SetCellNum(dataRow, 9, it.EstimatedOrderCost, bodyNumRight);
                totalOrderQty += it.RecommendedOrderQty;
                totalYen += it.EstimatedOrderCost;
            }

            IRow totalRowExcel = sheet.CreateRow(rIdx);
            totalRowExcel.HeightInPoints = 22;
            ICell tCell = totalRowExcel.CreateCell(0);
            tCell.SetCellValue("合計");
            tCell.CellStyle = totalCellS;
            // Blank styled cells fill columns 1–6 and 8, so the totals band is shaded and bordered
            // across the whole row. Only the order quantity and yen columns hold numbers.
            for (int i = 1; i <= 6; i++) SetCellStr(totalRowExcel, i, "", totalCellS);
            SetCellNum(totalRowExcel, 7, totalOrderQty, totalNumStyle);
            SetCellStr(totalRowExcel, 8, "", totalCellS);
            SetCellNum(totalRowExcel, 9, totalYen, totalNumStyle);

            int[] colWidths = { 10, 18, 14, 28, 16, 10, 10, 12, 12, 14 };
            // Widths are in 1/256 of a character, so 28 gives column D room for about 28
            // characters.
            for (int i = 0; i < colWidths.Length; i++) sheet.SetColumnWidth(i, colWidths[i] * 256);

            sheet.PrintSetup.Landscape = true;
            sheet.PrintSetup.PaperSize = 8;
            // FitWidth 1 with FitHeight 0 keeps the sheet one page wide and lets it run onto as
            // many pages as it needs.
            sheet.FitToPage = true;
            sheet.PrintSetup.FitWidth = 1;
            sheet.PrintSetup.FitHeight = 0;

            // Any existing file at outputPath is overwritten.
            SaveWorkbook(workbook, outputPath);
        }

        /// <summary>
        /// Uses the same layout as the restock sheet, but values each given item. The caller
        /// chooses which items to pass, and items must not be null.
        /// </summary>
        public static void ExportInventoryValuationExcel(List<InventoryItemRow> items, string outputPath, string masterDb = "")
        {
            string db = ResolveMasterDb(masterDb);
            string shopName = DataAccess.SelectOne("SELECT IFNULL(NAME, '') FROM M_SHOP LIMIT 1", db) ?? string.Empty;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("在庫・棚卸評価一覧");

            IFont titleFont = workbook.CreateFont();
            titleFont.FontName = "メイリオ"; titleFont.FontHeightInPoints = 14; titleFont.IsBold = true;

            IFont colFont = workbook.CreateFont();
            colFont.FontName = "メイリオ"; colFont.FontHeightInPoints = 9.5; colFont.IsBold = true; colFont.Color = IndexedColors.White.Index;

            IFont normFont = workbook.CreateFont();
            normFont.FontName = "メイリオ"; normFont.FontHeightInPoints = 9.5;

            IFont boldFont = workbook.CreateFont();
            boldFont.FontName = "メイリオ"; boldFont.FontHeightInPoints = 9.5; boldFont.IsBold = true;

            IDataFormat df = workbook.CreateDataFormat();
            short fmt = df.GetFormat("#,##0");

            ICellStyle titleS = workbook.CreateCellStyle(); titleS.SetFont(titleFont);
            ICellStyle hS = MakeStyle(workbook, colFont, IndexedColors.Grey80Percent.Index, HorizontalAlignment.Center);
            ICellStyle bC = MakeStyle(workbook, normFont, IndexedColors.White.Index, HorizontalAlignment.Center);
            ICellStyle bL = MakeStyle(workbook, normFont, IndexedColors.White.Index, HorizontalAlignment.Left);
            ICellStyle bN = MakeStyle(workbook, normFont, IndexedColors.White.Index, HorizontalAlignment.Right, fmt);
            ICellStyle tN = MakeStyle(workbook, boldFont, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Right, fmt);
            ICellStyle tS = MakeStyle(workbook, boldFont, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Center);

            IRow r0 = sheet.CreateRow(0); r0.HeightInPoints = 24;
            ICell c0 = r0.CreateCell(0); c0.SetCellValue("現在庫・棚卸評価額一覧  " + shopName); c0.CellStyle = titleS;
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 9));

            IRow r1 = sheet.CreateRow(1); r1.HeightInPoints = 18;
            r1.CreateCell(0).SetCellValue(string.Format("基準日時：{0:yyyy/MM/dd HH:mm}　対象：{1}品目", DateTime.Now, items.Count));
            sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, 9));

            string[] hdrs = { "商品ID", "カテゴリ", "商品名", "JANコード", "仕入先", "状態", "現在庫", "発注閾値", "仕入単価", "棚卸評価額" };
            IRow hR = sheet.CreateRow(3); hR.HeightInPoints = 22;
            for (int i = 0; i < hdrs.Length; i++) { ICell c = hR.CreateCell(i); c.SetCellValue(hdrs[i]); c.CellStyle = hS; }

            // r is the next row index, starting under the header row.
            int r = 4, totalQty = 0;
            long totalVal = 0;
            foreach (var it in items)
            {
                var dr = sheet.CreateRow(r++); dr.HeightInPoints = 20;
                SetCellNum(dr, 0, it.ItemId, bC);
                SetCellStr(dr, 1, it.CategoryName, bL);
                SetCellStr(dr, 2, it.ItemName, bL);
                SetCellStr(dr, 3, it.JanCode, bC);
                SetCellStr(dr, 4, it.SupplierName, bL);
                SetCellStr(dr, 5, it.StatusText, bC);
                SetCellNum(dr, 6, it.StockQty, bN);
                SetCellNum(dr, 7, it.MinStockQty, bN);
                SetCellNum(dr, 8, it.CostPrice, bN);
                SetCellNum(dr, 9, it.ValuationAmount, bN);
                // Negative stock counts as 0 in the quantity total, so stocks 5, -2 and 3 total 8.
                // ValuationAmount is summed as each row reports it.
                totalQty += Math.Max(0, it.StockQty);
                totalVal += it.ValuationAmount;
            }

            var tRow = sheet.CreateRow(r); tRow.HeightInPoints = 22;
            SetCellStr(tRow, 0, "合計", tS);
            // Filler cells keep the totals band continuous, as in the restock sheet.
            for (int i = 1; i <= 5; i++) SetCellStr(tRow, i, "", tS);
            SetCellNum(tRow, 6, totalQty, tN);
            SetCellStr(tRow, 7, "", tS); SetCellStr(tRow, 8, "", tS);
            SetCellNum(tRow, 9, totalVal, tN);

            int[] wds = { 9, 14, 28, 16, 18, 10, 10, 10, 12, 15 };
            for (int i = 0; i < wds.Length; i++) sheet.SetColumnWidth(i, wds[i] * 256);

            sheet.PrintSetup.Landscape = true; sheet.PrintSetup.PaperSize = 8;
            sheet.FitToPage = true; sheet.PrintSetup.FitWidth = 1; sheet.PrintSetup.FitHeight = 0;

            SaveWorkbook(workbook, outputPath);
        }

        /// <summary>
        /// Every body style gets a solid fill, thin borders on all four sides and vertical
        /// centring. A dataFormat of 0, the built-in General format, leaves the format unset.
        /// </summary>
        private static ICellStyle MakeStyle(IWorkbook wb, IFont font, short fillIdx, HorizontalAlignment align, short dataFormat = 0)
        {
            ICellStyle cs = wb.CreateCellStyle();
            cs.SetFont(font);
            cs.Alignment = align;
            cs.VerticalAlignment = VerticalAlignment.Center;
            cs.FillForegroundColor = fillIdx;
            cs.FillPattern = FillPattern.SolidForeground;
            cs.BorderTop = BorderStyle.Thin;
            cs.BorderBottom = BorderStyle.Thin;
            cs.BorderLeft = BorderStyle.Thin;
            cs.BorderRight = BorderStyle.Thin;
            if (dataFormat > 0) cs.DataFormat = dataFormat;
            return cs;
        }

        /// <summary>
        /// Null strings become empty, so the cell is always a string cell with the style applied.
        /// </summary>
        private static void SetCellStr(IRow row, int col, string val, ICellStyle style)
        {
            ICell cell = row.CreateCell(col);
            cell.SetCellValue(val ?? string.Empty);
            cell.CellStyle = style;
        }

        /// <summary>
        /// Takes a double, so int and long totals convert implicitly; values up to 2^53 stay exact.
        /// </summary>
        private static void SetCellNum(IRow row, int col, double val, ICellStyle style)
        {
            ICell cell = row.CreateCell(col);
            cell.SetCellValue(val);
            cell.CellStyle = style;
        }

        private static void SaveWorkbook(IWorkbook wb, string outputPath)
        {
            // Creates the target folder if it is missing. A bare file name has no directory part
            // and is written relative to the current directory.
            string dir = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);

            // FileMode.Create replaces an existing file, and the stream is closed before the
            // workbook is.
            using (FileStream fs = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
            {
                wb.Write(fs, false);
            }
            ((NPOI.Util.ICloseable)wb).Close();
        }
    }
}
