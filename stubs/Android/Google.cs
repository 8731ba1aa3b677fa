// Stand-in for the phone: Google Play services availability, Firebase and the Material Snackbar.
// The stand-in phone carries the stand-ins of the Play services this app uses (Firebase
// messaging, whose messages the phone's push command delivers), so they count as available.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        ConnectionResult() { }

        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        GoogleApiAvailability() { }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        // Missing, outdated, disabled or broken services can be mended by the user.
        public bool IsUserResolvableError(int errorCode) =>
            errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired
            || errorCode == ConnectionResult.ServiceDisabled || errorCode == ConnectionResult.ServiceInvalid;

        public string GetErrorString(int errorCode) => errorCode switch
        {
            ConnectionResult.Success => "SUCCESS",
            ConnectionResult.ServiceMissing => "SERVICE_MISSING",
            ConnectionResult.ServiceVersionUpdateRequired => "SERVICE_VERSION_UPDATE_REQUIRED",
            ConnectionResult.ServiceDisabled => "SERVICE_DISABLED",
            ConnectionResult.ServiceInvalid => "SERVICE_INVALID",
            _ => "UNKNOWN_ERROR_CODE(" + errorCode + ")",
        };
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        static readonly object Gate = new object();
        static FirebaseApp _default;

        FirebaseApp(Context context) { ApplicationContext = context; }

        public Context ApplicationContext { get; }

        // The default app, made on the first call and kept.
        public static FirebaseApp InitializeApp(Context context)
        {
            lock (Gate)
                return _default ??= new FirebaseApp(context?.ApplicationContext ?? context);
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    // A snackbar's view holds its text and, once an action is set, its action button; tapping
    // the button runs the action and dismisses the bar.
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        readonly FrameLayout _view;

        Snackbar(View parent, string text, int duration)
        {
            Duration = duration;
            _view = new FrameLayout(parent.Context);
            _view.AddView(new TextView(parent.Context) { Text = text });
        }

        public View View => _view;

        public int Duration { get; }

        public bool IsShown { get; private set; }

        public static Snackbar Make(View view, string text, int duration)
        {
            if (view == null)
                throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            return new Snackbar(view, text, duration);
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            var button = new Button(_view.Context) { Text = text };
            button.Click += (s, e) =>
            {
                clickHandler?.Invoke(button);
                Dismiss();
            };
            _view.AddView(button);
            return this;
        }

        public void Show()
        {
            IsShown = true;
            StandInSystem.SnackbarShown(this);
        }

        public void Dismiss()
        {
            IsShown = false;
            StandInSystem.SnackbarGone(this);
        }
    }
}
