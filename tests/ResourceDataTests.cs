using System;
using System.Data;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ResourceData's MySql provider on MariaDB, web.config connection strings and the
    /// Authentication cookie rewrites, in-process.
    /// </summary>
    [Collection("site")]
    public class ResourceDataTests
    {
        private readonly Site site;
        private readonly MariaDb database;

        public ResourceDataTests(Site site, MariaDb database)
        {
            this.site = site;
            this.database = database;
        }

        /// <summary>A signed-in user whose identity carries the connection details.</summary>
        internal static void SignInTo(string server)
        {
            // "catelog" is the key as spelled; the identity name carries the connection fields
            // separated by '|'.
            string name = "provider=MySql|server=" + server + "|catelog=" + MariaDb.Catalog + "|userid=" + MariaDb.User + "|password=" + MariaDb.Password + "||";
            SignIn(new FormsAuthenticationTicket(1, name, DateTime.Now, DateTime.Now.AddHours(1), false, "Admin"));
        }

        private static void SignIn(FormsAuthenticationTicket ticket)
        {
            HttpContext.Current.User = new GenericPrincipal(new FormsIdentity(ticket), new string[0]);
        }

        [Fact]
        public void ExFormsRunOnTheirDataString()
        {
            // The Ex forms take the data string directly and need no signed-in user.
            site.Run(GetType(), nameof(ExForms), database.DataString(MariaDb.Password));
        }

        private static void ExForms(string data)
        {
            Assert.True(ResourceData.ExecuteNonQueryEx("DROP TABLE IF EXISTS staff; CREATE TABLE staff (id INT, name VARCHAR(20))", null, data));
            // Parameters are rows of name and value.
            object[,] args = new object[,] { { "@id", 1 }, { "@name", "Ann" } };
            Assert.True(ResourceData.ExecuteNonQueryEx("INSERT INTO staff VALUES (@id, @name)", args, data));
            Assert.True(ResourceData.ExecuteNonQueryEx("INSERT INTO staff VALUES (@id, @name)", new object[,] { { "@id", 2 }, { "@name", "Ben" } }, data));

            DataSet ds = new DataSet();
            Assert.True(ResourceData.DataSetEx(ds, "staff", "SELECT * FROM staff WHERE id=@id", new object[,] { { "@id", 2 } }, data));
            Assert.Equal("Ben", ds.Tables["staff"].Rows[0]["name"]);
            object count = null;
            Assert.True(ResourceData.ExecuteScalarEx("SELECT COUNT(*) FROM staff", null, ref count, data));
            // COUNT(*) comes back as a long.
            Assert.Equal(2L, count);
        }

        [Fact]
        public void SignedInUserRunsOnOneConnection()
        {
            site.Run(GetType(), nameof(SignedIn), database.Server, database.DataString(MariaDb.Password));
        }

        private static void SignedIn(string server, string data)
        {
            object catalog = null;
            Assert.True(ResourceData.ExecuteScalarEx("SELECT DATABASE()", null, ref catalog, data));
            Assert.Equal(MariaDb.Catalog, catalog);
            // The next request's identity names no catalog: it runs on none, not on the last one
            InSite.Request("Default.aspx", string.Empty);
            // This identity has no catalog field, so DATABASE() is NULL.
            SignIn(new FormsAuthenticationTicket(1, "provider=MySql|server=" + server + "|userid=" + MariaDb.User + "|password=" + MariaDb.Password + "|||", DateTime.Now, DateTime.Now.AddHours(1), false, "Admin"));
            Assert.True(ResourceData.ExecuteScalar("SELECT DATABASE()", null, ref catalog));
            Assert.Equal(DBNull.Value, catalog);

            // Kept so this request can be made current again after another one runs.
            HttpContext first = InSite.Request("Default.aspx", string.Empty);
            SignInTo(server);
            Assert.True(ResourceData.ExecuteNonQuery("DROP TABLE IF EXISTS shift; CREATE TABLE shift (name VARCHAR(20))", null));
            // OpenConn keeps this request's connection open until CloseConn; the queries in
            // between run on it.
            Assert.True(ResourceData.OpenConn());
            // Another request's query between them leaves this request's connection open
            InSite.Request("Default.aspx", string.Empty);
            SignInTo(server);
            Assert.True(ResourceData.DataSet(new DataSet(), "shift", "SELECT name FROM shift", null));
            HttpContext.Current = first;
            Assert.True(ResourceData.ExecuteQuery("INSERT INTO shift VALUES (@name)", new object[,] { { "@name", "day" } }));
            Assert.True(ResourceData.ExecuteQuery("INSERT INTO shift VALUES (@name)", new object[,] { { "@name", "night" } }));
            Assert.True(ResourceData.CloseConn());

            DataSet ds = new DataSet();
            // After CloseConn a new connection sees both rows.
            Assert.True(ResourceData.DataSet(ds, "shift", "SELECT name FROM shift ORDER BY name", null));
            Assert.Equal(new object[] { "day", "night" }, new[] { ds.Tables["shift"].Rows[0][0], ds.Tables["shift"].Rows[1][0] });
            object count = null;
            Assert.True(ResourceData.ExecuteScalar("SELECT COUNT(*) FROM shift", null, ref count));
            Assert.Equal(2L, count);
        }

        [Fact]
        public void UpdateChangesRenamesAcrossTables()
        {
            site.Run(GetType(), nameof(UpdateChanges), database.Server);
        }

        private static void UpdateChanges(string server)
        {
            SignInTo(server);
            Assert.True(ResourceData.ExecuteNonQuery("DROP TABLE IF EXISTS user, userleave, attendance; CREATE TABLE user (Branch VARCHAR(20), Department VARCHAR(20), Section VARCHAR(20));"
                + "CREATE TABLE userleave (Leave_Type VARCHAR(20)); CREATE TABLE attendance (Leave_Type VARCHAR(20), Remark VARCHAR(20));"
                + "INSERT INTO user VALUES ('North', 'Sales', 'A'), ('East', 'Sales', 'B'); INSERT INTO userleave VALUES ('Sick'); INSERT INTO attendance VALUES ('Sick', 'late')", null));

            // A rename reaches every table with the column: Branch in user, Leave_Type in
            // userleave and attendance.
            Assert.True(ResourceData.UpdateChanges("Branch", "North", "South"));
            Assert.True(ResourceData.UpdateChanges("Leave_Type", "Sick", "Medical"));
            // A column UpdateChanges does not handle gives false.
            Assert.False(ResourceData.UpdateChanges("Name", "a", "b"));
            object result = null;
            Assert.True(ResourceData.ExecuteScalar("SELECT CONCAT((SELECT GROUP_CONCAT(Branch ORDER BY Branch) FROM user), '|', (SELECT Leave_Type FROM userleave), '|', (SELECT Leave_Type FROM attendance))", null, ref result));
            // Expected: Branch values "East,South", then the renamed leave type in both tables.
            Assert.Equal("East,South|Medical|Medical", result);
        }

        [Fact]
        public void FailuresReturnFalse()
        {
            site.Run(GetType(), nameof(Failures), database.DataString("wrong"), database.DataString(MariaDb.Password));
        }

        private static void Failures(string wrongPassword, string data)
        {
            // Cleared so each check reads the message of the call just made.
            ResourceData.Exception = string.Empty;
            Assert.False(ResourceData.DataSetEx(new DataSet(), "t", "SELECT 1", null, wrongPassword));
            Assert.Contains("Access denied", ResourceData.Exception);
            Assert.False(ResourceData.ExecuteNonQueryEx("SELEC 1", null, data));
            Assert.Contains("SQL syntax", ResourceData.Exception);
            object result = null;
            // An unknown provider gives false.
            Assert.False(ResourceData.ExecuteScalarEx("SELECT 1", null, ref result, data.Replace("|MySql|", "|Oracle|")));

            // An identity with an empty name carries no connection details, so the query fails.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
            Assert.False(ResourceData.ExecuteScalar("SELECT 1", null, ref result));
        }

        [Fact]
        public void FilterUserFollowsAuthorisation()
        {
            site.Run(GetType(), nameof(FilterUser));
        }

        private static void FilterUser()
        {
            // Empty while Authorisation holds no branch, department or section.
            Assert.Equal(string.Empty, ResourceData.FilterUser("u", string.Empty));
            Authorisation.Branch = "North";
            Authorisation.Department = "O'Neil";
            Authorisation.Section = "A";
            // Quotes are doubled, and the alias prefixes each column.
            Assert.Equal(" AND u.Branch='North' AND u.Department='O''Neil' AND u.Section='A'", ResourceData.FilterUser("u", string.Empty));
            // With no alias only the named field is filtered, with no prefix.
            Assert.Equal(" AND Department='O''Neil'", ResourceData.FilterUser(string.Empty, "Department"));
        }

        [Fact]
        public void ConnectionStringsInWebConfig()
        {
            site.Run(GetType(), nameof(ConnectionStrings));
        }

        private static void ConnectionStrings()
        {
            ResourceData.AddDataSource("Extra", "server=one");
            Assert.Equal("server=one", ResourceData.GetDataSource("Extra"));
            // Adding an existing name replaces its string.
            ResourceData.AddDataSource("Extra", "server=two");
            Assert.Equal("server=two", ResourceData.GetDataSource("Extra"));
            ResourceData.DelDataSource("Extra");
            // A missing name gives an empty string.
            Assert.Equal(string.Empty, ResourceData.GetDataSource("Extra"));
        }

        [Fact]
        public void AuthenticationRewritesItsCookie()
        {
            site.Run(GetType(), nameof(CookieRewrites));
        }

        private static FormsAuthenticationTicket Cookie()
        {
            return FormsAuthentication.Decrypt(HttpContext.Current.Response.Cookies[FormsAuthentication.FormsCookieName].Value);
        }

        private static void CookieRewrites()
        {
            // The fourth user field "1" makes NeedPassword true; the second role "guest" is a role
            // of the user.
            FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(new Authentication().AuthenticateCookie("ann|Ann Lee|ann@example.com|1|pet|cat|VFP", "Admin|guest").Value);
            SignIn(ticket);
            new Authentication().AuthenticateRequest();
            Assert.Equal(new[] { "ann", "Ann Lee", "ann@example.com", "pet", "cat", "VFP" },
                new[] { Authentication.UserName, Authentication.LongName, Authentication.Email, Authentication.Question, Authentication.Answer, Authentication.DataName });
            Assert.True(Authentication.NeedPassword);
            Assert.True(HttpContext.Current.User.IsInRole("guest"));

            new Authentication().AuthenticatePassed();
            // AuthenticatePassed clears the fourth field and drops the second role, each string
            // ending in '|'.
            Assert.Equal("ann|Ann Lee|ann@example.com||pet|cat|VFP|", Cookie().Name);
            Assert.Equal("Admin|", Cookie().UserData);

            // A fresh request, so the cookie read next is the one this call writes.
            InSite.Request("Default.aspx", string.Empty);
            SignIn(ticket);
            new Authentication().AuthenticateChanged("ann@new.example", "city", "Taipei");
            // AuthenticateChanged replaces email, question and answer and keeps the flag and both
            // roles.
            Assert.Equal("ann|Ann Lee|ann@new.example|1|city|Taipei|VFP|", Cookie().Name);
            Assert.Equal("Admin|guest", Cookie().UserData);
        }
    }
}
