using System.Data;
using DataAccess.User;
using BusinessObject.User;
namespace BusinessLogic.User
{
    /// <summary>
    /// BusinessLogic for Login Details
    /// </summary>
    public class LoginBAL
    {

       //creating object of type DAL
        LoginDAL objDAL = new LoginDAL();

        #region CheckLogin

        /// <summary>
        /// Fetch Login Details for Authentication
        /// </summary>
        /// <param name="objBO"></param>
        /// <returns></returns>
        public DataTable CheckLogin(LoginBO objBO)
        {
            // No checks run here on the login object; a null object or empty fields reach the data
            // layer as they are, and its table is returned unchanged.
            return objDAL.CheckLogin(objBO);
        }

        #endregion
    }
}
