/*
 * Builds eight filter parameters from a workhourreportBO and runs the work-hour report procedure
 * through a dbHelper, returning its rows as a DataTable.
 */
using System.Data;
using DataAccess;
using BusinessObject.User;
using System.Data.SqlClient;


namespace DataAccess.User
{
   public class workhourreportDAL
    {
       dbHelper obj = new dbHelper();
        /// <summary>
        /// SqlParameter infers each SQL type from the runtime type of the value given, so startdate
        /// and enddate reach the procedure as whatever type those fields hold, and any conversion
        /// happens there.
        /// </summary>
        public static SqlParameter[] BindSqlParameter(workhourreportBO objBO)
        {
            SqlParameter[] pars = 
		    {
                new SqlParameter("@mode", objBO.mode),
                new SqlParameter("@district",objBO.district),
                new SqlParameter("@PEId",objBO.PEId),
                new SqlParameter("@Name",objBO.Name),
                new SqlParameter("@Baseloc",objBO.Baseloc),
                new SqlParameter("@startdate",objBO.startdate),
                new SqlParameter("@enddate",objBO.enddate),
                new SqlParameter("@vehicle",objBO.vehicle)
              
               
		    };
            return pars;
        }

        public DataTable bindData(workhourreportBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("proc_workhourreport", pars);
        }
    }
}
