/*
 * Runs SqlServerDBHelper against a server process that SqlServerStandInFixture starts before the
 * tests. The fixture reads the port from the decrypted connection string, then runs "mono
 * SqlServerStandIn.exe" over a freshly deleted SQLite file and waits for its first output line.
 * IClassFixture shares that one process across the class, and Dispose releases pooled connections
 * before killing it. Each test creates its own table through NewHelper, so no test sees another's
 * rows. The tests also check the failure results: false from connect, an empty DataSet, 0 from an
 * update, a rolled-back batch and a null scalar.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using CommonFunc;
using Xunit;

namespace CommonFunc.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in of stubs/ on the port that config\ConnectionConfig.Config
    /// names, over a new SQLite file, and stops it after the tests.
    /// </summary>
    public class SqlServerStandInFixture : IDisposable
    {
        /// <summary>
        /// The process is kept so Dispose can kill it.
        /// </summary>
        private readonly Process server;

        public SqlServerStandInFixture()
        {
            string port = new SqlConnectionStringBuilder(SqlDataObject.GetSqlConnectionString).DataSource.Split(',')[1];
            string database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.db");
            // Deleting the file first stops the create table statements from colliding with tables
            // left by an earlier run.
            File.Delete(database);
            ProcessStartInfo start = new ProcessStartInfo("mono", "SqlServerStandIn.exe \"" + database + "\" " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            server = Process.Start(start);
            // ReadLine blocks until the server writes its first line, and null means the process
            // ended without output.
            if (server.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("the SQL Server stand-in did not start");
            }
        }

        public void Dispose()
        {
            // Pooled connections are released before the server process goes away.
            SqlConnection.ClearAllPools();
            server.Kill();
            server.WaitForExit();
        }
    }

    public class SqlServerDBHelperTests : IClassFixture<SqlServerStandInFixture>
    {
        /// <summary>
        /// Each test passes its own table name; the helper inserts row 1 as ("a", 1.5) and row 2 as
        /// ("b", NULL).
        /// </summary>
        private static SqlServerDBHelper NewHelper(string table)
        {
            SqlServerDBHelper db = new SqlServerDBHelper(SqlDataObject.GetSqlConnectionString);
            db.executeUpdate("create table " + table + " (id integer primary key, name text, qty real)");
            string insert = "insert into " + table + " values (@id, @name, @qty)";
            db.executeUpdate(insert, new SqlParameter("@id", 1), new SqlParameter("@name", "a"), new SqlParameter("@qty", 1.5));
            db.executeUpdate(insert, new SqlParameter("@id", 2), new SqlParameter("@name", "b"), new SqlParameter("@qty", DBNull.Value));
            return db;
        }

        /// <summary>
        /// The shipped settings with a port on which nothing listens.
        /// </summary>
        private static string NowhereConnectionString()
        {
            SqlConnectionStringBuilder nowhere = new SqlConnectionStringBuilder(SqlDataObject.GetSqlConnectionString);
            // Nothing is expected to listen on port 1, so connecting there fails.
            nowhere.DataSource = "127.0.0.1,1";
            return nowhere.ConnectionString;
        }

        [Fact]
        public void ConnectOpensChecksAndClosesTheConnection()
        {
            SqlServerDBHelper db = new SqlServerDBHelper(SqlDataObject.GetSqlConnectionString);

            // connect opens the connection and returns true, and connectionState reports its
            // state.
            Assert.True(db.connect());
            Assert.Equal(ConnectionState.Open, db.connectionState);
            db.close();
            Assert.Equal(ConnectionState.Closed, db.connectionState);
            // CheckConnection reopens a closed connection.
            db.CheckConnection();
            Assert.Equal(ConnectionState.Open, db.connectionState);
            db.close();

            // An unreachable server makes connect return false rather than throw, and Connect
            // Timeout=5 bounds the wait.
            Assert.False(new SqlServerDBHelper(NowhereConnectionString()).connect());
        }

        [Fact]
        public void QueryWithParameterFillsDataSet()
        {
            SqlServerDBHelper db = NewHelper("query_items");

            DataSet ds = db.getDataSet("select id, name, qty from query_items where name = @name", new SqlParameter("@name", "a"));

            DataRow row = (DataRow)Assert.Single(ds.Tables[0].Rows);
            // The id comes back as a long and qty as a double.
            Assert.Equal(1L, row["id"]);
            Assert.Equal("a", row["name"]);
            Assert.Equal(1.5, row["qty"]);
            // A failing query gives a DataSet with no tables instead of throwing.
            Assert.Empty(db.getDataSet("select * from missing_table").Tables);
            db.close();
        }

        [Fact]
        public void UpdateReturnsRowsAffectedAndZeroOnFailure()
        {
            SqlServerDBHelper db = NewHelper("update_items");

            // The update without a where clause changes both rows, so it returns 2.
            Assert.Equal(2, db.executeUpdate("update update_items set qty = 3"));
            Assert.Equal(1, db.executeUpdate("update update_items set name = @name where id = @id", new SqlParameter("@name", "z"), new SqlParameter("@id", 2)));
            Assert.Equal("z", db.getScalar("select name from update_items where id = @id", new SqlParameter("@id", 2)));
            // A failing statement returns 0 rather than throwing.
            Assert.Equal(0, db.executeUpdate("update missing_table set qty = 1"));
            db.close();
        }

        [Fact]
        public void DataTableChangesAreSaved()
        {
            SqlServerDBHelper db = NewHelper("table_items");
            DataTable dt = db.getDataSet("select id, name, qty from table_items").Tables[0];
            dt.Rows[0]["name"] = "changed";
            dt.Rows[1].Delete();
            dt.Rows.Add(3L, "new", 2.25);

            // The select passed here matches the one that filled dt; after saving, the edited
            // row's state is Unchanged.
            db.updateDataTable(dt, "select id, name, qty from table_items");

            Assert.Equal(DataRowState.Unchanged, dt.Rows[0].RowState);
            DataTable saved = db.getDataSet("select id, name, qty from table_items order by id").Tables[0];
            // Row 1 was changed, row 2 deleted and row 3 added, which leaves ids 1 and 3.
            Assert.Equal(2, saved.Rows.Count);
            Assert.Equal("changed", saved.Rows[0]["name"]);
            Assert.Equal(3L, saved.Rows[1]["id"]);
            Assert.Equal(2.25, saved.Rows[1]["qty"]);
            db.close();
        }

        [Fact]
        public void BatchCommitsAllOrRollsAllBack()
        {
            SqlServerDBHelper db = NewHelper("batch_items");

            // A blank entry does not fail the batch; after it, ids 2 and 3 remain.
            Assert.True(db.executeBatchSql(new List<string> { "insert into batch_items values (3, 'c', 1)", " ", "delete from batch_items where id = 1" }));
            // The second statement fails, so the insert of id 4 is rolled back with it.
            Assert.False(db.executeBatchSql(new List<string> { "insert into batch_items values (4, 'd', 1)", "insert into missing_table values (1)" }));
            // A null entry fails the batch too, and the connection is left without a pending transaction.
            Assert.False(db.executeBatchSql(new List<string> { "insert into batch_items values (5, 'e', 1)", null }));

            // A count of 2 shows that ids 4 and 5 were not kept.
            Assert.Equal(2L, db.getScalar("select count(*) from batch_items"));
            // Row 2's NULL qty comes back as DBNull.Value, not null.
            Assert.Equal(DBNull.Value, db.getScalar("select qty from batch_items where id = 2"));
            db.close();
        }

        [Fact]
        public void ScalarIsTheFirstCellOrNullWithoutConnection()
        {
            SqlServerDBHelper db = NewHelper("scalar_items");

            Assert.Equal("b", db.getScalar("select name from scalar_items where id = @id order by id", new SqlParameter("@id", 2)));
            // A query matching no row gives null.
            Assert.Null(db.getScalar("select name from scalar_items where id = 9"));
            db.close();

            // With no reachable server getScalar gives null instead of throwing.
            Assert.Null(new SqlServerDBHelper(NowhereConnectionString()).getScalar("select 1"));
        }
    }
}
