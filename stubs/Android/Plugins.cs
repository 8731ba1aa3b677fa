// Stand-in for the phone: the Xamarin plugins that SolsaTor.Droid and welviRel.Droid call on Android
// (Plugin.PushNotification, Plugin.CurrentActivity, Plugin.Fingerprint, Rg.Plugins.Popup,
// FFImageLoading). Each keeps what it is given; the push plugin takes messages from the stand-in
// phone as Firebase messaging would hand them over.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Plugin.PushNotification
{
    public class PushNotificationDataEventArgs : EventArgs
    {
        public PushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }

        public IDictionary<string, object> Data { get; }
    }

    public delegate void PushNotificationDataEventHandler(object source, PushNotificationDataEventArgs e);

    public interface IPushNotification
    {
        event PushNotificationDataEventHandler OnNotificationReceived;
    }

    public interface IPushNotificationHandler
    {
        // A message has arrived with this data.
        void OnReceived(IDictionary<string, object> parameters);
    }

    // Shows a message as a notification when the app is not in the foreground (in the
    // foreground the app hears of it through OnNotificationReceived); title and text come from
    // the data keys PushNotificationManager names.
    public class DefaultPushNotificationHandler : IPushNotificationHandler
    {
        public DefaultPushNotificationHandler() { }

        public virtual void OnReceived(IDictionary<string, object> parameters)
        {
            var info = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(info);
            if (info.Importance == Importance.Foreground)
                return;
            parameters.TryGetValue(PushNotificationManager.NotificationContentTitleKey ?? "", out var title);
            parameters.TryGetValue(PushNotificationManager.NotificationContentTextKey ?? "", out var text);
            if (title == null && text == null)
                return;

            var context = PushNotificationManager.Context ?? Android.App.Application.Context;
            var builder = new AndroidX.Core.App.NotificationCompat.Builder(context, PushNotificationManager.DefaultNotificationChannelId)
                .SetContentTitle(title?.ToString())
                .SetContentText(text?.ToString())
                .SetSmallIcon(PushNotificationManager.IconResource);
            var launch = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            if (launch != null)
                builder.SetContentIntent(PendingIntent.GetActivity(context, 0, launch, PendingIntentFlags.UpdateCurrent));
            OnBuildNotification(builder, parameters);
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            manager.Notify(PushNotificationManager.NextNotificationId(), builder.Build());
        }

        public virtual void OnBuildNotification(AndroidX.Core.App.NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {
        }
    }

    public class PushNotificationManager : IPushNotification
    {
        static readonly object Gate = new object();
        static int _lastId;
        static IPushNotificationHandler _handler;

        internal static readonly PushNotificationManager Instance = new PushNotificationManager();

        PushNotificationManager() { }

        public static string NotificationContentTitleKey { get; set; } = "title";
        public static string NotificationContentTextKey { get; set; } = "body";
        public static string DefaultNotificationChannelId { get; set; } = "PushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";
        public static int IconResource { get; set; }

        internal static Context Context { get; private set; }

        public event PushNotificationDataEventHandler OnNotificationReceived;

        /// <summary>
        /// This stub only keeps the context and the handler; resetToken, createNotificationChannel
        /// and autoRegistration are ignored. The plugin uses them to reset the token, to create the
        /// default channel from DefaultNotificationChannelId and DefaultNotificationChannelName,
        /// and to register for messages.
        /// </summary>
        public static void Initialize(Context context, IPushNotificationHandler pushNotificationHandler, bool resetToken, bool createNotificationChannel = true, bool autoRegistration = true)
        {
            lock (Gate)
            {
                Context = context;
                _handler = pushNotificationHandler;
            }
        }

        // What Firebase messaging hands over when a message arrives: the app hears of it, then
        // the handler given to Initialize deals with it.
        public static void ReceiveMessage(IDictionary<string, object> data)
        {
            Instance.OnNotificationReceived?.Invoke(Instance, new PushNotificationDataEventArgs(data));
            IPushNotificationHandler handler;
            lock (Gate)
                handler = _handler;
            handler?.OnReceived(data);
        }

        internal static int NextNotificationId()
        {
            lock (Gate)
                return ++_lastId;
        }
    }

    public static class CrossPushNotification
    {
        public static IPushNotification Current => PushNotificationManager.Instance;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Android.App.Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        // Follows the activity that was last created, started or resumed.
        sealed class CurrentActivityImplementation : ICurrentActivity, Android.App.Application.IActivityLifecycleCallbacks
        {
            WeakReference<Activity> _activity = new WeakReference<Activity>(null);

            public Activity Activity
            {
                get => _activity.TryGetTarget(out var a) ? a : null;
                set => _activity = new WeakReference<Activity>(value);
            }

            public void Init(Android.App.Application application) => application.RegisterActivityLifecycleCallbacks(this);

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
            public void OnActivityStarted(Activity activity) => Activity = activity;
            public void OnActivityResumed(Activity activity) => Activity = activity;
            public void OnActivityPaused(Activity activity) { }
            public void OnActivityStopped(Activity activity) { }
            public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
            public void OnActivityDestroyed(Activity activity) { }
        }
    }
}

