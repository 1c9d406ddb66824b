using System;
using System.Globalization;
using System.Web.UI.WebControls;
using Xunit;

namespace Tests
{
    /// <summary>The master page's language list and the idle timeout, over HTTP.</summary>
    [Collection("site")]
    public class LanguageTests
    {
        private readonly Site site;

        public LanguageTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void AttendanceFollowsTheLanguageList()
        {
            site.Host.UseDataFolder(site.DataFolder("attendance-language"), "0");
            Browser browser = new Browser(site).SignedIn("000002|Bob Lin|||||", "User").Get("aspx/Attendance.aspx");
            Assert.Contains(">This Week</option>", browser.Html);

            // The language list posts back through __EVENTTARGET and answers with a redirect to
            // the same page.
            browser.Post("__EVENTTARGET", "ctl00$ddlLanguage", "ddlLanguage", "zh-TW");
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);
            // The culture sits in a cookie named TCMSv2, apart from the .TCMSv2 sign-in cookie.
            Assert.Equal("CULTURE=zh-TW", browser.Cookies.GetCookies(new Uri(site.BaseUrl))["TCMSv2"].Value);
            browser.Get("aspx/Attendance.aspx");
            Assert.Contains(">本週</option>", browser.Html);
            Assert.Contains(">登出</span>", browser.Html);
            browser.Post("__EVENTTARGET", "ddlPeriod", "ddlPeriod", "TM");
            Assert.Contains(">上班</th>", browser.Html);
            // The weekday is formatted in the same culture, so the check holds on any date.
            string weekday = DateTime.Now.ToString("dddd", new CultureInfo("zh-TW"));
            Assert.Contains("<td>" + weekday + "</td>", browser.Html);

            browser.Post("__EVENTTARGET", "ctl00$ddlLanguage", "ddlLanguage", "en-US");
            browser.Get("aspx/Attendance.aspx");
            Assert.Contains(">This Week</option>", browser.Html);
            Assert.Contains(">Sign Out</span>", browser.Html);
        }

        [Fact]
        public void EmptyGridWithAnEditColumnIsTranslated()
        {
            site.Run(GetType(), nameof(EmptyGrid));
        }

        private static void EmptyGrid()
        {
            GridView grid = new GridView { AutoGenerateColumns = false };
            grid.Columns.Add(new CommandField { ShowEditButton = true, HeaderText = "Edit" });
            grid.DataSource = new string[0];
            grid.DataBind();
            Panel content = new Panel();
            content.Controls.Add(grid);
            // An empty grid has no header row; translating its controls must get past the missing
            // row without throwing.
            ResourceText.ContentPlaceHolderString(content.Controls, "en-US");
            Assert.Null(grid.HeaderRow);
        }

        [Fact]
        public void SignedInPagesCarryTheIdleTimeout()
        {
            site.Host.UseDataFolder(site.DataFolder("timeout"), "5");
            Browser browser = new Browser(site).SignedIn("000001|Alice Chen|||||", "Admin");
            foreach (string page in new[] { "aspx/Attendance.aspx", "aspx/NewPassword.aspx", "aspx/Setting.aspx" })
            {
                // 5 minutes is 300 seconds; the tag travels in the hidHTML input.
                Assert.Equal("<meta http-equiv=\"refresh\" content=\"300;url=../Logout.aspx\" />", browser.Get(page).Value("hidHTML"));
            }
            site.Host.UseDataFolder(site.DataFolder("timeout"), "0");
            // With a timeout of 0 the page carries no hidHTML input.
            Assert.Null(browser.Get("aspx/Attendance.aspx").Value("hidHTML"));
        }
    }
}
