using System.Data;
using DataAccess.User;
using BusinessObject.User;

namespace BusinessLogic.User
{
    /// <summary>
    /// Every request goes unchanged to the data layer.
    /// </summary>
    public class workhourreportBAL
    {
        //constructing a DAL object
        workhourreportDAL objDAL = new workhourreportDAL();

        #region Fetch Data for Reports
        /// <summary>
        /// Fetching Data for Reports
        /// </summary>
        /// <param name="objBO"></param>
        /// <returns></returns>
        public DataTable bindData(workhourreportBO objBO)
        {
            // The table comes back exactly as the data layer built it.
            return objDAL.bindData(objBO);
        }
        #endregion
    }
}
