/*
 * Gives shared code Android-specific services: app version, logging at a level taken from the tag,
 * WebView cache clearing and push notifications. InitializePush must run first with an Android
 * Context. It stores that context, starts Firebase, configures the push plugin and subscribes a
 * handler. While the app is in the foreground, the handler turns messages that carry both
 * twi_title and twi_body into a Snackbar and a system notification. The Snackbar depends on
 * CrossCurrentActivity holding the current activity, which MainApplication keeps up to date. The
 * push-permission properties query AppOpsManager through Java reflection and report enabled
 * whenever that check fails.
 */
using Android.Content.PM;
using Android.OS;
using welviRel.Dependencies;
using Android.Util;
using System;
using Java.Interop;
using Java.Lang;
using System.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.PushNotification;
using System.Linq;
using Firebase;
using Android.Content;
using Google.Android.Material.Snackbar;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(welviRel.Droid.Dependencies.PlatformServiceDroid))]
namespace welviRel.Droid.Dependencies
{
    public class PlatformServiceDroid : IPlatformService
    {
        /// <summary>
        /// The channel id and name are given to the push plugin on Android 8 and later, and the id
        /// is also used when building notifications.
        /// </summary>
        public const string NotificationChannelId = "DefaultChannel";
        public const string NotificationChannelName = "General";

        /// <summary>
        /// Set by InitializePush and read by the notification handler, so notifications use the
        /// context from the latest initialization.
        /// </summary>
        private Context _appContext;

        public string UserAgent
        {
            // The same desktop-browser string is returned whatever the device.
            get { return "Mozilla/5.0 (Macintosh; Intel Mac OS X 10.13; rv:58.0) Gecko/20100101 Firefox/58.0"; }
        }

        public string GetAppVersion()
        {
            var context = global::Android.App.Application.Context;
            var pi = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            // Formats VersionName followed by VersionCode in parentheses.
            return string.Format("{0}({1})", pi.VersionName, pi.VersionCode);
        }

        public string GetCurrentVersion() => GetAppVersion();

        /// <summary>
        /// welviRel.Log carries the level in the tag, as "[tag]/D"; a tag without one logs at D.
        /// </summary>
        public void Log(string tag, string msg) =>
            Log(tag.Length > 2 && tag[tag.Length - 2] == '/' ? tag[tag.Length - 1] : 'D', tag, msg);

        /// <summary>
        /// A temporary WebView is created only to reach the shared cache. The true argument also
        /// removes disk files.
        /// </summary>
        public void ClearWebViewCache() => new Android.Webkit.WebView(global::Android.App.Application.Context).ClearCache(true);

        /// <summary>
        /// Example: a tag "[PNS]/E" reaches here as 'E', while "PNS" falls back to 'D'. Any other
        /// letter, such as 'W', throws.
        /// </summary>
        public void Log(char level, string tag, string msg)
        {
            LogPriority priority;
            switch (level)
            {
                case 'D':
                    priority = Android.Util.LogPriority.Debug;
                    break;
                case 'I':
                    priority = Android.Util.LogPriority.Info;
                    break;
                case 'E':
                    priority = Android.Util.LogPriority.Error;
                    break;
                default:
                    throw new IllegalArgumentException($"level {level} not recognized");
            }

            Android.Util.Log.WriteLine(priority, tag, msg);
        }

        public bool InitializePush(object platformDataForPushInitialization, object parameter)
        {
            try
            {
                // A non-Context argument throws InvalidCastException here, which is logged and
                // reported as false.
                _appContext = (Context)platformDataForPushInitialization;

                // Firebase is initialized before the push plugin is set up.
                FirebaseApp.InitializeApp(_appContext);

                // Setup notification channel
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // The channel defaults must be set before Initialize, which creates the
                    // channel.
                    PushNotificationManager.DefaultNotificationChannelId = NotificationChannelId;
                    PushNotificationManager.DefaultNotificationChannelName = NotificationChannelName;
                }

                // The second argument must be a DefaultPushNotificationHandler, or the cast throws
                // into the catch.
                PushNotificationManager.Initialize(platformDataForPushInitialization as Context, (DefaultPushNotificationHandler)parameter, false, true, true);

                // Each call to InitializePush adds another handler, so repeated calls show each
                // message more than once.
                CrossPushNotification.Current.OnNotificationReceived += (s, p) =>
                {
                    // Background messages are not handled here.
                    if (ShouldShowNotification(_appContext))
                    {
                        // Both keys are required. Any other payload is only logged key by key.
                        if (p.Data.Keys.Contains("twi_title") && p.Data.Keys.Contains("twi_body"))
                        {
                            // Specific handling for SMS push messages
                            string title = p.Data["twi_title"].ToString();
                            string body = p.Data["twi_body"].ToString();
                            welviRel.Log.d("PNS", $"OnNotificationReceived: [{title}]\n{body}");

                            ShowNotification(_appContext, title, body);
                        }
                        else
                        {
                            welviRel.Log.d("PNS", "OnNotificationReceived: got unrecognized data");
                            foreach (var item in p.Data)
                            {
                                welviRel.Log.d("PNS", $"{item.Key}: {item.Value}");
                            }
                        }
                    }
                };
                return true;
            }
            catch (System.Exception e)
            {
                welviRel.Log.e("[PNS]", e);
                return false;
            }
        }

