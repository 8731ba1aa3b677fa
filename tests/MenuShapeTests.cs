/*
 * Tests that drive the phone program through sign-in and then check how each tenant's menu is laid
 * out: a tab bar, a drawer, or a sidebar that behaves differently on phone and tablet. Each test
 * starts a tenant server and a phone session, signs in with SignInTests.SignIn, and asserts on the
 * screen text returned after each command.
 */
using Xunit;

namespace Tests
{
    public class MenuShapeTests
    {
        [Fact]
        public void ATabBarTenantGetsFiveSegmentsMoreAndNoDrawer()
        {
            using (var tenant = PhoneSession.Tenant("tabbar"))
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                var screen = SignInTests.SignIn(phone, "anna", "tulip42");
                // The tab bar holds four entries plus More, and the selected tab is wrapped in
                // asterisks.
                Assert.Contains("tabs: |*Home* | News | Events | Ferries | More |", screen);
                Assert.Contains("\"News today\"", phone.Do("tap News"));
                Assert.Contains("tabs: | Home |*News* |", phone.Screen);
                // More opens a list of the entries that did not fit in the bar, followed by
                // Cancel; carriage returns are removed so the multi-line match works whatever the
                // line endings are.
                Assert.Contains("[Weather]\n[Shops]\n[Contacts]\n[Log out]\n[Cancel]", phone.Do("tap More").Replace("\r", ""));
                screen = phone.Do("tap Contacts");
                Assert.Contains("\"Contacts today\"", screen);
                // A page opened from the More list leaves the More tab selected.
                Assert.Contains("|*More* |", screen);
                // Following a link to an entry's page selects that entry's tab.
                Assert.Contains("tabs: | Home | News |*Events* |", phone.Do("link /m/events"));
                // The page script's tabbar_visibility command takes "hide" and "show".
                Assert.DoesNotContain("tabs:", phone.Do("js {\"command\":\"tabbar_visibility\",\"parameters\":\"hide\"}"));
                Assert.Contains("tabs:", phone.Do("js {\"command\":\"tabbar_visibility\",\"parameters\":\"show\"}"));
                // Index 3 opens Ferries, so tabbar_select counts from zero: Home 0, News 1, Events
                // 2, Ferries 3.
                Assert.Contains("\"Ferries today\"", phone.Do("js {\"command\":\"tabbar_select\",\"parameters\":\"3\"}"));
                Assert.DoesNotContain("--- drawer ---", phone.Do("menu"));
            }
        }

        /// <summary>
        /// A drawer tenant puts the ≡ icon before the title, and a tab-bar tenant shows the bare
        /// title.
        /// </summary>
        [Theory]
        [InlineData("drawer", true)]
        [InlineData("tabbar", false)]
        public void TabBarAppsLoseTheDrawerIcon(string tenantName, bool icon)
        {
            using (var tenant = PhoneSession.Tenant(tenantName))
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                var screen = SignInTests.SignIn(phone, "anna", "tulip42");
                Assert.Contains("== Home ==", screen);
                Assert.Equal(icon, screen.Contains("[≡] == Home =="));
            }
        }

        [Fact]
        public void ASideBarTenantGetsAPhoneBarAndASliderOrATabletList()
        {
            using (var tenant = PhoneSession.Tenant("sidebar"))
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                var screen = SignInTests.SignIn(phone, "anna", "tulip42");
                // On a phone the sidebar becomes a bar under the page, with More after the first
                // three entries.
                Assert.Contains("\"Home today\"\n[Home]\n[News]\n[Events]\n[More]", screen.Replace("\r", ""));
                Assert.Contains("\"News today\"", phone.Do("tap News"));
                // More slides out the remaining entries, Ferries and Log out, above the bar.
                Assert.Contains("\"News today\"\n[Ferries]\n[Log out]\n[Home]", phone.Do("tap More").Replace("\r", ""));
                screen = phone.Do("tap Ferries");
                Assert.Contains("\"Ferries today\"", screen);
                // Choosing an entry closes the slider.
                Assert.DoesNotContain("[Log out]", screen);
                phone.Do("tap More");
                // Log out asks for confirmation, and Yes returns to the sign-in screen.
                Assert.Contains("Do you want to log out?", phone.Do("tap Log out"));
                Assert.Contains("[Sign in]", phone.Do("tap Yes"));
            }
            // A second tenant and session are needed because the tablet flag is only passed when
            // the phone is launched.
            using (var tenant = PhoneSession.Tenant("sidebar"))
            using (var phone = new PhoneSession(tenant.BaseUrl, tablet: true))
            {
                // A tablet lists every entry left of the page.
                var screen = SignInTests.SignIn(phone, "anna", "tulip42");
                Assert.Contains("== Home ==\n[Home]\n[News]\n[Events]\n[Ferries]\n[Log out]\nweb: ", screen.Replace("\r", ""));
                Assert.Contains("\"Events today\"", phone.Do("tap Events"));
            }
        }
    }
}
