[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class Register : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.Literal ltrRegister;
    
    protected global::System.Web.UI.WebControls.Label lblSerialNo;
    
    protected global::System.Web.UI.WebControls.Label txtSerialNo;
    
    protected global::System.Web.UI.WebControls.Label lblPID;
    
    protected global::System.Web.UI.WebControls.TextBox txtPID_1;
    
    protected global::System.Web.UI.WebControls.TextBox txtPID_2;
    
    protected global::System.Web.UI.WebControls.TextBox txtPID_3;
    
    protected global::System.Web.UI.WebControls.Label lblActivation_Key;
    
    protected global::System.Web.UI.WebControls.TextBox txtActivation_Key;
    
    protected global::System.Web.UI.WebControls.Label lblRegisterTo;
    
    protected global::System.Web.UI.WebControls.TextBox txtUser;
    
    protected global::System.Web.UI.WebControls.Label lblOrganisation;
    
    protected global::System.Web.UI.WebControls.TextBox txtOrganisation;
    
    protected global::System.Web.UI.WebControls.Label lblEmail;
    
    protected global::System.Web.UI.WebControls.TextBox txtEmail;
    
    protected global::System.Web.UI.WebControls.LinkButton btnRequest;
    
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    
    protected global::System.Web.UI.WebControls.Literal ltrException;
    
    protected global::System.Web.UI.WebControls.Literal ltrMessage;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tbl;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoRegister;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoPID;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoKey;
    
    protected global::System.Web.UI.WebControls.HiddenField errEmail;
    
    protected global::System.Web.UI.WebControls.HiddenField ltrKeyGranted;
    
    protected global::System.Web.UI.WebControls.HiddenField ltrKeyDenied;

    protected new global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected global::System.Web.HttpApplication ApplicationInstance {
        get {
            return ((global::System.Web.HttpApplication)(this.Context.ApplicationInstance));
        }
    }
}
