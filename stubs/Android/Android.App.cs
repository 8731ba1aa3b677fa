// Stand-in for the phone: Android.App (Activity, Application, dialogs, fragments, notifications,
// pending intents, ActivityManager, AppOpsManager, Instrumentation). Activity lifecycle calls
// reach the Application's lifecycle callbacks as on Android; what the system side sees (started
// activities, shown dialogs, posted notifications) is kept in StandInSystem.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Activities add themselves to StandInSystem through a weak reference as they are built.
    /// Instrumentation's calls drive their On* methods, which set IsStarted and IsResumed and then
    /// pass the event to every callback the current Application has registered, working from a copy
    /// of that list taken under its lock. GetMyMemoryState reads those flags back from the live
    /// activities that are not finishing. Dialogs, snackbars, notifications and activity starts are
    /// recorded in StandInSystem's locked lists, so the screen side can read them from another
    /// thread.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public class Activity : ContextWrapper
    {
        Window _window;

        public Activity() { StandInSystem.ActivityCreated(this); }

        public Intent Intent { get; set; }

        public Window Window => _window ??= new Window(this);

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public Application Application => Application.Current;

        public bool IsFinishing { get; private set; }

        internal bool IsStarted { get; private set; }
        internal bool IsResumed { get; private set; }

        /// <summary>
        /// Finish only sets IsFinishing in this stub, which removes the activity from
        /// LiveActivities. On Android, finish also takes the activity through onPause, onStop and
        /// onDestroy.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>
        /// This stub only records the start in StandInSystem. Android would launch the matching
        /// activity and later deliver its answer through OnActivityResult, which here happens only
        /// when Instrumentation.CallActivityOnActivityResult is called.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) =>
            StandInSystem.RecordStart(this, intent, requestCode);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        protected internal virtual void OnCreate(Bundle savedInstanceState) =>
            Application.DispatchActivityCreated(this, savedInstanceState);

        protected internal virtual void OnStart()
        {
            IsStarted = true;
            Application.DispatchActivityStarted(this);
        }

        protected internal virtual void OnResume()
        {
            IsResumed = true;
            Application.DispatchActivityResumed(this);
        }

        protected internal virtual void OnPause()
        {
            IsResumed = false;
            Application.DispatchActivityPaused(this);
        }

        protected internal virtual void OnStop()
        {
            IsStarted = false;
            Application.DispatchActivityStopped(this);
        }

        protected internal virtual void OnDestroy() => Application.DispatchActivityDestroyed(this);

        public virtual void OnBackPressed() => Finish();

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnConfigurationChanged(Configuration newConfig) { }
    }

    public class Application : ContextWrapper
    {
        static readonly object Gate = new object();
        static Application _current;
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        // A process has one Application: the one the manifest names, or a plain one if none.
        public Application()
        {
            lock (Gate)
                _current = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        internal static Application Current
        {
            get
            {
                lock (Gate)
                    return _current ??= new Application();
            }
        }

        public static Context Context => Current;

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Remove(callback);
        }

        IActivityLifecycleCallbacks[] Callbacks()
        {
            lock (_callbacks)
                return _callbacks.ToArray();
        }

        internal void DispatchActivityCreated(Activity a, Bundle b) { foreach (var c in Callbacks()) c.OnActivityCreated(a, b); }
        internal void DispatchActivityStarted(Activity a) { foreach (var c in Callbacks()) c.OnActivityStarted(a); }
        internal void DispatchActivityResumed(Activity a) { foreach (var c in Callbacks()) c.OnActivityResumed(a); }
        internal void DispatchActivityPaused(Activity a) { foreach (var c in Callbacks()) c.OnActivityPaused(a); }
        internal void DispatchActivityStopped(Activity a) { foreach (var c in Callbacks()) c.OnActivityStopped(a); }
        internal void DispatchActivityDestroyed(Activity a) { foreach (var c in Callbacks()) c.OnActivityDestroyed(a); }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    // What a test harness uses on Android to drive an application and its activities; the
    // stand-in phone drives MainApplication and MainActivity through it.
    public class Instrumentation : Java.Lang.Object
    {
        public void CallApplicationOnCreate(Application app) => app.OnCreate();
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.OnStart();
        public void CallActivityOnResume(Activity activity) => activity.OnResume();
        public void CallActivityOnPause(Activity activity) => activity.OnPause();
        public void CallActivityOnStop(Activity activity) => activity.OnStop();
        public void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();

        // Delivers the answer of an activity started with StartActivityForResult.
        public void CallActivityOnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data) =>
            activity.OnActivityResult(requestCode, resultCode, data);
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context, forDialog: true);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        /// <summary>
        /// This stub always returns true. On Android, requesting a window feature after the content
        /// has been set throws.
        /// </summary>
        public bool RequestWindowFeature(int featureId)
        {
            Window.Features |= featureId;
            return true;
        }

        public void SetCancelable(bool flag) => Cancelable = flag;

        internal bool Cancelable { get; private set; } = true;

        public void SetContentView(View view) => Window.SetContentView(view);

        public void Show()
        {
            IsShowing = true;
            StandInSystem.DialogShown(this);
        }

        public void Hide()
        {
            IsShowing = false;
            StandInSystem.DialogGone(this);
        }

        /// <summary>
        /// Dismiss does no more than Hide in this stub. On Android, dismiss also tears down the
        /// dialog's window, while hide keeps it for a later Show.
        /// </summary>
        public void Dismiss() => Hide();
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    // An alert's window holds its title and message as text views and its buttons as buttons.
    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();

        internal AlertDialog(Context context) : base(context) { }

        public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var b) ? b : null;

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title, _message;
            readonly List<(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)> _buttons =
                new List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { _context = context; }

            public Builder SetTitle(string title) { _title = title; return this; }

            public Builder SetMessage(string message) { _message = message; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                SetButton(DialogButtonType.Negative, text, handler);

            Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons.RemoveAll(b => b.which == which);
                _buttons.Add((which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context);
                var content = new FrameLayout(_context);
                if (_title != null)
                    content.AddView(new TextView(_context) { Text = _title });
                if (_message != null)
                    content.AddView(new TextView(_context) { Text = _message });
                // Android lays the buttons out negative, neutral, positive.
                foreach (var (which, text, handler) in _buttons.OrderBy(b => b.which))
                {
                    var button = new Button(_context) { Text = text };
                    var code = (int)which;
                    button.Click += (s, e) =>
                    {
                        handler?.Invoke(dialog, new DialogClickEventArgs(code));
                        dialog.Dismiss();
                    };
                    dialog._buttons[code] = button;
                    content.AddView(button);
                }
                dialog.SetContentView(content);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
    }

    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Cached = 400,
        Gone = 1000,
    }

    public class ActivityManager : Java.Lang.Object
    {
        ActivityManager() { }

        // The app is in the foreground while one of its activities is resumed, visible while one
        // is started, and cached otherwise.
        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            var activities = StandInSystem.LiveActivities();
            outState.Importance = activities.Any(a => a.IsResumed) ? Importance.Foreground
                : activities.Any(a => a.IsStarted) ? Importance.Visible
                : Importance.Cached;
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public RunningAppProcessInfo() { }

            public Importance Importance { get; set; }
        }
    }

    public class AppOpsManager : Java.Lang.Object
    {
        const int ModeAllowed = 0;
        const int ModeIgnored = 1;
        const int ModeErrored = 2;

        // A hidden field on Android, read through Java reflection.
        internal const int OP_POST_NOTIFICATION = 11;

        internal AppOpsManager() { }

        // A hidden method on Android, called through Java reflection.
        public int CheckOpNoThrow(int op, int uid, string packageName)
        {
            var package = StandInSystem.FindPackage(packageName);
            if (package == null || package.ApplicationInfo.Uid != uid)
                return ModeErrored;
            if (op == OP_POST_NOTIFICATION)
                return StandInSystem.NotificationsAllowed ? ModeAllowed : ModeIgnored;
            return ModeAllowed;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }

        public void Notify(int id, Notification notification) => StandInSystem.Post(id, notification);

        public void Cancel(int id) => StandInSystem.CancelNotification(id);
    }

    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        internal Notification() { }

        public Bundle Extras { get; } = new Bundle();
        public string ChannelId { get; internal set; }
        public int Icon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        public override string ToString() =>
            $"{Extras.GetString(ExtraTitle)}: {Extras.GetString(ExtraText)}";

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId) { _notification.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { _notification.Extras.PutString(ExtraTitle, title); return this; }

            public Builder SetContentText(string text) { _notification.Extras.PutString(ExtraText, text); return this; }

            /// <summary>
            /// This stub ignores the style. On Android, a BigTextStyle lets the expanded
            /// notification show all of its text.
            /// </summary>
            public Builder SetStyle(Style style) => this;

            public Builder SetSmallIcon(int icon) { _notification.Icon = icon; return this; }

            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }

            public Notification Build() => _notification;
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle() { }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> Existing = new List<PendingIntent>();
        readonly Context _context;
        readonly int _requestCode;
        Intent _intent;

        PendingIntent(Context context, int requestCode, Intent intent)
        {
            _context = context;
            _requestCode = requestCode;
            _intent = intent;
        }

        // One pending intent stands for each request code and intent (extras aside); with
        // UpdateCurrent the one that exists takes the new intent's extras.
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Existing)
            {
                var same = Existing.FirstOrDefault(p => p._requestCode == requestCode && SameIgnoringExtras(p._intent, intent));
                if (same != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    Existing.Remove(same);
                    same = null;
                }
                if (same != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        same._intent = intent;
                    return same;
                }
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                    return null;
                var created = new PendingIntent(context, requestCode, intent);
                Existing.Add(created);
                return created;
            }
        }

        // What happens when the user taps the notification that holds it.
        public void Send() => _context.StartActivity(_intent);

        static bool SameIgnoringExtras(Intent a, Intent b) =>
            a.Action == b.Action && a.Data?.ToString() == b.Data?.ToString() && a.Type == b.Type
            && a.Package == b.Package
            && (a.Categories ?? new string[0]).OrderBy(c => c).SequenceEqual((b.Categories ?? new string[0]).OrderBy(c => c));
    }

    // An activity started by the app, with the activity or context that started it and, for
    // StartActivityForResult, its request code (-1 for StartActivity).
    public sealed class StartedActivity
    {
        internal StartedActivity(Context from, Intent intent, int requestCode)
        {
            From = from;
            Intent = intent;
            RequestCode = requestCode;
        }

        public Context From { get; }
        public Intent Intent { get; }
        public int RequestCode { get; }

        public override string ToString() => RequestCode >= 0 ? $"{Intent} (request {RequestCode})" : Intent.ToString();
    }

    // Not an Android type: the system side of the stand-in phone, what Android's system server
    // knows about this app and what it shows on top of it. The stand-in phone sets the installed
    // package and the app's resources folder, and reads the rest to draw the screen.
    public static class StandInSystem
    {
        static readonly object Gate = new object();
        static readonly List<PackageInfo> Packages = new List<PackageInfo>();
        static readonly List<StartedActivity> Started = new List<StartedActivity>();
        static readonly List<Dialog> Dialogs = new List<Dialog>();
        static readonly List<Google.Android.Material.Snackbar.Snackbar> Snackbars = new List<Google.Android.Material.Snackbar.Snackbar>();
        static readonly SortedDictionary<int, Notification> Posted = new SortedDictionary<int, Notification>();

        // The app's package (the first one installed).
        public static PackageInfo Package { get { lock (Gate) return Packages.FirstOrDefault(); } }

        public static PackageInfo InstallPackage(string packageName, string versionName, int versionCode)
        {
            lock (Gate)
            {
                Packages.RemoveAll(p => p.PackageName == packageName);
                var info = new PackageInfo
                {
                    PackageName = packageName,
                    VersionName = versionName,
                    VersionCode = versionCode,
                    // Apps get uids from 10000 on, in the order they were installed.
                    ApplicationInfo = new ApplicationInfo { Uid = 10000 + Packages.Count },
                };
                Packages.Add(info);
                return info;
            }
        }

        internal static PackageInfo FindPackage(string packageName)
        {
            lock (Gate)
                return Packages.FirstOrDefault(p => p.PackageName == packageName);
        }

        // Before a package is installed, the app is known by its program's name.
        internal static string PackageName =>
            Package?.PackageName ?? System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name?.ToLowerInvariant();

        // The app's Resources folder (drawable*/ inside it), where its drawables are found.
        public static string ResourcesFolder { get; set; }

        // Whether the user lets the app post notifications (the app's notification setting).
        public static bool NotificationsAllowed { get; set; } = true;

        public static IReadOnlyList<StartedActivity> StartedActivities { get { lock (Gate) return Started.ToArray(); } }

        public static IReadOnlyList<Dialog> ShowingDialogs { get { lock (Gate) return Dialogs.ToArray(); } }

        public static IReadOnlyList<Google.Android.Material.Snackbar.Snackbar> ShowingSnackbars { get { lock (Gate) return Snackbars.ToArray(); } }

        public static IReadOnlyDictionary<int, Notification> Notifications
        {
            get { lock (Gate) return new Dictionary<int, Notification>(Posted); }
        }

        internal static void RecordStart(Context from, Intent intent, int requestCode)
        {
            lock (Gate)
                Started.Add(new StartedActivity(from, intent, requestCode));
        }

        internal static void DialogShown(Dialog d) { lock (Gate) if (!Dialogs.Contains(d)) Dialogs.Add(d); }
        internal static void DialogGone(Dialog d) { lock (Gate) Dialogs.Remove(d); }
        internal static void SnackbarShown(Google.Android.Material.Snackbar.Snackbar s) { lock (Gate) if (!Snackbars.Contains(s)) Snackbars.Add(s); }
        internal static void SnackbarGone(Google.Android.Material.Snackbar.Snackbar s) { lock (Gate) Snackbars.Remove(s); }

        internal static void Post(int id, Notification n)
        {
            lock (Gate)
            {
                // A notification the user does not allow is dropped, as Android drops it.
                if (NotificationsAllowed)
                    Posted[id] = n;
            }
        }

        internal static void CancelNotification(int id) { lock (Gate) Posted.Remove(id); }

        static readonly List<WeakReference<Activity>> Activities = new List<WeakReference<Activity>>();

        internal static void ActivityCreated(Activity a) { lock (Gate) Activities.Add(new WeakReference<Activity>(a)); }

        internal static Activity[] LiveActivities()
        {
            lock (Gate)
            {
                Activities.RemoveAll(w => !w.TryGetTarget(out _));
                return Activities.Select(w => w.TryGetTarget(out var a) ? a : null).Where(a => a != null && !a.IsFinishing).ToArray();
            }
        }
    }
}
