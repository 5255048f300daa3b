/*
 * Sends a LoginBO's username and password as the login procedure's two parameters and returns its
 * rows unexamined; CheckLogin leaves deciding success from that table to the caller.
 */
using BusinessObject.User;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess.User
{
    public class LoginDAL
    {
        dbHelper obj = new dbHelper();
        public static SqlParameter[] BindSqlParameter(LoginBO objBO)
        {
            SqlParameter[] pars = 
		    {
                new SqlParameter("@username", objBO.username),
                new SqlParameter("@password",objBO.password)
               
		    };
            return pars;
        }
        public DataTable CheckLogin(LoginBO objBO)
        {
            SqlParameter[] pars = BindSqlParameter(objBO);
            return obj.Return_SP_WithParam("proc_Login", pars);
        }
    }
}
