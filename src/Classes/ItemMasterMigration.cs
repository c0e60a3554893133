/*
 * Brings a SQLite master database up to the layout the rest of the program reads, and fills empty
 * masters with defaults; a separate routine adds late columns to a per-day transaction database.
 * EnsureMigrated is the entry point. It always repairs the core shop, invoice and seat tables
 * first. It then takes a fast path when M_ITEM already has the flat layout, or runs a
 * single-connection transaction that moves fee rows out of M_ITEM into M_SYSTEM_FEE, rebuilds
 * M_ITEM and seeds the hourly-rate and cast-fee tables. Both paths recreate V_ITEM_LIST and then
 * call the public Ensure* helpers. Each helper resolves an empty name to the master database,
 * returns quietly when the file is missing, and changes only what is absent, so it can run on
 * every start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;

namespace ObtaFen.Net.Classes {
    /// <summary>
    /// Stateless static class: every member works on a database given by file name, which
    /// Functions.GetDatabaseFilePath turns into a path, so the same probes and helpers serve both
    /// the master file and the day files.
    /// </summary>
    public static class ItemMasterMigration {
        /// <summary>
        /// Seed rows for M_HOURLY_RATE, inserted only while that table is empty. Item1 goes to
        /// PLAN_TYPE, Item2 to PLAN_NAME, Item3 to ITEM_NAME and Item4 to PRICE. Five type-1 rows
        /// run from 2000 to 6000 and six type-2 rows run from 8000 to 20000. RATE_ID is left to
        /// AUTOINCREMENT, so a fresh table gets ids 1 to 11 in array order, and those ids become
        /// the last six barcode digits in V_ITEM_LIST.
        /// </summary>
        private static readonly Tuple<int, string, string, int>[] DefaultHourlyRates = new[] {
            Tuple.Create(1, "１時間", "時間料金（１時間）", 2000),
            Tuple.Create(1, "１時間", "時間料金（１時間）", 3000),
            Tuple.Create(1, "１時間", "時間料金（１時間）", 4000),
            Tuple.Create(1, "１時間", "時間料金（１時間）", 5000),
            Tuple.Create(1, "１時間", "時間料金（１時間）", 6000),
            Tuple.Create(2, "無制限", "時間料金（無制限）", 8000),
            Tuple.Create(2, "無制限", "時間料金（無制限）", 10000),
            Tuple.Create(2, "無制限", "時間料金（無制限）", 12000),
            Tuple.Create(2, "無制限", "時間料金（無制限）", 15000),
            Tuple.Create(2, "無制限", "時間料金（無制限）", 18000),
            Tuple.Create(2, "無制限", "時間料金（無制限）", 20000)
        };

        /// <summary>
        /// Seed rows for M_CAST_FEE, with the same tuple layout mapped to FEE_TYPE, TYPE_NAME,
        /// ITEM_NAME and PRICE. Types 1 to 3 (6, 4 and 4 rows) appear in V_ITEM_LIST under category
        /// 97. The five type-4 rows appear under category 1 instead. EnsureCastFeeTable can also
        /// insert just the type-4 subset into a table that already holds other rows.
        /// </summary>
        private static readonly Tuple<int, string, string, int>[] DefaultCastFees = new[] {
            Tuple.Create(1, "同伴", "同伴", 5000),
            Tuple.Create(1, "同伴", "同伴", 6000),
            Tuple.Create(1, "同伴", "同伴", 7000),
            Tuple.Create(1, "同伴", "同伴", 8000),
            Tuple.Create(1, "同伴", "同伴", 9000),
            Tuple.Create(1, "同伴", "同伴", 10000),
            Tuple.Create(2, "本指名", "本指名", 2000),
            Tuple.Create(2, "本指名", "本指名", 3000),
            Tuple.Create(2, "本指名", "本指名", 4000),
            Tuple.Create(2, "本指名", "本指名", 5000),
            Tuple.Create(3, "場内指名", "場内指名", 2000),
            Tuple.Create(3, "場内指名", "場内指名", 3000),
            Tuple.Create(3, "場内指名", "場内指名", 4000),
            Tuple.Create(3, "場内指名", "場内指名", 5000),
            Tuple.Create(4, "キャストドリンク", "キャストドリンク", 1000),
            Tuple.Create(4, "キャストドリンク", "キャストドリンク", 2000),
            Tuple.Create(4, "キャストドリンク", "キャストドリンク", 3000),
            Tuple.Create(4, "キャストドリンク", "キャストドリンク", 4000),
            Tuple.Create(4, "キャストドリンク", "キャストドリンク", 5000)
        };

        /// <summary>
        /// One default drink item is made per price, named from the category and the price, and
        /// only when the drink category has no items at all.
        /// </summary>
        private static readonly int[] DefaultDrinkPrices = new[] { 1000, 2000, 3000, 4000, 5000 };
        /// <summary>
        /// Same role for the food category: five items from 1,000 to 5,000.
        /// </summary>
        private static readonly int[] DefaultFoodPrices = new[] { 1000, 2000, 3000, 4000, 5000 };

        /// <summary>
        /// Bottle prices are generated, not listed: every step from min to max inclusive, which
        /// gives (100000 - 15000) / 1000 + 1 = 86 default bottle items.
        /// </summary>
        private const int DefaultBottlePriceMin = 15000;
        private const int DefaultBottlePriceMax = 100000;
        private const int DefaultBottlePriceStep = 1000;

        /// <summary>
        /// V_ITEM_LIST is always dropped and recreated whole, as a UNION ALL of six branches. All
        /// branches share one layout that ends in a 12-digit barcode: 3 category digits, 3 sub
        /// digits and 6 item digits. Branch one groups live items by category and price, numbers
        /// the distinct prices with ROW_NUMBER and takes MAX of each flag; prices 1000, 2000 and
        /// 3000 in category 3 give 003000000002 for the 2000 row. Branch two lists each item with
        /// sub 001, so item 15 gives 003001000015. The remaining branches add type-4 cast fees
        /// under 001002, hourly rates under 094, fee types 1 to 3 under 097, and M_SYSTEM_FEE rows
        /// except type 94 with the suffix 000001.
        /// </summary>
        private const string CreateViewItemListSql = @"
CREATE VIEW V_ITEM_LIST AS
SELECT
	IL.CATEGORY_ID,
	IL.NAME,
	0 AS SUB_ID,
	'簡易' AS SUB_NAME,
	ROW_NUMBER() OVER (PARTITION BY IL.CATEGORY_ID ORDER BY IL.PRICE) AS ITEM_ID,
	'【' || IL.NAME || '】 ' || printf('%,d', IL.PRICE) AS ITEM_NAME,
	IL.PRICE,
	SUBSTR('000' || IL.CATEGORY_ID, -3, 3) ||
	'000' ||
	SUBSTR('000000' || ROW_NUMBER() OVER (PARTITION BY IL.CATEGORY_ID ORDER BY IL.PRICE), -6, 6) AS BARCODE,
	MAX(IL.NORMAL) AS NORMAL,
	MAX(IL.DELIVERY) AS DELIVERY,
	MAX(IL.FAVORITE) AS FAVORITE
FROM (
	SELECT
		IC.CATEGORY_ID,
		IC.NAME,
		I.PRICE,
		I.NORMAL,
		I.DELIVERY,
		I.FAVORITE
	FROM M_ITEM_CATEGORY AS IC
	INNER JOIN M_ITEM AS I
		ON I.CATEGORY_ID = IC.CATEGORY_ID
		AND I.DELETE_FLG = 0
	WHERE IC.DELETE_FLG = 0
) AS IL
GROUP BY IL.CATEGORY_ID, IL.NAME, IL.PRICE
UNION ALL
SELECT
	IC.CATEGORY_ID,
	IC.NAME,
	1 AS SUB_ID,
	'商品一覧' AS SUB_NAME,
	I.ITEM_ID,
	I.ITEM_NAME,
	I.PRICE,
	SUBSTR('000' || I.CATEGORY_ID, -3, 3) ||
	'001' ||
	SUBSTR('000000' || I.ITEM_ID, -6, 6) AS BARCODE,
	I.NORMAL,
	I.DELIVERY,
	I.FAVORITE
FROM M_ITEM_CATEGORY AS IC
INNER JOIN M_ITEM AS I
	ON I.CATEGORY_ID = IC.CATEGORY_ID
	AND I.DELETE_FLG = 0
WHERE IC.DELETE_FLG = 0
UNION ALL
SELECT
	1 AS CATEGORY_ID,
	COALESCE((SELECT NAME FROM M_ITEM_CATEGORY WHERE CATEGORY_ID = 1 LIMIT 1), 'ドリンク') AS NAME,
	2 AS SUB_ID,
	'キャスト' AS SUB_NAME,
	CAST(C.FEE_ID AS INTEGER) AS ITEM_ID,
	C.ITEM_NAME,
	C.PRICE,
	'001002' ||
	SUBSTR('000000' || C.FEE_ID, -6, 6) AS BARCODE,
	1 AS NORMAL,
	0 AS DELIVERY,
	C.FAVORITE
FROM M_CAST_FEE AS C
WHERE C.DELETE_FLG = 0 AND C.FEE_TYPE = 4
UNION ALL
SELECT
	94 AS CATEGORY_ID,
	'時間料金' AS NAME,
	CAST(H.PLAN_TYPE AS INTEGER) AS SUB_ID,
	H.PLAN_NAME AS SUB_NAME,
	CAST(H.RATE_ID AS INTEGER) AS ITEM_ID,
	H.ITEM_NAME,
	H.PRICE,
	'094' ||
	SUBSTR('000' || H.PLAN_TYPE, -3, 3) ||
	SUBSTR('000000' || H.RATE_ID, -6, 6) AS BARCODE,
	1 AS NORMAL,
	0 AS DELIVERY,
	H.FAVORITE
FROM M_HOURLY_RATE AS H
WHERE H.DELETE_FLG = 0
UNION ALL
SELECT
	97 AS CATEGORY_ID,
	'キャスト' AS NAME,
	CAST(C.FEE_TYPE AS INTEGER) AS SUB_ID,
	C.TYPE_NAME AS SUB_NAME,
	CAST(C.FEE_ID AS INTEGER) AS ITEM_ID,
	C.ITEM_NAME,
	C.PRICE,
	'097' ||
	SUBSTR('000' || C.FEE_TYPE, -3, 3) ||
	SUBSTR('000000' || C.FEE_ID, -6, 6) AS BARCODE,
	1 AS NORMAL,
	0 AS DELIVERY,
	C.FAVORITE
FROM M_CAST_FEE AS C
WHERE C.DELETE_FLG = 0 AND C.FEE_TYPE IN (1, 2, 3)
UNION ALL
SELECT
	CAST(F.FEE_TYPE_ID AS INTEGER) AS CATEGORY_ID,
	F.FEE_NAME AS NAME,
	CAST(F.FEE_SUB_ID AS INTEGER) AS SUB_ID,
	F.FEE_NAME AS SUB_NAME,
	1 AS ITEM_ID,
	F.FEE_NAME AS ITEM_NAME,
	F.PRICE,
	SUBSTR('000' || F.FEE_TYPE_ID, -3, 3) ||
	SUBSTR('000' || F.FEE_SUB_ID, -3, 3) ||
	'000001' AS BARCODE,
	1 AS NORMAL,
	0 AS DELIVERY,
	0 AS FAVORITE
FROM M_SYSTEM_FEE AS F
WHERE F.DELETE_FLG = 0 AND F.FEE_TYPE_ID <> 94;";

        /// <summary>
        /// Returns false when the file is missing, or when the transactional migration or one of
        /// its follow-up helpers throws; in that case a message box is shown first. Otherwise it
        /// returns true. Exceptions from EnsureCoreMasterSchema and from the fast path are not
        /// caught here and reach the caller.
        /// </summary>
        public static bool EnsureMigrated(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            string dbPath = Functions.GetDatabaseFilePath(dbname);
            if (!File.Exists(dbPath)) {
                return false;
            }

            // コア（M_SHOP 系・M_INVOICE・M_SEAT・M_SEAT_TYPE）を常に検査・修復する
            // 他PCから来た旧バージョンDBでも最低動作できるようにする
            EnsureCoreMasterSchema(dbname);

            // All six probes run before anything changes, so the branches below act on the layout
            // as it was on entry. A SUB_ID column in M_ITEM marks the old layout, whose rows 91 to
            // 96 must move to M_SYSTEM_FEE. M_ITEM_SUB_CATEGORY marks a layout that only needs
            // that table dropped. The three flag probes decide whether the item copy reads the old
            // column or a literal default.
            bool oldItemTable = HasColumn(dbname, "M_ITEM", "SUB_ID");
            bool oldSystemFeeExists = TableExists(dbname, "M_SYSTEM_FEE");
            bool newSchemaExists = TableExists(dbname, "M_ITEM_SUB_CATEGORY");
            bool hasNormalColumn = HasColumn(dbname, "M_ITEM", "NORMAL");
            bool hasDeliveryColumn = HasColumn(dbname, "M_ITEM", "DELIVERY");
            bool hasFavoriteColumn = HasColumn(dbname, "M_ITEM", "FAVORITE");

            // 現カラム構成ならマイグレーション不要
            // ただし CATEGORY_ID <= 0 の不正データだけは除去する
            if (!oldItemTable && oldSystemFeeExists && !newSchemaExists) {
                // The fast path is taken when M_ITEM has no SUB_ID, M_SYSTEM_FEE already exists
                // and M_ITEM_SUB_CATEGORY does not. It makes no backup and opens no shared
                // transaction: every step below is a separate DataAccess call.
                DataAccess.Execute("DELETE FROM M_ITEM WHERE CATEGORY_ID <= 0;", dbname);
                // Each helper creates or completes its table only when something is missing, so
                // calling all of them on every start leaves a current database unchanged.
                EnsureHourlyRateTable(dbname);
                EnsureCastFeeTable(dbname);
                EnsureFoodCategory(dbname);
                EnsureBottleKeepTable(dbname);
                EnsureShiftTable(dbname);
                EnsureReservationTable(dbname);
                EnsureStaffBackColumns(dbname);
                EnsureInventorySchema(dbname);
                // The view is rebuilt on every start even when nothing changed, so an edit to
                // CreateViewItemListSql reaches existing databases without any layout change.
                DataAccess.Execute("DROP VIEW IF EXISTS V_ITEM_LIST;", dbname);
                DataAccess.Execute(CreateViewItemListSql, dbname);
                return true;
            }

            // 移行前に .db ファイルをバックアップ
            try {
                // The backup sits next to the database with a local-time suffix to the second. The
                // File.Exists check plus overwrite=false means an existing file of that name is
                // never replaced. Any IO error is swallowed, so the migration goes ahead without a
                // copy.
                string backupPath = dbPath + ".bak_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                if (!File.Exists(backupPath)) {
                    File.Copy(dbPath, backupPath, false);
                }
            } catch {
                // バックアップ失敗は移行処理を止めない
            }

            // The migration opens its own connection rather than going through DataAccess, so
            // every statement up to Commit shares one transaction. If anything throws, disposing
            // the uncommitted transaction rolls it all back and the file keeps its old layout.
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder {
                DataSource = dbPath
            };
            string cStr = cs.ToString();

            try {
                using (SQLiteConnection conn = new SQLiteConnection(cStr)) {
                    conn.Open();
                    using (SQLiteTransaction tx = conn.BeginTransaction()) {
                        // 新テーブル作成
                        ExecuteNonQuery(conn, tx, @"
CREATE TABLE IF NOT EXISTS ""M_SYSTEM_FEE"" (
	""FEE_TYPE_ID"" INTEGER NOT NULL,
	""FEE_SUB_ID""  INTEGER NOT NULL,
	""FEE_NAME""    TEXT NOT NULL,
	""PRICE""       INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG""  INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""FEE_TYPE_ID"", ""FEE_SUB_ID"")
);");
                        // Default fee rows are keyed by (FEE_TYPE_ID, FEE_SUB_ID). INSERT OR
                        // IGNORE keeps any row that already has that key, so a filled table keeps
                        // its names and prices. Type 94 gets three sub ids here, but V_ITEM_LIST
                        // excludes type 94 from this table and takes hourly rates from
                        // M_HOURLY_RATE instead.
                        string[] systemFeeDefaults = {
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(91, 1, 'テーブルチャージ（カウンター）', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(91, 2, 'テーブルチャージ（テーブル）', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(92, 1, 'お通し', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(93, 1, 'サービス提供料', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(94, 1, '時間料金1', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(94, 2, '時間料金2', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(94, 3, '時間料金3', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(95, 1, 'カード決済手数料', 0, 0);",
                            "INSERT OR IGNORE INTO M_SYSTEM_FEE(FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG) VALUES(96, 1, '配達料金', 0, 0);"
                        };

                        foreach (string sql in systemFeeDefaults) {
                            ExecuteNonQuery(conn, tx, sql);
                        }

                        // This copy must run after the defaults, because INSERT OR REPLACE then
                        // overwrites a seeded row with the old M_ITEM row of the same key. For
                        // example, an old row for category 92 with sub 1 and price 500 replaces
                        // the zero-price default. A null SUB_ID becomes 1, so two such old rows in
                        // one category collide, and the one written last wins.
                        if (oldItemTable) {
                            // 旧M_ITEMにある91-96を旧M_ITEM_SUBのPKで再構成して移行
                            ExecuteNonQuery(conn, tx, @"
INSERT OR REPLACE INTO M_SYSTEM_FEE (FEE_TYPE_ID, FEE_SUB_ID, FEE_NAME, PRICE, DELETE_FLG)
SELECT
	CATEGORY_ID,
	IFNULL(SUB_ID, 1),
	ITEM_NAME,
	IFNULL(PRICE, 0),
	IFNULL(DELETE_FLG, 0)
FROM M_ITEM
WHERE CATEGORY_ID BETWEEN 91 AND 96;");

                            // 新M_ITEMを作成して90未満のデータを移行
                            ExecuteNonQuery(conn, tx, "DROP TABLE IF EXISTS M_ITEM_NEW;");
                            // The new layout has no SUB_ID and always has the three flag columns.
                            // It is built under a temporary name, filled, and then swapped in for
                            // M_ITEM by a drop and a rename, all inside the transaction.
                            ExecuteNonQuery(conn, tx, @"
CREATE TABLE ""M_ITEM_NEW"" (
	""ITEM_ID""     INTEGER NOT NULL,
	""CATEGORY_ID"" INTEGER NOT NULL,
	""ITEM_NAME""   TEXT NOT NULL,
	""PRICE""       INTEGER NOT NULL DEFAULT 0,
	""NORMAL""      INTEGER NOT NULL DEFAULT 1,
	""DELIVERY""    INTEGER NOT NULL DEFAULT 0,
	""FAVORITE""    INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG""  INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""ITEM_ID"" AUTOINCREMENT)
);");
                            // Old tables may lack any of the flag columns, and naming a missing
                            // column would make the SELECT fail. A constant default is substituted
                            // instead; without DELIVERY, for example, the copy writes 0 for every
                            // row.
                            string itemNormalExpr = hasNormalColumn ? "IFNULL(NORMAL, 1)" : "1";
                            string itemDeliveryExpr = hasDeliveryColumn ? "IFNULL(DELIVERY, 0)" : "0";
                            string itemFavoriteExpr = hasFavoriteColumn ? "IFNULL(FAVORITE, 0)" : "0";
                            // Only categories 1 to 89 are copied. Rows of 91 to 96 already went to
                            // M_SYSTEM_FEE, and any row at 90, at 97 or above, or at 0 or below is
                            // dropped. ITEM_ID is not copied: AUTOINCREMENT renumbers the items 1,
                            // 2, 3 and so on in category, sub id, old id order, so old ids and the
                            // view barcodes built from them change.
                            ExecuteNonQuery(conn, tx, @"
INSERT INTO M_ITEM_NEW (CATEGORY_ID, ITEM_NAME, PRICE, NORMAL, DELIVERY, FAVORITE, DELETE_FLG)
SELECT
	CATEGORY_ID,
	ITEM_NAME,
	IFNULL(PRICE, 0),
	" + itemNormalExpr + @",
	" + itemDeliveryExpr + @",
	" + itemFavoriteExpr + @",
	IFNULL(DELETE_FLG, 0)
FROM M_ITEM
WHERE CATEGORY_ID > 0 AND CATEGORY_ID < 90
ORDER BY CATEGORY_ID ASC, IFNULL(SUB_ID, 0) ASC, ITEM_ID ASC;");

                            // The view reads M_ITEM, so it is removed before M_ITEM is dropped and
                            // renamed, and it is recreated at the end of the transaction.
                            ExecuteNonQuery(conn, tx, "DROP VIEW IF EXISTS V_ITEM_LIST;");
                            ExecuteNonQuery(conn, tx, "DROP TABLE M_ITEM;");
                            ExecuteNonQuery(conn, tx, "ALTER TABLE M_ITEM_NEW RENAME TO M_ITEM;");
                        }

                        // M_ITEM_SUB_CATEGORY exists only in the layout being retired; its rows
                        // are not carried over anywhere.
                        if (newSchemaExists) {
                            ExecuteNonQuery(conn, tx, "DROP TABLE IF EXISTS M_ITEM_SUB_CATEGORY;");
                        }

                        // M_ITEM_CATEGORYの予約領域を削除
                        ExecuteNonQuery(conn, tx, "DELETE FROM M_ITEM_CATEGORY WHERE CATEGORY_ID >= 90;");
                        // After the delete above, the AUTOINCREMENT counter is pulled back to the
                        // highest remaining id. With ids 1, 2, 3 and 94 present, 94 is deleted,
                        // the counter becomes 3, and the next category gets 4 rather than 95. If
                        // sqlite_sequence has no row for the table, the UPDATE changes nothing.
                        ExecuteNonQuery(conn, tx, "UPDATE sqlite_sequence SET seq = IFNULL((SELECT MAX(CATEGORY_ID) FROM M_ITEM_CATEGORY), 0) WHERE name = 'M_ITEM_CATEGORY';");

                        // M_HOURLY_RATE / M_CAST_FEE の作成とデフォルトデータ投入
                        ExecuteNonQuery(conn, tx, @"
CREATE TABLE IF NOT EXISTS ""M_HOURLY_RATE"" (
	""RATE_ID""    INTEGER NOT NULL,
	""PLAN_TYPE""  INTEGER NOT NULL,
	""PLAN_NAME""  TEXT NOT NULL,
	""ITEM_NAME""  TEXT NOT NULL,
	""PRICE""      INTEGER NOT NULL DEFAULT 0,
	""FAVORITE""   INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""RATE_ID"" AUTOINCREMENT)
);");
                        // Counting inside the transaction sees a table created a moment ago, so
                        // the defaults go in only when the table has no rows at all, deleted ones
                        // included. This CREATE and the one in EnsureHourlyRateTable must stay
                        // identical, since either may be the one that creates the table.
                        using (SQLiteCommand countCmd = new SQLiteCommand(
                            "SELECT COUNT(*) FROM M_HOURLY_RATE;", conn, tx)) {
                            if (Convert.ToInt64(countCmd.ExecuteScalar()) == 0) {
                                foreach (Tuple<int, string, string, int> rate in DefaultHourlyRates) {
                                    ExecuteNonQuery(conn, tx, string.Format(
                                        "INSERT INTO M_HOURLY_RATE(PLAN_TYPE, PLAN_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES({0}, '{1}', '{2}', {3}, 0, 0);",
                                        rate.Item1, rate.Item2, rate.Item3, rate.Item4));
                                }
                            }
                        }

                        // This schema must match EnsureCastFeeTable's, for the same reason:
                        // whichever runs first defines the table.
                        ExecuteNonQuery(conn, tx, @"
CREATE TABLE IF NOT EXISTS ""M_CAST_FEE"" (
	""FEE_ID""     INTEGER NOT NULL,
	""FEE_TYPE""   INTEGER NOT NULL,
	""TYPE_NAME""  TEXT NOT NULL,
	""ITEM_NAME""  TEXT NOT NULL,
	""PRICE""      INTEGER NOT NULL DEFAULT 0,
	""FAVORITE""   INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""FEE_ID"" AUTOINCREMENT)
);");
                        // This seeds all 19 cast-fee defaults, but only into an empty table; it
                        // does not top up missing type-4 rows. After this migration the next start
                        // takes the fast path, whose EnsureCastFeeTable call does that top-up.
                        using (SQLiteCommand castCountCmd = new SQLiteCommand(
                            "SELECT COUNT(*) FROM M_CAST_FEE;", conn, tx)) {
                            if (Convert.ToInt64(castCountCmd.ExecuteScalar()) == 0) {
                                foreach (Tuple<int, string, string, int> cast in DefaultCastFees) {
                                    ExecuteNonQuery(conn, tx, string.Format(
                                        "INSERT INTO M_CAST_FEE(FEE_TYPE, TYPE_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES({0}, '{1}', '{2}', {3}, 0, 0);",
                                        cast.Item1, cast.Item2, cast.Item3, cast.Item4));
                                }
                            }
                        }

                        // V_ITEM_LIST View の更新（M_HOURLY_RATE / M_CAST_FEE データを含める）
                        ExecuteNonQuery(conn, tx, "DROP VIEW IF EXISTS V_ITEM_LIST;");
                        // The view is rebuilt last in the transaction, so it is defined over the
                        // new M_ITEM, M_HOURLY_RATE and M_CAST_FEE.
                        ExecuteNonQuery(conn, tx, CreateViewItemListSql);

                        // Until this commit, other connections see the old layout. The helpers
                        // below use their own connections through DataAccess, so they run only
                        // after the commit and after this connection is closed.
                        tx.Commit();
                    }
                }

                // トランザクション完了後にマスタ初期データを適用する
                // （デフォルトのドリンク・フード・ボトルを投入する）
                EnsureFoodCategory(dbname);
                // These repeat the fast path's helper calls, minus the hourly-rate and cast-fee
                // ones that the transaction already handled. EnsureFoodCategory fills only
                // item-less categories. EnsureInventorySchema re-adds the stock columns that the
                // rebuilt M_ITEM lacks.
                EnsureBottleKeepTable(dbname);
                EnsureShiftTable(dbname);
                EnsureReservationTable(dbname);
                EnsureStaffBackColumns(dbname);
                EnsureInventorySchema(dbname);

                return true;
            } catch (Exception ex) {
                // Any exception from the transaction or the helpers ends here: the user sees the
                // message and the caller gets false.
                FormMessageBox.Show("商品マスタの移行中にエラーが発生しました。\n" + ex.Message, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }

        // M_HOURLY_RATE テーブルが未作成の場合に作成・データ投入する
        private static void EnsureHourlyRateTable(string dbname) {
            // CREATE TABLE IF NOT EXISTS leaves an existing table as it is, even one with
            // different columns; nothing here adds missing columns.
            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_HOURLY_RATE"" (
	""RATE_ID""    INTEGER NOT NULL,
	""PLAN_TYPE""  INTEGER NOT NULL,
	""PLAN_NAME""  TEXT NOT NULL,
	""ITEM_NAME""  TEXT NOT NULL,
	""PRICE""      INTEGER NOT NULL DEFAULT 0,
	""FAVORITE""   INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""RATE_ID"" AUTOINCREMENT)
);", dbname);

            // Only an empty table is seeded, and deleted rows count as rows. Each tuple is
            // inserted with bound parameters as its own DataAccess call.
            if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_HOURLY_RATE;", dbname).ToInt32() == 0) {
                foreach (Tuple<int, string, string, int> rate in DefaultHourlyRates) {
                    DataAccess.Execute(
                        "INSERT INTO M_HOURLY_RATE(PLAN_TYPE, PLAN_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES(@PLAN_TYPE, @PLAN_NAME, @ITEM_NAME, @PRICE, 0, 0);",
                        new List<SQLiteParameter> {
                            DataAccess.CreateParameter("@PLAN_TYPE", rate.Item1),
                            DataAccess.CreateParameter("@PLAN_NAME", rate.Item2),
                            DataAccess.CreateParameter("@ITEM_NAME", rate.Item3),
                            DataAccess.CreateParameter("@PRICE", rate.Item4)
                        }, dbname);
                }
            }
        }

        /// <summary>
        /// Public so other code can call it outside migration. It creates M_CAST_FEE and fills it
        /// when empty; otherwise it adds the type-4 defaults when no type-4 row exists.
        /// </summary>
        public static void EnsureCastFeeTable(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            if (!File.Exists(Functions.GetDatabaseFilePath(dbname))) {
                return;
            }

            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_CAST_FEE"" (
	""FEE_ID""     INTEGER NOT NULL,
	""FEE_TYPE""   INTEGER NOT NULL,
	""TYPE_NAME""  TEXT NOT NULL,
	""ITEM_NAME""  TEXT NOT NULL,
	""PRICE""      INTEGER NOT NULL DEFAULT 0,
	""FAVORITE""   INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""FEE_ID"" AUTOINCREMENT)
);", dbname);

            // An empty table gets all 19 defaults and the method returns at once. That return
            // keeps the type-4 check below from inserting those five rows a second time.
            if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_CAST_FEE;", dbname).ToInt32() == 0) {
                foreach (Tuple<int, string, string, int> cast in DefaultCastFees) {
                    DataAccess.Execute(
                        "INSERT INTO M_CAST_FEE(FEE_TYPE, TYPE_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES(@FEE_TYPE, @TYPE_NAME, @ITEM_NAME, @PRICE, 0, 0);",
                        new List<SQLiteParameter> {
                            DataAccess.CreateParameter("@FEE_TYPE", cast.Item1),
                            DataAccess.CreateParameter("@TYPE_NAME", cast.Item2),
                            DataAccess.CreateParameter("@ITEM_NAME", cast.Item3),
                            DataAccess.CreateParameter("@PRICE", cast.Item4)
                        }, dbname);
                }
                return;
            }

            // テーブルは存在するが新カテゴリ（キャストドリンク等）のデータが不足している場合を補完する
            int castDrinkCount = DataAccess.SelectOne(
                "SELECT COUNT(*) FROM M_CAST_FEE WHERE FEE_TYPE = 4;", dbname
            ).ToInt32();
            // The count includes rows with DELETE_FLG set, so once any type-4 row exists, even a
            // deleted one, nothing is re-added. Only when there is none are the five type-4 tuples
            // inserted, taking FEE_IDs after the existing ones.
            if (castDrinkCount == 0) {
                foreach (Tuple<int, string, string, int> cast in DefaultCastFees) {
                    if (cast.Item1 == 4) {
                        DataAccess.Execute(
                            "INSERT INTO M_CAST_FEE(FEE_TYPE, TYPE_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES(@FEE_TYPE, @TYPE_NAME, @ITEM_NAME, @PRICE, 0, 0);",
                            new List<SQLiteParameter> {
                                DataAccess.CreateParameter("@FEE_TYPE", cast.Item1),
                                DataAccess.CreateParameter("@TYPE_NAME", cast.Item2),
                                DataAccess.CreateParameter("@ITEM_NAME", cast.Item3),
                                DataAccess.CreateParameter("@PRICE", cast.Item4)
                            }, dbname);
                    }
                }
            }
        }

        /// <summary>
        /// Both EnsureMigrated paths call this, so any change to what the delegate seeds affects
        /// every start.
        /// </summary>
        public static void EnsureFoodCategory(string dbname = "") {
            // マスタ整備は全カテゴリを対象に行うため、カテゴリ指定なしで委譲
            EnsureDefaultCategoriesAndItems(dbname);
        }

        // アップデート時のマスタ初期化用: 既存マスタは触らず、価格別商品の初期データが不足している場合のみ追加する
        // （既存のドリンク/フード/ボトルの登録済み商品は触らず、空になっているカテゴリにのみ初期商品を投入する）
        public static void EnsureDefaultCategoriesAndItems(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            string dbPath = Functions.GetDatabaseFilePath(dbname);
            if (!File.Exists(dbPath)) {
                return;
            }

            // Both tables must already exist. This method only adds rows and never creates tables,
            // so on a database without them it does nothing.
            if (!TableExists(dbname, "M_ITEM_CATEGORY") || !TableExists(dbname, "M_ITEM")) {
                return;
            }

            List<int> bottlePrices = new List<int>();
            // Builds 15000, 16000, ... 100000, which is 86 values. A step of 0 would keep the loop
            // from ever ending.
            for (int i = DefaultBottlePriceMin; i <= DefaultBottlePriceMax; i += DefaultBottlePriceStep) {
                bottlePrices.Add(i);
            }

            // The categories are handled in this order, so on a database with none of the three
            // they get consecutive new ids in drink, bottle, food order.
            EnsureCategoryWithDefaultItems(dbname, dbPath, "ドリンク", DefaultDrinkPrices);
            EnsureCategoryWithDefaultItems(dbname, dbPath, "ボトル", bottlePrices);
            EnsureCategoryWithDefaultItems(dbname, dbPath, "フード", DefaultFoodPrices);
        }

        // 指定カテゴリの商品が 0 件の場合にのみ、初期商品を登録する（既存商品があれば一切変更しない）
        private static void EnsureCategoryWithDefaultItems(
                string dbname, string dbPath, string categoryName, IEnumerable<int> prices) {

            // Looks the category up by exact name and takes the lowest id when names repeat. A
            // non-positive result is treated as not found.
            int categoryId = DataAccess.SelectOne(
                "SELECT CATEGORY_ID FROM M_ITEM_CATEGORY WHERE NAME = @NAME ORDER BY CATEGORY_ID LIMIT 1;",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@NAME", categoryName) }, dbname
            ).ToInt32();

            // A missing category is inserted with its id from the table's own key. It is then read
            // back as the highest id carrying that name, which is the row just added.
            if (categoryId <= 0) {
                DataAccess.Execute(
                    "INSERT INTO M_ITEM_CATEGORY(NAME, DELETE_FLG) VALUES(@NAME, 0);",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@NAME", categoryName) }, dbname
                );
                categoryId = DataAccess.SelectOne(
                    "SELECT CATEGORY_ID FROM M_ITEM_CATEGORY WHERE NAME = @NAME ORDER BY CATEGORY_ID DESC LIMIT 1;",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@NAME", categoryName) }, dbname
                ).ToInt32();
            }

            // If no usable id can be read even after the insert, the category is left without
            // items rather than getting items under an invalid id.
            if (categoryId <= 0) {
                return;
            }

            // 既にこのカテゴリに商品が登録されている場合は一切変更しない
            int existingItems = DataAccess.SelectOne(
                "SELECT COUNT(*) FROM M_ITEM WHERE CATEGORY_ID = @CATEGORY_ID;",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@CATEGORY_ID", categoryId) }, dbname
            ).ToInt32();
            // The count covers deleted items too, so a category whose items were all soft-deleted
            // is not refilled.
            if (existingItems > 0) {
                return;
            }

            // A dedicated connection and transaction commit a category's whole price list at once:
            // all 86 bottle rows or none of them.
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder {
                DataSource = dbPath
            };
            string cStr = cs.ToString();

            using (SQLiteConnection conn = new SQLiteConnection(cStr)) {
                conn.Open();
                using (SQLiteTransaction tx = conn.BeginTransaction()) {
                    // One command is reused for every price. Only the name and price parameters
                    // change per row; the category id is set once before the loop.
                    using (SQLiteCommand insertCommand = new SQLiteCommand(
                            "INSERT INTO M_ITEM(CATEGORY_ID, ITEM_NAME, PRICE, NORMAL, DELIVERY, FAVORITE, DELETE_FLG) VALUES(@CATEGORY_ID, @ITEM_NAME, @PRICE, 1, 0, 0, 0);",
                            conn, tx)) {
                        SQLiteParameter categoryParam = insertCommand.Parameters.Add("@CATEGORY_ID", DbType.Int32);
                        SQLiteParameter nameParam = insertCommand.Parameters.Add("@ITEM_NAME", DbType.String);
                        SQLiteParameter priceParam = insertCommand.Parameters.Add("@PRICE", DbType.Int32);

                        categoryParam.Value = categoryId;

                        foreach (int price in prices) {
                            // The name is the category plus the grouped price; price 15000 in the
                            // bottle category gives ボトル（15,000円）.
                            nameParam.Value = string.Format("{0}（{1:#,##0}円）", categoryName, price);
                            priceParam.Value = price;
                            insertCommand.ExecuteNonQuery();
                        }
                    }
                    tx.Commit();
                }
            }
        }

        /// <summary>
        /// Creates the bottle-keep table only. An existing table gets no columns back-filled, and
        /// no rows are seeded. New rows start at REMAINING_RATE 100 and STATUS 0 unless given other
        /// values.
        /// </summary>
        public static void EnsureBottleKeepTable(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            if (!File.Exists(Functions.GetDatabaseFilePath(dbname))) {
                return;
            }

            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_BOTTLE_KEEP"" (
	""KEEP_ID""         INTEGER NOT NULL,
	""CUSTOMER_ID""     INTEGER NOT NULL DEFAULT 0,
	""CUSTOMER_NAME""   TEXT NOT NULL DEFAULT '',
	""ITEM_ID""         INTEGER NOT NULL DEFAULT 0,
	""BOTTLE_NAME""     TEXT NOT NULL DEFAULT '',
	""TAG_NO""          TEXT NOT NULL DEFAULT '',
	""REMAINING_RATE""  INTEGER NOT NULL DEFAULT 100,
	""KEEP_DATE""       TEXT NOT NULL DEFAULT '',
	""LAST_DRINK_DATE"" TEXT NOT NULL DEFAULT '',
	""EXPIRE_DATE""     TEXT NOT NULL DEFAULT '',
	""MEMO""            TEXT NOT NULL DEFAULT '',
	""STATUS""          INTEGER NOT NULL DEFAULT 0,
	""DELETE_FLG""      INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""KEEP_ID"" AUTOINCREMENT)
);", dbname);
        }

        // M_SHIFT テーブル（月×日×スタッフのシフト予定）
        public static void EnsureShiftTable(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            if (!File.Exists(Functions.GetDatabaseFilePath(dbname))) {
                return;
            }

            // The key (YM, DAY, STAFF_ID) allows one shift row per staff member per day of a
            // month.
            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_SHIFT"" (
	""YM""         TEXT NOT NULL,
	""DAY""        INTEGER NOT NULL,
	""STAFF_ID""   INTEGER NOT NULL,
	""SHIFT_TEXT"" TEXT NOT NULL DEFAULT '',
	""START_TIME"" TEXT NOT NULL DEFAULT '',
	""END_TIME""   TEXT NOT NULL DEFAULT '',
	""MEMO""       TEXT NOT NULL DEFAULT '',
	PRIMARY KEY(""YM"", ""DAY"", ""STAFF_ID"")
);", dbname);
            // Tables created before START_TIME and END_TIME existed get them here. ADD COLUMN with
            // NOT NULL needs a non-null default, and that default also fills existing rows with an
            // empty string.
            if (!HasColumn(dbname, "M_SHIFT", "START_TIME")) {
                DataAccess.Execute("ALTER TABLE M_SHIFT ADD COLUMN START_TIME TEXT NOT NULL DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_SHIFT", "END_TIME")) {
                DataAccess.Execute("ALTER TABLE M_SHIFT ADD COLUMN END_TIME TEXT NOT NULL DEFAULT '';", dbname);
            }
        }

        // M_RESERVATION テーブル（予約台帳）
        public static void EnsureReservationTable(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            string dbPath = Functions.GetDatabaseFilePath(dbname);
            if (!File.Exists(dbPath)) {
                return;
            }

            // Checked before CREATE TABLE, so the import below runs only on the start that creates
            // the table. Later starts never import again, even if the table is empty.
            bool firstCreate = !TableExists(dbname, "M_RESERVATION");

            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_RESERVATION"" (
	""RESERVATION_ID""   INTEGER NOT NULL,
	""CUSTOMER_ID""      INTEGER NOT NULL DEFAULT 1,
	""RESERVATION_DATE"" TEXT NOT NULL,
	""START_TIME""       TEXT NOT NULL DEFAULT '',
	""END_TIME""         TEXT NOT NULL DEFAULT '',
	""HEADCOUNT""        INTEGER NOT NULL DEFAULT 1,
	""CUSTOMER_NAME""    TEXT NOT NULL DEFAULT '',
	""CUSTOMER_TEL""     TEXT NOT NULL DEFAULT '',
	""STATUS""           INTEGER NOT NULL DEFAULT 0,
	""PRIVATE_FLG""      INTEGER NOT NULL DEFAULT 0,
	""CAST_STAFF_ID""    INTEGER NOT NULL DEFAULT 0,
	""CAST_STAFF_NAME""  TEXT NOT NULL DEFAULT '',
	""MEMO""             TEXT NOT NULL DEFAULT '',
	""DELETE_FLG""       INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""RESERVATION_ID"" AUTOINCREMENT)
);", dbname);
            // Back-fills columns for tables created from an older definition. Each column is added
            // once, and existing rows take its default.
            if (!HasColumn(dbname, "M_RESERVATION", "CAST_STAFF_ID")) {
                DataAccess.Execute("ALTER TABLE M_RESERVATION ADD COLUMN CAST_STAFF_ID INTEGER NOT NULL DEFAULT 0;", dbname);
            }
            if (!HasColumn(dbname, "M_RESERVATION", "CAST_STAFF_NAME")) {
                DataAccess.Execute("ALTER TABLE M_RESERVATION ADD COLUMN CAST_STAFF_NAME TEXT NOT NULL DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_RESERVATION", "MEMO")) {
                DataAccess.Execute("ALTER TABLE M_RESERVATION ADD COLUMN MEMO TEXT NOT NULL DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_RESERVATION", "DELETE_FLG")) {
                DataAccess.Execute("ALTER TABLE M_RESERVATION ADD COLUMN DELETE_FLG INTEGER NOT NULL DEFAULT 0;", dbname);
            }

            if (firstCreate) {
                // 旧版は予約を T_RESERVATION （営業日DB）に保持していたため、新規作成時に一度だけ取り込む
                try {
                    // Scans the master file's folder for files matching ??????.db (six characters
                    // before the extension). Each file name is used as a database name for
                    // DataAccess and TableExists.
                    string directory = Path.GetDirectoryName(dbPath);
                    if (Directory.Exists(directory)) {
                        // The key set spans all scanned files, so a reservation found in several
                        // files is imported once.
                        HashSet<string> imported = new HashSet<string>();
                        foreach (string otherFile in Directory.GetFiles(directory, "??????.db")) {
                            string otherName = Path.GetFileName(otherFile);
                            if (!TableExists(otherName, "T_RESERVATION")) {
                                continue;
                            }

                            DataTable others = DataAccess.Select("SELECT * FROM T_RESERVATION ORDER BY RESERVATION_DATE, RESERVATION_ID", otherName);
                            foreach (DataRow r in others.Rows) {
                                string customerDate = r["RESERVATION_DATE"]?.ToString() ?? string.Empty;
                                string customerStart = r["START_TIME"]?.ToString() ?? string.Empty;
                                string customerName = r["CUSTOMER_NAME"]?.ToString() ?? string.Empty;
                                // The key is date|start|name: two rows with the same date, start
                                // time and customer name give the same key, and only the first one
                                // met in file order is kept. Rows with an empty date are skipped
                                // entirely.
                                string customerKey = customerDate + "|" + customerStart + "|" + customerName;
                                if (string.IsNullOrEmpty(customerDate) || !imported.Add(customerKey)) {
                                    continue;
                                }

                                // Imported rows get new ids, and their cast staff, memo and delete
                                // flag are reset. HEADCOUNT is raised to at least 1, so 0 becomes
                                // 1.
                                DataAccess.Execute(@"INSERT INTO M_RESERVATION
									  (CUSTOMER_ID, RESERVATION_DATE, START_TIME, END_TIME, HEADCOUNT, CUSTOMER_NAME, CUSTOMER_TEL, STATUS, PRIVATE_FLG, CAST_STAFF_ID, CAST_STAFF_NAME, MEMO, DELETE_FLG)
									  VALUES (@CUSTOMER_ID, @RESERVATION_DATE, @START_TIME, @END_TIME, @HEADCOUNT, @CUSTOMER_NAME, @CUSTOMER_TEL, @STATUS, @PRIVATE_FLG, 0, '', '', 0)",
									  new List<SQLiteParameter> {
										  DataAccess.CreateParameter("@CUSTOMER_ID", r["CUSTOMER_ID"].ToString().ToInt32()),
										  DataAccess.CreateParameter("@RESERVATION_DATE", customerDate),
										  DataAccess.CreateParameter("@START_TIME", customerStart),
										  DataAccess.CreateParameter("@END_TIME", r["END_TIME"]?.ToString() ?? string.Empty),
										  DataAccess.CreateParameter("@HEADCOUNT", Math.Max(1, r["HEADCOUNT"].ToString().ToInt32())),
										  DataAccess.CreateParameter("@CUSTOMER_NAME", customerName),
										  DataAccess.CreateParameter("@CUSTOMER_TEL", r["CUSTOMER_TEL"]?.ToString() ?? string.Empty),
										  DataAccess.CreateParameter("@STATUS", r["STATUS"].ToString().ToInt32()),
										  DataAccess.CreateParameter("@PRIVATE_FLG", r["PRIVATE_FLG"].ToString().ToInt32())
									  }, dbname);
                            }
                        }
                    }
                } catch (Exception ex) {
                    // A failure stops the import but is only logged. Reservations inserted before
                    // it remain, and because the table now exists, the import is not retried on a
                    // later start.
                    AppLogger.Error("旧T_RESERVATIONからの予約データ自動移行でエラー", ex);
                }
            }
        }

        // M_STAFF にバック・給与計算関連カラムを後追いで追加する
        public static void EnsureStaffBackColumns(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            // Without M_STAFF nothing is added, not even the payroll tables or default staff,
            // since those calls come after this return.
            if (!File.Exists(Functions.GetDatabaseFilePath(dbname)) || !TableExists(dbname, "M_STAFF")) {
                return;
            }

            // Each column is added only when missing, and existing staff rows take the listed
            // default; for example, NOMINATION_BACK_AMOUNT becomes 1000 and DRINK_BACK_RATE
            // becomes 10.
            if (!HasColumn(dbname, "M_STAFF", "NOMINATION_BACK_AMOUNT")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN NOMINATION_BACK_AMOUNT INTEGER NOT NULL DEFAULT 1000;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "JONAI_BACK_AMOUNT")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN JONAI_BACK_AMOUNT INTEGER NOT NULL DEFAULT 500;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "DOHAN_BACK_AMOUNT")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN DOHAN_BACK_AMOUNT INTEGER NOT NULL DEFAULT 2000;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "DRINK_BACK_RATE")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN DRINK_BACK_RATE INTEGER NOT NULL DEFAULT 10;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "BOTTLE_BACK_RATE")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN BOTTLE_BACK_RATE INTEGER NOT NULL DEFAULT 10;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "DRINK_BACK_AMOUNT")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN DRINK_BACK_AMOUNT INTEGER NOT NULL DEFAULT 200;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "BOTTLE_BACK_AMOUNT")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN BOTTLE_BACK_AMOUNT INTEGER NOT NULL DEFAULT 1000;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "REAL_NAME")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN REAL_NAME TEXT NOT NULL DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "TEL")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN TEL TEXT NOT NULL DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "STAFF_TYPE")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN STAFF_TYPE INTEGER NOT NULL DEFAULT 0;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "HOME_SHOP_NAME")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN HOME_SHOP_NAME TEXT NOT NULL DEFAULT '';", dbname);
            }

            // 給与計算用カラム
            if (!HasColumn(dbname, "M_STAFF", "HOURLY_WAGE")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN HOURLY_WAGE INTEGER NOT NULL DEFAULT 0;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "NIGHT_PREMIUM_FLG")) {
                // NIGHT_PREMIUM_FLG defaults to 1, so existing staff start with it set, while the
                // other payroll columns start at 0.
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN NIGHT_PREMIUM_FLG INTEGER NOT NULL DEFAULT 1;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "TRANSPORT_DAILY")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN TRANSPORT_DAILY INTEGER NOT NULL DEFAULT 0;", dbname);
            }
            // 税率 (%×100の整数)。既存DBは 0 で補完追加される
            if (!HasColumn(dbname, "M_STAFF", "TAX_RATE_X100")) {
                // On this scale a stored 1021 stands for 10.21 percent.
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN TAX_RATE_X100 INTEGER NOT NULL DEFAULT 0;", dbname);
            }
            if (!HasColumn(dbname, "M_STAFF", "WELFARE_FEE_DAILY")) {
                DataAccess.Execute("ALTER TABLE M_STAFF ADD COLUMN WELFARE_FEE_DAILY INTEGER NOT NULL DEFAULT 0;", dbname);
            }

            // 給与計算テーブル
            EnsurePayrollTables(dbname);

            // M_STAFF にデータが0件の場合、デフォルトスタッフ10名を自動投入
            EnsureDefaultStaff(dbname);
        }

        // 月次給与調整テーブル（スタッフ単位の手当・控除の手入力分）
        public static void EnsurePayrollTables(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            if (!File.Exists(Functions.GetDatabaseFilePath(dbname))) {
                return;
            }

            // One adjustment row per month and staff member, keyed by (YM, STAFF_ID); the table is
            // only created, never patched.
            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_PAYROLL_ADJUST"" (
	""YM""         TEXT NOT NULL,
	""STAFF_ID""   INTEGER NOT NULL,
	""ALLOWANCE""  INTEGER NOT NULL DEFAULT 0,
	""DEDUCTION""  INTEGER NOT NULL DEFAULT 0,
	""MEMO""       TEXT NOT NULL DEFAULT '',
	PRIMARY KEY(""YM"", ""STAFF_ID"")
);", dbname);

            // 給与の丸め単位（分）
            if (TableExists(dbname, "M_SHOP_SETTING")) {
                // Setting 97 is added with USE 1 only when M_SHOP_SETTING exists and has no row
                // with that id; an existing row keeps its values.
                if (!DataAccess.Exists("SELECT 1 FROM M_SHOP_SETTING WHERE ID = 97;", null, dbname)) {
                    DataAccess.Execute("INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (97, '給与丸め単位(1/15/30分)', 1);", dbname);
                }
            }
        }

        /// <summary>
        /// Inserts ten staff only when M_STAFF has no rows at all. They get fixed ids 1 to 10 and
        /// names from {0:00}, so id 7 becomes スタッフ07. The insert names REAL_NAME, TEL, STAFF_TYPE
        /// and HOME_SHOP_NAME, so those columns must already exist; EnsureStaffBackColumns adds
        /// them before calling this.
        /// </summary>
        public static void EnsureDefaultStaff(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            string dbPath = Functions.GetDatabaseFilePath(dbname);
            if (!File.Exists(dbPath) || !TableExists(dbname, "M_STAFF")) {
                return;
            }

            // Every row counts, deleted ones included, so a table whose staff were all
            // soft-deleted is not refilled.
            int count = DataAccess.SelectOne("SELECT COUNT(*) FROM M_STAFF;", null, dbname).ToInt32();
            if (count > 0) {
                return;
            }

            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder { DataSource = dbPath };
            string cStr = cs.ToString();

            // All ten inserts share one transaction and one reused command, so afterwards either
            // all ten rows exist or none.
            using (SQLiteConnection conn = new SQLiteConnection(cStr)) {
                conn.Open();
                using (SQLiteTransaction tx = conn.BeginTransaction()) {
                    using (SQLiteCommand insert = new SQLiteCommand(
                            "INSERT INTO M_STAFF (ID, NAME, BIRTHDAY, ENTRY_DATE, DELETE_FLG, REAL_NAME, TEL, STAFF_TYPE, HOME_SHOP_NAME) VALUES (@ID, @NAME, '', '', 0, '', '', 0, '');",
                            conn, tx)) {
                        SQLiteParameter idParam = insert.Parameters.Add("@ID", DbType.Int32);
                        SQLiteParameter nameParam = insert.Parameters.Add("@NAME", DbType.String);
                        for (int i = 1; i <= 10; i++) {
                            idParam.Value = i;
                            nameParam.Value = string.Format("スタッフ{0:00}", i);
                            insert.ExecuteNonQuery();
                        }
                    }
                    tx.Commit();
                }
            }
        }

        // 日ごとのトランザクションDB（例: 260513.db）に後から追加された
        // 指名スタッフ/キャスト/時間案内ステージ等のカラムを、
        // 既存DBに対して ALTER TABLE ADD COLUMN で補完する。
        public static void EnsureTransactionDbMigrated(string txDbName = "") {
            // Falls back to the current day database, not the master. If that name is also unset,
            // the method returns without touching anything.
            if (string.IsNullOrEmpty(txDbName)) {
                txDbName = CommonProperties.CurrentDatabase;
            }

            if (string.IsNullOrEmpty(txDbName)) {
                return;
            }

            string dbPath = Functions.GetDatabaseFilePath(txDbName);
            if (!File.Exists(dbPath)) {
                return;
            }

            // Each table is patched only if present, and each column only if missing, so this can
            // run on every open of a day file. Existing invoices get 0 or an empty string in the
            // new columns.
            if (TableExists(txDbName, "T_INVOICE")) {
                if (!HasColumn(txDbName, "T_INVOICE", "NOMINATION_STAFF_ID")) {
                    DataAccess.Execute("ALTER TABLE T_INVOICE ADD COLUMN NOMINATION_STAFF_ID INTEGER NOT NULL DEFAULT 0;", txDbName);
                }
                if (!HasColumn(txDbName, "T_INVOICE", "NOMINATION_STAFF_NAME")) {
                    DataAccess.Execute("ALTER TABLE T_INVOICE ADD COLUMN NOMINATION_STAFF_NAME TEXT NOT NULL DEFAULT '';", txDbName);
                }
                if (!HasColumn(txDbName, "T_INVOICE", "NOMINATION_TYPE")) {
                    DataAccess.Execute("ALTER TABLE T_INVOICE ADD COLUMN NOMINATION_TYPE INTEGER NOT NULL DEFAULT 0;", txDbName);
                }
                if (!HasColumn(txDbName, "T_INVOICE", "TIME_GUIDE_STAGE")) {
                    DataAccess.Execute("ALTER TABLE T_INVOICE ADD COLUMN TIME_GUIDE_STAGE INTEGER NOT NULL DEFAULT 0;", txDbName);
                }
                if (!HasColumn(txDbName, "T_INVOICE", "FEMALE_COUNT")) {
                    DataAccess.Execute("ALTER TABLE T_INVOICE ADD COLUMN FEMALE_COUNT INTEGER NOT NULL DEFAULT 0;", txDbName);
                }
            }

            // When these columns are added, existing detail rows get CAST_STAFF_ID 0 and an empty
            // CAST_STAFF_NAME.
            if (TableExists(txDbName, "T_DETAIL")) {
                if (!HasColumn(txDbName, "T_DETAIL", "CAST_STAFF_ID")) {
                    DataAccess.Execute("ALTER TABLE T_DETAIL ADD COLUMN CAST_STAFF_ID INTEGER NOT NULL DEFAULT 0;", txDbName);
                }
                if (!HasColumn(txDbName, "T_DETAIL", "CAST_STAFF_NAME")) {
                    DataAccess.Execute("ALTER TABLE T_DETAIL ADD COLUMN CAST_STAFF_NAME TEXT NOT NULL DEFAULT '';", txDbName);
                }
            }
        }

        // 棚卸機能用カラムを補完する（M_ITEM と 在庫/仕入テーブル）
        public static void EnsureInventorySchema(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            if (!File.Exists(Functions.GetDatabaseFilePath(dbname))) {
                return;
            }

            // The M_ITEM rebuilt by EnsureMigrated's transaction has none of these columns, so on
            // that path this call adds all of them with their defaults. On other paths only the
            // missing ones are added.
            if (TableExists(dbname, "M_ITEM")) {
                if (!HasColumn(dbname, "M_ITEM", "JAN_CODE")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN JAN_CODE TEXT NOT NULL DEFAULT '';", dbname);
                }
                if (!HasColumn(dbname, "M_ITEM", "COST_PRICE")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN COST_PRICE INTEGER NOT NULL DEFAULT 0;", dbname);
                }
                if (!HasColumn(dbname, "M_ITEM", "STOCK_MANAGE_FLG")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN STOCK_MANAGE_FLG INTEGER NOT NULL DEFAULT 0;", dbname);
                }
                if (!HasColumn(dbname, "M_ITEM", "STOCK_QTY")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN STOCK_QTY INTEGER NOT NULL DEFAULT 0;", dbname);
                }
                if (!HasColumn(dbname, "M_ITEM", "MIN_STOCK_QTY")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN MIN_STOCK_QTY INTEGER NOT NULL DEFAULT 0;", dbname);
                }
                if (!HasColumn(dbname, "M_ITEM", "TARGET_STOCK_QTY")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN TARGET_STOCK_QTY INTEGER NOT NULL DEFAULT 0;", dbname);
                }
                if (!HasColumn(dbname, "M_ITEM", "SUPPLIER_NAME")) {
                    DataAccess.Execute("ALTER TABLE M_ITEM ADD COLUMN SUPPLIER_NAME TEXT NOT NULL DEFAULT '';", dbname);
                }
            }

            // The purchase and stock-history logs are created empty in the database passed in. If
            // they already exist, even with other columns, they are left as they are.
            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""T_PURCHASE_LOG"" (
	""ID""            INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
	""PURCHASE_DATE"" TEXT NOT NULL,
	""ITEM_ID""       INTEGER NOT NULL,
	""ITEM_NAME""     TEXT NOT NULL,
	""JAN_CODE""      TEXT NOT NULL DEFAULT '',
	""QTY""           INTEGER NOT NULL,
	""UNIT_COST""     INTEGER NOT NULL DEFAULT 0,
	""TOTAL_COST""    INTEGER NOT NULL DEFAULT 0,
	""SUPPLIER_NAME"" TEXT NOT NULL DEFAULT '',
	""MEMO""          TEXT NOT NULL DEFAULT '',
	""CREATED_AT""    TEXT NOT NULL
);", dbname);

            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""T_STOCK_HISTORY"" (
	""ID""         INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
	""EVENT_TIME"" TEXT NOT NULL,
	""EVENT_TYPE"" TEXT NOT NULL,
	""ITEM_ID""    INTEGER NOT NULL,
	""ITEM_NAME""  TEXT NOT NULL,
	""DELTA_QTY""  INTEGER NOT NULL,
	""BEFORE_QTY"" INTEGER NOT NULL,
	""AFTER_QTY""  INTEGER NOT NULL,
	""REF_ID""     TEXT NOT NULL DEFAULT '',
	""MEMO""       TEXT NOT NULL DEFAULT ''
);", dbname);
        }

        // M_SHOP / M_SHOP_ADDR / M_SHOP_SNS / M_INVOICE / M_SEAT_TYPE / M_SEAT のコアスキーマを補完する
        // 旧版DBの旧スキーマでも最低限の動作（場所設定の表示・保存など）が行えるようにする
        public static void EnsureCoreMasterSchema(string dbname = "") {
            if (string.IsNullOrEmpty(dbname)) {
                dbname = CommonProperties.MasterDatabase;
            }

            if (!File.Exists(Functions.GetDatabaseFilePath(dbname))) {
                return;
            }

            // M_SHOP is created if absent, and each later column is added if missing. The 20:00
            // and 5:00 defaults fill both new tables and existing shop rows.
            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_SHOP"" (
	""ID""            INTEGER NOT NULL,
	""NAME""          TEXT NOT NULL DEFAULT '',
	""TEL""           TEXT NOT NULL DEFAULT '',
	""MAIL""          TEXT DEFAULT '',
	""OPEN_TIME""     TEXT DEFAULT '20:00',
	""CLOSE_TIME""    TEXT DEFAULT '5:00',
	""FOUNDING_DATE"" TEXT DEFAULT '',
	""INVOICE""       TEXT DEFAULT '',
	PRIMARY KEY(""ID"")
);", dbname);
            if (!HasColumn(dbname, "M_SHOP", "MAIL")) {
                DataAccess.Execute("ALTER TABLE M_SHOP ADD COLUMN MAIL TEXT DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_SHOP", "OPEN_TIME")) {
                DataAccess.Execute("ALTER TABLE M_SHOP ADD COLUMN OPEN_TIME TEXT DEFAULT '20:00';", dbname);
            }
            if (!HasColumn(dbname, "M_SHOP", "CLOSE_TIME")) {
                DataAccess.Execute("ALTER TABLE M_SHOP ADD COLUMN CLOSE_TIME TEXT DEFAULT '5:00';", dbname);
            }
            if (!HasColumn(dbname, "M_SHOP", "FOUNDING_DATE")) {
                DataAccess.Execute("ALTER TABLE M_SHOP ADD COLUMN FOUNDING_DATE TEXT DEFAULT '';", dbname);
            }
            if (!HasColumn(dbname, "M_SHOP", "INVOICE")) {
                DataAccess.Execute("ALTER TABLE M_SHOP ADD COLUMN INVOICE TEXT DEFAULT '';", dbname);
            }

            // The key is (ADDR_ID, SHOP_ID). This table and M_SHOP_SNS are only created, never
            // patched.
            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_SHOP_ADDR"" (
	""SHOP_ID""    INTEGER NOT NULL,
	""ADDR_ID""    INTEGER NOT NULL,
	""ADDR_TEXT""  TEXT NOT NULL DEFAULT '',
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""ADDR_ID"", ""SHOP_ID"")
);", dbname);

            DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS ""M_SHOP_SNS"" (
	""SHOP_ID""    INTEGER NOT NULL,
	""SNS_ID""     INTEGER NOT NULL,
	""SNS_TYPE""   INTEGER NOT NULL,
	""SNS_TEXT""   TEXT NOT NULL DEFAULT '',
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""SHOP_ID"", ""SNS_ID"")
);", dbname);

            // M_INVOICE
            if (!TableExists(dbname, "M_INVOICE")) {
                // A new M_INVOICE gets the three-column layout directly, with BILLED starting at
                // 0.
                DataAccess.Execute(@"
CREATE TABLE ""M_INVOICE"" (
	""INVOICE_ID"" INTEGER NOT NULL,
	""SUB_ID""     INTEGER NOT NULL,
	""BILLED""     INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""INVOICE_ID"")
);", dbname);
            } else if (!HasColumn(dbname, "M_INVOICE", "BILLED")) {
                // A table without BILLED is rebuilt. A CLOSED column, if present, becomes BILLED
                // with null read as 0; otherwise every invoice starts at 0. A null SUB_ID becomes
                // 0, and any other old column is dropped. Two old rows with the same INVOICE_ID
                // break the new primary key and make the copy throw.
                bool hasClosedColumn = HasColumn(dbname, "M_INVOICE", "CLOSED");
                string billedExpr = hasClosedColumn ? "IFNULL(CLOSED, 0)" : "0";

                DataAccess.ExecuteTransaction((conn, tx) => {
                    ExecuteNonQuery(conn, tx, "DROP TABLE IF EXISTS M_INVOICE_NEW;");
                    ExecuteNonQuery(conn, tx, @"
CREATE TABLE ""M_INVOICE_NEW"" (
	""INVOICE_ID"" INTEGER NOT NULL,
	""SUB_ID""     INTEGER NOT NULL,
	""BILLED""     INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""INVOICE_ID"")
);");
                    ExecuteNonQuery(conn, tx,
                        "INSERT INTO M_INVOICE_NEW (INVOICE_ID, SUB_ID, BILLED) SELECT INVOICE_ID, IFNULL(SUB_ID, 0), " + billedExpr + " FROM M_INVOICE;");
                    ExecuteNonQuery(conn, tx, "DROP TABLE M_INVOICE;");
                    ExecuteNonQuery(conn, tx, "ALTER TABLE M_INVOICE_NEW RENAME TO M_INVOICE;");
                }, dbname, false);
            }

            // M_SEAT_TYPE
            if (!TableExists(dbname, "M_SEAT_TYPE") || !HasColumn(dbname, "M_SEAT_TYPE", "DELETE_FLG")) {
                // A missing M_SEAT_TYPE, or one without DELETE_FLG, is dropped and recreated
                // empty, so the rows of such an old table are not kept. The count below then
                // reseeds it.
                DataAccess.ExecuteTransaction((conn, tx) => {
                    ExecuteNonQuery(conn, tx, "DROP TABLE IF EXISTS M_SEAT_TYPE;");
                    ExecuteNonQuery(conn, tx, @"
CREATE TABLE ""M_SEAT_TYPE"" (
	""TYPE_ID""    INTEGER NOT NULL,
	""TYPE_NAME""  TEXT NOT NULL,
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""TYPE_ID"" AUTOINCREMENT)
);");
                }, dbname, false);
            }
            // Only an empty table is seeded, with ids 1 to 5. Types 1 to 3 are written already
            // flagged deleted, and types 4 and 5 active. The default seats below use these
            // TYPE_IDs.
            if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_SEAT_TYPE;", dbname).ToInt32() == 0) {
                string[] seatTypeDefaults = {
                    "INSERT INTO M_SEAT_TYPE (TYPE_ID, TYPE_NAME, DELETE_FLG) VALUES (1, 'なし - 立ち呑み', 1);",
                    "INSERT INTO M_SEAT_TYPE (TYPE_ID, TYPE_NAME, DELETE_FLG) VALUES (2, 'なし - テイクアウト', 1);",
                    "INSERT INTO M_SEAT_TYPE (TYPE_ID, TYPE_NAME, DELETE_FLG) VALUES (3, 'なし - 配達', 1);",
                    "INSERT INTO M_SEAT_TYPE (TYPE_ID, TYPE_NAME, DELETE_FLG) VALUES (4, 'カウンター', 0);",
                    "INSERT INTO M_SEAT_TYPE (TYPE_ID, TYPE_NAME, DELETE_FLG) VALUES (5, 'テーブル', 0);"
                };
                foreach (string sql in seatTypeDefaults) {
                    DataAccess.Execute(sql, dbname);
                }
            }

            // M_SEAT
            if (!TableExists(dbname, "M_SEAT") || !HasColumn(dbname, "M_SEAT", "TYPE_ID") || !HasColumn(dbname, "M_SEAT", "SEAT_NAME")
                || !HasColumn(dbname, "M_SEAT", "SHORT_NAME") || !HasColumn(dbname, "M_SEAT", "STATUS")) {
                // As with seat types, a table missing any of the four checked columns is replaced
                // by an empty one. CAPACITY and DELETE_FLG are not checked.
                DataAccess.ExecuteTransaction((conn, tx) => {
                    ExecuteNonQuery(conn, tx, "DROP TABLE IF EXISTS M_SEAT;");
                    ExecuteNonQuery(conn, tx, @"
CREATE TABLE ""M_SEAT"" (
	""SEAT_ID""    INTEGER NOT NULL,
	""TYPE_ID""    INTEGER NOT NULL,
	""SEAT_NAME""  TEXT NOT NULL,
	""SHORT_NAME"" TEXT NOT NULL,
	""CAPACITY""   INTEGER NOT NULL DEFAULT 4,
	""STATUS""     TEXT NOT NULL DEFAULT '空席',
	""DELETE_FLG"" INTEGER NOT NULL DEFAULT 0,
	PRIMARY KEY(""SEAT_ID"" AUTOINCREMENT)
);");
                }, dbname, false);
            }
            // Runs only when no active seat has STATUS '空席'. An empty table gets eight seats, with
            // ids 1 to 3 flagged deleted. Otherwise only null or blank statuses are set to '空席',
            // and seats with any other status stay as they are.
            if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_SEAT WHERE DELETE_FLG = 0 AND STATUS = '空席';", dbname).ToInt32() == 0) {
                if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_SEAT;", dbname).ToInt32() == 0) {
                    string[] defaultSeatInserts = {
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (1, 1, 'なし - 立ち呑み', 'None', 0, '空席', 1);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (2, 2, 'なし - テイクアウト', 'Takeout', 0, '空席', 1);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (3, 3, 'なし - 配達', 'Delivery', 0, '空席', 1);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (4, 4, 'カウンター', 'C', 6, '空席', 0);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (5, 5, 'テーブル-1', 'T-1', 4, '空席', 0);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (6, 5, 'テーブル-2', 'T-2', 4, '空席', 0);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (7, 5, 'テーブル-3', 'T-3', 4, '空席', 0);",
                        "INSERT INTO M_SEAT (SEAT_ID, TYPE_ID, SEAT_NAME, SHORT_NAME, CAPACITY, STATUS, DELETE_FLG) VALUES (8, 5, 'テーブル-4', 'T-4', 4, '空席', 0);"
                    };
                    foreach (string sql in defaultSeatInserts) {
                        DataAccess.Execute(sql, dbname);
                    }
                } else {
                    DataAccess.Execute("UPDATE M_SEAT SET STATUS = '空席' WHERE STATUS IS NULL OR STATUS = '';", dbname);
                }
            }

            // M_CUSTOMER（存在する場合のみ列補完と初期顧客の追加を行う）
            if (TableExists(dbname, "M_CUSTOMER")) {
                if (!HasColumn(dbname, "M_CUSTOMER", "MAIL")) {
                    DataAccess.Execute("ALTER TABLE M_CUSTOMER ADD COLUMN MAIL TEXT DEFAULT '';", dbname);
                }
                if (!HasColumn(dbname, "M_CUSTOMER", "FAVORITE")) {
                    DataAccess.Execute("ALTER TABLE M_CUSTOMER ADD COLUMN FAVORITE INTEGER DEFAULT 0;", dbname);
                }
                // Customer id 1 is created if missing, with FAVORITE 1. MAIL and FAVORITE are
                // added just before because this insert names them.
                if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_CUSTOMER WHERE ID = 1;", dbname).ToInt32() == 0) {
                    DataAccess.Execute("INSERT INTO M_CUSTOMER (ID, NAME, KANA, COMPANY, BIRTHDAY, ADDRESS, TEL, MAIL, REMARKS, LAST_VISIT_DATE, DELIVERY_FLG, FAVORITE, DELETE_FLG) VALUES (1, 'ご新規', '', '', '', '', '', '', '', '', 0, 1, 0);", dbname);
                }
            }

            // M_SHOP_SETTING（既存行を壊さず、不足IDのみ補完）
            if (TableExists(dbname, "M_SHOP_SETTING")) {
                // INSERT OR IGNORE adds only the missing ids 91 to 96, so saved settings keep
                // their values.
                string[] mShopSettingDefaults = {
                    "INSERT OR IGNORE INTO M_SHOP_SETTING (ID, MEMO, USE, USE1, USE2) VALUES (91, 'テーブルチャージ', 0, 0, 0);",
                    "INSERT OR IGNORE INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (92, 'お通し', 0);",
                    "INSERT OR IGNORE INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (93, 'サービス料金', 1);",
                    "INSERT OR IGNORE INTO M_SHOP_SETTING (ID, MEMO, USE, USE1, USE2, USE3, VALUE1_FROM, VALUE1_TO, VALUE2_FROM, VALUE2_TO, VALUE3_FROM, VALUE3_TO, CONDITIONS) VALUES (94, '時間料金', 1, 1, 0, 0, 20, 48, 0, 0, 0, 0, 1);",
                    "INSERT OR IGNORE INTO M_SHOP_SETTING (ID, MEMO, USE, CONDITIONS) VALUES (95, 'カード決済手数料', 1, 1);",
                    "INSERT OR IGNORE INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (96, '配達', 0);"
                };
                foreach (string sql in mShopSettingDefaults) {
                    DataAccess.Execute(sql, dbname);
                }
            }
        }

        private static void EnsureViewExists(string dbname) {
            // Creates V_ITEM_LIST only when absent; unlike the migration paths, it does not
            // replace an existing definition.
            if (ViewExists(dbname, "V_ITEM_LIST")) {
                return;
            }

            DataAccess.Execute(CreateViewItemListSql, dbname);
        }

        private static bool HasColumn(string dbname, string tableName, string columnName) {
            DataTable dt = DataAccess.Select("PRAGMA table_info(" + tableName + ")", dbname);
            foreach (DataRow dr in dt.Rows) {
                if (string.Equals(dr["name"].ToString(), columnName, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        private static bool TableExists(string dbname, string tableName) {
            // Matches only sqlite_master entries of type table, so a view with the same name does
            // not count.
            return DataAccess.Exists(
                "SELECT name FROM sqlite_master WHERE type = 'table' AND name = @NAME",
                new List<SQLiteParameter> {
                    DataAccess.CreateParameter("@NAME", tableName)
                }, dbname);
        }

        private static bool ViewExists(string dbname, string viewName) {
            return DataAccess.Exists(
                "SELECT name FROM sqlite_master WHERE type = 'view' AND name = @NAME",
                new List<SQLiteParameter> {
                    DataAccess.CreateParameter("@NAME", viewName)
                }, dbname);
        }

        private static void ExecuteNonQuery(SQLiteConnection conn, SQLiteTransaction tx, string sql) {
            // The command is bound to the given transaction, so statements run through here commit
            // or roll back with it. The migration transaction and the ExecuteTransaction callbacks
            // both use this helper.
            using (SQLiteCommand command = new SQLiteCommand(sql, conn, tx)) {
                command.ExecuteNonQuery();
            }
        }
    }
}
