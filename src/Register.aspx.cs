/*
 * Handles product activation. Page_Load redirects to login when Encryption.CheckCPU returns true;
 * otherwise it shows the serial, user and organisation from Encryption and caches the last two in
 * session. Submit joins three upper-cased ID parts with hyphens and passes them, with the
 * activation key, to Encryption.WriteCPU. Request asks a web service to send a key.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class Register : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        ltrException.Text = string.Empty;

        // The form is refilled on first load and also on any postback where either session value
        // has lapsed.
        if (!IsPostBack || Session["RegisterUser"] == null || Session["Organisation"] == null)
        {
            if (Encryption.CheckCPU())
                Response.Redirect(@"~\aspx\Login.aspx");

            txtSerialNo.Text = Encryption.Serial_No;
            txtUser.Text = Encryption.RegisteredUser;
            txtOrganisation.Text = Encryption.Orginization;

            Session["RegisterUser"] = Encryption.RegisteredUser;
            Session["Organisation"] = Encryption.Orginization;
        }
    }
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // For example, the parts ab1, cd2 and ef3 give AB1-CD2-EF3, and the activation key is
        // upper-cased as well.
        string strCPU = txtPID_1.Text.ToUpper() + "-" + txtPID_2.Text.ToUpper() + "-" + txtPID_3.Text.ToUpper();

        if (Encryption.WriteCPU(strCPU, txtActivation_Key.Text.ToUpper()))
            Response.Redirect(@"~\default.aspx");
        else
            ltrException.Text = errNoRegister.Value;
    }
    protected void btnOnline_Click(object sender, EventArgs e)
    {
        string strProductCode = string.Empty;

        #region TCMSv2
        TempTCMSv2Service.TCMSv2Service tcmsService = new TempTCMSv2Service.TCMSv2Service();
        #endregion TCMSv2

        if (!strProductCode.Equals(String.Empty))
        {
            tcmsService.Dispose();

            string strProductID = "TCMSv2 Viewer";
            string strActivationKey = string.Empty;
            string strSerialNo = txtSerialNo.Text;
            string strCPU = string.Empty;
            string strUser = txtUser.Text;
            string strOrganisation = txtOrganisation.Text;

            string strValue = Encryption.Encrypt(strProductCode + "|" + strProductID + "|" + strActivationKey + "|" +
                strSerialNo + "|" + strCPU + "|" + strUser + "|" + strOrganisation);
            Response.Redirect(@"http://localhost/registeronline/default.aspx?id=" + strValue);
        }
    }
    protected void btnRequest_Click(object sender, EventArgs e)
    {
        string strProductID = "TCMSv2 Viewer";
        string strActivationKey = string.Empty;
        string strSerialNo = txtSerialNo.Text;
        string strCPU = string.Empty;
        string strUser = txtUser.Text;
        string strOrganisation = txtOrganisation.Text;
        string strEmail = txtEmail.Text;
        bool fSuccess = false;

        TempTCMSv2Service.TCMSv2Service tcmsService = new TempTCMSv2Service.TCMSv2Service();
        // Any exception from the service call leaves fSuccess false, so the user sees the denied
        // message instead of an error page.
        try
        {
            fSuccess = tcmsService.SendActivationKey(strProductID,
                strActivationKey,
                strSerialNo,
                strUser,
                strOrganisation,
                strEmail);
        }
        catch
        { }
        tcmsService.Dispose();

        // The request button is hidden after one attempt, whatever the outcome.
        btnRequest.Visible = false;

        if (fSuccess)
        {
            ltrMessage.Text = ltrKeyGranted.Value;
        }
        else
            ltrException.Text = ltrKeyDenied.Value;
    }
}
