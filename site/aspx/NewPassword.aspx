<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="aspx_NewPassword" Title="TCMSv2 Viewer - New Password" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table id="tbl" runat="server" style="background-image: url('../images/content-bg.jpg')">
        <tr>
            <td><asp:Label ID="lblUserID" runat="server" Text="Badge No." /></td>
            <td><asp:Label ID="txtUserID" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblUserName" runat="server" Text="Name" /></td>
            <td><asp:Label ID="txtUserName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblNewPassword" runat="server" Text="New Password" /></td>
            <td><asp:TextBox ID="txtUserPW" runat="server" TextMode="Password" /></td>
        </tr>
        <tr>
            <td colspan="2">
                <asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
            </td>
        </tr>
        <tr>
            <td colspan="2" style="color: red"><asp:Literal ID="ltrException" runat="server" /></td>
        </tr>
    </table>
    <asp:HiddenField ID="hidHTML" runat="server" />
</asp:Content>
