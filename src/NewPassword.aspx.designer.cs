[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class aspx_NewPassword : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.Label txtUserID;
    
    protected global::System.Web.UI.WebControls.Label txtUserName;
    
    protected global::System.Web.UI.WebControls.TextBox txtUserPW;
    
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    
    protected global::System.Web.UI.WebControls.Button btnCancel;
    
    protected global::System.Web.UI.WebControls.Literal ltrException;
    
    protected global::System.Web.UI.WebControls.HiddenField hidHTML;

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
