/*
 * Forwards a GeofenceReportBO to a GeofenceReportDAL and returns its DataTable as is, adding no
 * logic.
 */
using System.Data;
namespace BusinessLogic.User
{
    public class GeofenceReportBAL
    {
        DataAccess.User.GeofenceReportDAL objDAL = new DataAccess.User.GeofenceReportDAL();

        #region bindData
        public DataTable bindData(BusinessObject.User.GeofenceReportBO objBO)
        {
            return objDAL.bindData(objBO);
        }
        #endregion

    }
}
