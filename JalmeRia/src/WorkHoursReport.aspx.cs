/*
 * Drives a work-hours report page: after checking that the session holds login values, it fills
 * district and vehicle dropdowns on the first load, and later refills employee and vehicle lists
 * when a district is chosen. Go checks that the date range is under ten days, then queries the
 * report through objBAL and binds it to grvReport. The Go result is stored in ViewState, and that
 * stored table is the only source for both exports: a tab-separated download from the Excel button
 * and an iTextSharp table document from the PDF button. objBO is a field that each handler fills
 * before calling bindData, so the filter values set just before a call decide what comes back.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using iTextSharp;
using System.Data.SqlClient;
using iTextSharp.text;
using iTextSharp.text.pdf;
using BusinessLogic.User;
namespace JalmeRia
{
    public partial class WorkHoursReport : System.Web.UI.Page
    {
        /// <summary>
        /// Page fields are created anew on every request, so objBO starts fresh on each postback
        /// and keeps nothing from an earlier district change or report.
        /// </summary>
        BusinessLogic.User.workhourreportBAL objBAL = new BusinessLogic.User.workhourreportBAL();
        BusinessObject.User.workhourreportBO objBO = new BusinessObject.User.workhourreportBO();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect ends the response, so a request without AccId, RoleId or displayInterval
            // never reaches the binding below, and the later Session["displayInterval"].ToString()
            // cannot see null.
            if (Session["AccId"] == null || Session["AccId"].ToString() == "" || Session["RoleId"] == null || Session["displayInterval"] == null)
            {
                Response.Redirect("~/Login.aspx");
            }
            // Lists are bound only on the first GET because ViewState restores their items and
            // selections on postbacks, and rebinding would reset the user's choices.
            if (!IsPostBack)
            {
                hdInterval.Value = Session["displayInterval"].ToString();
                BindDistrictsddl();
                BindVehicle();

            }
        }
        protected void BindDistrictsddl()
        {
            // The list starts hidden and is shown only when more than one district comes back.
            // With exactly one district it stays hidden at "All District", so BindGridviewReport
            // sends district "0".
            ddldistrict.Visible = false;
            ddldistrict.Items.Clear();
            objBO.mode = 1;
            DataTable dt = objBAL.bindData(objBO);
            if (dt.Rows.Count > 0)
            {
                ddldistrict.DataSource = dt;
                ddldistrict.DataValueField = "District";
                ddldistrict.DataTextField = "District";
                ddldistrict.DataBind();
                // Inserting after DataBind keeps "All District" at index 0, which the
                // SelectedIndex > 0 checks in BindGridviewReport and the text check in
                // ddldistrict_SelectedIndexChanged rely on.
                ddldistrict.Items.Insert(0, "All District");
                if (dt.Rows.Count > 1)
                {
                    ddldistrict.Visible = true;
                }

            }
        }
        /// <summary>
        /// Follows the same pattern as BindDistrictsddl, with mode 4 and the VehicleName column.
        /// The "Select Vehicle" entry at index 0 counts as no vehicle filter.
        /// </summary>
        public void BindVehicle()
        {
            ddlVehicle.Visible = false;
            ddlVehicle.Items.Clear();
            objBO.mode = 4;
            DataTable dt = objBAL.bindData(objBO);
            if (dt.Rows.Count > 0)
            {
                ddlVehicle.DataSource = dt;
                ddlVehicle.DataValueField = "VehicleName";
                ddlVehicle.DataTextField = "VehicleName";
                ddlVehicle.DataBind();
                ddlVehicle.Items.Insert(0, "Select Vehicle");
                if (dt.Rows.Count > 1)
                {
                    ddlVehicle.Visible = true;
                }

            }
        }

        protected void btnGo_Click(object sender, EventArgs e)
        {
            // Convert.ToDateTime throws on text it cannot parse, so an empty or malformed date
            // ends the request with an exception rather than an alert.
            DateTime startTime = Convert.ToDateTime(txtsdate.Text + " " + ddlstime.SelectedItem.Value);
            DateTime endTime = Convert.ToDateTime(txtedate.Text + " " + ddletime.SelectedItem.Value);
            double days = (endTime - startTime).TotalDays;
            // This is a strict limit: 1st 00:00 to 11th 00:00 gives exactly 10.0 days and is
            // refused, while 1st 00:00 to 10th 23:00 gives 9.96 days and runs.
            if (days < 10)
            {
                this.BindGridviewReport();
                getreport.Visible = true;
            }
            else
            {
                getreport.Visible = false;
                ScriptManager.RegisterStartupScript(this, this.GetType(), "showalert", "alert('Report Are Generated Maximum 10 Days!!');", true);

            }
            // The range labels are set whether or not the report ran, and they are HTML-encoded
            // because the text comes straight from user input.
            lblFdate.Text = HttpUtility.HtmlEncode(txtsdate.Text+" "+ddlstime.SelectedValue);
            lblTdate.Text = HttpUtility.HtmlEncode(txtedate.Text + " " + ddletime.SelectedValue);
        }
        private void BindGridviewReport()
        {
            objBO.mode = 3;
            objBO.startdate = txtsdate.Text + " " + ddlstime.SelectedValue;
            objBO.enddate = txtedate.Text+" "+ddletime.SelectedValue;
            // ddlEmployee is filled only in ddldistrict_SelectedIndexChanged. Until then it holds
            // no items, SelectedIndex is -1, and PEId falls back to 0.
            if (ddlEmployee.SelectedIndex > 0)
            {
                objBO.PEId = Convert.ToInt64(ddlEmployee.SelectedValue);
            }
            else
            {
                objBO.PEId = 0;
            }
            // With no vehicle picked, objBO.vehicle stays at whatever the freshly created objBO
            // holds.
            if (ddlVehicle.SelectedIndex > 0)
            {
                objBO.vehicle = ddlVehicle.SelectedItem.Text;
            }
            if (ddldistrict.SelectedIndex > 0)
            {
                objBO.district = ddldistrict.SelectedItem.Text;
            }
            else
            {
                objBO.district = "0";
            }
            DataTable dt = objBAL.bindData(objBO);
            if (dt.Rows.Count > 0)
            {
                grvReport.DataSource = dt;
                grvReport.DataBind();
                // The ViewState copy is what both export buttons read, so an export reflects the
                // last Go rather than the current filter values.
                this.ViewState["dt"] = dt;
            }
            else
            {
                // An empty result clears ViewState["dt"], so earlier rows are not exported for it.
                grvReport.DataSource = null;
                grvReport.DataBind();
                this.ViewState["dt"] = null;
            }
        }
        /// <summary>
        /// This only runs once rows exist, so the header and footer rows it moves into thead and
        /// tfoot are the ones the grid just rendered.
        /// </summary>
        protected void grvReport_PreRender(object sender, EventArgs e)
        {
            if (grvReport.Rows.Count > 0)
            {
                //This replaces <td> with <th> and adds the scope attribute
                grvReport.UseAccessibleHeader = true;

                //This will add the <thead> and <tfoot> elements
                grvReport.HeaderRow.TableSection = TableRowSection.TableHeader;
                grvReport.FooterRow.TableSection = TableRowSection.TableFooter;
            }
        }

        /// <summary>
        /// The argument is a format key rather than a path. Only the file extension and MIME type
        /// change with it; the body is always tab-separated text with a header line of column names
        /// followed by one line per row.
        /// </summary>
        private void Download_File(string FilePath)
        {
            string extension = string.Empty;
            string contentType = string.Empty;
            // Any key other than the three listed leaves both the extension and the content type
            // empty.
            switch (FilePath)
            {
                case "wordfile":
                    extension = "_.doc";
                    contentType = "application/doc";
                    break;
                case "excelfile":
                    extension = "_.xls";
                    contentType = "application/ms-excel";
                    break;
                case "pdffile":
                    extension = "_.pdf";
                    contentType = "application/pdf";
                    break;
            }
            Response.ClearContent();
            Response.Buffer = true;
            Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", "WorkHourReport" + extension));
            Response.ContentType = contentType;
            // Both export handlers call this only when a report is stored.
            DataTable reportTable = (DataTable)this.ViewState["dt"];

            string tab = string.Empty;
            foreach (DataColumn dc in reportTable.Columns)
            {
                Response.Write(tab + dc.ColumnName);
                tab = "\t";
            }
            Response.Write("\n");
            foreach (DataRow row in reportTable.Rows)
            {
                tab = "";
                // Fields are written unescaped, so a tab or newline inside a value moves later
                // cells into other columns or lines.
                for (int i = 0; i < reportTable.Columns.Count; i++)
                {
                    Response.Write(tab + Convert.ToString(row[i]));
                    tab = "\t";
                }
                Response.Write("\n");
            }
            // Response.End stops the page here, so no page HTML is appended to the downloaded
            // file.
            Response.End();
        }
        protected void imgxls_Click(object sender, ImageClickEventArgs e)
        {
            DataTable xlsTable = (DataTable)this.ViewState["dt"];
            if (xlsTable != null && xlsTable.Rows.Count > 0)
            {
                Download_File("excelfile");
            }
        }
        /// <summary>
        /// Builds an A3 document in memory with a header-colored first row of column names and
        /// alternating gray and white data rows, then sends it as a download named after the report
        /// title.
        /// </summary>
        public void GetPdf(DataTable dts, string name)
        {
            //report header
            string[] ArrHeader = (from dc in dts.Columns.Cast<DataColumn>()
                                  select dc.ColumnName).ToArray();
            int ColumnsCount = ArrHeader.Length;
            //append an empty row to the DataTable
            object[] o = new object[ColumnsCount];
            // The blank row is added to the same DataTable the caller passed, which here is the
            // ViewState copy. With 5 result rows, _NoOfRows becomes 6 and the last row renders
            // empty.
            dts.Rows.Add(o);
            //create a Document object
            Document document = new Document(PageSize.A3, 6f, 6f, 6, 0f);
            //getting the document into a stream
            MemoryStream memoryStream = new MemoryStream();
            PdfWriter.GetInstance(document, memoryStream);
            int _NoOfColumns = dts.Columns.Count;
            int _NoOfRows = dts.Rows.Count;
            //adding header
            HeaderFooter header = new HeaderFooter(
            new Phrase(System.Environment.NewLine + name), false);
            header.Border = iTextSharp.text.Rectangle.TOP_BORDER;
            header.Alignment = Element.ALIGN_CENTER;
            document.Header = header;
            //opening the document for adding pdf content
            document.Open();
            //creating table to disply data in a table
            iTextSharp.text.Table datatable = new iTextSharp.text.Table(_NoOfColumns, _NoOfRows);
            datatable.BorderWidth = 1;
            datatable.Width = 90;
            datatable.Padding = 1;
            datatable.Spacing = 3;
            //insert values into header row
            for (int i = 0; i < _NoOfColumns; i++)
            {
                //Header
                Cell cell = new Cell();
                cell.BackgroundColor = new BaseColor(ColorTranslator.FromHtml("#99ffcc"));
                iTextSharp.text.Font font = FontFactory.GetFont(FontFactory.HELVETICA, 14, iTextSharp.text.Font.BOLD, BaseColor.Black);
                Chunk chunk = new Chunk(dts.Columns[i].ColumnName, font);
                cell.Add(chunk);
                datatable.AddCell(cell);
            }
            //insert values into datatable
            for (int i = 0; i < _NoOfRows; i++)
            {
                for (int j = 0; j < _NoOfColumns; j++)
                {
                    Cell cell = new Cell();
                    // Striping is based on the data row index, so the first data row (i = 0) is
                    // gray, the second white, and so on.
                    if (i % 2 == 0)
                    {
                        cell.BackgroundColor = new BaseColor(ColorTranslator.FromHtml("#cccccc"));
                    }
                    else
                    {
                        cell.BackgroundColor = new BaseColor(ColorTranslator.FromHtml("#ffffff"));
                    }
                    iTextSharp.text.Font font = FontFactory.GetFont(FontFactory.HELVETICA, 12);
                    Chunk chunk = new Chunk(dts.Rows[i][j].ToString(), font);
                    cell.Add(chunk);
                    datatable.AddCell(cell);
                }
            }
            //inserting datatable to pdf document
            document.Add(datatable);
            document.Close();
            Response.ContentType = "application/octet-stream";
            // DateTime.Now.ToString() follows the server culture, so separators such as '/' and
            // ':' can appear in the suggested file name. ToHeaderFileName removes only control
            // characters, quotes and backslashes.
            Response.AddHeader("Content-Disposition", "attachment; filename=\"" + ToHeaderFileName(name + "_" + DateTime.Now.ToString() + ".pdf") + "\"");
            Response.Clear();
            Response.BinaryWrite(memoryStream.ToArray());
            Response.End();
        }
        /// <summary>
        /// Filters out the characters that would end or break the quoted filename value. For
        /// example, a"b\c becomes abc.
        /// </summary>
        private static string ToHeaderFileName(string value)
        {
            return new string(value.Where(c => !char.IsControl(c) && c != '"' && c != '\\').ToArray());
        }
        protected void pdfbtn_Click(object sender, ImageClickEventArgs e)
        {
            // The title is read from the current date and time controls, not from the values used
            // by the last Go, so it can describe a different range than the stored data.
            string name = "WorkHourReport " + txtsdate.Text + ":" + ddlstime.SelectedValue + " to " + txtedate.Text + ":" + ddletime.SelectedValue;
            
            DataTable pdfTable = (DataTable)this.ViewState["dt"];
            if (pdfTable != null && pdfTable.Rows.Count > 0)
            {
                //Export the report data to PDF Document.
                GetPdf(pdfTable, name);

            }
        }
        protected void ddldistrict_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking "All District" only shows an alert. The employee and vehicle lists keep
            // their earlier items.
            if (ddldistrict.SelectedItem.Text != "All District")
            {
                objBO.district = ddldistrict.SelectedItem.Text;
                objBO.mode = 2;
                // The employee list is built from the id and name columns, and the selected id is
                // later parsed as Int64 for PEId.
                DataTable dt = objBAL.bindData(objBO);
                ddlEmployee.Visible = false;
                ddlEmployee.Items.Clear();
                if (dt.Rows.Count > 0)
                {
                    ddlEmployee.DataSource = dt;
                    ddlEmployee.DataValueField = "id";
                    ddlEmployee.DataTextField = "name";
                    ddlEmployee.DataBind();
                    ddlEmployee.Items.Insert(0, "Select Employee");
                    if (dt.Rows.Count > 1)
                    {
                        ddlEmployee.Visible = true;
                    }

                }
                ddlVehicle.Visible = false;
                ddlVehicle.Items.Clear();
                // objBO.district is still set from above, so mode 5 returns vehicles for the same
                // district. These replace the list that BindVehicle built on the first load.
                objBO.mode = 5;
                DataTable dt1 = objBAL.bindData(objBO);
                if (dt1.Rows.Count > 0)
                {
                    ddlVehicle.DataSource = dt1;
                    ddlVehicle.DataValueField = "VehicleName";
                    ddlVehicle.DataTextField = "VehicleName";
                    ddlVehicle.DataBind();
                    ddlVehicle.Items.Insert(0, "Select Vehicle");
                    if (dt1.Rows.Count > 1)
                    {
                        ddlVehicle.Visible = true;
                    }

                }
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "showalert", "alert('Select Valid District Name!!');", true);

            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Redirecting to the page itself starts a fresh GET, which clears the filters, the
            // grid and the stored ViewState table.
            Response.Redirect("WorkHoursReport.aspx");
        }
    }
}
