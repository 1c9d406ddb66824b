[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class DataConfig : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.Literal ltrDataConfig;
    
    protected global::System.Web.UI.WebControls.TextBox txtDataSource;
    
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    
    protected global::System.Web.UI.WebControls.Literal ltrException;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tbl;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoSource;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoData;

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
