/*
 * Runs SQL against SQLite database files kept in a DB folder under the process's current working
 * directory. Every public method opens and closes its own connection per call, and an empty
 * database name falls back to CommonProperties.MasterDatabase. Exists, Select and SelectOne log
 * failures and return false or an empty value, while Execute also shows the error to the user.
 * ExecuteTransaction hands one connection and transaction to a callback, which runs its statements
 * through ExecuteInTransaction and SelectOneInTransaction, then commits or rolls back. Compact and
 * CreateInsertQuery are built on Execute and Select.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ObtaFen.Net.Forms;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// Stateless static helper; all members are static and no connection is kept between calls.
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// 接続文字列を生成する
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        private static string CreateConnectionString(string dbname)
        {
            // The path is resolved against the current working directory, not the executable's
            // folder, so a working-directory change opens a different file; for example dbname
            // "pos.db" under C:\App becomes C:\App\DB\pos.db.
            var datasource = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "DB"), dbname);
            // Only DataSource is set, so every other connection option keeps the provider default.
            return new SQLiteConnectionStringBuilder { DataSource = datasource }.ToString();
        }

        /// <summary>
        /// パラメータを作成する
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static SQLiteParameter CreateParameter(string name, Object value)
        {
            // A C# null is replaced by DBNull.Value so that the parameter is bound as SQL NULL.
            return new SQLiteParameter { ParameterName = name, Value = value ?? DBNull.Value };
        }
        /// <summary>
        /// 指定したSQLにレコードがあるかを返す
        /// </summary>
        /// <param name="Query"></param>
        /// <returns></returns>
        public static bool Exists(string Query, string dbname = "")
        {
            return Exists(Query, null, dbname);
        }

        /// <summary>
        /// 指定したSQLにレコードがあるかを返す
        /// </summary>
        /// <param name="Query"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public static bool Exists(string Query, List<SQLiteParameter> Parameters, string dbname = "")
        {
            // Null and empty names are treated the same way and both select the master database.
            if (string.IsNullOrEmpty(dbname))
            {
                dbname = CommonProperties.MasterDatabase;
            }
            try
            {
                using (var conn = new SQLiteConnection(CreateConnectionString(dbname)))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(Query, conn))
                    {
                        if (Parameters != null)
                        {
                            foreach (var param in Parameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                        }

                        using (var reader = cmd.ExecuteReader())
                        {
                            // Read returns true as soon as the first row exists, so only the row
                            // count matters and the selected columns are never looked at.
                            return reader.Read();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("DataAccess.Exists failed (" + dbname + ") SQL=" + Query, ex);
                // A failed query also returns false, so callers can't tell an error from a query
                // with no rows.
                return false;
            }
        }

        /// <summary>
        /// SQLを実行してDataTableを返す
        /// </summary>
        /// <param name="Query"></param>
        /// <returns></returns>
        public static DataTable Select(string Query, string dbname = "")
        {
            return Select(Query, null, dbname);
        }

        /// <summary>
        /// SQLを実行してDataTableを返す
        /// </summary>
        /// <param name="Query"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public static DataTable Select(string Query, List<SQLiteParameter> Parameters, string dbname = "")
        {
            if (string.IsNullOrEmpty(dbname))
            {
                dbname = CommonProperties.MasterDatabase;
            }
            // Created outside the try so that the same table is filled and returned on success.
            var table = new DataTable();
            try
            {
                using (var conn = new SQLiteConnection(CreateConnectionString(dbname)))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = Query;

                        if (Parameters != null)
                        {
                            foreach (var param in Parameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                        }

                        using (var adapter = new SQLiteDataAdapter(cmd))
                        {
                            // Fill builds the table's columns from the result set, so a successful
                            // query with no rows still returns its column layout.
                            adapter.Fill(table);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("DataAccess.Select failed (" + dbname + ") SQL=" + Query, ex);
                // On failure the result is a new table with no columns at all, unlike an empty but
                // successful result.
                return new DataTable();
            }

            return table;
        }

        /// <summary>
        /// 一行一列で取得する
        /// </summary>
        /// <param name="Query"></param>
        /// <returns></returns>
        public static string SelectOne(string Query, string dbname = "")
        {
            return SelectOne(Query, null, dbname);
        }

        /// <summary>
        /// 一行一列で取得する
        /// </summary>
        /// <param name="Query"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public static string SelectOne(string Query, List<SQLiteParameter> Parameters, string dbname = "")
        {
            if (string.IsNullOrEmpty(dbname))
            {
                dbname = CommonProperties.MasterDatabase;
            }
            try
            {
                using (var conn = new SQLiteConnection(CreateConnectionString(dbname)))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = Query;

                        if (Parameters != null)
                        {
                            foreach (var param in Parameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                        }

                        // ExecuteScalar returns the first column of the first row, null when there
                        // are no rows and DBNull.Value when that value is SQL NULL.
                        var result = cmd.ExecuteScalar();

                        if (result == null || result == DBNull.Value)
                        {
                            // No row, a NULL value and a failure all map to string.Empty, so the
                            // empty string is the only "nothing found" signal.
                            return string.Empty;
                        }

                        return result.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("DataAccess.SelectOne failed (" + dbname + ") SQL=" + Query, ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs a statement without parameters on the given or default database.
        /// </summary>
        public static bool Execute(string Query, string dbname = "")
        {
            return Execute(Query, null, dbname);
        }

        public static bool Execute(string Query, List<SQLiteParameter> Parameters, string dbname = "")
        {
            if (string.IsNullOrEmpty(dbname))
            {
                dbname = CommonProperties.MasterDatabase;
            }
            try
            {
                using (var conn = new SQLiteConnection(CreateConnectionString(dbname)))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = Query;

                        if (Parameters != null)
                        {
                            foreach (var param in Parameters)
                            {
                                cmd.Parameters.Add(param);
                            }
                        }

                        // The affected row count is discarded, so true means the statement ran
                        // without error even if it changed zero rows.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("DataAccess.Execute failed (" + dbname + ") SQL=" + Query, ex);
                // Unlike the query methods, a failed command is also shown to the user in a
                // message box.
                FormMessageBox.Show(ex.Message, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// トランザクション付きで複数のSQLを実行する。例外時はロールバック。
        /// </summary>
        /// <param name="work">接続とトランザクションを受け取りSQLを実行する処理</param>
        /// <param name="dbname">対象DB</param>
        /// <param name="showErrorDialog">失敗時にエラーダイアログを表示するか</param>
        public static bool ExecuteTransaction(Action<SQLiteConnection, SQLiteTransaction> work, string dbname = "", bool showErrorDialog = true)
        {
            if (string.IsNullOrEmpty(dbname))
            {
                dbname = CommonProperties.MasterDatabase;
            }
            try
            {
                using (var conn = new SQLiteConnection(CreateConnectionString(dbname)))
                {
                    conn.Open();
                    using (var tx = conn.BeginTransaction())
                    {
                        try
                        {
                            // The callback must issue its commands on this conn with this tx,
                            // normally through ExecuteInTransaction, so they all join the same
                            // transaction.
                            work(conn, tx);
                            tx.Commit();
                            // Returning inside the using blocks still disposes the transaction and
                            // then the connection after the commit.
                            return true;
                        }
                        catch (Exception exInner)
                        {
                            // Rollback errors are swallowed so that the callback's exception, or a
                            // failed Commit, is the one that is logged and shown.
                            try { tx.Rollback(); } catch { }
                            AppLogger.Error("DataAccess.ExecuteTransaction rolled back (" + dbname + ")", exInner);
                            if (showErrorDialog)
                            {
                                FormMessageBox.Show("データベース更新中にエラーが発生したためロールバックしました。\n" + exInner.Message, MessageBoxIcon.Error);
                            }
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the connection or starting the transaction fails, since
                // exceptions from the callback and from Commit are handled by the inner catch.
                AppLogger.Error("DataAccess.ExecuteTransaction connection failed (" + dbname + ")", ex);
                if (showErrorDialog)
                {
                    FormMessageBox.Show("データベース接続エラーが発生しました。\n" + ex.Message, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// 指定した接続/トランザクション上でSQLを実行する（ExecuteTransaction の work 内から使用）
        /// </summary>
        /// <returns>影響行数</returns>
        public static int ExecuteInTransaction(SQLiteConnection conn, SQLiteTransaction tx, string query, List<SQLiteParameter> parameters = null)
        {
            // No catch here, so any exception reaches ExecuteTransaction's inner catch and rolls
            // back the whole transaction.
            using (var cmd = new SQLiteCommand(query, conn, tx))
            {
                if (parameters != null)
                {
                    foreach (var p in parameters)
                    {
                        cmd.Parameters.Add(p);
                    }
                }
                // Returns the affected row count so the callback can check, for example, that an
                // update hit exactly one row.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 指定した接続/トランザクション上でスカラー値を取得する
        /// </summary>
        public static string SelectOneInTransaction(SQLiteConnection conn, SQLiteTransaction tx, string query, List<SQLiteParameter> parameters = null)
        {
            using (var cmd = new SQLiteCommand(query, conn, tx))
            {
                if (parameters != null)
                {
                    foreach (var p in parameters)
                    {
                        cmd.Parameters.Add(p);
                    }
                }
                var result = cmd.ExecuteScalar();
                // Uses the same mapping as SelectOne: no row or SQL NULL becomes string.Empty, but
                // exceptions propagate instead of being logged.
                return (result == null || result == DBNull.Value) ? string.Empty : result.ToString();
            }
        }

        /// <summary>
        /// DBを最適化（VACUUM）する
        /// </summary>
        public static void Compact()
        {
            // Passing "" makes Execute use the master database; VACUUM runs here as its own
            // statement outside any transaction.
            Execute("vacuum", "");

            // The current database is vacuumed only when a name is set, and each failed vacuum
            // shows its own error dialog through Execute.
            if (!string.IsNullOrEmpty(CommonProperties.CurrentDatabase))
            {
                Execute("vacuum", CommonProperties.CurrentDatabase);
            }
        }

        /// <summary>
        /// Insert文を作成する
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public static string CreateInsertQuery(string TableName, string dbname = "")
        {
            if (string.IsNullOrEmpty(dbname))
            {
                dbname = CommonProperties.MasterDatabase;
            }
            var rows = DataAccess.Select("PRAGMA table_info(" + TableName + ")", dbname).AsEnumerable().ToList();
            StringBuilder sb = new StringBuilder();
            // No column list is written, so the parameters bind by position to the table's columns
            // in declared order.
            sb.AppendLine("INSERT INTO " + TableName);
            sb.AppendLine("VALUES");
            sb.AppendLine("(");

            foreach (var row in rows)
            {
                sb.Append("@" + row["name"].ToString());
                // Each row is compared by reference with the last row, so every name except the
                // last gets a comma; for columns id and name the result is "(", "@id,", "@name)".
                if (!row.Equals(rows.LastOrDefault()))
                {
                    sb.AppendLine(",");
                }
            }

            // With no columns, for example after a failed lookup, the statement ends up as INSERT
            // INTO name VALUES ( ).
            sb.AppendLine(")");

            return sb.ToString();
        }
    }
}
