/*
 * Stores a printer name as text in the MEMO column of M_SHOP_SETTING row 102, not in the USE flag
 * the other settings read. Load trims the stored text and returns an empty string when the row is
 * missing, the value is null or the query throws. Save trims its input, turns null into an empty
 * string and upserts the row with USE fixed at 1.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace ObtaFen.Net.Classes
{
    public static class ReceiptPrinterSetting
    {
        private const int SettingIdReceiptPrinter = 102;

        public const string PreviewOnlyToken = "__PREVIEW_ONLY__";

        public static string Load(string dbname = "")
        {
            try
            {
                string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
                const string sql = "SELECT MEMO FROM M_SHOP_SETTING WHERE ID = @ID";
                string val = DataAccess.SelectOne(sql,
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdReceiptPrinter) },
                    useDb);
                // Trimming here matches Save, so the returned name never has leading or trailing
                // spaces.
                return val?.Trim() ?? string.Empty;
            }
            catch { return string.Empty; }
        }

        public static void Save(string printerNameOrEmpty, string dbname = "")
        {
            string useDb = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
            // A null argument is stored as an empty string, so this method never writes null into
            // MEMO.
            string memo = (printerNameOrEmpty ?? string.Empty).Trim();

            bool exists = DataAccess.Exists("SELECT 1 FROM M_SHOP_SETTING WHERE ID = @ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", SettingIdReceiptPrinter) },
                useDb);

            if (exists)
            {
                // USE is set to 1 on both paths even for an empty name; only MEMO carries the
                // choice.
                const string updSql = "UPDATE M_SHOP_SETTING SET USE = 1, MEMO = @MEMO WHERE ID = @ID";
                DataAccess.Execute(updSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@MEMO", memo),
                        DataAccess.CreateParameter("@ID", SettingIdReceiptPrinter)
                    },
                    useDb);
            }
            else
            {
                const string insSql = "INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (@ID, @MEMO, 1)";
                DataAccess.Execute(insSql,
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@ID", SettingIdReceiptPrinter),
                        DataAccess.CreateParameter("@MEMO", memo)
                    },
                    useDb);
            }
        }
    }
}
