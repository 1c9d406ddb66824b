<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="aspx_Attendance" Title="TCMSv2 Viewer - Attendance" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table id="tbl" runat="server" width="100%" style="background-image: url('../images/content-bg.jpg')">
        <tr>
            <td>
                <asp:DropDownList ID="ddlPeriod" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPeriod_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlDate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDate_SelectedIndexChanged" />
                <asp:Label ID="txtDescription" runat="server" />
            </td>
        </tr>
        <tr>
            <td>
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" PageSize="10" OnPageIndexChanging="GridView1_PageIndexChanging" CellPadding="3">
                    <Columns>
                        <asp:BoundField DataField="Attend_Date" HeaderText="Date" />
                        <asp:TemplateField HeaderText="Badge No." FooterText="BadgeNo">
                            <ItemTemplate>
                                <asp:LinkButton ID="btnUserID" runat="server" Text='<%# Eval("BadgeNo") %>' CommandArgument='<%# Eval("BadgeName") %>' OnClick="btnUserID_Click" />
                            </ItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="BadgeName" HeaderText="Name" />
                        <asp:BoundField DataField="Weekday" HeaderText="Weekday" />
                        <asp:BoundField DataField="In" HeaderText="In" />
                        <asp:BoundField DataField="Break" HeaderText="Break" />
                        <asp:BoundField DataField="Resume" HeaderText="Resume" />
                        <asp:BoundField DataField="Out" HeaderText="Out" />
                        <asp:BoundField DataField="Ot" HeaderText="OT" />
                        <asp:BoundField DataField="Done" HeaderText="Done" />
                        <asp:BoundField DataField="WorkHr" HeaderText="Work" />
                        <asp:BoundField DataField="OtHr" HeaderText="OT Hr" />
                        <asp:BoundField DataField="DiffHr" HeaderText="Diff OT" />
                        <asp:BoundField DataField="ShortHr" HeaderText="Short" />
                    </Columns>
                </asp:GridView>
            </td>
        </tr>
        <tr>
            <td style="color: red"><asp:Literal ID="ltrException" runat="server" /></td>
        </tr>
    </table>
    <asp:HiddenField ID="hidHTML" runat="server" />
</asp:Content>
