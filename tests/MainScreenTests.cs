/*
 * Drives the signed-in main screen with text commands on a PhoneSession against a local tenant. It
 * covers the drawer and log-out dialog, JSON page commands from the web view, back-button history
 * and exit, an expired session, links to other apps, the error page and the file chooser. Screens
 * are compared as text, with carriage returns removed where a match spans lines.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class MainScreenTests
    {
        /// <summary>
        /// Returns a fresh signed-in phone; the caller disposes it.
        /// </summary>
        static PhoneSession SignedIn(Tenant.TenantServer tenant, string user = "anna", string password = "tulip42")
        {
            var phone = new PhoneSession(tenant.BaseUrl);
            SignInTests.SignIn(phone, user, password);
            return phone;
        }

        [Fact]
        public void TheDrawerOpensPagesAndLogsOutOnlyOnYes()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = SignedIn(tenant))
            {
                phone.Do("menu");
                var screen = phone.Do("tap News");
                Assert.Contains("== News ==", screen);
                Assert.Contains($"web: {tenant.BaseUrl}/m/news \"Harbour news\"", screen);
                phone.Do("menu");
                // Log out asks first: No closes the dialog and stays signed in, and only Yes
                // returns to the sign-in form.
                Assert.Contains("Log out\nDo you want to log out?\n[No]\n[Yes]", phone.Do("tap Log out").Replace("\r", ""));
                Assert.DoesNotContain("[Sign in]", phone.Do("tap No"));
                Assert.DoesNotContain("--- dialog ---", phone.Screen);
                phone.Do("menu");
                phone.Do("tap Log out");
                Assert.Contains("[Sign in]", phone.Do("tap Yes"));
            }
        }

        [Fact]
        public void PageCommandsReachMainPageAndBadOnesAreLoggedAndIgnored()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = SignedIn(tenant))
            {
                // A "js" line sends its JSON as a page command: set_title renames the header, and
                // reset_title restores Home.
                Assert.Contains("== Harbour today ==", phone.Do("js {\"command\":\"set_title\",\"parameters\":\"Harbour today\"}"));
                Assert.Contains("== Home ==", phone.Do("js {\"command\":\"reset_title\"}"));
                // The set_back_button parameters are themselves a JSON string. Back shows on the
                // next page, and tapping it returns home and hides it.
                phone.Do("js {\"command\":\"set_back_button\",\"parameters\":\"{\\\"text\\\":\\\"Back\\\"}\"}");
                Assert.Contains("[Back]", phone.Do("link /m/article"));
                Assert.Contains("\"Welcome home\"", phone.Do("tap Back"));
                Assert.DoesNotContain("[Back]", phone.Screen);
                // A colour, an unknown command and non-JSON text all leave Home showing, and only
                // the last two write log lines.
                Assert.Contains("== Home ==", phone.Do("js {\"command\":\"set_nav_text_color\",\"parameters\":\"#ff0000\"}"));
                Assert.Contains("== Home ==", phone.Do("js {\"command\":\"fly\"}"));
                Assert.Contains("== Home ==", phone.Do("js not json"));
                Assert.Contains("command fly not recognized", phone.Log);
                Assert.Contains("error parsing [not json]", phone.Log);
                Assert.DoesNotContain("error parsing color", phone.Log);
            }
        }

        [Fact]
        public void BackGoesThroughTheHistoryThenAsksToExit()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = SignedIn(tenant))
            {
                Assert.Contains("\"The new pier\"", phone.Do("link /m/article"));
                Assert.Contains("\"Welcome home\"", phone.Do("back"));
                // With no history left, back asks to exit; No stays in the app and Yes closes it.
                Assert.Contains("Exit Confirmation", phone.Do("back"));
                Assert.DoesNotContain("Exit Confirmation", phone.Do("tap No"));
                phone.Do("back");
                Assert.Contains("(the app has closed)", phone.Do("tap Yes"));
            }
        }

        [Fact]
        public void AnEndedSessionSignsTheUserOut()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = SignedIn(tenant))
            {
                // After the tenant ends its sessions, the next page load lands on the sign-in form
                // with no dialog and no request to /Account/Timeout.
                tenant.ExpireSessions();
                phone.Do("menu");
                var screen = phone.Do("tap News");
                Assert.Contains("[Sign in]", screen);
                Assert.DoesNotContain("--- dialog ---", screen);
                Assert.DoesNotContain("GET /Account/Timeout", tenant.RequestLog);
            }
        }

        [Fact]
        public void OtherSchemesAndHostsGoToAnotherAppAndTheErrorPageToADialog()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = SignedIn(tenant))
            {
                foreach (var link in new[] { "tel:5550100", "mailto:press@harbour.example", "https://elsewhere.example/" })
                {
                    var screen = phone.Do("link " + link);
                    // tel:, mailto: and other-host links each start a VIEW intent for the link and
                    // leave the home page showing.
                    Assert.Contains($"intent: Intent {{ act=android.intent.action.VIEW dat={link} }}", screen);
                    Assert.Contains("\"Welcome home\"", screen);
                }
                // /Error never reaches the server; it shows an alert with an empty title and "No
                // error message !".
                Assert.Contains("--- alert:  ---\nNo error message !", phone.Do("link /Error").Replace("\r", ""));
                Assert.DoesNotContain("GET /Error", tenant.RequestLog);
            }
        }

        [Fact]
        public void AFileInputGetsTheFileThePhonesChooserPicks()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = SignedIn(tenant))
            {
                var file = Path.Combine(phone.Data, "photo.png");
                File.WriteAllText(file, "picture");
                phone.Do("menu");
                phone.Do("tap My Profile");
                Assert.Contains("android.intent.action.GET_CONTENT cat=[android.intent.category.OPENABLE] typ=*/* } (request 1)", phone.Do("tap Choose file"));
                Assert.Contains("file chosen: file://" + file, phone.Do("pick " + file));
            }
        }
    }
}
