/*
 * Renders a vehicle dashboard for a logged-in session. The page has a district drop-down, four
 * count labels, a grid and a repeater of map markers, plus two static page methods that client
 * script can call for JSON rows. Page_Load checks the session, then on first load fills the
 * drop-down, counts, grid and markers. A district change rebinds the grid, the per-district counts
 * and the markers. Every server-side binding sets the mode of one shared DashboardBO before
 * calling DashboardBAL, and the returned tables differ by mode in the columns read. The page
 * methods bypass the BAL and run a stored procedure through GetData.
 */
using BusinessLogic.User;
using BusinessObject.User;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Web.Services;

namespace JalmeRia
{
    public partial class Dashboard1 : System.Web.UI.Page
    {
        /// <summary>
        /// The page instance lives for one request, so this object is shared by every binding in
        /// that request. Fields set by one call (username, accesskey, distName, distId) stay set
        /// for later calls, so a call that sets only mode still carries them.
        /// </summary>
        DashboardBO objBO = new DashboardBO();
        DashboardBAL objBAL = new DashboardBAL();
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing account id, an empty account id or a missing role id sends the user to
            // login. Redirect with one argument ends the response, so none of the binding below
            // runs for such a session.
            if (Session["AccId"] == null || Session["AccId"].ToString() == "" || Session["RoleId"] == null)
            {
                Response.Redirect("~/Login.aspx");
            }
            if (!IsPostBack)
            {
                Session["accesskey"] = "ACCESS_KEY_PLACEHOLDER";

                // Order matters: bindDistrict must run before bindgrvDashboard and
                // BindrptMarkersData, which read the drop-down's SelectedItem and SelectedIndex.
                // bindDistrict always leaves the "All District" item at index 0, so SelectedItem
                // is never null there.
                bindDistrict(); fetchCount();
                
                bindgrvDashboard(Session["username"].ToString(), Session["accesskey"].ToString(), null);
                // On first load index 0 is selected, so this takes the all-districts branch with
                // mode 3.
                BindrptMarkersData();
            }
        }



        /// <summary>
        /// Fills the four labels from the first row of the mode-5 table by column position, 0 to 3
        /// in label order. An empty table leaves the labels as the markup set them.
        /// </summary>
        public void fetchCount()
        {
            objBO.mode = 5;

            DataTable dt = objBAL.BindrptMarkersData(objBO);
            if (dt.Rows.Count > 0)
            {
                lblTotal.Text = "Total :" + dt.Rows[0][0].ToString();
                lblAvailable.Text = "Available :" + dt.Rows[0][1].ToString();
                lblBusy.Text = "Busy :" + dt.Rows[0][2].ToString();
                lblUnderMaintenance.Text = "Maintenance :" + dt.Rows[0][3].ToString();
            }
        }



        /// <summary>
        /// Fills the same labels from named columns of the mode-4 table for the given district
        /// name. With no rows every label shows 0, so counts from an earlier district are not left
        /// on screen.
        /// </summary>
        public void bindDistrictWiseVehicleCount(string dist)
        {
            objBO.mode = 4;
            objBO.distName = dist;

            DataTable dt = objBAL.bindDistrictWiseVehicleCount(objBO);
            if (dt.Rows.Count > 0)
            {
                lblTotal.Text = "Total " + dt.Rows[0]["Total"].ToString();
                lblAvailable.Text = "Available " + dt.Rows[0]["Available"].ToString();
                lblBusy.Text = "Busy " + dt.Rows[0]["Busy"].ToString();
                lblUnderMaintenance.Text = "UnderMaintenance " + dt.Rows[0]["Maintenance"].ToString();
            }
            else
            {
                lblTotal.Text = "Total 0";
                lblAvailable.Text = "Available 0";
                lblBusy.Text = "Busy 0";
                lblUnderMaintenance.Text = "UnderMaintenance 0";
            }
        }

