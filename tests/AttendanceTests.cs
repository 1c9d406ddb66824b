/*
 * Drives the attendance and new-password pages through the real HTTP host as signed-in users of
 * several roles, and checks the HTML that comes back. Each test first points the site's data
 * configuration at a freshly built data folder through Site.Host.UseDataFolder. It then uses a
 * Browser that carries a sign-in cookie to get pages and post their forms back. Helpers write raw
 * attend rows and cut grid rows out of the HTML by regex, and a subclass of the page class
 * computes the control code that a seeded row carries. Every test shares the one Site fixture of
 * the "site" collection, so the tests run one after another against the same host and Data.Config.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>Attendance and new password as signed-in users see them, over HTTP.</summary>
    [Collection("site")]
    public class AttendanceTests
    {
        private readonly Site site;
        /// <summary>
        /// Read once from the local clock; every date these tests seed or look for in the page is
        /// derived from it.
        /// </summary>
        private static readonly DateTime Today = DateTime.Now.Date;

        /// <summary>
        /// xUnit passes in the one Site fixture shared by the whole "site" collection.
        /// </summary>
        public AttendanceTests(Site site)
        {
            this.site = site;
        }

        /// <summary>The control codes of the desktop program, as the page computes them.</summary>
        private class Codes : aspx_Attendance
        {
            /// <summary>
            /// Subclassing the page class gives access to its ViewerCtrl. The first argument is
            /// passed empty, and the result goes into a seeded row so that the row carries the same
            /// code the page computes for that badge, date, slot and time.
            /// </summary>
            public string Viewer(string badge, DateTime date, int slot, string time)
            {
                return ViewerCtrl(string.Empty, badge, date, slot, time);
            }
        }

        /// <summary>An attend row: In and Out with their flags, the other slots empty.</summary>
        private static string Attend(string badge, DateTime date, string inTime, bool inC, bool inX, int inS, string inV, string outTime, bool outC, int work, int overtime)
        {
            // Columns run badge, date, then six five-column slots (time, two flags, a number, a
            // text), with In as the first slot and Out as the fourth; work and overtime follow,
            // then two zeros. The date is written as yyyy-MM-dd. Only the text value has its
            // quotes doubled, so the other strings must hold no single quote.
            return string.Format("INSERT INTO attend VALUES ('{0}', '{1:yyyy-MM-dd}', '{2}', {3}, {4}, {5}, '{6}', '', 0, 0, 0, '', '', 0, 0, 0, '', '{7}', {8}, 0, 0, '', '', 0, 0, 0, '', '', 0, 0, 0, '', {9}, {10}, 0, 0)",
                badge, date, inTime, inC ? 1 : 0, inX ? 1 : 0, inS, inV.Replace("'", "''"), outTime, outC ? 1 : 0, work, overtime);
        }

        /// <summary>The cells of the grid row whose first or second cell holds the text.</summary>
        private static string[] Row(string html, string text)
        {
            // The match is lazy and Singleline lets it cross newlines, so each match is exactly
            // one table row.
            foreach (Match row in Regex.Matches(html, "<tr>(.*?)</tr>", RegexOptions.Singleline))
            {
                // The row matches when any cell's whole text equals the given text. Splitting on
                // the closing tag leaves the opening markup and content of cell i at index i, plus
                // one trailing piece after the last cell.
                if (row.Value.Contains(">" + text + "<")) return Regex.Split(row.Groups[1].Value, "</td>");
            }
            // A missing row yields null, so the caller's first index into it fails the test.
            return null;
        }

        [Fact]
        public void PeriodListShowsOnesOwnDays()
        {
            // Walks forward from the 1st to the first Sunday of this month. For example, if the
            // 1st is a Wednesday, sunday is the 5th.
            DateTime sunday = new DateTime(Today.Year, Today.Month, 1);
            while (sunday.DayOfWeek != DayOfWeek.Sunday) sunday = sunday.AddDays(1);
            // Takes the day after that Sunday while it stays in the current month, otherwise the
            // day before. With sunday on the 5th, monday is the 6th.
            DateTime monday = sunday.AddDays(sunday.AddDays(1).Month == Today.Month ? 1 : -1);
            // Seeds a Sunday row for badge 000002 with both In flags set, a Monday row for the
            // same badge with a 09:10 In and a computed control code, and a Monday row for another
            // badge that must not show. The timeout of "0" turns the idle refresh off.
            site.Host.UseDataFolder(site.DataFolder("period", "DELETE FROM attend",
                Attend("000002", sunday, "08:00", true, true, 0, string.Empty, "17:00", false, 8, 2),
                Attend("000002", monday, "09:10", false, false, 10, new Codes().Viewer("000002", monday, 1, "09:10"), "17:00", false, 0, 0),
                Attend("000001", monday, "07:00", true, false, 0, string.Empty, "17:00", true, 8, 0)), "0");

            // The user data is pipe-separated: the badge comes first and the display name second.
            // The role "User" decides which menu blocks appear below.
            Browser browser = new Browser(site).SignedIn("000002|Bob Lin|||||", "User").Get("aspx/Attendance.aspx");
            Assert.Equal(200, browser.Status);
            // On first load no period is chosen yet, so the list stands on its empty Select
            // option.
            Assert.Contains("<option selected=\"selected\" value=\"\">Select</option>", browser.Html);
            Assert.Contains(">Bob Lin</span>", browser.Html);
            // A User gets the new-password link but neither the change-date nor the setting block.
            Assert.Contains("id=\"ctl00_divNewPassword\"", browser.Html);
            Assert.DoesNotContain("id=\"ctl00_divChangeDate\"", browser.Html);
            Assert.DoesNotContain("id=\"ctl00_divSetting\"", browser.Html);

            // The session ends while the page is open: its next postback starts a new one
            browser.Cookies.SetCookies(new Uri(site.BaseUrl), "ASP.NET_SessionId=ended; path=/");
            // Choosing the period posts back under a session id the server does not know, and the
            // page must still render the list rather than fail.
            browser.Post("__EVENTTARGET", "ddlPeriod", "ddlPeriod", "TM");
            Assert.Equal(200, browser.Status);
            // The 07:00 time exists only in the other badge's row, so its absence shows the list
            // keeps to the signed-in badge.
            Assert.DoesNotContain(">Diff OT</th>", browser.Html);
            Assert.DoesNotContain("07:00", browser.Html);
            // Cell indexes follow the grid's column order: 0 holds the date, 2 the weekday, 3 the
            // In time, 6 a later slot, and 9 and 10 work and overtime.
            string[] first = Row(browser.Html, sunday.ToString("dd/MM/yyyy"));
            Assert.Contains("color:Red;", first[0]);
            Assert.Contains(">Sunday", first[2]);
            // With both In flags set in the seeded row, the In time shows on yellow in bold.
            Assert.Matches("background-color:Yellow;.*font-weight:bold;\">08:00", first[3]);
            Assert.Matches("font-weight:normal;\">\\?\\?:\\?\\?", first[6]);
            Assert.Equal(new[] { "<td>8", "<td>2" }, new[] { first[9].Trim(), first[10].Trim() });
            string[] second = Row(browser.Html, monday.ToString("dd/MM/yyyy"));
            // The Monday row, seeded with both flags clear and a control code, shows its In time
            // red and not bold.
            Assert.Matches("color:Red;font-weight:normal;\">09:10", second[3]);
            // A work value of 0 renders as a blank cell, not as "0".
            Assert.Equal("<td>&nbsp;", second[9].Trim());
        }

        [Fact]
        public void DiffOtColumnShowsWhenSchedulesUseIt()
        {
            // A single schedule row from 18:00 to 20:00 is enough for the Diff OT column to
            // appear.
            site.Host.UseDataFolder(site.DataFolder("diffot", "INSERT INTO schedule VALUES ('18:00', '20:00')"), "0");
            Browser browser = new Browser(site).SignedIn("000002|Bob Lin|||||", "User").Get("aspx/Attendance.aspx");
            Assert.Contains(">Diff OT</th>", browser.Html);
        }

        [Fact]
        public void DateListPagesThroughTheDepartment()
        {
            // One badge sits in the Store department and has an attend row for today. It is seeded
            // so that the tests can check who may see it.
            List<string> rows = new List<string> { "DELETE FROM attend", "INSERT INTO badge VALUES ('000300', 'Sam Store', '3', 'Store', NULL, 0)", Attend("000300", Today, "08:00", true, false, 0, string.Empty, "", false, 0, 0) };
            for (int i = 0; i < 12; i++)
            {
                // Badges 000200 to 000211 are named Staff 0 to Staff 11, all in Office, each with
                // an attend row for today.
                rows.Add(string.Format("INSERT INTO badge VALUES ('0002{0:00}', 'Staff {0}', '', 'Office', NULL, 0)", i));
                rows.Add(Attend(string.Format("0002{0:00}", i), Today, "08:00", true, false, 0, string.Empty, "", false, 0, 0));
            }
            site.Host.UseDataFolder(site.DataFolder("datelist", rows.ToArray()), "0");

            // Signs in with the Dept role, whose user data names the Office department. This role
            // gets the change-date and switch-user blocks but not the settings.
            Browser browser = new Browser(site).SignedIn("000100|Office|Office||||", "Dept").Get("aspx/Attendance.aspx");
            Assert.Contains("id=\"ctl00_divChangeDate\"", browser.Html);
            Assert.Contains("id=\"ctl00_divSwitchUser\"", browser.Html);
            Assert.DoesNotContain("id=\"ctl00_divSetting\"", browser.Html);
            // The change-date button answers with a redirect back to the page instead of
            // rendering, so the next Get shows the switched view.
            browser.Post("__EVENTTARGET", "ctl00$btnChangeDate");
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);

            browser.Get("aspx/Attendance.aspx");
            // The date list now opens on today, written as dd/MM/yyyy.
            Assert.Contains("<option selected=\"selected\" value=\"" + Today.ToString("dd/MM/yyyy") + "\">", browser.Html);
            Assert.Contains("<option value=\"LM\">Last Month</option>", browser.Html);
            // The weekday label is checked in en-US, so the page must render day names in English.
            Assert.Contains(">" + Today.ToString("dddd", new CultureInfo("en-US")) + "</span>", browser.Html);
            Assert.DoesNotContain("id=\"ctl00_divNewPassword\"", browser.Html);
            // Rows come in badge order with ten to a page, so page one ends at Staff 9. Staff 10
            // and 11 sit on page two, and the Store badge is left out for a Dept user of Office.
            Assert.Contains(">Staff 9<", browser.Html);
            Assert.DoesNotContain(">Staff 10<", browser.Html);
            Assert.DoesNotContain(">Sam Store<", browser.Html);

            // A pager click is a GridView postback whose argument names the page.
            browser.Post("__EVENTTARGET", "ctl00$ContentPlaceHolder1$GridView1", "__EVENTARGUMENT", "Page$2");
            Assert.Contains(">Staff 11<", browser.Html);
            Assert.DoesNotContain(">Staff 9<", browser.Html);

            // Picking Last Month changes the list itself, so This Month is now the option offered
            // instead.
            browser.Post("__EVENTTARGET", "ddlDate", "ddlDate", "LM");
            Assert.Contains("<option value=\"TM\">This Month</option>", browser.Html);

            browser.Get("aspx/Attendance.aspx");
            // The link's postback call is HTML-encoded in the page, so the quotes appear as &#39;.
            // Regex.Match takes the first user link in the grid, which is Staff 0's.
            string target = Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*btnUserID)&#39;").Groups[1].Value;
            browser.Post("__EVENTTARGET", target);
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);
            browser.Get("aspx/Attendance.aspx");
            // After switching to Staff 0 the page shows that user's own view, with the period list
            // back on Select.
            Assert.Contains(">Staff 0</span>", browser.Html);
            Assert.Contains("<option selected=\"selected\" value=\"\">Select</option>", browser.Html);

            // The Admin role gets the settings block, and its page two also holds the Store badge,
            // which sorts last among the 13 rows.
            browser = new Browser(site).SignedIn("000001|Alice Chen|||||", "Admin").Get("aspx/Attendance.aspx").Post("__EVENTTARGET", "ctl00$btnChangeDate");
            browser.Get("aspx/Attendance.aspx");
            Assert.Contains("id=\"ctl00_divSetting\"", browser.Html);
            browser.Post("__EVENTTARGET", "ctl00$ContentPlaceHolder1$GridView1", "__EVENTARGUMENT", "Page$2");
            Assert.Contains(">Sam Store<", browser.Html);
        }

        [Fact]
        public void NewPasswordIsSaved()
        {
            // The folder holds only the stub tables, so the signed-in badge's row comes from
            // tables.sql.
            site.Host.UseDataFolder(site.DataFolder("newpassword"), "0");
            Browser browser = new Browser(site).SignedIn("000002|Bob Lin|||||", "User").Get("aspx/NewPassword.aspx");
            Assert.Contains(">000002</span>", browser.Html);
            Assert.Contains(">Bob Lin</span>", browser.Html);
            browser.Post("txtUserPW", "n3w", "btnSubmit", "Save");
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);
            // After saving, the host must hold no open handle on the folder's tables.db. The check
            // reads the host's /proc fd listing.
            Assert.DoesNotContain(site.Work + "/newpassword/tables.db", site.HostOpenFiles());
            // Runs a body from SignInTests inside the site's domain, against the password just
            // saved.
            site.Run(typeof(SignInTests), nameof(SignInTests.NewPasswordSignsIn));

            // Cancel also redirects to the attendance page and saves nothing.
            browser.Get("aspx/NewPassword.aspx").Post("btnCancel", "Cancel");
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);
        }

        [Fact]
        public void BrokenDataFolderShowsTheProviderError()
        {
            // The folder does not exist, so every data access goes through the provider's error
            // path.
            site.Host.UseDataFolder(site.Work + "/gone/", "0");
            Browser browser = new Browser(site).SignedIn("000002|Bob Lin|||||", "User").Get("aspx/NewPassword.aspx");
            browser.Post("txtUserPW", "n3w", "btnSubmit", "Save");
            // The provider's message shows in a table cell, both after the save post and on a
            // fresh load of the attendance page.
            Assert.Contains("gone/tables.db' does not exist.</td>", browser.Html);
            browser.Get("aspx/Attendance.aspx");
            Assert.Contains("gone/tables.db' does not exist.</td>", browser.Html);
        }
    }
}
