/*
 * Exercises the stored data configuration, the licence check's refusals and the idle-timeout
 * markup in-process. Each body runs as a static method in the site's application domain through
 * Site.Run, where HttpContext.Current and the application path point at the site copy. Each fact
 * only passes the name of its private body to Site.Run, which turns an assertion failure inside
 * the domain into this test's failure.
 */
using System;
using System.IO;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>Data.Config, the licence check's refusals and the idle timeout, in-process.</summary>
    [Collection("site")]
    public class ConfigTests
    {
        private readonly Site site;

        public ConfigTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void DataConfigKeepsEntriesEncrypted()
        {
            site.Run(GetType(), nameof(DataConfigRoundTrip));
        }

        private static void DataConfigRoundTrip()
        {
            // Earlier tests may have left a VFP entry, so it is removed before writing a new one.
            ResourceData.DeleteDataString("VFP");
            ResourceData.WriteDataString("VFP|VFPOLEDB.1|/data/one/||||");
            ResourceData.WriteDataString("SQL1|MySql|localhost|db|user|secret");
            ResourceData.WriteTimeout("15");

            // Entries come back at fixed places: the VFP entry at index 1 and the SQL1 entry at
            // index 3.
            string[] entries = ResourceData.ReadDataString(string.Empty);
            Assert.Equal("VFP|VFPOLEDB.1|/data/one/||||", entries[1]);
            Assert.Equal("SQL1|MySql|localhost|db|user|secret", entries[3]);
            Assert.Equal("15", ResourceData.ReadTimeout());
            // The file on disk must not hold the folder or the password in plain text.
            string file = File.ReadAllText(HttpContext.Current.Request.PhysicalApplicationPath + "Data.Config");
            Assert.DoesNotContain("/data/one/", file);
            Assert.DoesNotContain("secret", file);

            // Deleting SQL1 leaves the VFP entry and the timeout as they were, and index 2 comes
            // back null.
            ResourceData.DeleteDataString("SQL1");
            entries = ResourceData.ReadDataString(string.Empty);
            Assert.Equal("VFP|VFPOLEDB.1|/data/one/||||", entries[1]);
            Assert.Null(entries[2]);
            Assert.Equal("15", ResourceData.ReadTimeout());
            // Text that is not a cipher text decrypts to an empty string instead of throwing.
            Assert.Equal(string.Empty, Encryption.Decrypt("not a cipher text", "YOUR_ENCRYPTION_KEY"));
        }

        [Fact]
        public void UnregisteredSiteStaysUnregistered()
        {
            site.Run(GetType(), nameof(LicenceRefusals));
        }

        private static void LicenceRefusals()
        {
            // On an unregistered site the check fails, a WriteCPU with a made-up key and code is
            // refused, and the check still fails afterwards.
            Assert.False(Encryption.CheckCPU());
            Assert.False(Encryption.WriteCPU("ABCD-EFGH-JKLM", "ABCDEFGH"));
            Assert.Equal(string.Empty, ResourceData.ReadSignature("signature"));
            Assert.False(Encryption.CheckCPU());
        }

        [Fact]
        public void TimeoutHtmlFollowsDataConfig()
        {
            site.Run(GetType(), nameof(TimeoutHtml));
        }

        private static void TimeoutHtml()
        {
            ResourceData.WriteTimeout("0");
            // A timeout of 0 gives no markup at all. A timeout of 5 gives a refresh of 300 seconds
            // (5 × 60) to the logout page.
            Assert.Equal(string.Empty, new Common().TimeoutHtml());
            ResourceData.WriteTimeout("5");
            Assert.Contains("content=\"300;url=../Logout.aspx\"", new Common().TimeoutHtml());
            // The timeout is put back to 0 so that pages fetched later carry no refresh.
            ResourceData.WriteTimeout("0");
        }
    }
}
