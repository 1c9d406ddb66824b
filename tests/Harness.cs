/*
 * Builds the shared test setup. It makes a temporary copy of the site, served by the real host
 * script on a free port, and an application domain over the same copy for in-process calls, plus a
 * private MariaDB server. xUnit creates Site and MariaDb once for the "site" collection with
 * parallel runs disabled, so every test class in it shares one host, one Data.Config and one
 * database. Browser talks to the host over HTTP, while InSite, reached across the domain boundary,
 * makes sign-in cookies, rewrites Data.Config and runs static test bodies inside a made-up
 * request. Both act on the same files of the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One copy of site/ for the whole run: served by the real host (serve.sh) on a free port, and
    /// loaded in-process in an application domain that has the copy as its application path.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Walks up from the test binaries to the folder that holds WebSite.csproj.
        /// </summary>
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// The process id keeps the work folders of two runs apart.
        /// </summary>
        public readonly string Work = Path.Combine(Path.GetTempPath(), "TCMSv2-Tests-" + Process.GetCurrentProcess().Id);
        public readonly string SitePath;
        public readonly string BaseUrl;
        public readonly int Port;
        public readonly InSite Host;

        public Site()
        {
            SitePath = Path.Combine(Work, "site");
            Copy(Path.Combine(Root, "site"), SitePath);
            // Each run starts with no stored data configuration.
            File.Delete(Path.Combine(SitePath, "Data.Config"));
            // Test assemblies are copied into the site's bin so that the site's domain can load
            // InSite and the test classes whose bodies it runs. Files already present are kept.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                string to = Path.Combine(SitePath, "bin", Path.GetFileName(dll));
                if (!File.Exists(to)) File.Copy(dll, to);
            }
            Port = FreePort();
            string config = Path.Combine(SitePath, "web.config");
            // The web.config of the copy has its fixed address rewritten to the chosen port.
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:8080", "127.0.0.1:" + Port));
            BaseUrl = "http://127.0.0.1:" + Port + "/";
            // The script gets the port, the site copy and a run folder. HostOpenFiles later reads
            // mono.pid from that run folder.
            Bash("serve.sh " + Port + " " + SitePath + " " + Path.Combine(Work, "run"));
            // Creates the second application domain with the site copy as its physical path and
            // "/" as its virtual path; the result is a proxy to an InSite living there.
            Host = (InSite)ApplicationHost.CreateApplicationHost(typeof(InSite), "/", SitePath);
            // Polls up to 120 times at 500 ms, about one minute, until the host answers 200. A
            // host that never answers does not fail here but in the first test.
            for (int i = 0; i < 120 && new Browser(this).Get("Default.aspx").Status != 200; i++) System.Threading.Thread.Sleep(500);
        }

        public void Dispose()
        {
            Bash("serve.sh stop " + Path.Combine(Work, "run"));
            // A failed delete of the work folder is ignored.
            try { Directory.Delete(Work, true); } catch (IOException) { }
        }

        /// <summary>Runs a static test body inside the site's domain; its failure fails the test.</summary>
        public void Run(Type type, string body, params string[] args)
        {
            // The assembly-qualified name lets the other domain resolve the type. A null result
            // means the body passed; otherwise the failure text becomes the assertion message.
            string failure = Host.Run(type.AssemblyQualifiedName, body, args);
            Assert.True(failure == null, failure);
        }

        /// <summary>The files that the real host holds open.</summary>
        public string HostOpenFiles()
        {
            // On Linux, ls -l of /proc/<pid>/fd lists each descriptor as a link to its file path,
            // so the output names every file the host holds open.
            string fd = "/proc/" + File.ReadAllText(Path.Combine(Work, "run", "mono.pid")).Trim() + "/fd";
            using (Process process = Process.Start(new ProcessStartInfo("ls", "-l " + fd) { UseShellExecute = false, RedirectStandardOutput = true })) return process.StandardOutput.ReadToEnd();
        }

        /// <summary>A data folder made from stubs/tcmsdata/tables.sql and the given SQL.</summary>
        public string DataFolder(string name, params string[] sql)
        {
            // The returned folder always ends in "/".
            string folder = Path.Combine(Work, name) + "/";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "ft.exe", string.Empty);
            // Deleting the database first means that reusing a name starts from the schema again.
            File.Delete(folder + "tables.db");
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + folder + "tables.db;Version=3;"))
            {
                connection.Open();
                // The whole tables.sql text runs first as one command, then each given statement
                // in order.
                foreach (string statement in new[] { File.ReadAllText(Path.Combine(Root, "stubs/tcmsdata/tables.sql")) }.Concat(sql))
                {
                    using (SqliteCommand command = new SqliteCommand(statement, connection)) command.ExecuteNonQuery();
                }
            }
            return folder;
        }

        private static string FindRoot(string folder)
        {
            while (!File.Exists(Path.Combine(folder, "WebSite.csproj"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return folder;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(from)) Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, which is read back and released
            // for the host to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Bash(string arguments)
        {
            // The whole argument string is joined to Root, so "serve.sh stop /tmp/x" becomes
            // "<Root>/serve.sh stop /tmp/x" and bash splits it on spaces.
            Run("bash", Path.Combine(Root, arguments));
        }

        internal static void Run(string program, string arguments)
        {
            // Waits for the process to finish. Its exit code is not looked at.
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false })) process.WaitForExit();
        }
    }

    /// <summary>
    /// A MariaDB server for ResourceData's MySql provider, on a free port over a throwaway data
    /// folder, with the database tcms and its user reached over TCP.
    /// </summary>
    public class MariaDb : IDisposable
    {
        public const string Catalog = "tcms", User = "tcms", Password = "tcms-secret";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "tcmsv2-mariadb-" + Process.GetCurrentProcess().Id);
        public readonly string Server;
        private readonly Process server;

        public MariaDb()
        {
            Directory.CreateDirectory(Folder);
            int port = Site.FreePort();
            Server = "127.0.0.1;port=" + port;
            // Creates a fresh system database in the throwaway folder, with root using password
            // authentication and no test database.
            Site.Run("mariadb-install-db", "--no-defaults --datadir=" + Folder + "/data --user=root --auth-root-authentication-method=normal --skip-test-db");
            server = Process.Start(new ProcessStartInfo("mariadbd", "--no-defaults --datadir=" + Folder + "/data --socket=" + Folder + "/sock --port=" + port
                + " --bind-address=127.0.0.1 --user=root --pid-file=" + Folder + "/pid") { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is read asynchronously and discarded so that the server never blocks
            // on a full pipe.
            server.ErrorDataReceived += delegate { };
            server.BeginErrorReadLine();
            // Waits up to 100 × 200 ms, about 20 seconds, for the server's socket file before
            // using it.
            for (int i = 0; i < 100 && !File.Exists(Folder + "/sock"); i++) System.Threading.Thread.Sleep(200);
            Site.Run("mariadb", "--no-defaults -S " + Folder + "/sock -uroot -e \"CREATE DATABASE " + Catalog + "; CREATE USER '" + User + "'@'127.0.0.1' IDENTIFIED BY '"
                + Password + "'; GRANT ALL ON " + Catalog + ".* TO '" + User + "'@'127.0.0.1';\"");
        }

        /// <summary>The data string of ResourceData's Ex forms.</summary>
        public string DataString(string password)
        {
            // Fields are pipe-separated like the other Data.Config entries: name, provider,
            // server, catalog, user, password.
            return "test|MySql|" + Server + "|" + Catalog + "|" + User + "|" + password;
        }

        public void Dispose()
        {
            // The server is killed and awaited before its data folder is deleted; a failed delete
            // is ignored.
            server.Kill();
            server.WaitForExit();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Ties both fixtures to the "site" collection, so each is created once and shared by every
    /// class marked with it.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>, ICollectionFixture<MariaDb>
    {
    }

    /// <summary>
    /// Lives in the site's application domain: test bodies run here in a request of their own.
    /// </summary>
    public class InSite : MarshalByRefObject
    {
        /// <summary>
        /// A null lease never expires, so the proxy held by Site stays usable for the whole run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string Run(string type, string body, string[] args)
        {
            try
            {
                // Every call first installs a fresh request as HttpContext.Current, because the
                // bodies and ResourceData use the current context, for example its
                // PhysicalApplicationPath.
                Request("Default.aspx", string.Empty);
                // Finds the static method whether public or not and passes the strings as its
                // arguments. For example, SavedFolder gets args[0] as folder, and a body with no
                // parameters gets an empty array.
                Type.GetType(type).GetMethod(body, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
                return null;
            }
            catch (TargetInvocationException e)
            {
                // Only exceptions thrown by the body itself are turned into text; errors in
                // finding it propagate to the caller.
                return e.InnerException.ToString();
            }
        }

        /// <summary>A sign-in cookie made by the project's own Authentication.AuthenticateCookie.</summary>
        public string Cookie(string userData, string role)
        {
            Request("Default.aspx", string.Empty);
            // Only the cookie's value is returned; Browser.SignedIn sets it under the site's
            // cookie name.
            return new Authentication().AuthenticateCookie(userData, role).Value;
        }

        /// <summary>Points Data.Config's VFP entry at a data folder and sets the timeout.</summary>
        public void UseDataFolder(string folder, string timeout)
        {
            Request("Default.aspx", string.Empty);
            // Deleting before writing leaves one VFP entry pointing at the given folder.
            ResourceData.DeleteDataString("VFP");
            ResourceData.WriteDataString("VFP|VFPOLEDB.1|" + folder + "||||");
            ResourceData.WriteTimeout(timeout);
        }

        /// <summary>A request for a page of the site, with a session, as the current context.</summary>
        public static HttpContext Request(string page, string query)
        {
            // SimpleWorkerRequest runs in the current application domain, which is the site's, and
            // its output goes to a discarded StringWriter.
            HttpContext context = new HttpContext(new SimpleWorkerRequest(page, query, new StringWriter()));
            // Adds a new, writable in-process session with a 20-minute timeout, so code that reads
            // the session finds one.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }
    }

    /// <summary>
    /// A plain browser over HTTP: keeps cookies, follows no redirect, posts a page's form back.
    /// </summary>
    public class Browser
    {
        private readonly Site site;
        /// <summary>
        /// Kept across requests, so the sign-in cookie, the session cookie and any cookie a test
        /// sets are sent with each request.
        /// </summary>
        public readonly CookieContainer Cookies = new CookieContainer();
        public int Status;
        public string Location = string.Empty, Html = string.Empty;
        /// <summary>
        /// The page last requested; Post sends the form back to it.
        /// </summary>
        private string path = string.Empty;

        public Browser(Site site)
        {
            this.site = site;
        }

        public Browser SignedIn(string userData, string role)
        {
            Cookies.SetCookies(new Uri(site.BaseUrl), ".TCMSv2=" + site.Host.Cookie(userData, role) + "; path=/");
            return this;
        }

        public Browser Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts the current page's form: every field as the page holds it, then the given
        /// (short name, value) pairs; a LinkButton or AutoPostBack list is named by __EVENTTARGET.
        /// </summary>
        public Browser Post(params string[] fields)
        {
            // A dictionary, so values given to Post replace the ones read from the page.
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, Input))
            {
                string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type");
                // Submit and button inputs are left out, so only a button named in the fields is
                // sent, as a browser sends only the one clicked. A missing value becomes an empty
                // string.
                if (name != null && type != "submit" && type != "button") form[name] = Attribute(input.Value, "value") ?? string.Empty;
            }
            // Only selects whose name is their first attribute are found. Each sends its selected
            // option, or else its first option, HTML-decoded.
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
            {
                Match selected = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                Match first = Regex.Match(select.Value, "<option[^>]* value=\"([^\"]*)\"");
                if (selected.Success || first.Success) form[select.Groups[1].Value] = HttpUtility.HtmlDecode((selected.Success ? selected : first).Groups[1].Value);
            }
            // Fields come as name/value pairs, and short names are widened by FullName. For
            // __EVENTTARGET the value is widened as well, so "ddlPeriod" becomes the full name of
            // the field ending in "$ddlPeriod" if the page has one.
            for (int i = 0; i < fields.Length; i += 2)
            {
                string name = FullName(fields[i]);
                form[name] = fields[i] == "__EVENTTARGET" ? FullName(fields[i + 1]) : fields[i + 1];
            }
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in form)
            {
                // Keys and values are URL-encoded and joined with "&" in the dictionary's order.
                body.Append((body.Length > 0 ? "&" : string.Empty) + HttpUtility.UrlEncode(field.Key) + "=" + HttpUtility.UrlEncode(field.Value));
            }
            return Send(path, body.ToString());
        }

        /// <summary>The value of the input whose id ends with the given name.</summary>
        public string Value(string id)
        {
            foreach (Match input in Regex.Matches(Html, Input))
            {
                string inputId = Attribute(input.Value, "id");
                // An exact id or one ending in "_" plus the name matches, since ASP.NET joins the
                // ids of nested controls with underscores.
                if (inputId == id || (inputId != null && inputId.EndsWith("_" + id))) return Attribute(input.Value, "value");
            }
            return null;
        }

        /// <summary>An input tag, whose quoted values may hold '>'.</summary>
        private const string Input = "<input(?:[^>\"]|\"[^\"]*\")*>";

        private string FullName(string name)
        {
            // Takes the first name attribute in the page that equals the name or ends in "$" plus
            // it. Without a match, such as for __EVENTTARGET, the short name is used as is.
            Match full = Regex.Match(Html, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(name) + ")\"");
            return full.Success ? full.Groups[1].Value : name;
        }

        private static string Attribute(string tag, string name)
        {
            // The leading space keeps a name from matching the end of a longer attribute name. An
            // absent attribute gives null and a present one is HTML-decoded.
            Match value = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : null;
        }

        private Browser Send(string path, string body)
        {
            this.path = path;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(site.BaseUrl + path);
            // Redirects are not followed, so tests see the 302 and its Location and decide what to
            // get next.
            request.AllowAutoRedirect = false;
            request.CookieContainer = Cookies;
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            // Error statuses throw a WebException; when it carries a response, that response is
            // read like any other so that error pages can be checked. Failures with no response
            // propagate.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // Status, Location and Html are all replaced on every request; Location is empty
                // when the header is absent.
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"] ?? string.Empty;
                Html = reader.ReadToEnd();
            }
            return this;
        }
    }
}
