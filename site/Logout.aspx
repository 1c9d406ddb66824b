<%@ Page Language="C#" AutoEventWireup="true" Inherits="Logout" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TCMSv2 Viewer</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="ltrLogout" runat="server" Text="Signed out." />
    </form>
</body>
</html>
