/*
 * Stores one on/off flag in the USE column of M_SHOP_SETTING row 99 and reads it back as a bool.
 * Load treats a missing row, an empty value or any read error as enabled, so the feature stays on
 * until false is saved. Save updates the row if it exists and inserts it otherwise, without
 * catching errors.
 */
using System.Data.SQLite;
using System.Collections.Generic;

namespace ObtaFen.Net.Classes
{
    public static class TimeGuideSetting
    {
        private const int SettingIdTimeGuide = 99;

        public static bool Load(string dbname = "")
        {
            try
            {
                string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
                const string sql = "SELECT USE FROM M_SHOP_SETTING WHERE ID = @ID";
                string val = DataAccess.SelectOne(sql,
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdTimeGuide) },
                    useDb);
                // No stored value means the setting was never saved, and the default here is on,
                // unlike the row-101 flag, which defaults to off.
                if (string.IsNullOrEmpty(val)) return true;
                // Only 1 reads as enabled, so a saved 0 or any other number turns it off.
                return val.ToInt32() == 1;
            }
            catch { return true; }
        }

        public static void Save(bool enabled, string dbname = "")
        {
            string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
            int use = enabled ? 1 : 0;

            bool exists = DataAccess.Exists("SELECT 1 FROM M_SHOP_SETTING WHERE ID = @ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdTimeGuide) },
                useDb);

            if (exists)
            {
                // Only USE and the fixed MEMO label are rewritten; other columns of the row are
                // left as they are.
                const string updSql = "UPDATE M_SHOP_SETTING SET USE = @USE, MEMO = @MEMO WHERE ID = @ID";
                DataAccess.Execute(updSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@USE", use),
                        DataAccess.CreateParameter("@MEMO", "終了10分前自動ご案内印刷"),
                        DataAccess.CreateParameter("@ID", SettingIdTimeGuide)
                    },
                    useDb);
            }
            else
            {
                const string insSql = "INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (@ID, @MEMO, @USE)";
                DataAccess.Execute(insSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@ID", SettingIdTimeGuide),
                        DataAccess.CreateParameter("@MEMO", "終了10分前自動ご案内印刷"),
                        DataAccess.CreateParameter("@USE", use)
                    },
                    useDb);
            }
        }
    }
}
