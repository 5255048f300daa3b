/*
 * Builds stored procedure parameters from a DashboardBO and runs the live ambulance dashboard
 * procedure through a dbHelper, returning its rows as a DataTable.
 */
using System.Data;
using DataAccess;
using BusinessObject.User;
using System.Data.SqlClient;

namespace DataAccess.User
{
    public class DashboardDAL
    {
        dbHelper obj = new dbHelper();
        /// <summary>
        /// Every call sends all five parameters; a field of objBO left null reaches the procedure
        /// as an unsupplied parameter.
        /// </summary>
        public static SqlParameter[] BindSqlParameter(DashboardBO objBO)
        {
            SqlParameter[] pars = 
		    {
                new SqlParameter("@mode", objBO.mode),
                new SqlParameter("@distName",objBO.distName),
                new SqlParameter("@username",objBO.username),
                new SqlParameter("@accesskey",objBO.accesskey),
                new SqlParameter("@distId",objBO.distId)
		               
               
		    };
            return pars;
        }

        public DataTable bindDistrictWiseVehicleCount(DashboardBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("proc_API_MEMsLiveAmbulanceDashboard", pars);
        }

        /// <summary>
        /// Runs the same procedure with the same parameters as bindDistrictWiseVehicleCount, so the
        /// two results differ only through the values set on objBO.
        /// </summary>
        public DataTable BindrptMarkersData(DashboardBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("proc_API_MEMsLiveAmbulanceDashboard", pars);
        }

    }
}
