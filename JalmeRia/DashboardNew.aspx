<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="src/DashboardNew.aspx.cs" Inherits="JalmeRia.DashboardNew" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>JalmeRia - Dashboard</title>
    <script type="text/javascript" src="Scripts/GroupMap.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Live Ambulance Dashboard</h2>
        <asp:HiddenField ID="hdInterval" runat="server" />
        <p>
            <span id="lblemsogpsTrue" runat="server"></span> |
            <span id="lblemsogpsFalse" runat="server"></span> |
            <span id="lblpilotgpsTrue" runat="server"></span> |
            <span id="lblpilotgpsFalse" runat="server"></span>
        </p>
        <asp:DropDownList ID="ddldistrict" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddldistrict_SelectedIndexChanged" />
        <asp:GridView ID="grvDashboard" runat="server" AutoGenerateColumns="true" OnPreRender="grvDashboard_PreRender" />
        <ul id="map"></ul>
        <script type="text/javascript">
            var markers = [
            <asp:Repeater ID="rptMarkers" runat="server"><ItemTemplate>
                { vehicleName: "<%# HttpUtility.JavaScriptStringEncode(Eval("vehicleName", "{0}")) %>", latitude: "<%# HttpUtility.JavaScriptStringEncode(Eval("latitude", "{0}")) %>", longitude: "<%# HttpUtility.JavaScriptStringEncode(Eval("longitude", "{0}")) %>", color: "<%# HttpUtility.JavaScriptStringEncode(Eval("color", "{0}")) %>", speed: "<%# HttpUtility.JavaScriptStringEncode(Eval("speed", "{0}")) %>", display1: "<%# HttpUtility.JavaScriptStringEncode(Eval("display1", "{0}")) %>", display2: "<%# HttpUtility.JavaScriptStringEncode(Eval("display2", "{0}")) %>", datetim: "<%# HttpUtility.JavaScriptStringEncode(Eval("datetim", "{0}")) %>", counts: "<%# HttpUtility.JavaScriptStringEncode(Eval("counts", "{0}")) %>", distance: "<%# HttpUtility.JavaScriptStringEncode(Eval("distance", "{0}")) %>", vehicleType: "<%# HttpUtility.JavaScriptStringEncode(Eval("vehicleType", "{0}")) %>" },
            </ItemTemplate></asp:Repeater>
            ];
        </script>
        <script type="text/javascript">
            setTimeout(function () { location.href = location.pathname; }, (parseInt(document.getElementById('<%= hdInterval.ClientID %>').value, 10) || 60) * 1000);
        </script>
    </form>
</body>
</html>
