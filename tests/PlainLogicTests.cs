/*
 * Tests that run the app's logic in the test process instead of through the phone program. They
 * cover the push-reminder flags and stages that IC keeps in the local store, ParseHelper's
 * fallbacks and messages, and the embedded resource cache. The reminder tests read and write the
 * store directly through ILocalStore.
 */
using System;
using EmbeddedResources;
using welviRel;
using welviRel.Dependencies;
using welviRel.Services;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class PushReminderTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Droid.Start runs before every test in
        /// this class.
        /// </summary>
        public PushReminderTests() => Droid.Start();

        static ILocalStore Store => DependencyService.Get<ILocalStore>();

        /// <summary>
        /// Stores the stage with a timestamp the given number of days in the past; for example, 1.5
        /// gives a time 36 hours ago.
        /// </summary>
        static void StageSetAgo(string stage, double days)
        {
            Store.SetSetting("PushNotificationNagTimerStage", stage);
            Store.SetSetting("PushNotificationNagTimerTicks", DateTime.Now.AddDays(-days).Ticks.ToString());
        }

        [Fact]
        public void FirstRunAndAskedFlagsFollowTheStore()
        {
            // Clearing first means the assertions do not depend on what other tests left in the
            // store.
            IC.ClearFirstRun();
            Assert.True(IC.IsFirstRun);
            Assert.True(IC.NeverAskedForPush);
            IC.FlagFirstRunGone();
            IC.MarkAskedForPush();
            Assert.False(IC.IsFirstRun);
            Assert.False(IC.NeverAskedForPush);
            // Once first run is over, the flag is stored as the text "not".
            Assert.Equal("not", Store.GetSetting("IsFirstRun"));
            IC.ClearFirstRun();
            Assert.True(IC.IsFirstRun);
        }

        [Fact]
        public void ReminderIsDueOnlyAfterItsStageWait()
        {
            // With no stored time the reminder is not due until first run is flagged as gone.
            Store.SetSetting("PushNotificationNagTimerTicks", "");
            Assert.False(IC.PushNotificationNagTimerDue);
            IC.FlagFirstRunGone();
            Assert.True(IC.PushNotificationNagTimerDue);
            // A Day stage set half a day ago is not due, but one set 1.5 days ago is; Week is
            // still waiting at 6 days, ThreeMonths is due at 91, and ForgetIt is never due.
            StageSetAgo("Day", 0.5);
            Assert.False(IC.PushNotificationNagTimerDue);
            StageSetAgo("Day", 1.5);
            Assert.True(IC.PushNotificationNagTimerDue);
            StageSetAgo("Week", 6);
            Assert.False(IC.PushNotificationNagTimerDue);
            StageSetAgo("ThreeMonths", 91);
            Assert.True(IC.PushNotificationNagTimerDue);
            StageSetAgo("ForgetIt", 1000);
            Assert.False(IC.PushNotificationNagTimerDue);
        }

        [Fact]
        public void StagesAdvanceInOrderAndStopAtForgetIt()
        {
            IC.FlagFirstRunGone();
            // Each call moves on one stage, and ForgetIt is the last stage, so a further call
            // leaves it there.
            foreach (var expected in new[] { "Day", "Week", "Month", "ThreeMonths", "ForgetIt", "ForgetIt" })
            {
                IC.MovePushNotificationNagTimerToNextStage();
                Assert.Equal(expected, Store.GetSetting("PushNotificationNagTimerStage"));
            }
            Assert.False(IC.PushNotificationNagTimerDue);
        }
    }

    public class ParseHelperTests
    {
        [Fact]
        public void ColoursBoolsAndDoublesFallBackToTheirDefaults()
        {
            // An empty colour text gives the default colour.
            Assert.Equal(Color.FromHex("#123456"), ParseHelper.GetColor("", "#123456"));
            Assert.Equal(Color.FromHex("#ff0000"), ParseHelper.GetColor("#ff0000", "#123456"));
            Assert.True(ParseHelper.GetBool("True", false));
            Assert.True(ParseHelper.GetBool("yes", true));
            // With no default given, null reads as false.
            Assert.False(ParseHelper.GetBool(null));
            Assert.Equal(2.5, ParseHelper.GetDouble("2.5", 1));
            // "wide" is not a number, so the default 1 comes back.
            Assert.Equal(1, ParseHelper.GetDouble("wide", 1));
        }

        [Fact]
        public void FontAttributesCombineAndNoneWins()
        {
            // The parts are split on '|', trimmed and matched without regard to case, then
            // combined.
            Assert.Equal(FontAttributes.Bold | FontAttributes.Italic, ParseHelper.GetFontAttributes(" Bold | italic ", FontAttributes.None));
            // A None part anywhere makes the result None, even alongside other attributes.
            Assert.Equal(FontAttributes.None, ParseHelper.GetFontAttributes("bold|none|italic", FontAttributes.Bold));
            // Separators with nothing between them give None rather than the default, unlike an
            // empty string.
            Assert.Equal(FontAttributes.None, ParseHelper.GetFontAttributes("||", FontAttributes.Bold));
            Assert.Equal(FontAttributes.Italic, ParseHelper.GetFontAttributes("", FontAttributes.Italic));
        }

        [Fact]
        public void MessagesUseTheTenantsTextElseTheBuiltInOne()
        {
            // The shared settings are changed in place and set back to null, so later tests see
            // the built-in text.
            var settings = Droid.Settings;
            settings.userPassReqMsg = null;
            Assert.Equal("Username and Password are mandatory. ", ParseHelper.GetMsgOrDefault(MsgId.UserPassReq));
            settings.userPassReqMsg = "Both fields, please.";
            Assert.Equal("Both fields, please.", ParseHelper.GetMsgOrDefault(MsgId.UserPassReq));
            settings.userPassReqMsg = null;
            // A message with no tenant text and no specific built-in text falls back to "No error
            // message !".
            Assert.Equal("No error message !", ParseHelper.GetMsgOrDefault(MsgId.InvalidEndpoint));
        }
    }

    public class EmbeddedResourceTests
    {
        [Fact]
        public void AFileBundledInSharedLibIsFound()
        {
            var cache = new EmbeddedResourceCache();
            const string name = "958d8efb864d9d52eeb29638cbba91a6";
            Assert.True(cache.DoesResourceExist(name));
            Assert.Contains("body {", cache.GetResourceAsString(name));
            // The string form equals the bytes read as UTF-8.
            Assert.Equal(cache.GetResourceAsString(name), System.Text.Encoding.UTF8.GetString(cache.GetResourceAsBytearray(name)));
            Assert.False(cache.DoesResourceExist("missing.css"));
        }
    }
}
