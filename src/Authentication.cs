/*
 * Carries the signed-in user's details for the current request and issues Forms authentication
 * cookies that hold them. AuthenticateCookie packs a '|'-separated user string as the ticket name
 * and a '|'-separated role list as its user data. AuthenticateRequest unpacks both, replaces the
 * principal with one holding the roles, and fills the static properties, which live in
 * HttpContext.Items and so last only for that request. AuthenticatePassed and AuthenticateChanged
 * rebuild the ticket from the current identity and add a replacement cookie to the response.
 * AuthenticateVerify compares verFinger with a converted regFinger through a native library.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using System.Runtime.InteropServices;

public class Authentication
{
	public Authentication()
	{
	}

    /// <summary>
    /// Each property returns its default (empty string, or false for NeedPassword) until
    /// AuthenticateRequest has run in the same request, and setting one outside a request has no
    /// effect.
    /// </summary>
    public static string UserName
    {
        get { return GetRequestItem("Authentication.UserName", string.Empty); }
        set { SetRequestItem("Authentication.UserName", value); }
    }
    public static string LongName
    {
        get { return GetRequestItem("Authentication.LongName", string.Empty); }
        set { SetRequestItem("Authentication.LongName", value); }
    }
    public static string Email
    {
        get { return GetRequestItem("Authentication.Email", string.Empty); }
        set { SetRequestItem("Authentication.Email", value); }
    }
    public static bool NeedPassword
    {
        get { return GetRequestItem("Authentication.NeedPassword", false); }
        set { SetRequestItem("Authentication.NeedPassword", value); }
    }
    public static string Question
    {
        get { return GetRequestItem("Authentication.Question", string.Empty); }
        set { SetRequestItem("Authentication.Question", value); }
    }
    public static string Answer
    {
        get { return GetRequestItem("Authentication.Answer", string.Empty); }
        set { SetRequestItem("Authentication.Answer", value); }
    }

    public static string DataName
    {
        get { return GetRequestItem("Authentication.DataName", string.Empty); }
        set { SetRequestItem("Authentication.DataName", value); }
    }

    /// <summary>
    /// AuthenticateRequest does not set Rights, so it stays empty unless other code assigns it
    /// during the request.
    /// </summary>
    public static string Rights
    {
        get { return GetRequestItem("Authentication.Rights", string.Empty); }
        set { SetRequestItem("Authentication.Rights", value); }
    }

    // Per-user values live in the current request, not in the shared application domain
    internal static T GetRequestItem<T>(string key, T defaultValue)
    {
        HttpContext context = HttpContext.Current;
        // A missing context and a missing key both give the default; a stored value of another
        // type makes the cast throw.
        if (context == null || !context.Items.Contains(key)) return defaultValue;
        return (T)context.Items[key];
    }

    internal static void SetRequestItem(string key, object value)
    {
        HttpContext context = HttpContext.Current;
        if (context != null) context.Items[key] = value;
    }

    /// <summary>
    /// Static, so one value is shared by every request in the application domain, unlike the
    /// request-scoped properties above.
    /// </summary>
    public static int result = 0;
    //------------------------------------------------
    [DllImport("Match.dll", EntryPoint = "process")]
    public static extern int process(string verFinger, string regFinger);
    [DllImport("Match.dll", EntryPoint = "SetThreshold")]
    public static extern void SetThreshold(int AThreshold, int AOneToOneThreshold);
    //------------------------------------------------

    public HttpCookie AuthenticateCookie(string UserInfo, string UserRole)
    {
        // Create a new ticket used for authentication
        FormsAuthenticationTicket Ticket
        = new FormsAuthenticationTicket(
               1,            // Ticket version
               UserInfo,     // Username associated with ticket
               DateTime.Now, // Date/time issued
               DateTime.Now.AddMinutes(60), // Date/time to expire
               false,        // "true" for a persistent user cookie
               UserRole,// User-data, in this case the roles
               FormsAuthentication.FormsCookiePath);// Path cookie valid for

        // Encrypt the ticket for transport
        string Hash
            = FormsAuthentication.Encrypt(Ticket);

        // The cookie gets no Expires value, so it ends with the browser session, matching the
        // non-persistent ticket; the ticket itself lapses 60 minutes after issue.
        HttpCookie Cookie
            = new HttpCookie(
                  FormsAuthentication.FormsCookieName, // Name of auth cookie
                  Hash); // Encrypted ticket
        return Cookie;
    }
    public void AuthenticateRequest()
    {
        // Get the Request details
        if (HttpContext.Current.User != null)
        {
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
                if (HttpContext.Current.User.Identity is FormsIdentity)
                {
                    FormsIdentity Identity
                    = (FormsIdentity)HttpContext.Current.User.Identity;

                    // Get the stored user-data, in this case, our roles
                    FormsAuthenticationTicket Ticket = Identity.Ticket;
                    string UserData = Ticket.UserData;
                    // Roles come from the ticket's user data, e.g. "admin|staff" gives roles admin
                    // and staff; an empty or trailing '|' yields an empty role name.
                    string[] Roles = UserData.Split(new Char[] { '|' });
                    HttpContext.Current.User
                        = new GenericPrincipal(Identity, Roles);

                    // The ticket name must hold at least seven '|'-separated fields or the
                    // indexing below throws; e.g. "u|Long Name|e@x|1|q|a|db" gives UserName u,
                    // NeedPassword true because field 3 is non-empty, Question q, Answer a and
                    // DataName db.
                    string[] theUserData = Identity.Name.Split(new Char[] { '|' });
                    UserName = theUserData[0];
                    LongName = theUserData[1];
                    Email = theUserData[2];
                    NeedPassword = !theUserData[3].Equals(string.Empty);
                    Question = theUserData[4];
                    Answer = theUserData[5];
                    DataName = theUserData[6];
                }
            }
        }
    }
    public void AuthenticatePassed()
    {
        if (HttpContext.Current.User.Identity is FormsIdentity)
        {
            FormsIdentity Identity = (FormsIdentity)HttpContext.Current.User.Identity;
            FormsAuthenticationTicket Ticket = Identity.Ticket;

            string[] UserInfo = null;
            string UserName = string.Empty;
            string UserRoles = string.Empty;

            // Field 3 is blanked so the reissued ticket makes NeedPassword false; every field gets
            // a trailing '|', so "u|n|e|1|q|a|d" becomes "u|n|e||q|a|d|".
            UserInfo = Ticket.Name.Split(new Char[] { '|' });
            for (int i = 0; i < UserInfo.Length; i++)
            {
                UserName += ((i != 3 ? UserInfo[i] : string.Empty) + "|");
            }
            UserInfo = Ticket.UserData.Split(new Char[] { '|' });
            for (int i = 0; i < UserInfo.Length; i++)
            {
                // Every "guest" entry is dropped and the rest kept with a trailing '|', e.g.
                // "guest|admin" becomes "admin|".
                if (!UserInfo[i].Equals("guest")) UserRoles += UserInfo[i] + "|";
            }

            HttpContext.Current.Response.Cookies.Add(this.AuthenticateCookie(UserName, UserRoles));
        }
    }

    public void AuthenticateChanged(string email, string question, string answer)
    {
        if (HttpContext.Current.User.Identity is FormsIdentity)
        {
            FormsIdentity aFormsIdentity = (FormsIdentity)HttpContext.Current.User.Identity;
            FormsAuthenticationTicket aFormsAuthenticationTicket = aFormsIdentity.Ticket;

            string[] UserInfo = null;
            string UserName = string.Empty;
            string UserRoles = string.Empty;

            // Fields 2, 4 and 5 take the new email, question and answer; the rest, including the
            // flag in field 3, are copied, and the roles are reused unchanged.
            UserInfo = aFormsAuthenticationTicket.Name.Split(new Char[] { '|' });
            for (int i = 0; i < UserInfo.Length; i++)
            {
                switch (i)
                {
                    case 2:
                        UserName += email + "|";
                        break;
                    case 4:
                        UserName += question + "|";
                        break;
                    case 5:
                        UserName += answer + "|";
                        break;
                    default:
                        UserName += (UserInfo[i] + "|");
                        break;
                }
            }
            UserRoles = aFormsAuthenticationTicket.UserData;

            // The new cookie has the forms cookie's name, so it overwrites the old ticket in the
            // browser; the current request's identity is not changed.
            HttpContext.Current.Response.Cookies.Add(this.AuthenticateCookie(UserName, UserRoles));
        }
    }

    public void AuthenticateSignOut()
    {
        FormsAuthentication.SignOut();
        // Response.Redirect(string) ends the response, so code after a call to this method does
        // not run.
        HttpContext.Current.Response.Redirect("~/Logout.aspx");
    }

    public bool AuthenticateVerify(string verFinger, string regFinger)
    {
        string templateDecrypted = string.Empty;
        int size = 0;
        // ConvertTemplate gives back the form of regFinger passed to the native matcher; when it
        // reports failure no match is attempted and the result is false.
        bool result = new RensaBex().ConvertTemplate(regFinger, ref templateDecrypted, ref size);
        if (result)
        {
            // Both thresholds are set on every call before process, and any non-zero return from
            // process counts as a match.
            Authentication.SetThreshold(10, 10);
            return !Authentication.process(verFinger, templateDecrypted).Equals(0x0);
        }
        else
        {
            return false;
        }
    }
}
