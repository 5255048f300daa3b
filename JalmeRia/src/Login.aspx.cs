using BusinessLogic.User;
using BusinessObject.User;
using System;
using System.Data;

namespace JalmeRia
{
    public partial class Login : System.Web.UI.Page
    {
        LoginBO objBO = new LoginBO();
        LoginBAL objBAL = new LoginBAL();

        #region Sign In
        /// <summary>
        /// A row from CheckLogin opens the session that every page checks and goes to the dashboard;
        /// no row leaves the visitor here with a message.
        /// </summary>
        protected void btnLogin_Click(object sender, EventArgs e)
        {
            objBO.username = txtUsername.Text.Trim();
            objBO.password = txtPassword.Text;
            DataTable dt = objBAL.CheckLogin(objBO);
            if (dt.Rows.Count > 0)
            {
                Session["AccId"] = dt.Rows[0]["AccId"].ToString();
                Session["RoleId"] = dt.Rows[0]["RoleId"].ToString();
                Session["username"] = dt.Rows[0]["username"].ToString();
                Session["displayInterval"] = dt.Rows[0]["displayInterval"].ToString();
                Response.Redirect("DashboardNew.aspx");
            }
            else
            {
                lblMessage.Text = "Invalid username or password.";
            }
        }
        #endregion
    }
}
