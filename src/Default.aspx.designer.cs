[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class _Default : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.Label lblUserID;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtUserID;
    
    protected global::System.Web.UI.WebControls.Label lblPassword;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputPassword txtUserPW;
    
    protected global::System.Web.UI.WebControls.Label lblPeriod;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputButton btnLogin;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputButton btnScan;
    
    protected global::System.Web.UI.WebControls.HiddenField hidUserFP;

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
