using System;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sign-in runs in-process on the Login page class (behind the licence check), sign-out and
    /// the sign-in frame over HTTP.
    /// </summary>
    [Collection("site")]
    public class SignInTests
    {
        private readonly Site site;

        /// <summary>
        /// The rows below are what the sign-in cases rely on: 000011 and 000012 must be refused,
        /// and 000010 signs in only through its fptmp row.
        /// </summary>
        public SignInTests(Site site)
        {
            this.site = site;
            site.Host.UseDataFolder(site.DataFolder("signin",
                "INSERT INTO badge VALUES ('000010', 'Carol Wu', '', 'Office', NULL, 0)",
                "INSERT INTO fptmp (BadgeNo, Privilege, Password, Fp0, Fp3) VALUES ('000010', 2, 'fpw', 'OTHER', 'FPDATA10')",
                "INSERT INTO badge VALUES ('000011', 'Dan Ho', '1', 'Office', '2000-01-01', 0)",
                "INSERT INTO badge VALUES ('000012', 'Eve Lee', '1', 'Office', NULL, 1)"), "0");
        }

        /// <summary>The Login page with the controls its markup gives it.</summary>
        private class LoginPage : aspx_Login
        {
            public LoginPage()
            {
                // The page's context, as the runtime sets it before a request is processed
                typeof(System.Web.UI.Page).GetMethod("SetContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this, new object[] { HttpContext.Current });
                // Building the page directly creates none of the controls its markup would
                // declare, so each handler's control is made here.
                ddlLoginAs = new DropDownList();
                txtUserID = new TextBox();
                txtUserPW = new TextBox();
                hidUserFP = new HiddenField();
                // Each message field holds its own name, so the Exception text shows which message
                // the page chose.
                errNoLogin = new HiddenField { Value = "errNoLogin" };
                errNoScan = new HiddenField { Value = "errNoScan" };
                ltrException = new Literal();
                btnLogin = new LinkButton { ID = "btnLogin" };
                btnScan = new LinkButton { ID = "btnScan" };
                btnFirstTime = new LinkButton { ID = "btnFirstTime" };
            }

            public ListItemCollection LoginAs { get { return ddlLoginAs.Items; } }
            public void Bind(string provider, string server) { Bind_Login(provider, server); }
            public string Exception { get { return ltrException.Text; } }

            /// <summary>Binds the page to the data folder of Data.Config and clicks a button.</summary>
            public static LoginPage SignIn(string loginAs, string id, string password, string fingerprint, string button)
            {
                // This must run before the page is built, because the constructor takes
                // HttpContext.Current.
                InSite.Request("aspx/Login.aspx", string.Empty);
                LoginPage page = new LoginPage();
                // The second entry of the data string is split on '|': entry[1] is the provider
                // and entry[2] the server, as Bind_Login expects them.
                string[] entry = ResourceData.ReadDataString(string.Empty)[1].Split('|');
                page.Bind_Login(entry[1], entry[2]);
                page.ddlLoginAs.SelectedValue = loginAs;
                page.txtUserID.Text = id;
                page.txtUserPW.Text = password;
                page.hidUserFP.Value = fingerprint;
                // A successful sign-in redirects, and Response.Redirect aborts the thread.
                // ResetAbort lets the test go on and read the response.
                try
                {
                    if (button == "btnScan") page.btnScan_Click(page.btnScan, EventArgs.Empty);
                    else if (button == "btnFirstTime") page.btnFirstTime_Click(page.btnFirstTime, EventArgs.Empty);
                    else page.btnLogin_Click(page.btnLogin, EventArgs.Empty);
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                }
                return page;
            }
        }

        private static void SignedIn(string redirect, string name, string role)
        {
            HttpResponse response = HttpContext.Current.Response;
            // Backslashes are made forward slashes so the redirect compares the same whatever
            // separator it was built with.
            Assert.EndsWith(redirect, response.RedirectLocation.Replace('\\', '/'));
            // The forms ticket carries the padded badge and name in Name, and the role in
            // UserData.
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(response.Cookies[FormsAuthentication.FormsCookieName].Value);
            Assert.Equal(name, ticket.Name);
            Assert.Equal(role, ticket.UserData);
        }

        private static void Refused(LoginPage page, string message)
        {
            Assert.Equal(message, page.Exception);
            Assert.Null(HttpContext.Current.Response.RedirectLocation);
            // A refused sign-in must leave no forms cookie behind.
            Assert.Empty(HttpContext.Current.Response.Cookies);
        }

        [Fact]
        public void BadgeAndPasswordSignIn()
        {
            site.Run(GetType(), nameof(BadgeAndPassword));
        }

        private static void BadgeAndPassword()
        {
            LoginPage page = LoginPage.SignIn("User", "2", "2222", string.Empty, "btnLogin");
            // The sign-in choices are "User" followed by the one department, "Office".
            Assert.Equal(new[] { "User", "Office" }, new[] { page.LoginAs[0].Value, page.LoginAs[1].Value });
            Assert.Equal(2, page.LoginAs.Count);
            // Badge "2" is padded to six digits, giving "000002" in the ticket name.
            SignedIn("/aspx/Attendance.aspx", "000002|Bob Lin|||||", "User");

            Refused(LoginPage.SignIn("User", "2", "wrong", string.Empty, "btnLogin"), "errNoLogin");
            // 000011 and 000012 are refused even with the password of their rows.
            Refused(LoginPage.SignIn("User", "11", "1", string.Empty, "btnLogin"), "errNoLogin");
            Refused(LoginPage.SignIn("User", "12", "1", string.Empty, "btnLogin"), "errNoLogin");
        }

        /// <summary>After NewPassword.aspx saved "n3w" for 000002.</summary>
        internal static void NewPasswordSignsIn()
        {
            LoginPage.SignIn("User", "2", "n3w", string.Empty, "btnLogin");
            SignedIn("/aspx/Attendance.aspx", "000002|Bob Lin|||||", "User");
        }

        [Fact]
        public void FingerprintPasswordAndPrivilegeMakeAnAdmin()
        {
            site.Run(GetType(), nameof(FptmpPassword));
        }

        private static void FptmpPassword()
        {
            // The badge row of 000010 has no password, so "fpw" comes from fptmp, and Privilege 2
            // there makes the role Admin.
            LoginPage.SignIn("User", "10", "fpw", string.Empty, "btnLogin");
            SignedIn("/aspx/Attendance.aspx", "000010|Carol Wu|||||", "Admin");
            // An empty password is refused even though the badge password is empty.
            Refused(LoginPage.SignIn("User", "10", string.Empty, string.Empty, "btnLogin"), "errNoLogin");
            LoginPage.SignIn("User", "1", "1111", string.Empty, "btnLogin");
            SignedIn("/aspx/Attendance.aspx", "000001|Alice Chen|||||", "Admin");
        }

        [Fact]
        public void DepartmentSignIn()
        {
            site.Run(GetType(), nameof(Department));
        }

        private static void Department()
        {
            // A department signs in with no badge number and gets the "Dept" role.
            LoginPage.SignIn("Office", string.Empty, "office", string.Empty, "btnLogin");
            SignedIn("/aspx/Attendance.aspx", "000100|Office|Office||||", "Dept");
            Assert.Equal(DateTime.Now.Date, HttpContext.Current.Session["DateNow"]);
            Refused(LoginPage.SignIn("Office", string.Empty, "wrong", string.Empty, "btnLogin"), "errNoLogin");
            // A refused sign-in in the same session removes the DateNow that the earlier success
            // stored.
            Assert.Null(HttpContext.Current.Session["DateNow"]);
        }

        [Fact]
        public void FingerprintSignIn()
        {
            site.Run(GetType(), nameof(Fingerprint));
        }

        private static void Fingerprint()
        {
            // Fp0 holds "OTHER", so this match has to come from Fp3.
            LoginPage.SignIn("User", "10", string.Empty, "FPDATA10", "btnScan");
            SignedIn("/aspx/Attendance.aspx", "000010|Carol Wu|||||", "Admin");
            // First-time sign-in takes the same fingerprint but sends the user to
            // NewPassword.aspx.
            LoginPage.SignIn("User", "10", string.Empty, "FPDATA10", "btnFirstTime");
            SignedIn("/aspx/NewPassword.aspx", "000010|Carol Wu|||||", "Admin");
            Refused(LoginPage.SignIn("User", "10", string.Empty, "FPDATA11", "btnScan"), "errNoScan");
        }

        [Fact]
        public void BrokenDataFolderShowsTheProviderError()
        {
            // The folder is changed before Run, so the page's Bind hits the missing tables file.
            site.Host.UseDataFolder(site.Work + "/missing/", "0");
            site.Run(GetType(), nameof(BrokenFolder));
        }

        private static void BrokenFolder()
        {
            InSite.Request("aspx/Login.aspx", string.Empty);
            LoginPage page = new LoginPage();
            page.Bind("VFPOLEDB.1", ResourceData.ReadDataString(string.Empty)[1].Split('|')[2]);
            Assert.Contains("missing/tables.db' does not exist", page.Exception);
            // When the departments cannot be read, the list keeps a single entry.
            Assert.Single(page.LoginAs);
        }

        [Fact]
        public void SignOutClearsTheCookie()
        {
            // The first Logout clears .TCMSv2. The second arrives with no ticket and is sent to
            // the login page.
            Browser browser = new Browser(site).SignedIn("000002|Bob Lin|||||", "User").Get("Logout.aspx");
            Assert.EndsWith("/Logout.aspx", browser.Location);
            // A removed cookie and an emptied one both count as cleared.
            Assert.Equal(string.Empty, browser.Cookies.GetCookies(new Uri(site.BaseUrl))[".TCMSv2"]?.Value ?? string.Empty);
            browser.Get("Logout.aspx");
            Assert.EndsWith("/aspx/Login.aspx", browser.Location);
        }

        [Fact]
        public void SignInFrameAnswersItsFields()
        {
            Browser browser = new Browser(site).Get("Default.aspx");
            browser.Post("txtUserID", "<7>", "txtUserPW", "p&w", "hidUserFP", "FP\"1", "btnLogin", "Login");
            // The frame echoes the three fields HTML-encoded, in this order, each followed by '|'.
            Assert.StartsWith("&lt;7&gt;|p&amp;w|FP&quot;1|", browser.Html);
        }
    }
}
