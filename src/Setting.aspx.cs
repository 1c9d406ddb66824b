/*
 * Edits the data-source folder and the timeout. On the first load, Page_Load shows the stored VFP
 * folder and timeout, then checks authentication and localizes text as the password page does.
 * btnSubmit calls SaveDataSource, which adds a trailing backslash and requires one of three
 * executables in the folder. It then replaces the VFP data string and writes the timeout. It
 * redirects to Attendance only if Data.Config already existed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class aspx_Setting : System.Web.UI.Page
{
    //==============================================================================================================================
    private string DataName = "VFP";
    /// <summary>
    /// Written as the second field of the data string, where the login page reads it back as s[1].
    /// </summary>
    private string DataProvider = "VFPOLEDB.1";
    //==============================================================================================================================
    protected void Page_Load(object sender, EventArgs e)
    {
        ltrException.Text = string.Empty;

        if (!IsPostBack)
        {
            string[] line = ResourceData.ReadDataString(string.Empty);
            if (line[0] != null)
            {
                for (int i = 0; i < line.Length; i++)
                {
                    if (line[i] == null)
                        break;
                    else if (line[i].StartsWith("connectionStrings")) continue;
                    else
                    {
                        // Shows the folder of the last VFP entry.
                        string[] s = line[++i].Split(new char[] { '|' });
                        if (s[0].Equals("VFP"))
                            txtDataSource.Text = s[2];
                    }
                }
            }
            txtTimeout.Text = ResourceData.ReadTimeout();

            ((HtmlTable)this.Form.FindControl("tblTitle")).Style["background-image"] = "url('../images/title-bg.jpg')";
        }

        new Authentication().AuthenticateRequest();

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
        SaveDataSource();
    }

    private void SaveDataSource()
    {
        // Adds a trailing backslash, because readers append file names directly. For example,
        // "C:\data" becomes "C:\data\", while an empty box is left unchanged.
        if (txtDataSource.Text.Length > 0 && !txtDataSource.Text.Substring(txtDataSource.Text.Length - 1, 1).Equals("\\"))
            txtDataSource.Text += "\\";

        if (!System.IO.File.Exists(txtDataSource.Text + "ft.exe") && !System.IO.File.Exists(txtDataSource.Text + "dt.exe") && !System.IO.File.Exists(txtDataSource.Text + "ip.exe"))
        {
            if (IsPostBack)
                ltrException.Text = errNoData.Value;

            return;
        }
        // Checked before anything is written, so it tells whether the file existed beforehand.
        bool exists = System.IO.File.Exists(Request.PhysicalApplicationPath + "\\Data.Config");

        string DataServer = txtDataSource.Text;
        string UserID = string.Empty;
        string Password = string.Empty;
        string CaseSensitive = string.Empty;

        // For example, this gives "VFP|VFPOLEDB.1|C:\data\||||". The login page reads the provider
        // from the second field and the folder from the third.
        string Line = (DataName +
                        "|" + DataProvider +
                        "|" + DataServer +
                        "|" + UserID +
                        "|" + Password +
                        "|" + CaseSensitive +
                        "|");

        // The entry named "VFP" is deleted before the new line is written.
        ResourceData.DeleteDataString(DataName);
        ResourceData.WriteDataString(Line);

        string TimeOut = string.Empty;
        // Parsing normalizes the value, so "030" becomes "30". Non-numeric input or a value
        // outside the Int16 range leaves TimeOut empty, and that empty value is what gets written.
        try { TimeOut = Convert.ToInt16(txtTimeout.Text).ToString(); }
        catch { }
        ResourceData.WriteTimeout(TimeOut);

        if (exists)
            Response.Redirect("~\\aspx\\Attendance.aspx");
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        if (User.Identity.IsAuthenticated)
            Response.Redirect("~\\aspx\\Attendance.aspx");
    }
    //==============================================================================================================================
}
