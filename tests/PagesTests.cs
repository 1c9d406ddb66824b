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

            // With no VFP entry DataConfig.aspx shows its form.
            site.Run(typeof(DataFolderTests), nameof(DataFolderTests.NoDataFolder));
            browser.Get("DataConfig.aspx");
            Assert.Equal(200, browser.Status);
            Assert.Contains("name=\"txtDataSource\"", browser.Html);

            browser.Get("Register.aspx");
            Assert.Equal(200, browser.Status);
            // The serial number shows as uppercase hexadecimal.
            Assert.Matches("<span id=\"txtSerialNo\">[0-9A-F]+</span>", browser.Html);

            browser.Get("aspx/Login.aspx");
            // Without a licence Login.aspx sends the browser to Register.aspx.
            Assert.Equal(302, browser.Status);
            Assert.EndsWith("/Register.aspx", browser.Location);
        }
    }
}
