/*
 * Checks that the data-folder forms accept only a folder that holds the data, and that they store
 * it in Data.Config without the folder appearing in plain text. DataConfig.aspx is used with no
 * VFP entry and without signing in, while Setting.aspx is used by an Admin. After each post, a
 * static body run in the site's domain through Site.Run reads back what was stored.
 */
using System;
using System.IO;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>The data folder: DataConfig.aspx and Setting.aspx save it to Data.Config.</summary>
    [Collection("site")]
    public class DataFolderTests
    {
        private readonly Site site;

        public DataFolderTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void DataConfigSavesAFolderThatHoldsTheData()
        {
            // The folder name ends in "/" and holds a built tables.db beside an empty ft.exe.
            string folder = site.DataFolder("dataconfig");
            // With the VFP entry removed, DataConfig.aspx serves its form; once an entry exists it
            // redirects to Login.
            site.Run(GetType(), nameof(NoDataFolder));
            Browser browser = new Browser(site).Get("DataConfig.aspx");
            Assert.True(200 == browser.Status, browser.Html);

            // The work folder itself holds no data files, so the page refuses it and
            // SavedFolder("") confirms that nothing was stored.
            browser.Post("txtDataSource", site.Work, "btnSubmit", "Submit");
            Assert.Contains("No TCMSv2 data in this folder.</td>", browser.Html);
            site.Run(GetType(), nameof(SavedFolder), string.Empty);

            // The folder is posted without its trailing slash and is stored with a backslash
            // added. For example, ".../dataconfig/" is posted as ".../dataconfig" and saved as
            // ".../dataconfig\".
            browser.Post("txtDataSource", folder.TrimEnd('/'), "btnSubmit", "Submit");
            Assert.Equal(302, browser.Status);
            Assert.EndsWith("/aspx/Login.aspx", browser.Location);
            site.Run(GetType(), nameof(SavedFolder), folder.TrimEnd('/') + "\\");

            browser.Get("DataConfig.aspx");
            Assert.EndsWith("/aspx/Login.aspx", browser.Location);
        }

        internal static void NoDataFolder()
        {
            ResourceData.DeleteDataString("VFP");
        }

        private static void SavedFolder(string folder)
        {
            string[] entries = ResourceData.ReadDataString(string.Empty);
            // An empty folder stands for "nothing saved" and expects a null entry at index 1.
            Assert.Equal(folder.Length > 0 ? "VFP|VFPOLEDB.1|" + folder + "||||" : null, entries[1]);
            if (folder.Length > 0)
            {
                Assert.DoesNotContain(folder, File.ReadAllText(HttpContext.Current.Request.PhysicalApplicationPath + "Data.Config"));
            }
        }

        [Fact]
        public void SettingSavesFolderAndTimeout()
        {
            // This is the form in which Setting.aspx stores the folder, so it is posted that way
            // and compared as is.
            string folder = site.DataFolder("setting").TrimEnd('/') + "\\";
            site.Host.UseDataFolder(site.DataFolder("before"), "3");
            Browser browser = new Browser(site).SignedIn("000001|Alice Chen|||||", "Admin").Get("aspx/Setting.aspx");
            Assert.Equal(200, browser.Status);
            // The form opens with the values currently in Data.Config.
            Assert.Equal(site.Work + "/before/", browser.Value("txtDataSource"));
            Assert.Equal("3", browser.Value("txtTimeout"));

            // A folder without the data is refused even when the timeout is valid.
            browser.Post("txtDataSource", site.Work, "txtTimeout", "9", "btnSubmit", "Save");
            Assert.Contains("No TCMSv2 data in this folder.</td>", browser.Html);

            browser.Post("txtDataSource", folder, "txtTimeout", "7", "btnSubmit", "Save");
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);
            site.Run(GetType(), nameof(SavedSetting), folder, "7");

            // A non-numeric timeout leaves both stored values as they were.
            browser.Get("aspx/Setting.aspx").Post("txtTimeout", "soon", "btnSubmit", "Save");
            site.Run(GetType(), nameof(SavedSetting), folder, "7");

            browser.Get("aspx/Setting.aspx").Post("btnCancel", "Cancel");
            Assert.EndsWith("/aspx/Attendance.aspx", browser.Location);
        }

        private static void SavedSetting(string folder, string timeout)
        {
            SavedFolder(folder);
            Assert.Equal(timeout, ResourceData.ReadTimeout());
        }
    }
}
