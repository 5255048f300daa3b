/*
 * Shows a report grid for a logged-in session that has a display interval. Page_Load checks the
 * session, copies the interval into a hidden field, and binds the grid once on first load from
 * DataReportBAL.bindData.
 */
using BusinessObject.User;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using BusinessLogic.User;
namespace JalmeRia
{
    public partial class DataRecievedReport : System.Web.UI.Page
    {
        DataReportBAL objBAL = new DataReportBAL();
        DataReportBO objBO = new DataReportBO();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without account, role or interval in session the user is redirected, and the
            // response ends there.
            if (Session["AccId"] == null || Session["AccId"].ToString() == "" || Session["RoleId"] == null || Session["displayInterval"] == null)
            {
                Response.Redirect("~/Login.aspx");
            }
            if (!IsPostBack)
            {
                hdInterval.Value = Session["displayInterval"].ToString();
                BindGridviewReport();
            }
        }
        public void BindGridviewReport()
        {
            // The container is made visible whether or not rows come back.
            getreport.Visible = true;

            objBO.Mode = 1;
            DataTable dt = objBAL.bindData(objBO);
            if (dt.Rows.Count > 0)
            {
                grvReport.DataSource = dt;
                grvReport.DataBind();
                // The bound table is kept in view state, so it travels with the page across
                // postbacks.
                ViewState["dt"] = dt;
            }
            else
            {
                grvReport.DataSource = null;
                grvReport.DataBind();
            }


        }

        /// <summary>
        /// The row check guards the header and footer access on an empty grid.
        /// </summary>
        protected void grvReport_PreRender(object sender, EventArgs e)
        {
            if (grvReport.Rows.Count > 0)
            {
                // This replaces <td> with <th> and adds the scope attribute
                grvReport.UseAccessibleHeader = true;

                // This will add the <thead> and <tbody> elements
                grvReport.HeaderRow.TableSection = TableRowSection.TableHeader;

                // This adds the <tfoot> element. 
                grvReport.FooterRow.TableSection = TableRowSection.TableFooter;
            }
        }


    }
}
