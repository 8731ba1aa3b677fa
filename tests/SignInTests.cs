/*
 * Signs in through the phone's fields and checks what follows: each failure message, the menu and
 * first page after success, and an interstitial page that appears for one user only. SignIn is
 * also used by the other test classes.
 */
using Xunit;

namespace Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Returns the screen shown after Sign in is tapped, whether the sign-in succeeded or
        /// failed.
        /// </summary>
        public static string SignIn(PhoneSession phone, string username, string password)
        {
            phone.Do("type Username " + username);
            phone.Do("type Password " + password);
            return phone.Do("tap Sign in");
        }

        [Fact]
        public void EachSignInFailureShowsItsMessage()
        {
            // The tenant is not in a using block because it is disposed partway through, which
            // makes the server unreachable.
            var tenant = PhoneSession.Tenant();
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                // Tapping with both fields empty gives the mandatory-fields message.
                Assert.Contains("Username and Password are mandatory. ", phone.Do("tap Sign in"));
                Assert.Contains("Invalid Username or Password", SignIn(phone, "anna", "nope"));
                tenant.Dispose();
                // With the server gone, the app reports that it could not log in and stays on the
                // sign-in screen.
                Assert.Contains("Unable to login to server.", SignIn(phone, "anna", "tulip42"));
                Assert.Contains("[Sign in]", phone.Screen);
            }
        }

        [Fact]
        public void SigningInShowsTheMenuTheUserAndTheFirstPage()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                var screen = SignIn(phone, "anna", "tulip42");
                Assert.DoesNotContain("[Sign in]", screen);
                Assert.Contains($"web: {tenant.BaseUrl}/m/home \"Welcome home\"", screen);
                screen = phone.Do("menu");
                // The drawer lists the user's name and email before the entries.
                Assert.Contains("Anna Berg\nanna@harbour.example\n[Home]\n[News]\n[My Profile]\n[Log out]", screen.Replace("\r", ""));
                Assert.Contains("== Harbour Works ==", screen);
                // The menu's icon is fetched from the tenant.
                Assert.Contains("GET /images/home.png", tenant.RequestLog);
            }
        }

        [Fact]
        public void AnInterstitialPageComesFirst()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                var screen = SignIn(phone, "ben", "maple7");
                Assert.Contains($"web: {tenant.BaseUrl}/m/welcome \"Before you start\"", screen);
                // The home page is not even requested while the interstitial page is shown.
                Assert.DoesNotContain("GET /m/home", tenant.RequestLog);
                // The next user gets the first menu page, and the interstitial page is no
                // top-level page for them.
                phone.Do("menu");
                phone.Do("tap Log out");
                phone.Do("tap Yes");
                Assert.Contains($"web: {tenant.BaseUrl}/m/home \"Welcome home\"", SignIn(phone, "anna", "tulip42"));
                phone.Do("link /m/welcome");
                // Back returns to the home page.
                Assert.Contains("\"Welcome home\"", phone.Do("back"));
            }
        }
    }
}
