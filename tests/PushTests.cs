/*
 * Checks push handling in two ways. The first test goes through the phone: a titled push in the
 * foreground shows a snackbar and a notification, a push with only data is logged, and nothing is
 * shown while the app is paused. The second test asks the platform service in the test process and
 * follows StandInSystem.NotificationsAllowed.
 */
using Android.App;
using welviRel.Dependencies;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class PushTests
    {
        [Fact]
        public void APushInFrontShowsASnackbarAndANotificationOthersAreOnlyLogged()
        {
            using (var tenant = PhoneSession.Tenant())
            using (var phone = new PhoneSession(tenant.BaseUrl))
            {
                SignInTests.SignIn(phone, "anna", "tulip42");
                // A push command gives the title and body separated by '|'.
                var screen = phone.Do("push Ferry|Runs late").Replace("\r", "");
                Assert.Contains("--- snackbar ---\nFerry\nRuns late\n[Ok]", screen);
                Assert.Contains("notification (DefaultChannel): Ferry: Runs late", screen);
                Assert.DoesNotContain("--- snackbar ---", phone.Do("tap Ok"));
                // A key=value push without a title only writes "other: 1" to the log.
                Assert.DoesNotContain("--- snackbar ---", phone.Do("push other=1"));
                Assert.Contains("other: 1", phone.Log);
                phone.Do("pause");
                Assert.DoesNotContain("--- snackbar ---", phone.Do("push Away|Later"));
                Assert.DoesNotContain("OnNotificationReceived: [Away]", phone.Log);
            }
        }

        [Fact]
        public void PushRegistrationAnswersFromThePhonesSetting()
        {
            Droid.Start();
            var platform = DependencyService.Get<IPlatformService>();
            // The properties follow the setting when they are read, so changing it afterwards
            // changes the answer.
            StandInSystem.NotificationsAllowed = false;
            Assert.False(platform.RegisteredForPush);
            Assert.False(platform.PushSettingsEnabled);
            StandInSystem.NotificationsAllowed = true;
            Assert.True(platform.RegisteredForPush);
        }
    }
}
