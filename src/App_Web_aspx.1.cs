using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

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

[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class aspx_Setting : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected global::System.Web.UI.WebControls.TextBox txtDataSource;
    
    protected global::System.Web.UI.WebControls.TextBox txtTimeout;
    
    protected global::System.Web.UI.WebControls.Button btnSubmit;
    
    protected global::System.Web.UI.WebControls.Button btnCancel;
    
    protected global::System.Web.UI.WebControls.Literal ltrException;
    
    protected global::System.Web.UI.WebControls.HiddenField errNoData;
    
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
