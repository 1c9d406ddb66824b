/*
 * On the first request the page fills the period drop-down and focuses the user ID box; on every
 * postback it instead writes the posted fields back into the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// Class of _Default.
/// </summary>
public partial class _Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ListItem item = new ListItem();

            item.Text = "This Week";
            item.Value = "TW";
            ddlPeriod.Items.Add(item);

            item = new ListItem();
            item.Text = "This Month";
            item.Value = "TM";
            ddlPeriod.Items.Add(item);

            item = new ListItem();
            item.Text = "Last Month";
            item.Value = "LM";
            ddlPeriod.Items.Add(item);

            txtUserID.Focus();
        }
        else
        {
            User_Login();
        }
    }
    /// <summary>
    /// Get Value from frame to login.
    /// </summary>
    protected void User_Login()
    {
        // The output is the HTML-encoded user ID, password and hidden field, each followed by a
        // pipe, so inputs a, b and c give a|b|c|.
        Response.Write(HttpUtility.HtmlEncode(txtUserID.Value) + "|" + HttpUtility.HtmlEncode(txtUserPW.Value) + "|" + HttpUtility.HtmlEncode(hidUserFP.Value) + "|");
    }
}
