/*
 * Reports to shared code that Android has no safe area, so both safe-area margins are zero.
 */
using Android.Content;
using Android.Views;
using welviRel.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(welviRel.Droid.Dependencies.DeviceInfoDroid))]
namespace welviRel.Droid.Dependencies
{
    public class DeviceInfoDroid : IDeviceInfo
    {
        public bool HasSafeArea => false;

        public double SafeAreaTopMargin => 0;

        public double SafeAreaBottomMargin => 0;
    }
}
