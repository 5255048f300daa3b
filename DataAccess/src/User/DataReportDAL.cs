/*
 * Runs one of two report procedures with only a mode parameter taken from a DataReportBO,
 * returning the rows as a DataTable through a dbHelper.
 */
using System.Data;
using DataAccess;
using BusinessObject.User;
using System.Data.SqlClient;

namespace DataAccess.User
{
    public class DataReportDAL
    {
        dbHelper obj = new dbHelper();
        public static SqlParameter[] BindSqlParameter(DataReportBO objBO)
        {
            SqlParameter[] pars = 
		    {
                new SqlParameter("@mode", objBO.Mode)
		               
               
		    };
            return pars;
        }

        public DataTable bindData(DataReportBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("Proc_DataRecievedReport", pars);
        }
        /// <summary>
        /// Shares BindSqlParameter with bindData, so both procedures receive the same single mode
        /// value.
        /// </summary>
        public DataTable bindDataGeofenceAlert(DataReportBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("Proc_GeofenceInOutAlert", pars);
        }
    }
}
