/*
 * Drives fingerprint sign-in through phone sessions that share one data folder. The first session
 * signs in with a password and keeps the account, and later starts offer the fingerprint prompt. A
 * failed finger falls back to the sign-in form and a good one opens the home page. After logging
 * out the prompt is no longer offered, and a phone with no enrolled fingerprint is told to use
 * username and password.
 */
using Xunit;

namespace Tests
{
    public class FingerprintTests
    {
        [Fact]
        public void AKeptAccountSignsInByFingerprintUntilTheUserLogsOut()
        {
            using (var tenant = PhoneSession.Tenant())
            {
                string data;
                using (var phone = new PhoneSession(tenant.BaseUrl))
                {
                    // A fresh data folder holds no kept account, so the prompt is absent.
                    Assert.DoesNotContain("Touch the fingerprint sensor", phone.Screen);
                    SignInTests.SignIn(phone, "anna", "tulip42");
                    data = phone.Data;
                }
                // Reusing the earlier data folder is what makes this start find the kept account.
                using (var phone = new PhoneSession(tenant.BaseUrl, data: data))
                {
                    Assert.Contains("Sign in as anna\nTouch the fingerprint sensor", phone.Screen.Replace("\r", ""));
                    var screen = phone.Do("finger fail");
                    Assert.Contains("[Sign in]", screen);
                    Assert.DoesNotContain("Touch the fingerprint sensor", screen);
                }
                using (var phone = new PhoneSession(tenant.BaseUrl, data: data))
                {
                    Assert.Contains("\"Welcome home\"", phone.Do("finger ok"));
                    phone.Do("menu");
                    phone.Do("tap Log out");
                    // Confirming the logout returns to the sign-in form and drops the fingerprint
                    // prompt.
                    var screen = phone.Do("tap Yes");
                    Assert.Contains("[Sign in]", screen);
                    Assert.DoesNotContain("Touch the fingerprint sensor", screen);
                }
            }
        }

        [Fact]
        public void WithoutAFingerprintOnThePhoneTheUserIsTold()
        {
            using (var tenant = PhoneSession.Tenant())
            {
                string data;
                using (var phone = new PhoneSession(tenant.BaseUrl))
                {
                    SignInTests.SignIn(phone, "anna", "tulip42");
                    data = phone.Data;
                }
                // The account is still kept, but with fingerprint: false the phone reports that no
                // fingerprint is set up.
                using (var phone = new PhoneSession(tenant.BaseUrl, data: data, fingerprint: false))
                    Assert.Contains("Fingerprint not configured. Please login using username and password", phone.Screen);
            }
        }
    }
}
