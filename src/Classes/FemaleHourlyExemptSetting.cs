/*
 * Keeps one on/off flag in the USE column of M_SHOP_SETTING row 101. It follows the same read and
 * upsert pattern as the row-99 flag but with the opposite default: Load returns false for a
 * missing row, an empty value or any error. Save checks for the row, then updates USE and MEMO or
 * inserts a new row, and lets database errors propagate.
 */
using System.Data.SQLite;
using System.Collections.Generic;

namespace ObtaFen.Net.Classes
{
    public static class FemaleHourlyExemptSetting
    {
        private const int SettingIdFemaleHourlyExempt = 101;

        public static bool Load(string dbname = "")
        {
            try
            {
                string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
                const string sql = "SELECT USE FROM M_SHOP_SETTING WHERE ID = @ID";
                string val = DataAccess.SelectOne(sql,
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdFemaleHourlyExempt) },
                    useDb);
                // An empty result covers both a missing row and a blank USE value.
                if (string.IsNullOrEmpty(val)) return false; // 既定はOFF（未設定時は除外しない）
                // Only 1 enables the flag; a stored 0 or any other number reads as false.
                return val.ToInt32() == 1;
            }
            catch { return false; }
        }

        public static void Save(bool enabled, string dbname = "")
        {
            string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
            int use = enabled ? 1 : 0;

            // The check before writing keeps a single row for this ID. Both branches write the
            // same fixed MEMO label, so the row looks the same whichever branch ran.
            bool exists = DataAccess.Exists("SELECT 1 FROM M_SHOP_SETTING WHERE ID = @ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdFemaleHourlyExempt) },
                useDb);

            if (exists)
            {
                const string updSql = "UPDATE M_SHOP_SETTING SET USE = @USE, MEMO = @MEMO WHERE ID = @ID";
                DataAccess.Execute(updSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@USE", use),
                        DataAccess.CreateParameter("@MEMO", "男女来店時女性時間料金除外"),
                        DataAccess.CreateParameter("@ID", SettingIdFemaleHourlyExempt)
                    },
                    useDb);
            }
            else
            {
                const string insSql = "INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (@ID, @MEMO, @USE)";
                DataAccess.Execute(insSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@ID", SettingIdFemaleHourlyExempt),
                        DataAccess.CreateParameter("@MEMO", "男女来店時女性時間料金除外"),
                        DataAccess.CreateParameter("@USE", use)
                    },
                    useDb);
            }
        }
    }
}
