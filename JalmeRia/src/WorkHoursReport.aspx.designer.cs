namespace JalmeRia
{
    public partial class WorkHoursReport
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.HiddenField hdInterval;

        protected global::System.Web.UI.UpdatePanel up1;

        protected global::System.Web.UI.WebControls.DropDownList ddldistrict;

        protected global::System.Web.UI.WebControls.DropDownList ddlVehicle;

        protected global::System.Web.UI.WebControls.DropDownList ddlEmployee;

        protected global::System.Web.UI.WebControls.TextBox txtsdate;

        protected global::System.Web.UI.WebControls.DropDownList ddlstime;

        protected global::System.Web.UI.WebControls.TextBox txtedate;

        protected global::System.Web.UI.WebControls.DropDownList ddletime;

        protected global::System.Web.UI.WebControls.Button btnGo;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl getreport;

        protected global::System.Web.UI.WebControls.Label lblrpname;

        protected global::System.Web.UI.WebControls.Label lblFdate;

        protected global::System.Web.UI.WebControls.Label lblTdate;

        protected global::System.Web.UI.WebControls.ImageButton imgxls;

        protected global::System.Web.UI.WebControls.ImageButton pdfbtn;

        protected global::System.Web.UI.WebControls.GridView grvReport;
    }
}
