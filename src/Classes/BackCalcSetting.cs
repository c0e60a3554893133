/*
 * Reads and writes two on/off flags, kept in the USE1 and USE2 columns of one M_SHOP_SETTING row,
 * as DrinkIsFlat and BottleIsFlat. Load returns both flags false when the row is missing or the
 * read fails. Save looks for the row first and then updates or inserts it, and it does not catch
 * database errors.
 */
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;

namespace ObtaFen.Net.Classes
{
    public class BackCalcSetting
    {
        /// <summary>
        /// Key of the M_SHOP_SETTING row for this setting; the other setting classes keep their own
        /// rows in the same table under other IDs.
        /// </summary>
        private const int SettingIdBackMode = 98;

        public bool DrinkIsFlat { get; set; }
        public bool BottleIsFlat { get; set; }

        public static BackCalcSetting Load(string dbname = "")
        {
            var result = new BackCalcSetting { DrinkIsFlat = false, BottleIsFlat = false };
            try
            {
                // A null or empty dbname falls back to the master database, as in every method
                // here.
                string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
                const string sql = "SELECT USE1, USE2 FROM M_SHOP_SETTING WHERE ID = @ID";
                DataTable dt = DataAccess.Select(sql,
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdBackMode) },
                    useDb);
                if (dt.Rows.Count > 0)
                {
                    // Only a stored 1 counts as on; 0 or any other number reads as off.
                    result.DrinkIsFlat = dt.Rows[0]["USE1"].ToString().ToInt32() == 1;
                    result.BottleIsFlat = dt.Rows[0]["USE2"].ToString().ToInt32() == 1;
                }
            }
            catch { /* 失敗時は既定値 false */ }

            return result;
        }

        public static void Save(bool drinkIsFlat, bool bottleIsFlat, string dbname = "")
        {
            string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
            int u1 = drinkIsFlat ? 1 : 0;
            int u2 = bottleIsFlat ? 1 : 0;

            // The existence check chooses between UPDATE and INSERT, so only one row is kept for
            // this ID.
            bool exists = DataAccess.Exists("SELECT 1 FROM M_SHOP_SETTING WHERE ID = @ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdBackMode) },
                useDb);

            if (exists)
            {
                // The update also forces USE to 1 and rewrites the fixed MEMO label, so an
                // existing row ends up like a newly inserted one.
                const string updSql =
                    "UPDATE M_SHOP_SETTING SET USE = 1, USE1 = @USE1, USE2 = @USE2, MEMO = @MEMO WHERE ID = @ID";
                DataAccess.Execute(updSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@USE1", u1),
                        DataAccess.CreateParameter("@USE2", u2),
                        DataAccess.CreateParameter("@MEMO", "キャストバック計算方式"),
                        DataAccess.CreateParameter("@ID", SettingIdBackMode)
                    },
                    useDb);
            }
            else
            {
                const string insSql =
                    "INSERT INTO M_SHOP_SETTING (ID, MEMO, USE, USE1, USE2) VALUES (@ID, @MEMO, 1, @USE1, @USE2)";
                DataAccess.Execute(insSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@ID", SettingIdBackMode),
                        DataAccess.CreateParameter("@MEMO", "キャストバック計算方式"),
                        DataAccess.CreateParameter("@USE1", u1),
                        DataAccess.CreateParameter("@USE2", u2)
                    },
                    useDb);
            }
        }
    }
}
