/*
 * Lets a logged-in user set a new password on their badge record. Page_Load fills the ID and name
 * from the pipe-separated identity name written at login, calls AuthenticateRequest, and reloads
 * localized text when the culture changes. btnSubmit_Click finds the VFP data source the same way
 * the login page does and updates the badge's Password. It then redirects to Attendance.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;


public partial class aspx_NewPassword : System.Web.UI.Page
{
    //==============================================================================================================================
    protected void Page_Load(object sender, EventArgs e)
    {
        ltrException.Text = string.Empty;

        if (!IsPostBack)
        {
            // The name holds the login UserData. For example, "000042|Name|Dept||||" gives
            // actor[0] "000042" and actor[1] "Name".
            string userData = User.Identity.Name;

            string[] actor = userData.Split(new char[] { '|' });
            txtUserID.Text = actor[0];
            txtUserName.Text = actor[1];

            txtUserPW.Focus();

            ((HtmlTable)this.Form.FindControl("tblTitle")).Style["background-image"] = "url('../images/title-bg.jpg')";
        }

        // Runs on every request, after the first-load setup.
        new Authentication().AuthenticateRequest();

        // Text is reloaded on the first load, or whenever Session["Culture"] is missing or differs
        // from the language selection. On a postback the selection is used; otherwise the session
        // value, or an empty string.
        if (!IsPostBack || (Session["Culture"] == null || !Session["Culture"].Equals(((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue)))
        {
            ResourceText.ContentPlaceHolderString(((ContentPlaceHolder)Form.FindControl("ContentPlaceHolder1")).Controls,
                IsPostBack ? ((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue : (Session["Culture"] != null ? Session["Culture"].ToString() : string.Empty));

            //Script
            hidHTML.Value = new Common().TimeoutHtml();
        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        string DataProvider = string.Empty;
        string DataServer = string.Empty;
        string[] line = ResourceData.ReadDataString(string.Empty);
        if (line[0] != null)
        {
            // The last VFP entry's provider and folder are used.
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == null)
                    break;
                else if (line[i].StartsWith("connectionStrings")) continue;
                else
                {
                    string[] s = line[++i].Split(new char[] { '|' });
                    if (s[0].Equals("VFP"))
                    {
                        DataProvider = s[1];
                        DataServer = s[2];
                    }
                }
            }
        }

        OleDbConnection cnTemp = null;
        OleDbCommand cmdTemp = null;
        string StrCnTemp = string.Empty;
        string StrCmdTemp = string.Empty;

        // The first pipe-separated field is the badge number.
        string UserID = User.Identity.Name.Split(new char[] { '|' })[0];
        string NewPW = txtUserPW.Text;

        #region
        StrCnTemp =
        string.Format(
                   ("Provider={0}" +
                    ";Data Source={1}" +
                    "badge.dbf;" +
                    "Mode=ReadWrite;"),
                    DataProvider, DataServer
                    );
        #endregion
        try
        {
            cnTemp = new OleDbConnection(StrCnTemp);
            cnTemp.Open();

            #region
            StrCmdTemp =
            ("UPDATE badge SET\r\n" +
             "                        Password=? WHERE BadgeNo=?;");
            #endregion
            cmdTemp = new OleDbCommand(StrCmdTemp, cnTemp);
            // OLE DB parameters are matched by position, so Password must be added before BadgeNo
            // to fit the order of the ? marks.
            cmdTemp.Parameters.AddWithValue("Password", NewPW);
            cmdTemp.Parameters.AddWithValue("BadgeNo", UserID);

            cmdTemp.CommandType = CommandType.Text;
            cmdTemp.ExecuteNonQuery();

            // Redirect ends the response with an exception that is not an OleDbException, so the
            // catch does not trap it, while finally still closes the connection.
            Response.Redirect("~\\aspx\\Attendance.aspx");
        }
        catch (OleDbException oledbEx)
        {
            ltrException.Text = oledbEx.Message;
        }
        finally
        {
            if (cnTemp != null) cnTemp.Close();
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Unauthenticated users stay on the page.
        if (User.Identity.IsAuthenticated)
            Response.Redirect("~\\aspx\\Attendance.aspx");
    }
    //==============================================================================================================================
}
