/*
 * Lets the user choose a data folder and stores it through ResourceData as one pipe-delimited
 * entry keyed by DataName. On first load it looks up an existing entry and moves on to the login
 * page if the saved folder holds ft.exe. On submit it checks that the folder holds one of three
 * executables, then replaces the entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

using System.Web.Configuration;

public partial class DataConfig : System.Web.UI.Page
{
    private string DataName = "VFP";
    private string DataProvider = "VFPOLEDB.1";

    protected void Page_Load(object sender, EventArgs e)
    {
        ltrException.Text = String.Empty;

        if (!IsPostBack)
        {
            txtDataSource.Text = @"c:\program files\rensabex\tcmsv2\";

            string[] strConfig = ResourceData.ReadDataString(String.Empty);

            if (strConfig[0] != null)
            {
                // The scan stops at the first null slot. A line not starting with
                // connectionStrings is treated as a header, and the line after it is split on
                // pipes, with field 0 as the key and field 2 as the folder, matching the layout
                // SaveDataSource writes.
                for (int index = 0; index < strConfig.Length && strConfig[index] != null; index++)
                {
                    if (!strConfig[index].StartsWith("connectionStrings"))
                    {
                        string[] strData = strConfig[++index].Split('|');

                        if (strData[0].Equals(DataName))
                        {
                            txtDataSource.Text = strData[2];

                            if (File.Exists(txtDataSource.Text + "ft.exe"))
                            {
                                Response.Redirect(@"~\aspx\Login.aspx");
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        SaveDataSource();
    }
    private void SaveDataSource()
    {
        // A trailing backslash is added so file names can be appended directly; for example,
        // c:\data becomes c:\data\ and the check looks for c:\data\ft.exe.
        if (txtDataSource.Text.Length > 0 && !txtDataSource.Text.Substring(txtDataSource.Text.Length - 1, 1).Equals(@"\"))
        {
            txtDataSource.Text = txtDataSource.Text + @"\";
        }

        if (!File.Exists(txtDataSource.Text + "ft.exe")
            && !File.Exists(txtDataSource.Text + "dt.exe")
            && !File.Exists(txtDataSource.Text + "ip.exe"))
        {
            if (IsPostBack)
                ltrException.Text = errNoData.Value;

            return;
        }

        // This is checked before writing, so the redirect below happens only when Data.Config
        // already existed; a first-time save leaves the user on this page.
        bool fExists = File.Exists(Request.PhysicalApplicationPath + @"\Data.Config");

        string strConnection = txtDataSource.Text;
        string strDateBackup = string.Empty;
        string strModelType = string.Empty;
        string strReplication = string.Empty;
        // The entry has six pipe-terminated fields, for example VFP|VFPOLEDB.1|c:\data\||||, with
        // the last three left empty.
        string strResult = DataName + "|" +
            DataProvider + "|" +
            strConnection + "|" +
            strDateBackup + "|" +
            strModelType + "|" +
            strReplication + "|";

        /*Delete Old data*/
        ResourceData.DeleteDataString(DataName);

        /*Save New Data*/
        ResourceData.WriteDataString(strResult);

        if (fExists)
            Response.Redirect(@"~\aspx\Login.aspx");
    }
}