namespace Plugin.Fingerprint
{
    // The phone's fingerprint sensor, which the stand-in phone's `finger ok|fail` touches.
    public static class FingerprintSensor
    {
        static TaskCompletionSource<bool> _touch;

        // Whether a fingerprint is enrolled on the phone.
        public static bool Enrolled { get; set; } = true;

        public static bool Waiting => _touch != null;

        public static void Touch(bool matches) => Interlocked.Exchange(ref _touch, null)?.TrySetResult(matches);

        internal static Task<bool> NextTouch() => (_touch = new TaskCompletionSource<bool>()).Task;
    }

    // The prompt as the plugin shows it on Android: the app's dialog fragment in a dialog on the
    // current activity, until the sensor is touched.
    sealed class AndroidFingerprint : Abstractions.IFingerprint
    {
        /// <summary>
        /// The stub answers from FingerprintSensor.Enrolled alone and checks no hardware or
        /// permission.
        /// </summary>
        public Task<bool> IsAvailableAsync() => Task.FromResult(FingerprintSensor.Enrolled);

        public async Task<Abstractions.FingerprintAuthenticationResult> AuthenticateAsync(string reason)
        {
            var activity = (Activity)CrossFingerprint.CurrentActivityResolver?.Invoke();
            var fragment = (Dialog.FingerprintDialogFragment)Activator.CreateInstance(CrossFingerprint.DialogFragmentType ?? typeof(Dialog.FingerprintDialogFragment));
            var content = fragment.OnCreateView(null, new Android.Widget.FrameLayout(activity), null) as ViewGroup ?? new Android.Widget.FrameLayout(activity);
            content.AddView(new Android.Widget.TextView(activity) { Text = reason });
            content.AddView(new Android.Widget.TextView(activity) { Text = "Touch the fingerprint sensor" });
            var dialog = new Android.App.Dialog(activity);
            dialog.SetContentView(content);
            dialog.Show();
            var matches = await FingerprintSensor.NextTouch();
            dialog.Hide();
            return new Abstractions.FingerprintAuthenticationResult { Authenticated = matches };
        }

        internal static void Install() => CrossFingerprint.Current = CrossFingerprint.Current ?? new AndroidFingerprint();
    }
}

namespace Plugin.Fingerprint.Dialog
{
    public class FingerprintDialogFragment : DialogFragment
    {
        public FingerprintDialogFragment() { }

        // The prompt's view.
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            new Android.Widget.FrameLayout(inflater?.Context ?? container?.Context ?? Android.App.Application.Context);
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        internal static Context Context { get; private set; }

        public static void Init(Context context, Bundle bundle) => Context = context;
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        CachedImageRenderer() { }

        internal static bool? FastRenderers { get; private set; }

        public static void Init(bool? enableFastRenderer) => FastRenderers = enableFastRenderer;
    }
}
