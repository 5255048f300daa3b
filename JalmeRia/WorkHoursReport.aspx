<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="src/WorkHoursReport.aspx.cs" Inherits="JalmeRia.WorkHoursReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>JalmeRia - Work Hours Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdInterval" runat="server" />
        <h2>Work Hours Report</h2>
        <asp:UpdatePanel ID="up1" runat="server">
            <ContentTemplate>
                <asp:DropDownList ID="ddldistrict" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddldistrict_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlEmployee" runat="server" Visible="false" />
                <asp:DropDownList ID="ddlVehicle" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <p>
            From <asp:TextBox ID="txtsdate" runat="server" placeholder="yyyy-MM-dd" />
            <asp:DropDownList ID="ddlstime" runat="server"><asp:ListItem>00:00</asp:ListItem><asp:ListItem>01:00</asp:ListItem><asp:ListItem>02:00</asp:ListItem><asp:ListItem>03:00</asp:ListItem><asp:ListItem>04:00</asp:ListItem><asp:ListItem>05:00</asp:ListItem><asp:ListItem>06:00</asp:ListItem><asp:ListItem>07:00</asp:ListItem><asp:ListItem>08:00</asp:ListItem><asp:ListItem>09:00</asp:ListItem><asp:ListItem>10:00</asp:ListItem><asp:ListItem>11:00</asp:ListItem><asp:ListItem>12:00</asp:ListItem><asp:ListItem>13:00</asp:ListItem><asp:ListItem>14:00</asp:ListItem><asp:ListItem>15:00</asp:ListItem><asp:ListItem>16:00</asp:ListItem><asp:ListItem>17:00</asp:ListItem><asp:ListItem>18:00</asp:ListItem><asp:ListItem>19:00</asp:ListItem><asp:ListItem>20:00</asp:ListItem><asp:ListItem>21:00</asp:ListItem><asp:ListItem>22:00</asp:ListItem><asp:ListItem>23:00</asp:ListItem></asp:DropDownList>
            To <asp:TextBox ID="txtedate" runat="server" placeholder="yyyy-MM-dd" />
            <asp:DropDownList ID="ddletime" runat="server"><asp:ListItem>00:00</asp:ListItem><asp:ListItem>01:00</asp:ListItem><asp:ListItem>02:00</asp:ListItem><asp:ListItem>03:00</asp:ListItem><asp:ListItem>04:00</asp:ListItem><asp:ListItem>05:00</asp:ListItem><asp:ListItem>06:00</asp:ListItem><asp:ListItem>07:00</asp:ListItem><asp:ListItem>08:00</asp:ListItem><asp:ListItem>09:00</asp:ListItem><asp:ListItem>10:00</asp:ListItem><asp:ListItem>11:00</asp:ListItem><asp:ListItem>12:00</asp:ListItem><asp:ListItem>13:00</asp:ListItem><asp:ListItem>14:00</asp:ListItem><asp:ListItem>15:00</asp:ListItem><asp:ListItem>16:00</asp:ListItem><asp:ListItem>17:00</asp:ListItem><asp:ListItem>18:00</asp:ListItem><asp:ListItem>19:00</asp:ListItem><asp:ListItem>20:00</asp:ListItem><asp:ListItem>21:00</asp:ListItem><asp:ListItem>22:00</asp:ListItem><asp:ListItem>23:00</asp:ListItem></asp:DropDownList>
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        </p>
        <div id="getreport" runat="server" visible="false">
            <h3><asp:Label ID="lblrpname" runat="server" Text="Work Hours Report" /></h3>
            <p>From <asp:Label ID="lblFdate" runat="server" /> to <asp:Label ID="lblTdate" runat="server" /></p>
            <asp:ImageButton ID="imgxls" runat="server" ImageUrl="~/Images/blank.png" AlternateText="Excel" ToolTip="Export to Excel" OnClick="imgxls_Click" />
            <asp:ImageButton ID="pdfbtn" runat="server" ImageUrl="~/Images/blank.png" AlternateText="PDF" ToolTip="Export to PDF" OnClick="pdfbtn_Click" />
            <asp:GridView ID="grvReport" runat="server" AutoGenerateColumns="true" OnPreRender="grvReport_PreRender" />
        </div>
    </form>
</body>
</html>
