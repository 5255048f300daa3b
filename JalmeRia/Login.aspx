<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="src/Login.aspx.cs" Inherits="JalmeRia.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>JalmeRia - Sign in</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Sign in</h2>
        <p>Username <asp:TextBox ID="txtUsername" runat="server" /></p>
        <p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
