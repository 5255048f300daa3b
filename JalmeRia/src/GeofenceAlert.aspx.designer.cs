namespace JalmeRia
{
    public partial class GeofenceAlert
    {
        protected global::System.Web.UI.WebControls.HiddenField hdInterval;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl getreport;

        protected global::System.Web.UI.WebControls.Label lblrpname;

        protected global::System.Web.UI.WebControls.GridView grvReport;
    }
}
