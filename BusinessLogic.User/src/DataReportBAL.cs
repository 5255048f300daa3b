/*
 * Forwards data report requests to a DataReportDAL and returns the resulting DataTable unchanged.
 */
using System.Data;
namespace BusinessLogic.User
{
    public class DataReportBAL
    {
        DataAccess.User.DataReportDAL objDAL = new DataAccess.User.DataReportDAL();

        #region Data Report
        public DataTable bindData(BusinessObject.User.DataReportBO objBO)
        {
            return objDAL.bindData(objBO);
        }
        /// <summary>
        /// Calls the DAL's bindDataGeofenceAlert, whose name differs from this method's.
        /// </summary>
        public DataTable bindGeofenceAlert(BusinessObject.User.DataReportBO objBO)
        {
            return objDAL.bindDataGeofenceAlert(objBO);
        }
        #endregion

    }
}
