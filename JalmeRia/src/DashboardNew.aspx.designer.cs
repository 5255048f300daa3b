namespace JalmeRia
{
    public partial class DashboardNew
    {
        protected global::System.Web.UI.WebControls.HiddenField hdInterval;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblemsogpsTrue;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblemsogpsFalse;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblpilotgpsTrue;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblpilotgpsFalse;

        protected global::System.Web.UI.WebControls.DropDownList ddldistrict;

        protected global::System.Web.UI.WebControls.GridView grvDashboard;

        protected global::System.Web.UI.WebControls.Repeater rptMarkers;

        protected global::System.Web.UI.WebControls.Repeater rptMemsMarkers;
    }
}
