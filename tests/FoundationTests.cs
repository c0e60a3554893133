/*
 * Exercises the SQLite data layer and the business-day rules against throwaway databases.
 * DataAccess is checked for writes, parameter binding, reads, rollback and error logging.
 * BusinessDayHelper is checked for turning a clock time into a business date and a monthly
 * database file name, including carryover of a day still unbilled. Each test works inside a
 * TempWorkDir scope with relative paths such as DB and Logs.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ObtaFen.Net.Classes;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void DataAccess_WritesReadsAndRollsBackInTheDbFolder()
        {
            using (new TempWorkDir())
            {
                // Only the bare name t.db is passed; the File.Exists check below shows the file is
                // placed under the DB folder.
                Assert.True(DataAccess.Execute("CREATE TABLE T (ID INTEGER PRIMARY KEY, NAME TEXT)", "t.db"));
                var p = new List<SQLiteParameter> { DataAccess.CreateParameter("@name", "ボトル") };
                Assert.True(DataAccess.Execute("INSERT INTO T (NAME) VALUES (@name)", p, "t.db"));
                Assert.True(File.Exists(Path.Combine("DB", "t.db")));
                // ID 1 is the rowid SQLite gives the first row of an empty table with an INTEGER
                // PRIMARY KEY, and the result is compared as text.
                Assert.Equal("ボトル", DataAccess.SelectOne("SELECT NAME FROM T WHERE ID = 1", "t.db"));
                Assert.True(DataAccess.Exists("SELECT 1 FROM T", "t.db"));

                // The exception thrown inside the callback has to come back as a false return
                // rather than escape, or the assertions after the call would never run.
                bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
                {
                    DataAccess.ExecuteInTransaction(conn, tx, "INSERT INTO T (NAME) VALUES ('x')");
                    throw new InvalidOperationException("fail");
                }, "t.db", showErrorDialog: false);
                Assert.False(ok);
                // The count staying at 1 shows the insert made inside the failed transaction was
                // rolled back.
                Assert.Equal("1", DataAccess.SelectOne("SELECT COUNT(*) FROM T", "t.db"));
                // A failed query gives an empty answer and a line in the Logs folder.
                Assert.Equal(string.Empty, DataAccess.SelectOne("SELECT X FROM NO_SUCH_TABLE", "t.db"));
                Assert.NotEmpty(Directory.GetFiles("Logs"));
            }
        }

        [Fact]
        public void BusinessDay_FollowsOpeningTimeAndUnbilledCarryover()
        {
            using (new TempWorkDir())
            {
                DataAccess.Execute("CREATE TABLE M_SHOP (ID INTEGER, OPEN_TIME TEXT)", "m.db");
                DataAccess.Execute("INSERT INTO M_SHOP VALUES (1, '19:00')", "m.db");
                DataAccess.Execute("CREATE TABLE M_INVOICE (INVOICE_ID TEXT, BILLED INTEGER)", "m.db");

                // 03:00 belongs to the night that opened yesterday; 09:00 starts today's day.
                Assert.Equal("20250131", BusinessDayHelper.CalcCalendarBusinessDate("m.db", new DateTime(2025, 2, 1, 3, 0, 0)));
                // 09:00 is still before the 19:00 OPEN_TIME yet keeps its own calendar date, so
                // the day boundary lies between 03:00 and 09:00, not at the opening time.
                Assert.Equal("20250201", BusinessDayHelper.CalcCalendarBusinessDate("m.db", new DateTime(2025, 2, 1, 9, 0, 0)));

                var plain = BusinessDayHelper.ResolveBusinessDayAndDatabase("m.db", new DateTime(2025, 2, 1, 21, 0, 0));
                // With no unbilled invoice, the file name is the business date's year and month
                // followed by .db.
                Assert.Equal("202502.db", plain.DatabaseFileName);
                Assert.False(plain.IsUnclosedCarryover);

                // A day not closed yet keeps its date and month file.
                DataAccess.Execute("INSERT INTO M_INVOICE VALUES ('20250131', 0)", "m.db");
                var carried = BusinessDayHelper.ResolveBusinessDayAndDatabase("m.db", new DateTime(2025, 2, 1, 21, 0, 0));
                Assert.Equal("20250131", carried.BusinessDate);
                Assert.Equal("202501.db", carried.DatabaseFileName);
                Assert.True(carried.IsPastCalendarBusinessDay);
            }
        }
    }
}
