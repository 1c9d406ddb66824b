using System;
using Xunit;

namespace Tests
{
    /// <summary>Every page opens through the real host, signed out.</summary>
    [Collection("site")]
    public class PagesTests
    {
        private readonly Site site;

        public PagesTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void SignedOutPagesOpen()
        {
            Browser browser = new Browser(site).Get("Default.aspx");
            Assert.Equal(200, browser.Status);
            Assert.Contains("<option value=\"TW\">This Week</option>", browser.Html);
            Assert.Contains("<option value=\"TM\">This Month</option>", browser.Html);
            Assert.Contains("<option value=\"LM\">Last Month</option>", browser.Html);

            site.Run(typeof(DataFolderTests), nameof(DataFolderTests.NoDataFolder));
            browser.Get("DataConfig.aspx");
            Assert.Equal(200, browser.Status);
            Assert.Contains("name=\"txtDataSource\"", browser.Html);

            browser.Get("Register.aspx");
            Assert.Equal(200, browser.Status);
            Assert.Matches("<span id=\"txtSerialNo\">[0-9A-F]+</span>", browser.Html);

            browser.Get("aspx/Login.aspx");
            Assert.Equal(302, browser.Status);
            Assert.EndsWith("/Register.aspx", browser.Location);
        }

        [Fact]
        public void PostToLoginRendersTheMasterWithItsError()
        {
            site.Host.UseDataFolder(site.DataFolder("pages"), "0");
            Browser browser = new Browser(site);
            browser.Path = "aspx/Login.aspx";
            browser.Post("__EVENTTARGET", "ctl00$ContentPlaceHolder1$btnLogin",
                "ctl00$ContentPlaceHolder1$txtUserID", "1", "ctl00$ContentPlaceHolder1$txtUserPW", "wrong");
            Assert.Equal(200, browser.Status);
            Assert.Contains("id=\"ctl00_tblTitle\"", browser.Html);
            Assert.Contains("id=\"ctl00_ddlLanguage\"", browser.Html);
            Assert.Contains("<td style=\"color: red\" colspan=\"2\">Wrong badge number or password.</td>", browser.Html);
        }
    }
}
