<%@ Page Language="C#" AutoEventWireup="true" Inherits="Register" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TCMSv2 Viewer - Registration</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tbl" runat="server" style="background-image: url('images/content-bg.jpg')">
            <tr>
                <td colspan="2"><h3><asp:Literal ID="ltrRegister" runat="server" Text="Register TCMSv2 Viewer" /></h3></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSerialNo" runat="server" Text="Serial No." /></td>
                <td><asp:Label ID="txtSerialNo" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblPID" runat="server" Text="Product ID" /></td>
                <td>
                    <asp:TextBox ID="txtPID_1" runat="server" MaxLength="4" Width="50" /> -
                    <asp:TextBox ID="txtPID_2" runat="server" MaxLength="4" Width="50" /> -
                    <asp:TextBox ID="txtPID_3" runat="server" MaxLength="4" Width="50" />
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="lblActivation_Key" runat="server" Text="Activation Key" /></td>
                <td><asp:TextBox ID="txtActivation_Key" runat="server" MaxLength="8" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblRegisterTo" runat="server" Text="Registered to" /></td>
                <td><asp:TextBox ID="txtUser" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblOrganisation" runat="server" Text="Organisation" /></td>
                <td><asp:TextBox ID="txtOrganisation" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblEmail" runat="server" Text="Email" /></td>
                <td><asp:TextBox ID="txtEmail" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:LinkButton ID="btnRequest" runat="server" Text="Request key" OnClick="btnRequest_Click" /></td>
                <td><asp:Button ID="btnSubmit" runat="server" Text="Register" OnClick="btnSubmit_Click" /></td>
            </tr>
            <tr>
                <td colspan="2">
                    <span style="color: red"><asp:Literal ID="ltrException" runat="server" /></span>
                    <asp:Literal ID="ltrMessage" runat="server" />
                </td>
            </tr>
        </table>
        <asp:HiddenField ID="errNoRegister" runat="server" Value="The product ID or activation key is not valid." />
        <asp:HiddenField ID="errNoPID" runat="server" Value="Please enter the product ID." />
        <asp:HiddenField ID="errNoKey" runat="server" Value="Please enter the activation key." />
        <asp:HiddenField ID="errEmail" runat="server" Value="Please enter your email." />
        <asp:HiddenField ID="ltrKeyGranted" runat="server" Value="The activation key has been sent to your email." />
        <asp:HiddenField ID="ltrKeyDenied" runat="server" Value="The activation key request was denied." />
    </form>
</body>
</html>
