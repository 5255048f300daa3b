namespace JalmeRia
{
    public partial class Dashboard1
    {
        protected global::System.Web.UI.WebControls.Label lblTotal;

        protected global::System.Web.UI.WebControls.Label lblAvailable;

        protected global::System.Web.UI.WebControls.Label lblBusy;

        protected global::System.Web.UI.WebControls.Label lblUnderMaintenance;

        protected global::System.Web.UI.WebControls.DropDownList ddldistrict;

        protected global::System.Web.UI.WebControls.GridView grvDashboard;

        protected global::System.Web.UI.WebControls.Repeater rptMarkers;

        protected global::System.Web.UI.WebControls.Repeater rptMemsMarkers;
    }
}
