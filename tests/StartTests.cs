/*
 * Checks the first screen after launch: the sign-in fields once the tenant's settings have loaded,
 * or an alert with a Try again action when the tenant cannot be reached.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTheSignInScreen()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                Assert.Contains("Username: []", phone.Screen);
                Assert.Contains("Password: []", phone.Screen);
                Assert.Contains("[Sign in]", phone.Screen);
                // The settings request names the app and the device kind, androidphone for a
                // phone.
                Assert.Contains("GET /api/mobile/settings?app=AllDevices&device=androidphone", tenant.RequestLog);
            }
        }

        [Fact]
        public void AnUnreachableTenantOffersToTryAgain()
        {
            // Nothing listens on a freshly freed port, so the tenant cannot be reached.
            var port = PhoneSession.FreePort();
            using (var phone = new PhoneSession($"http://127.0.0.1:{port}"))
            {
                Assert.Contains("--- alert: Unable to contact Server ---", phone.Screen);
                Assert.Contains("The server cannot be contacted.", phone.Screen);
                Assert.DoesNotContain("[Sign in]", phone.Screen);
                // A tenant started on the same port lets Try again succeed.
                using (PhoneSession.Tenant(port: port))
                {
                    phone.Do("tap Try again");
                    Assert.Contains("[Sign in]", phone.Screen);
                    Assert.DoesNotContain("Unable to contact Server", phone.Screen);
                }
            }
        }
    }
}
