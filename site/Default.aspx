<%@ Page Language="C#" AutoEventWireup="true" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TCMSv2 Viewer</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr>
                <td><asp:Label ID="lblUserID" runat="server" Text="Badge No." /></td>
                <td><input type="text" id="txtUserID" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblPassword" runat="server" Text="Password" /></td>
                <td><input type="password" id="txtUserPW" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblPeriod" runat="server" Text="Period" /></td>
                <td><asp:DropDownList ID="ddlPeriod" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2">
                    <input type="submit" id="btnLogin" runat="server" value="Login" />
                    <input type="submit" id="btnScan" runat="server" value="Scan" />
                    <asp:HiddenField ID="hidUserFP" runat="server" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
