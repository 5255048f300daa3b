/*
 * Turns the filters held by a GeofenceReportBO into nine stored procedure parameters and runs the
 * geofence report procedure, returning its rows as a DataTable.
 */
using System.Data;
using DataAccess;
using BusinessObject.User;
using System.Data.SqlClient;


namespace DataAccess.User
{
    public class GeofenceReportDAL
    {
        dbHelper obj = new dbHelper();
        /// <summary>
        /// With CommandType.StoredProcedure the parameters are matched by name, not position, so
        /// their order here carries no meaning, but renaming one must match the procedure's own
        /// parameter name.
        /// </summary>
        public static SqlParameter[] BindSqlParameter(GeofenceReportBO objBO)
        {
            SqlParameter[] pars = 
		    {
                new SqlParameter("@mode", objBO.mode),
                new SqlParameter("@district",objBO.district),
                new SqlParameter("@EmpId",objBO.EmpId),
                new SqlParameter("@Name",objBO.Name),
                new SqlParameter("@Baseloc",objBO.Baseloc),
                new SqlParameter("@startdate",objBO.startdate),
                new SqlParameter("@enddate",objBO.enddate),
                new SqlParameter("@type",objBO.type),
                new SqlParameter("@Vehicle",objBO.Vehicle)
		              
               
		    };
            return pars;
        }

        public DataTable bindData(GeofenceReportBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("proc_FetchGeofenceReport", pars);
        }
    }
}
