<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="src/GeofenceAlert.aspx.cs" Inherits="JalmeRia.GeofenceAlert" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>JalmeRia - Geofence Alert</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hdInterval" runat="server" />
        <div id="getreport" runat="server" visible="false">
            <h2><asp:Label ID="lblrpname" runat="server" Text="Geofence Alert" /></h2>
            <asp:GridView ID="grvReport" runat="server" AutoGenerateColumns="true" OnPreRender="grvReport_PreRender" />
        </div>
        <script type="text/javascript">
            setTimeout(function () { location.href = location.pathname; }, (parseInt(document.getElementById('<%= hdInterval.ClientID %>').value, 10) || 60) * 1000);
        </script>
    </form>
</body>
</html>