        /// <summary>
        /// Index 0 ("All District") uses mode 3; any other index uses mode 4 with the selected
        /// district's id. For example, picking the item whose value is "12" sends distId 12.
        /// </summary>
        protected void BindrptMarkersData()
        {
            DataTable dt = new DataTable();
            if (ddldistrict.SelectedIndex > 0)
            {
                objBO.mode = 4;
                objBO.username = Session["username"].ToString();
                objBO.accesskey = Session["accesskey"].ToString();
                // SelectedValue is the PK_districtid bound in bindDistrict, so Convert.ToInt32
                // expects a numeric id.
                objBO.distId = Convert.ToInt32(ddldistrict.SelectedValue);

            }
            else
            {
                objBO.mode = 3;
                objBO.username = Session["username"].ToString();
                objBO.accesskey = Session["accesskey"].ToString();
            }
            dt = objBAL.BindrptMarkersData(objBO);
            if (dt.Rows.Count > 0)
            {
                rptMarkers.DataSource = dt;
                rptMarkers.DataBind();
                // Emits a startup script that calls the client function GroupMap() after the page
                // renders. It is registered only when markers were bound, and the fixed key keeps
                // it to one script per page.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "CallMyFunction", "GroupMap()", true);
            }
            else
            {
                // Binding a null source clears the repeater, so markers from an earlier binding
                // are not rendered again.
                rptMarkers.DataSource = null;
                rptMarkers.DataBind();
            }


        }
        /// <summary>
        /// Rebuilds the list from the mode-2 table, with PK_districtid as value and district_name
        /// as text. The "All District" item with value "0" is inserted even when no rows return, so
        /// index 0 always means all districts.
        /// </summary>
        public void bindDistrict()
        {
            ddldistrict.Items.Clear();
            objBO.mode = 2;
            objBO.username = Session["username"].ToString();
            objBO.accesskey = Session["accesskey"].ToString();
            DataTable dt = objBAL.BindrptMarkersData(objBO);
            if (dt.Rows.Count > 0)
            {
                ddldistrict.DataSource = dt;
                ddldistrict.DataValueField = "PK_districtid";
                ddldistrict.DataTextField = "district_name";
                ddldistrict.DataBind();

            }
            ddldistrict.Items.Insert(0, new System.Web.UI.WebControls.ListItem("All District", "0"));
        }
        /// <summary>
        /// Binds the grid from the mode-1 table, sending the drop-down's selected text as distName,
        /// including the text "All District" when index 0 is picked. An empty table binds null, so
        /// the grid shows no rows.
        /// </summary>
        public void bindgrvDashboard(string username, string accesskey, string distname)
        {
            objBO.mode = 1;
            objBO.username = Session["username"].ToString();
            objBO.accesskey = Session["accesskey"].ToString();
            objBO.distName = ddldistrict.SelectedItem.Text;
            DataTable dt = objBAL.BindrptMarkersData(objBO);
            if (dt.Rows.Count > 0)
            {
                grvDashboard.DataSource = dt;
                grvDashboard.DataBind();
            }
            else
            {
                grvDashboard.DataSource = null;
                grvDashboard.DataBind();
            }

        }

        /// <summary>
        /// The row check guards the header and footer access on an empty grid.
        /// </summary>
        protected void grvDashboard_PreRender(object sender, EventArgs e)
        {
            if (grvDashboard.Rows.Count > 0)
            {
                // This replaces <td> with <th> and adds the scope attribute
                grvDashboard.UseAccessibleHeader = true;

                // This will add the <thead> and <tbody> elements
                grvDashboard.HeaderRow.TableSection = TableRowSection.TableHeader;

                // This adds the <tfoot> element. 
                grvDashboard.FooterRow.TableSection = TableRowSection.TableFooter;
            }
        }

