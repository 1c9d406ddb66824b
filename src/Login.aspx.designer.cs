[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class aspx_Login : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.TextBox txtUserID;
    
    protected global::System.Web.UI.WebControls.TextBox txtUserPW;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlLoginAs;
    
    protected global::System.Web.UI.WebControls.LinkButton btnLogin;
    
    protected global::System.Web.UI.WebControls.LinkButton btnFirstTime;
    
    protected global::System.Web.UI.WebControls.LinkButton btnScan;
    
    protected global::System.Web.UI.WebControls.Literal ltrException;
    
    protected global::System.Web.UI.WebControls.HiddenField hidUserFP;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoLogin;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoScan;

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
