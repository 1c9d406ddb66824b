using System;
using Xunit;

namespace Tests
{
    /// <summary>Registration and the licensing service, which refuses.</summary>
    [Collection("site")]
    public class RegisterTests
    {
        private readonly Site site;

        public RegisterTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void MadeUpProductIdAndKeyAreRefused()
        {
            Browser browser = new Browser(site).Get("Register.aspx");
            Assert.Contains("id=\"txtUser\"", browser.Html);
            // A well-formed but made-up product ID and key: refused, and no signature stored.
            browser.Post("txtPID_1", "AB3D", "txtPID_2", "EF5H", "txtPID_3", "JKLM", "txtActivation_Key", "ABCDEFGH", "btnSubmit", "Register");
            Assert.Equal(200, browser.Status);
            Assert.Contains("<span style=\"color: red\">The product ID or activation key is not valid.</span>", browser.Html);
            site.Run(GetType(), nameof(NothingStored));

            browser.Get("aspx/Login.aspx");
            // The site stays unregistered, so Login.aspx still redirects.
            Assert.EndsWith("/Register.aspx", browser.Location);
        }

        private static void NothingStored()
        {
            Assert.Equal(string.Empty, ResourceData.ReadSignature("signature"));
        }

        [Fact]
        public void KeyRequestIsDenied()
        {
            Browser browser = new Browser(site).Get("Register.aspx");
            Assert.Contains("id=\"btnRequest\"", browser.Html);
            // btnRequest posts through __EVENTTARGET, not as a submit input.
            browser.Post("__EVENTTARGET", "btnRequest", "txtEmail", "staff@example.com");
            Assert.Equal(200, browser.Status);
            Assert.Contains("<span style=\"color: red\">The activation key request was denied.</span>", browser.Html);
            // After a denial the request button is gone from the page.
            Assert.DoesNotContain("id=\"btnRequest\"", browser.Html);
        }

        [Fact]
        public void LicensingServiceAnswersWithARefusal()
        {
            site.Run(GetType(), nameof(ServiceRefuses));
        }

        private static void ServiceRefuses()
        {
            using (TempTCMSv2Service.TCMSv2Service service = new TempTCMSv2Service.TCMSv2Service())
            {
                // web.config's rewrite points the service at the local host.
                Assert.StartsWith("http://127.0.0.1:", service.Url);
                Assert.False(service.SendActivationKey("TCMSv2 Viewer", string.Empty, Encryption.Serial_No, "user", "org", "staff@example.com"));
                // A null answer counts as empty.
                Assert.Equal(string.Empty, service.GetActivationKey("TCMSv2", string.Empty, Encryption.Serial_No, string.Empty, "org", "staff@example.com") ?? string.Empty);
            }
        }
    }
}
