<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="aspx_Login" Title="TCMSv2 Viewer - Sign In" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        // Signing in by department needs no badge number.
        function onSelect() {
            document.getElementById("<%= txtUserID.ClientID %>").disabled = document.getElementById("<%= ddlLoginAs.ClientID %>").value != "User";
        }
    </script>
    <table id="tbl" runat="server" style="background-image: url('../images/content-bg.jpg')">
        <tr>
            <td><asp:Label ID="lblLoginAs" runat="server" Text="Sign in as" /></td>
            <td><asp:DropDownList ID="ddlLoginAs" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblUserID" runat="server" Text="Badge No." /></td>
            <td><asp:TextBox ID="txtUserID" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblPassword" runat="server" Text="Password" /></td>
            <td><asp:TextBox ID="txtUserPW" runat="server" TextMode="Password" /></td>
        </tr>
        <tr>
            <td colspan="2">
                <asp:LinkButton ID="btnLogin" runat="server" Text="Sign In" OnClick="btnLogin_Click" />
                <asp:LinkButton ID="btnFirstTime" runat="server" Text="First Time" OnClick="btnFirstTime_Click" />
                <asp:LinkButton ID="btnScan" runat="server" Text="Scan" OnClick="btnScan_Click" />
            </td>
        </tr>
        <tr>
            <td colspan="2" style="color: red"><asp:Literal ID="ltrException" runat="server" /></td>
        </tr>
    </table>
    <asp:HiddenField ID="hidUserFP" runat="server" />
    <asp:HiddenField ID="errNoLogin" runat="server" Value="Wrong badge number or password." />
    <asp:HiddenField ID="errNoScan" runat="server" Value="The fingerprint does not match." />
</asp:Content>