        /// <summary>
        /// Runs on postback after a district change. The list keeps its items and selection through
        /// view state because bindDistrict runs only on first load. The grid, the counts and then
        /// the markers are rebound, each reading the new selection.
        /// </summary>
        protected void ddldistrict_SelectedIndexChanged(object sender, EventArgs e)
        {
            bindgrvDashboard(Session["username"].ToString(), Session["accesskey"].ToString(), ddldistrict.SelectedItem.Text);
            bindDistrictWiseVehicleCount(ddldistrict.SelectedItem.Text);
            BindrptMarkersData();
        }
        /// <summary>
        /// Runs the given command against the "constr" connection string and returns all result
        /// sets it yields. Fill opens and closes the closed connection itself.
        /// </summary>
        private static DataSet GetData(SqlCommand cmd)
        {
            string strConnString = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlDataAdapter sda = new SqlDataAdapter())
                {
                    // CommandTimeout is in seconds, so 10000 allows close to three hours.
                    cmd.CommandTimeout = 10000;
                    cmd.Connection = con;
                    sda.SelectCommand = cmd;
                    using (DataSet ds = new DataSet())
                    {
                        sda.Fill(ds);
                        return ds;
                    }
                }
            }
        }

        /// <summary>
        /// Field holder for one row. The page method returns an array of these, serialized to JSON
        /// with these field names as keys.
        /// </summary>
        public class VehicleGroupMap
        {
            public string AmbNo;
            public string AmbLng;
            public string AmbLat;
            public string AmbStatus;
        }


        [WebMethod(EnableSession = true)]
        public static VehicleGroupMap[] VehicleGroupMapData(string distId)
        {
            if (HttpContext.Current.Session["AccId"] == null || HttpContext.Current.Session["AccId"].ToString() == "" || HttpContext.Current.Session["RoleId"] == null)
            {
                throw new UnauthorizedAccessException();
            }

            SqlCommand cmd2 = new SqlCommand("proc_API_MEMsLiveAmbulanceDashboard");
            cmd2.CommandType = CommandType.StoredProcedure;
            cmd2.Parameters.Clear();
            cmd2.Parameters.AddWithValue("@mode", 6);
            cmd2.Parameters.AddWithValue("@distName", distId);

            DataSet ds = GetData(cmd2);
            List<VehicleGroupMap> vehicles = new List<VehicleGroupMap>();

            // Both checks are needed: a procedure that returns no result set leaves Tables empty.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                    VehicleGroupMap obj = new VehicleGroupMap();
                        obj.AmbNo = row["AmbNo"].ToString();
                        obj.AmbLat = row["AmbLat"].ToString();
                        obj.AmbLng = row["AmbLng"].ToString();
                        obj.AmbStatus = row["AmbStatus"].ToString();
                    vehicles.Add(obj);
                    }
                }

            return vehicles.ToArray();
        }

        /// <summary>
        /// Field holder for one row of the second page method; field names match the columns read
        /// and become the JSON keys.
        /// </summary>
        public class APIsVehicleGroupMap
        {
            public string latitude;
            public string longitude;
            public string color;
            public string speed;
            public string display1;
            public string datetim;
            public string counts;
            public string vehicleName;
            public string distance;
            public string display2;
            public string vehicleType;
        }
        /// <summary>
        /// The caller supplies mode, username, access key and a numeric district id, all passed
        /// straight to the stored procedure; the session check still applies. A result missing any
        /// of the listed columns throws when that column is read.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public static APIsVehicleGroupMap[] APIsVehicleGroupMapData(string username1, string accesskey1, int mode,int district)
        {
            if (HttpContext.Current.Session["AccId"] == null || HttpContext.Current.Session["AccId"].ToString() == "" || HttpContext.Current.Session["RoleId"] == null)
            {
                throw new UnauthorizedAccessException();
            }

            SqlCommand cmd2 = new SqlCommand("proc_API_MEMsLiveAmbulanceDashboard");
            cmd2.CommandType = CommandType.StoredProcedure;
            cmd2.Parameters.Clear();
            cmd2.Parameters.AddWithValue("@mode", mode);
            cmd2.Parameters.AddWithValue("@username", username1);
            cmd2.Parameters.AddWithValue("@accesskey", accesskey1);
            cmd2.Parameters.AddWithValue("@distId", district);

            DataSet ds = GetData(cmd2);

            List<APIsVehicleGroupMap> vehicles = new List<APIsVehicleGroupMap>();


            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    APIsVehicleGroupMap obj = new APIsVehicleGroupMap();

                    obj.display2 = row["display2"].ToString();
                    obj.latitude = row["latitude"].ToString();
                    obj.longitude = row["longitude"].ToString();
                    obj.color = row["color"].ToString();
                    obj.speed = row["speed"].ToString();
                    obj.display1 = row["display1"].ToString();
                    obj.datetim = row["datetim"].ToString();
                    obj.counts = row["counts"].ToString();
                    obj.vehicleName = row["vehicleName"].ToString();
                    obj.distance = row["distance"].ToString();
                    obj.vehicleType = row["vehicleType"].ToString();

                    vehicles.Add(obj);
                }
            }

            return vehicles.ToArray();
        }


    }
}
