// Stand-in for the phone: Xamarin.Essentials.Platform, the Android-only part of Essentials that
// SolsaTor.Droid calls (the other Essentials types stand in stubs/FormsLibs).
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        // Essentials finishes its own pending permission requests here; this app makes none
        // through Essentials, so there is none to finish.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