        /// <summary>
        /// Determine if a notification should be shown based on the application status.
        /// </summary>
        /// <returns>
        /// True if the notification should be displayed.
        /// </returns>
        /// <param name="context">Context.</param>
        static bool ShouldShowNotification(Context context)
        {
            // GetMyMemoryState fills the structure with this process's state.
            var info = new Android.App.ActivityManager.RunningAppProcessInfo();
            Android.App.ActivityManager.GetMyMemoryState(info);
            welviRel.Log.d("PNS", $"ShouldShowNotification {info.Importance}");

            // Only Foreground importance counts; visible but not focused states return false.
            return info.Importance == Android.App.Importance.Foreground;
        }

        /// <summary>
        /// Shows the message twice: as a Snackbar in the current activity and as a system
        /// notification that relaunches the app.
        /// </summary>
        void ShowNotification(Context context,
                string title,
                string body)
        {
            welviRel.Log.d("PNS", $"ShowNotification {title} {body}");
            
            // The Snackbar stays until the user taps "Ok"; the empty action exists only to provide
            // that dismiss button.
            Snackbar
                .Make(CrossCurrentActivity.Current.Activity.FindViewById(Android.Resource.Id.Content), title + "\n" + body, 
                Snackbar.LengthIndefinite)
                .SetAction("Ok", (a => { /* do nothing - notify user only */ }))
                .Show();
            
            // Make a PendingIntent for the notification
            var manager = context.GetSystemService(Context.NotificationService) as Android.App.NotificationManager;
            // NewTask is needed because the intent may start from the application context rather
            // than an activity.
            Intent intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddCategory(Intent.CategoryLauncher);
            // Request code 0 with UpdateCurrent reuses one PendingIntent and refreshes its
            // contents each time.
            Android.App.PendingIntent pendingIntent = Android.App.PendingIntent.GetActivity(context, 0, intent, Android.App.PendingIntentFlags.UpdateCurrent);

            // Instantiate the builder and set notification elements:
            using (var builder = new Android.App.Notification.Builder(context, NotificationChannelId)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetStyle(new Android.App.Notification.BigTextStyle())
                .SetSmallIcon(PushNotificationManager.IconResource)
                .SetContentIntent(pendingIntent)
            )
            {
                // Build the notification:
                Android.App.Notification notification = builder.Build();

                // Show the notification:
                manager.Notify(1968, notification);
            }
        }

        /// <summary>
        /// Android needs no separate registration step, so this only logs and reports success.
        /// </summary>
        public bool RegisterPush()
        {
            welviRel.Log.d("PNS", "RegisterPush called for Droid (NOT REQUIRED)");

            return true;
        }

        /// <summary>
        /// Indicate if push notifications have been disabled via user preferences.
        /// </summary>
        /// <value><c>true</c> if push settings enabled; otherwise, <c>false</c>.</value>
        public bool PushSettingsEnabled
        {
            // Mirrors RegisteredForPush, so both report the same system permission state.
            get { return this.RegisteredForPush; }
        }

        /// <summary>
        /// Determines whether or not the application is registered to receive push notifications.
        /// </summary>
        /// <value><c>true</c> if registered for push; otherwise, <c>false</c>.</value>
        public bool RegisteredForPush
        {

            get
            {
                // Returns the AppOpsManager service, the object the reflected method is invoked
                // on.
                var appOpsManager = (Android.App.AppOpsManager)Android.App.Application.Context.GetSystemService(Context.AppOpsService);
                var appInfo = Android.App.Application.Context.ApplicationInfo;
                string pkg = Android.App.Application.Context.ApplicationContext.PackageName;
                int uid = appInfo.Uid;

                try
                {
                    var appOpsManagerClass = Class.ForName("android.app.AppOpsManager");
                    // Looks up checkOpNoThrow(int, int, String) by reflection.
                    var checkOpNoThrowMethod = appOpsManagerClass.GetMethod("checkOpNoThrow", Integer.Type, Integer.Type, (new Java.Lang.String()).Class);
                    var field = appOpsManagerClass.GetDeclaredField("OP_POST_NOTIFICATION");

                    // OP_POST_NOTIFICATION is static, so the object passed to GetInt is ignored.
                    int value = field.GetInt(Integer.Type);
                    // A result of 0 is AppOpsManager.MODE_ALLOWED; every other mode counts as not
                    // registered.
                    return ((int)checkOpNoThrowMethod.Invoke(appOpsManager, value, uid, pkg) == 0);
                }
                catch (System.Exception ex)
                {
                    welviRel.Log.em("PNS", ex, "Notification services is off or not supported");
                }

                // When reflection fails, notifications are assumed to be enabled.
                return true; // default
            }
        }

        /// <summary>
        /// Opens the notification settings page for the app
        /// </summary>
        public void OpenNotificationSettingsPage()
        {
            //not supported
        }
    }
}
