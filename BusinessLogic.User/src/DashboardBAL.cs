/*
 * Passes each dashboard request straight to a DashboardDAL and returns its DataTable unchanged,
 * with no checks added here.
 */
using System.Data;
namespace BusinessLogic.User
{
    public class DashboardBAL
    {
        /// <summary>
        /// Created with each DashboardBAL and shared by both methods.
        /// </summary>
        DataAccess.User.DashboardDAL objDAL = new DataAccess.User.DashboardDAL();

        #region District Wise Vehicle Count
        public DataTable bindDistrictWiseVehicleCount(BusinessObject.User.DashboardBO objBO)
        {
            return objDAL.bindDistrictWiseVehicleCount(objBO);
        }
        #endregion

        #region Markers Data
        public DataTable BindrptMarkersData(BusinessObject.User.DashboardBO objBO)
        {
            return objDAL.BindrptMarkersData(objBO);
        }
        #endregion
    }
}
