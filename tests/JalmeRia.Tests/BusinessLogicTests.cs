/*
 * Runs the geofence and work-hour report business classes with different filter combinations and
 * checks the exact column values they return. xUnit builds a new instance for each fact, so the
 * constructor's Db.Reset call runs before every test. Each test changes fields on one BO between
 * calls, so later assertions build on the filters set earlier.
 */
using System.Data;
using System.Linq;
using BusinessLogic.User;
using BusinessObject.User;
using Xunit;

namespace JalmeRia.Tests
{
    /// <summary>
    /// Business-layer calls that no page makes, or makes only without their filters.
    /// </summary>
    public class BusinessLogicTests
    {
        public BusinessLogicTests()
        {
            Db.Reset();
        }

        /// <summary>
        /// Reads one column of every row as text, in row order, so Assert.Equal also checks the
        /// order and count of rows; a missing column throws from the DataRow indexer.
        /// </summary>
        static string[] Column(DataTable dt, string name) => dt.Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();

        [Fact]
        public void GeofenceReportAppliesEachFilterThatIsSet()
        {
            var objBAL = new GeofenceReportBAL();
            var objBO = new GeofenceReportBO { mode = 1, startdate = "2026-12-01 00:00", enddate = "2026-12-04 00:00" };
            Assert.Equal(new[] { "MH-01", "MH-02", "MH-03" }, Column(objBAL.bindData(objBO), "Vehicle"));

            objBO.district = "Pune";
            objBO.type = "In";
            Assert.Equal(new[] { "Asha" }, Column(objBAL.bindData(objBO), "Employee"));

            objBO = new GeofenceReportBO { mode = 1, district = "0", EmpId = 3, Name = "Sunil", Baseloc = "Base C", Vehicle = "MH-03", startdate = "2026-12-01 00:00", enddate = "2026-12-04 00:00" };
            Assert.Equal(new[] { "Depot" }, Column(objBAL.bindData(objBO), "Geofence"));
            objBO.enddate = "2026-12-03 11:00";
            Assert.Empty(objBAL.bindData(objBO).Rows);
        }

        [Fact]
        public void WorkHourReportFiltersByEmployeeAndVehicle()
        {
            var objBAL = new workhourreportBAL();
            var objBO = new workhourreportBO { mode = 3, district = "0", PEId = 0, startdate = "2026-12-01 00:00", enddate = "2026-12-05 00:00", vehicle = "MH-03" };
            Assert.Equal(new[] { "Sunil" }, Column(objBAL.bindData(objBO), "Employee"));
            objBO.vehicle = null;
            objBO.PEId = 1;
            Assert.Equal(new[] { "8.00" }, Column(objBAL.bindData(objBO), "WorkHours"));
            objBO.mode = 5;
            objBO.district = "Nashik";
            Assert.Equal(new[] { "MH-03" }, Column(objBAL.bindData(objBO), "VehicleName"));
        }
    }
}
