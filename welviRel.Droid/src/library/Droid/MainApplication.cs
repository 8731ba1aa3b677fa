/*
 * Custom Android Application that records the most recent created, started or resumed activity in
 * CrossCurrentActivity. Code such as the Snackbar in PlatformServiceDroid relies on it to find the
 * activity.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.OS;
using Plugin.CurrentActivity;

namespace welviRel.library.Droid
{
    /// <summary>
    /// Debuggable = false marks the app as non-debuggable in the generated manifest.
    /// </summary>
    [Application(Debuggable = false)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The JNI constructor is needed so the runtime can create this class from its native
        /// handle.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            // The plugin is initialized before callbacks are registered, so it is ready for the
            // first activity.
            CrossCurrentActivity.Current.Init(this);
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }


        /*************************************/
        // IActivityLifecycleCallbacks methods
        /*************************************/
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Created, started and resumed all update the current activity. Paused, stopped and
            // destroyed leave the last one in place.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
