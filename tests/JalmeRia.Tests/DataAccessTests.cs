/*
 * Exercises the dbHelper and dbHelperStatic calls against the seeded database. Each test's
 * constructor resets the rows and re-creates three helper procedures: one returns two result sets,
 * one has INOUT and OUT parameters, and one always raises an error. Tests pass SqlParameter arrays
 * to the helpers. They check tables, data sets, scalars, written-back output values, bulk copies,
 * and the error numbers that reach the caller as SqlException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess;
using Xunit;

namespace JalmeRia.Tests
{
    /// <summary>
    /// The data-access helpers against MariaDB through the SQL Server stand-in.
    /// </summary>
    public class DataAccessTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from the seed rows and
        /// the current procedures; CREATE OR REPLACE lets the script run again each time.
        /// </summary>
        public DataAccessTests()
        {
            Db.Reset();
            Db.Run(@"CREATE OR REPLACE PROCEDURE test_two_sets(IN n INT) BEGIN SELECT n AS a, 'first' AS b; SELECT 'second' AS c, 2.5 AS d; END;
CREATE OR REPLACE PROCEDURE test_add_district(IN name VARCHAR(100), INOUT newId INT, OUT note VARCHAR(50))
BEGIN INSERT INTO districts (district_name) VALUES (name); SET newId = LAST_INSERT_ID(), note = CONCAT('added ', name); END;
CREATE OR REPLACE PROCEDURE test_fail() BEGIN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'vehicle is busy'; END;");
        }

        [Fact]
        public void ProcedureTableTakesIntLongStringAndNullParameters()
        {
            // One call mixes int, string, long and null values; the seeded session from 08:00 to
            // 16:00 gives the 8 work hours checked below.
            var pars = new[]
            {
                new SqlParameter("@mode", 3), new SqlParameter("@district", "Pune"), new SqlParameter("@PEId", 1L),
                new SqlParameter("@startdate", "2026-12-01 00:00"), new SqlParameter("@enddate", "2026-12-05 00:00"),
                new SqlParameter("@vehicle", null)
            };
            DataTable dt = new dbHelper().Return_SP_WithParam("proc_workhourreport", pars);
            Assert.Single(dt.Rows);
            Assert.Equal("Asha", dt.Rows[0]["Employee"]);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), dt.Rows[0]["StartTime"]);
            Assert.Equal(8m, dt.Rows[0]["WorkHours"]);

            // The 30 comes from the displayInterval of the seeded tester account.
            DataTable login = dbHelperStatic.getData("proc_Login", new[] { new SqlParameter("@username", "tester"), new SqlParameter("@password", "secret") });
            Assert.Equal(30, login.Rows[0]["displayInterval"]);
        }

        [Fact]
        public void DataSetAndScalarsReadEveryResultSet()
        {
            // n = 7 is echoed as the first column of the first set, which is the value the Int and
            // string helpers return below.
            var pars = new[] { new SqlParameter("@n", 7) };
            DataSet ds = new dbHelper().ReturnDataSet_SP_WithParam("test_two_sets", pars);
            // Each SELECT inside the procedure becomes its own table.
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal("second", ds.Tables[1].Rows[0]["c"]);
            Assert.Equal(2.5m, ds.Tables[1].Rows[0]["d"]);
            Assert.Equal(2, dbHelperStatic.ReturnDataSet_SP_WithParam("test_two_sets", pars).Tables.Count);
            Assert.Equal(7, new dbHelper().Return_Int_SP_WithParam("test_two_sets", pars));
            Assert.Equal("7", new dbHelper().Return_string_SP_WithParam("test_two_sets", pars));
            Assert.Equal("7", dbHelperStatic.Return_string_SP_WithParam("test_two_sets", pars));
            // Without parameters the procedure's n arrives as NULL.
            Assert.Equal("first", new dbHelper().Return_SP_WithOutParam("test_two_sets").Rows[0]["b"]);
            // The NULL first cell of the first set comes back as an empty string rather than null.
            Assert.Equal("", new dbHelper().Return_string_SP_WithOutParam("test_two_sets"));
        }

        [Fact]
        public void ExecuteStoredProcWritesBackOutputsAndNonReturnCallRuns()
        {
            // The InputOutput value starts at 0; after the call it holds the id the procedure took
            // from LAST_INSERT_ID.
            var newId = new SqlParameter("@newId", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = 0 };
            var note = new SqlParameter("@note", SqlDbType.NVarChar, 50) { Direction = ParameterDirection.Output };
            int affected = new dbHelper().ExecuteStoredProc("test_add_district", new SqlParameter("@name", "Satara"), newId, note);
            // The single INSERT inside the procedure counts as one affected row.
            Assert.Equal(1, affected);
            Assert.Equal("added Satara", note.Value);
            Assert.Equal(Convert.ToInt32(Db.Run("SELECT PK_districtid FROM districts WHERE district_name = 'Satara'")), newId.Value);

            // The OUT note is left out here; this call only has to run and insert.
            new dbHelper().NonRturn_SP_WithParam("test_add_district", new[] { new SqlParameter("@name", "Wardha"), new SqlParameter("@newId", 0) });
            // COUNT(*) comes back as a long, hence 1L.
            Assert.Equal(1L, Db.Run("SELECT COUNT(*) FROM districts WHERE district_name = 'Wardha'"));
        }

        [Fact]
        public void BulkInsertCopiesRowsIntoTable()
        {
            var table = new DataTable();
            // Columns added without a type are strings; the columns added after them carry numeric
            // and date types.
            foreach (var c in new[] { "VehicleId", "VehicleName", "DistrictId", "VehicleType", "Status" }) table.Columns.Add(c);
            table.Columns.Add("Latitude", typeof(double));
            table.Columns.Add("Longitude", typeof(double));
            table.Columns.Add("Speed", typeof(double));
            table.Columns.Add("EmsoGpsActive", typeof(int));
            table.Columns.Add("PilotGpsActive", typeof(int));
            table.Columns.Add("LastReceived", typeof(DateTime));
            for (int i = 0; i < 12; i++)
            {
                // The LIKE and date filters in the count below separate these twelve rows from the
                // three seeded vehicles.
                table.Rows.Add(0, "BK-" + i, 2, "BLS", "Available", 19.5, 73.1, 0.0, 1, 0, new DateTime(2026, 12, 4, 10, 0, i));
            }
            new dbHelper().BulkInsert(table, 5, "vehicles");
            Assert.Equal(12L, Db.Run("SELECT COUNT(*) FROM vehicles WHERE VehicleName LIKE 'BK-%' AND LastReceived >= '2026-12-04 10:00:00'"));
            // A failed copy reaches the caller.
            Assert.ThrowsAny<Exception>(() => new dbHelper().BulkInsert(table, 5, "no_such_table"));
        }

        [Fact]
        public void ServerErrorsArriveAsSqlException()
        {
            var helper = new dbHelper();
            // Each case must surface as SqlException with the Number the client reports: a raised
            // error, an unknown procedure, and a parameter the procedure does not declare.
            Assert.Equal(50000, Assert.Throws<SqlException>(() => helper.Return_SP_WithParam("test_fail", new SqlParameter[0])).Number);
            Assert.Equal(2812, Assert.Throws<SqlException>(() => helper.Return_SP_WithParam("proc_missing", new SqlParameter[0])).Number);
            Assert.Equal(8145, Assert.Throws<SqlException>(() => helper.Return_SP_WithParam("proc_Login", new[] { new SqlParameter("@user", "x") })).Number);
            // The shared connection is usable again after the errors.
            Assert.Single(helper.Return_SP_WithParam("proc_Login", new[] { new SqlParameter("@username", "tester"), new SqlParameter("@password", "secret") }).Rows);

            // A new connection with a bad password fails at Open, before any command runs.
            var wrongLogin = new SqlConnection("Data Source=127.0.0.1,14330;Initial Catalog=JalmeRia;User ID=jalmeria;Password=wrong");
            Assert.Equal(18456, Assert.Throws<SqlException>(() => wrongLogin.Open()).Number);
        }
    }
}
