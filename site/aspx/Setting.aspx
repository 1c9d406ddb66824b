<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="aspx_Setting" Title="TCMSv2 Viewer - Settings" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table id="tbl" runat="server" style="background-image: url('../images/content-bg.jpg')">
        <tr>
            <td><asp:Label ID="lblDataSource" runat="server" Text="Data folder" /></td>
            <td><asp:TextBox ID="txtDataSource" runat="server" Width="400" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblTimeout" runat="server" Text="Session timeout (minutes)" /></td>
            <td><asp:TextBox ID="txtTimeout" runat="server" Width="50" /></td>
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
    <asp:HiddenField ID="errNoData" runat="server" Value="No TCMSv2 data in this folder." />
    <asp:HiddenField ID="hidHTML" runat="server" />
</asp:Content>
