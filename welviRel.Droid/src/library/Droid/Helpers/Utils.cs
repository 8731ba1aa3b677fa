/*
 * Checks whether Google Play services can be used on the given device and returns null when they
 * can, the library's error text when the user can resolve the problem, otherwise a fixed
 * unsupported-device message.
 */
using Android.Content;
using Android.Gms.Common;
using Xamarin.Essentials;

namespace welviRel.library.Droid.Helpers
{
    public static class Utils
    {
        public static string IsPlayServicesAvailable(Context context)
        {
            string msg = null;
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    msg = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                else
                    msg = "This device is not supported";
            }
            return msg;
        }
    }
}
