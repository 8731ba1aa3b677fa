// Stand-in for the phone: Android.Content (Context, Intent, SharedPreferences), Android.Content.PM
// (PackageManager and the manifest enums) and Android.Content.Res (Resources, Configuration).
// Process-wide state lives where Android keeps it: SharedPreferences in memory per name for the
// life of the process, the installed package in StandInSystem, the screen in Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Context hands out the process-wide services: one NotificationManager and one AppOpsManager,
    /// each created on first request under a lock, and the single PackageManager, which looks
    /// packages up in StandInSystem. It also gives the app's Resources and one SharedPreferences
    /// store per name. A store's Editor collects puts and applies them under the store's lock only
    /// when Commit is called.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AppOpsService = "appops";
        public const string NotificationService = "notification";

        static readonly object ServicesGate = new object();
        static NotificationManager _notificationManager;
        static AppOpsManager _appOpsManager;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual string PackageName => StandInSystem.PackageName;

        public virtual Resources Resources => Resources.ForApp;

        public virtual ApplicationInfo ApplicationInfo =>
            PackageManager.GetPackageInfo(PackageName, 0).ApplicationInfo;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>
        /// Any other name gives null in this stub, while Android returns the manager for each
        /// system service it defines.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (ServicesGate)
            {
                switch (name)
                {
                    case NotificationService: return _notificationManager ??= new NotificationManager();
                    case AppOpsService: return _appOpsManager ??= new AppOpsManager();
                    default: return null;
                }
            }
        }

        /// <summary>
        /// This stub ignores the mode and keeps the values only in memory. Android writes them to a
        /// file, so they outlive the process.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            SharedPreferences.Named(name);

        /// <summary>
        /// This stub only records the start, with request code -1. Android resolves the intent and
        /// launches the activity.
        /// </summary>
        public virtual void StartActivity(Intent intent) => StandInSystem.RecordStart(this, intent, -1);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        SingleTop = 0x20000000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        readonly List<string> _categories = new List<string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ICollection<string> Categories => _categories.Count == 0 ? null : _categories.AsReadOnly();
        public Bundle Extras { get; private set; }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category))
                _categories.Add(category);
            return this;
        }

        public Intent SetType(string type)
        {
            // As on Android, setting the type clears the data.
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public override string ToString()
        {
            var sb = new StringBuilder("Intent {");
            if (Action != null) sb.Append(" act=").Append(Action);
            if (_categories.Count > 0) sb.Append(" cat=[").Append(string.Join(",", _categories)).Append(']');
            if (Data != null) sb.Append(" dat=").Append(Data);
            if (Type != null) sb.Append(" typ=").Append(Type);
            if (Flags != 0) sb.Append(" flg=0x").Append(((int)Flags).ToString("x"));
            if (Package != null) sb.Append(" pkg=").Append(Package);
            if (Extras != null)
                sb.Append(" extras={").Append(string.Join(", ", Extras.KeySet().Select(k => k + "=" + Extras.GetString(k)))).Append('}');
            return sb.Append(" }").ToString();
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    // One store per name, kept in memory for the life of the process.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> All = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal static SharedPreferences Named(string name)
        {
            lock (All)
            {
                if (!All.TryGetValue(name ?? "", out var prefs))
                    All[name ?? ""] = prefs = new SharedPreferences();
                return prefs;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var v) ? (string)v : defValue;
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

            internal Editor(SharedPreferences prefs) { _prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            /// <summary>
            /// This stub always returns true. Android's commit returns false when writing the
            /// preferences to storage fails.
            /// </summary>
            public bool Commit()
            {
                lock (_prefs._values)
                {
                    foreach (var change in _changes)
                    {
                        // Putting null removes the key, as on Android.
                        if (change.Value == null)
                            _prefs._values.Remove(change.Key);
                        else
                            _prefs._values[change.Key] = change.Value;
                    }
                }
                _changes.Clear();
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        PackageManager() { }

        /// <summary>
        /// This stub ignores the flags. Android fills in parts such as the activities list only
        /// when the matching flag is passed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            StandInSystem.FindPackage(packageName) ?? throw new NameNotFoundException(packageName);

        /// <summary>
        /// On Android, the launch intent also names the package's launcher activity as its
        /// component and carries the NewTask flag. Here it has only the action, the category and
        /// the package.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (StandInSystem.FindPackage(packageName) == null)
                return null;
            return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName);
        }

        public class NameNotFoundException : Java.Lang.Throwable
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public ApplicationInfo ApplicationInfo { get; internal set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public int Uid { get; internal set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        static readonly Android.Util.DisplayMetrics Screen = new Android.Util.DisplayMetrics
        {
            // The stand-in phone's screen: 1080 x 1920 pixels at density 3 (360 x 640 dp).
            // The stand-in phone may change these numbers before it starts the app.
            WidthPixels = 1080,
            HeightPixels = 1920,
            Density = 3f,
        };

        readonly bool _app;
        readonly Dictionary<int, string> _drawables = new Dictionary<int, string>();
        readonly Dictionary<string, int> _drawableIds = new Dictionary<string, int>();

        Resources(bool app) { _app = app; }

        // The framework's resources (no app resources).
        public static Resources System { get; } = new Resources(false);

        internal static Resources ForApp { get; } = new Resources(true);

        public Android.Util.DisplayMetrics DisplayMetrics => Screen;

        // Finds a resource of the app by name, as aapt would have numbered it. Only drawables are
        // looked up, from the drawable* folders of StandInSystem.ResourcesFolder; 0 when not found.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (!_app || defType != "drawable" || defPackage != StandInSystem.PackageName)
                return 0;
            var path = FindDrawable(name);
            if (path == null)
                return 0;
            lock (_drawables)
            {
                if (!_drawableIds.TryGetValue(name, out var id))
                {
                    // Drawables are numbered in type 0x08 of the app's package 0x7F.
                    id = 0x7F080000 + _drawableIds.Count;
                    _drawableIds[name] = id;
                    _drawables[id] = path;
                }
                return id;
            }
        }

        internal string DrawablePath(int id)
        {
            lock (_drawables)
                return _drawables.TryGetValue(id, out var path) ? path : null;
        }

        static string FindDrawable(string name)
        {
            var folder = StandInSystem.ResourcesFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            return Directory.GetDirectories(folder, "drawable*")
                .OrderBy(d => d.Length)
                .SelectMany(d => Directory.GetFiles(d))
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
    }
}
