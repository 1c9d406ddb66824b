using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class MasterPage : System.Web.UI.MasterPage
{
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTitle;

    protected global::System.Web.UI.WebControls.DropDownList ddlLanguage;

    protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divChangeDate;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSwitchUser;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSetting;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNewPassword;

    /// <summary>
    /// Holds the session culture as it was before this request's KeepCulture call. It is null on
    /// the first request of a session.
    /// </summary>
    private object previousCulture;
    //==============================================================================================================================
    protected void Page_Init(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The language chosen before, else the one the TCMSv2 cookie keeps, selected before
            // the content page loads
            HttpCookie aCookie = Request.Cookies["TCMSv2"];
            string culture = Session["Culture"] != null ? Session["Culture"].ToString() :
                (aCookie == null || aCookie["CULTURE"] == null) ? "en-US" : aCookie["CULTURE"];

            if (ddlLanguage.Items.FindByValue(culture) != null)
                ddlLanguage.SelectedValue = culture;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read before KeepCulture overwrites Session["Culture"] with the current selection.
        previousCulture = Session["Culture"];
        KeepCulture();

        ResourceText.ControlsString(Page.Controls, ddlLanguage.SelectedValue);
    }

    /// <summary>
    /// Change events run after Page_Load, so previousCulture is already set here. When the session
    /// had no earlier culture, nothing is redirected.
    /// </summary>
    protected void ddlLanguage_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Texts kept from the last language are read anew in the chosen one
        if (previousCulture != null)
            Response.Redirect(Request.RawUrl);
    }

    protected void btnChangeDate_Click(object sender, EventArgs e)
    {
        Session["DateNow"] = DateTime.Now.Date;
        Response.Redirect("~/aspx/Attendance.aspx");
    }

    private void KeepCulture()
    {
        Session["Culture"] = ddlLanguage.SelectedValue;

        // The cookie is rewritten on every request, so the one-year expiry restarts each time.
        HttpCookie aCookie = new HttpCookie("TCMSv2");
        aCookie["CULTURE"] = ddlLanguage.SelectedValue;
        aCookie.Expires = DateTime.Now.AddYears(1);
        Response.Cookies.Add(aCookie);
    }
    //==============================================================================================================================
}
