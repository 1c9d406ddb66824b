[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class aspx_Attendance : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlDate;
    
    protected global::System.Web.UI.WebControls.Label txtDescription;
    
    protected global::System.Web.UI.WebControls.GridView GridView1;
    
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
