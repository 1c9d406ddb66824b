<%@ Page Language="C#" AutoEventWireup="true" Inherits="DataConfig" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TCMSv2 Viewer - Data Folder</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tbl" runat="server" style="background-image: url('images/content-bg.jpg')">
            <tr>
                <td><h3><asp:Literal ID="ltrDataConfig" runat="server" Text="Data folder of TCMSv2" /></h3></td>
            </tr>
            <tr>
                <td>
                    <asp:TextBox ID="txtDataSource" runat="server" Width="400" />
                    <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
                </td>
            </tr>
            <tr>
                <td style="color: red"><asp:Literal ID="ltrException" runat="server" /></td>
            </tr>
        </table>
        <asp:HiddenField ID="errNoSource" runat="server" Value="Please enter the data folder." />
        <asp:HiddenField ID="errNoData" runat="server" Value="No TCMSv2 data in this folder." />
    </form>
</body>
</html>
