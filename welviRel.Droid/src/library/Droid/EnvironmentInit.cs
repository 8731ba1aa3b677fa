/*
 * Runs one-time startup for the Android project: Popup plugin setup, platform dependency hooks,
 * then the metadata and login services, in that order.
 */
using Android.Content;
using Android.OS;
using welviRel.Droid.Dependencies;
using welviRel.Services;

namespace welviRel.library.Droid
{
    public static class EnvironmentInit
    {
        public static void Init(Context context, Bundle bundle)
        {

            Rg.Plugins.Popup.Popup.Init(context, bundle);

            ImageHelperDroid.Init();
            LocalStoreDroid.Init();

            MetadataService.Init();
            LoginService.Init();
        }
    }
}
