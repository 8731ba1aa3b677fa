/*
 * Unit checks of welviRel's formatting and parsing extensions come first, then the Android
 * dependency classes once Forms is up. Those cover the timer, the host override list behind IC,
 * and the local file store. FormatTests calls Droid.Start only where fonts, platform values or
 * resources are read, while DroidPartsTests starts it in its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using welviRel;
using welviRel.Dependencies;
using welviRel.Helpers;
using welviRel.library.Droid.Dependencies;
using welviRel.Models;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class FormatTests
    {
        [Fact]
        public void NumbersMoneyPercentagesAndKmbFormats()
        {
            Assert.Equal("1,235", 1234.6.FormatToDisplay());
            Assert.Equal("0.012%", 0.0123.FormatToGoodFloatingPoint());
            Assert.Equal("12.5%", 12.5.FormatToGoodFloatingPoint());
            // Money keeps up to three decimals for 5.1234 and 0.001 but pads 150 to two, and 500
            // in the B-or-M format reads 0.50K.
            Assert.Equal("5.123", 5.1234.FormatToMoney());
            Assert.Equal("0.001", 0.001.FormatToMoney());
            Assert.Equal("150.00", 150.0.FormatToMoney());
            Assert.Equal("0.50K", 500.0.FormatToValueWithBorM());
            Assert.Equal("2.50B", 2500000000.0.FormatToValueWithBorM());
            // 999999 rounds up to 1.0M, while 12 stays 12.0 with no suffix.
            Assert.Equal("1.0M", 999999.0.FormatToValueWithKorM());
            Assert.Equal("12.0", 12.0.FormatToValueWithKorM());
        }

        [Fact]
        public void SpansReadAsWordsOrSecondsUnder100()
        {
            // Under 100 seconds only a seconds count is shown. Longer spans name days and hours,
            // skip zero minutes and end in "5s".
            Assert.Equal("90s", TimeSpan.FromSeconds(90).ToReadableString());
            Assert.Equal("1 days, 2 hours, 5s", new TimeSpan(1, 2, 0, 5).ToReadableString());
            Assert.Equal("0s", TimeSpan.Zero.ToReadableString());
        }

        [Fact]
        public void ResponsesAreCleanedAndUserFieldsRead()
        {
            // A JSON array quoted as a string is unquoted, and escaped line breaks are stripped.
            Assert.Equal("{\"a\":[1],\"b\":2}", "{\"a\":\"[1]\",\"b\":2}".ClearECDResponse());
            Assert.Equal("x", "x\\r\\n".ClearECDResponse());
            var user = JsonConvert.DeserializeObject<UserInfo>("{\"FullName\":\"Anna\",\"Department\":\"Docks\"}");
            // A missing field or a null user gives empty text.
            Assert.Equal("Docks", user.GetUserField("Department"));
            Assert.Equal("", user.GetUserField("Room"));
            Assert.Equal("", ((UserInfo)null).GetUserField("Department"));
        }

        [Fact]
        public void StringHelpers()
        {
            // Non-digits are stripped, ten digits are grouped 3-3-4, and other counts stay as bare
            // digits.
            Assert.Equal("555-123-4567", "(555) 123 4567".ToPhone());
            Assert.Equal("12345", "12345".ToPhone());
            Assert.Equal("12125550199", "+1 (212) 555-0199".ToPhone());
            Assert.Equal("a b", "<b>a</b>&nbsp;  b".HtmltoText());
            // "12.5%" reads as the fraction 0.125, and non-numeric text gives 0.
            Assert.Equal(0.125, "12.5%".ConvertToPercentageValue());
            Assert.Equal(0, "lots".ConvertToPercentageValue());
            Droid.Start();
            Assert.Equal("Lato.ttf", "Lato".SolveFontFileName());
            Assert.Equal("Lato.otf", "Lato.otf".SolveFontFileName());
        }

        [Fact]
        public void StatusTokensPlatformValuesAndResources()
        {
            Droid.Start();
            Assert.False(((BaseEcdStatusObject)null).Success());
            Assert.True(new BaseEcdStatusObject { SuccessStatus = true }.Success());
            // Token reads SingletonData["Token"]: empty with no data, null when the value is not a
            // string.
            Assert.Equal("", new MfaValidateTokenResponse().Token);
            Assert.Equal("t1", new MfaValidateTokenResponse { SingletonData = new Dictionary<string, object> { ["Token"] = "t1" } }.Token);
            Assert.Null(new MfaValidateTokenResponse { SingletonData = new Dictionary<string, object> { ["Token"] = 5 } }.Token);
            // The Android value wins when set, even 0; otherwise Default applies and iOS is
            // ignored.
            double size = new OnPlatform2<double> { Default = 1, iOS = 3 };
            Assert.Equal(1, size);
            size = new OnPlatform2<double> { Default = 1, Android = 0 };
            Assert.Equal(0, size);
            var resources = new ResourceDictionary { { "font", new OnPlatform<string> { Platforms = { new On { Platform = new[] { "Android" }, Value = "Lato.ttf" } } } }, { "name", "x" } };
            Assert.Equal("Lato.ttf", resources.Get<string>("font"));
            Assert.Equal("x", resources.Get<string>("name"));
            Assert.Null(resources.Get<string>("missing"));
        }
    }

    public class DroidPartsTests
    {
        public DroidPartsTests() => Droid.Start();

        [Fact]
        public void InitTimerThenStartTimerTicks()
        {
            var timer = new PclTimer();
            // StartTimer before InitTimer throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => timer.StartTimer());
            var ticks = 0;
            // With autoReset false, one 20 ms interval fires once, so ticks is exactly 1.
            timer.InitTimer(20, (s, e) => Interlocked.Increment(ref ticks), false);
            Assert.False(timer.Enabled);
            timer.StartTimer();
            SpinWait.SpinUntil(() => Volatile.Read(ref ticks) > 0, 3000);
            Assert.Equal(1, ticks);
            // Interval and Restart start it again with the same handler, once as autoReset says.
            timer.Interval = TimeSpan.FromMilliseconds(20);
            SpinWait.SpinUntil(() => !timer.Enabled, 3000);
            timer.Restart();
            SpinWait.SpinUntil(() => !timer.Enabled, 3000);
            Assert.Equal(3, ticks);
            var counted = 0;
            // This overload repeats while the callback returns true. Calls 1 and 2 return true and
            // call 3 returns false, so counted ends at 3 and the timer stops.
            timer.StartTimer(TimeSpan.FromMilliseconds(20), () => Interlocked.Increment(ref counted) < 3);
            SpinWait.SpinUntil(() => !timer.Enabled, 3000);
            Assert.Equal(3, counted);
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void TheHostOverrideFollowsTheSelectedEntry()
        {
            var settings = Droid.Settings;
            IC.BaseHostUrl = "https://own.example";
            settings.HostOverrideList = new List<HostInfo> { new HostInfo { Name = "Own", Url = "https://own.example" }, new HostInfo { Name = "Test", Url = "https://test.example" } };
            // Index 1 moves BaseHostUrl and SelectedHostName to the Test entry and sets
            // KnowsSecret; index 0 turns it off again.
            IC.SetSelectedHostListIndex(1);
            Assert.Equal("https://test.example", IC.BaseHostUrl);
            Assert.Equal("Test", IC.SelectedHostName);
            Assert.True(IC.KnowsSecret);
            IC.SetSelectedHostListIndex(0);
            Assert.Equal("https://own.example", IC.BaseHostUrl);
            Assert.False(IC.KnowsSecret);
            IC.DeviceToken = "new";
            // The current DeviceToken moves to OldDeviceToken and DeviceToken becomes empty.
            IC.UnregisterOldDevice();
            Assert.Equal("new", IC.OldDeviceToken);
            Assert.Equal("", IC.DeviceToken);
        }

        [Fact]
        public void TheLocalStoreKeepsFilesAndClearsOlderVersions()
        {
            var store = DependencyService.Get<ILocalStore>();
            store.SaveFile("T/2.0", "a.css", "body {}");
            store.SaveFile("T/2.0", "b.png", new byte[] { 1, 2 });
            store.SaveFile("T/1.0", "a.css", "old");
            store.SaveFile("T/2.0", "c.txt", 42);
            Assert.Equal("body {}", store.LoadFileAsText("T/2.0", "a.css"));
            Assert.Equal(new byte[] { 1, 2 }, store.LoadFileBinary("T/2.0", "b.png"));
            // Saving an int leaves no file, unlike the string and the byte array.
            Assert.False(store.FileExists("T/2.0", "c.txt"));
            // Folders under T other than 2.0 are removed; ClearLocalFiles then empties 2.0 itself.
            store.ClearOlderCacheFiles("T", "2.0");
            Assert.False(store.FileExists("T/1.0", "a.css"));
            Assert.True(store.FileExists("T/2.0", "a.css"));
            store.ClearLocalFiles("T/2.0");
            Assert.False(store.FileExists("T/2.0", "a.css"));
        }
    }
}
