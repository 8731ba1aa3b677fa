/*
 * Starts the Android host for a Xamarin.Forms app and bridges Android events into it. OnCreate
 * runs in a fixed order: it sets the Forms layouts and flags, initialises Forms, push
 * notifications and the other libraries, locks the orientation by device idiom, then builds and
 * loads the shared App with the host URL, splash image and screen size. After that, the back
 * button, activity results, permission results and configuration changes are routed to the Forms
 * navigation stack, the web view, a single stored result callback or Xamarin.Essentials. Two small
 * classes restyle the fingerprint dialog and set which push payload keys give a notification's
 * title and body.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using Android.OS;
using Plugin.PushNotification;
using Xamarin.Forms;
using welviRel.library.Droid.Renderers;
using Xamarin.Essentials;
using AndroidX.AppCompat.App;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Dialog;
using System.Collections.Generic;

namespace SolsaTor.Droid
{
    /// <summary>
    /// Orientation and screen-size changes are listed here, so Android calls OnConfigurationChanged
    /// instead of recreating the activity and the loaded App on rotation.
    /// </summary>
    [Activity(Label = "Cynodor", Icon = "@drawable/icon", Theme = "@style/ICTheme", MainLauncher = true,
              LaunchMode = LaunchMode.SingleInstance,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
              , WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IStartActivityWithResult, NoDrawerIconRenderer.IGetToolbar
    {
        /// <summary>
        /// Holds the Forms App built in OnCreate and passed to LoadApplication.
        /// </summary>
        welviRel.App applicationNew;
        bool exitApplication = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // These layout resources are set before base.OnCreate so the Forms activity can use
            // them when it builds its tab and toolbar views.
            TabLayoutResource = Resource.Layout.Tabs;
            ToolbarResource = Resource.Layout.Toolbars;

            Window.AddFlags(WindowManagerFlags.Fullscreen);
            base.OnCreate(savedInstanceState);

            // Forms flags must be set before Forms.Init, or they have no effect.
            Xamarin.Forms.Forms.SetFlags("FastRenderers_Experimental");
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Runs after Forms.Init, because DependencyService needs Forms to be initialised;
            // CustomPushHandler's constructor sets the payload keys at this point.
            DependencyService.Get<welviRel.Dependencies.IPlatformService>().InitializePush(this, new CustomPushHandler());

            welviRel.library.Droid.EnvironmentInit.Init(global::Xamarin.Forms.Forms.Context, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);

            // Set before the App is constructed below, so the setting is already in place when App
            // starts.
            welviRel.Models.InitialSettings.enableCertificatePinning = false;

            // Phones get portrait; tablets and every other idiom get landscape.
            // OnConfigurationChanged reapplies the same choice for phones and tablets.
            if (Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Phone)
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
            else
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            }

            EmbeddedResources.EmbeddedResourceCache embeddedResourceCache = new EmbeddedResources.EmbeddedResourceCache();

            // The host URL comes from the launching Intent's "baseHostUrl" extra and falls back to
            // a fixed default when the Intent or the extra is null; size is in device-independent
            // units, the two later values in raw pixels.
            applicationNew = new welviRel.App(Intent?.GetStringExtra("baseHostUrl") ?? "https://mobile-uat.example", "AllDevices", "SolsaTor", LoadingApplicationImage(), getDeviceSize(), this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels, embeddedResourceCache);

            LoadApplication(applicationNew);

            // The status bar flags are changed only after LoadApplication, once the Forms content
            // is in the window.
            Window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.DecorView.Background = null;

            // The resolver returns this activity, so fingerprint prompts are shown over it using
            // MyCustomDialogFragment.
            Plugin.Fingerprint.CrossFingerprint.SetCurrentActivityResolver(() => this);
            Plugin.Fingerprint.CrossFingerprint.SetDialogFragmentType<MyCustomDialogFragment>();
        }

        /// <summary>
        /// Back is handled in three steps: with more than one modal page the top one is popped;
        /// otherwise the main page's web view goes back if it has history; otherwise an exit
        /// confirmation is shown.
        /// </summary>
        public override void OnBackPressed()
        {
            #region Messages 

            if (Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Count > 1)
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                if (welviRel.Pages.MainPage.instance._webView.CanGoBack)
                {
                    welviRel.Pages.MainPage.instance._webView.GoBackOne();
                }
                else
                {

                    var dialog = new Android.App.AlertDialog.Builder(this);
                    (dialog.SetPositiveButton("Yes", (sender, args) =>
                    {
                        // If exactly one modal page is left, it is popped without animation before
                        // the activity's own back handling closes it.
                        if (Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Count == 1)
                        {
                            Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(false);
                        }

                        base.OnBackPressed();
                        dialog.Dispose();

                   })).SetNegativeButton("No", (sender, args) =>
                   {
                       dialog.Dispose();

                   }).SetMessage("Do you want to exit the application?");

                    dialog.SetTitle("Exit Confirmation");
                    dialog.Show();

                }
            }
            #endregion
        }

        /// <summary>
        /// Only one callback slot exists, so a second call made before a result arrives replaces
        /// the first callback.
        /// </summary>
        public void StartActivityWithResult(Intent intent, int requestCode, Action<int, Result, Intent> resultCallback)
        {
            _resultCallback = resultCallback;
            StartActivityForResult(intent, requestCode);
        }

        /// <summary>
        /// Any result, whatever its requestCode, goes to the stored callback, which is then cleared
        /// so it runs at most once.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (_resultCallback != null)
            {
                _resultCallback(requestCode, resultCode, data);
                _resultCallback = null;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarding the result lets Xamarin.Essentials complete its pending permission
            // requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        public AndroidX.AppCompat.Widget.Toolbar GetToolbar() { return FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar); }

        Action<int, Android.App.Result, Android.Content.Intent> _resultCallback;

        /// <summary>
        /// Example: a phone reporting 2340 by 1080 pixels at density 3 has its width set to the
        /// smaller side and returns 1080/3 = 360 by 2340/3 = 780; other idioms put the larger side
        /// first.
        /// </summary>
        public Xamarin.Forms.Size getDeviceSize()
        {
            // do not rely on DisplayMetrics.HeightPixels as the property is inconsistent in different Android versions
            var deviceWidth = Math.Max(this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels);
            var deviceHeight = Math.Min(this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels);
            if (Device.Idiom == TargetIdiom.Phone)
            {
                deviceWidth = Math.Min(this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels);
                deviceHeight = Math.Max(this.Resources.DisplayMetrics.WidthPixels, this.Resources.DisplayMetrics.HeightPixels);
            }

            return new Xamarin.Forms.Size(deviceWidth / this.Resources.DisplayMetrics.Density, deviceHeight / this.Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Gives the splash image file name to the App: one image for phones and a shared one for
        /// tablets and all other idioms.
        /// </summary>
        private string LoadingApplicationImage()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone: return "Default568h2x.png";
                case TargetIdiom.Tablet: return "loadingApplicationImage.png";
                default: return "loadingApplicationImage.png";
            }

        }

        #region Rotation

        /// <summary>
        /// Re-locks the orientation after each handled change; idioms other than phone and tablet
        /// are left as they are.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            switch (Xamarin.Forms.Device.Idiom)
            {
                case TargetIdiom.Phone: { this.LockRotation(ScreenOrientation.Portrait); break; }
                case TargetIdiom.Tablet: { this.LockRotation(ScreenOrientation.Landscape); break; }
            }
        }

        /// <summary>
        /// Screen Orientation.
        /// </summary>
        /// <param name="orientation">Orientation.</param>
        void LockRotation(ScreenOrientation orientation)
        {
            // Only landscape and portrait are applied; any other value leaves RequestedOrientation
            // unchanged.
            switch (orientation)
            {
                case ScreenOrientation.Landscape:
                    RequestedOrientation = ScreenOrientation.Landscape;
                    break;
                case ScreenOrientation.Portrait:
                    RequestedOrientation = ScreenOrientation.Portrait;
                    break;
            }
        }

        #endregion

    }

    /// <summary>
    /// Registered in OnCreate as the fingerprint dialog type; keeps the base view and only replaces
    /// its background with a fixed color.
    /// </summary>
    public class MyCustomDialogFragment : FingerprintDialogFragment
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view.Background = new ColorDrawable(Android.Graphics.Color.ParseColor("#757575"));
            return view;
        }
    }

    /// <summary>
    /// Created once in OnCreate and passed to InitializePush.
    /// </summary>
    public class CustomPushHandler : DefaultPushNotificationHandler
    {
        public CustomPushHandler()
        {
            // These static keys are set as soon as the handler is constructed and name the payload
            // fields that are read for the notification title and text.
            PushNotificationManager.NotificationContentTitleKey = "twi_title";
            PushNotificationManager.NotificationContentTextKey  = "twi_body";
        }

        public override void OnBuildNotification(AndroidX.Core.App.NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {
            base.OnBuildNotification(notificationBuilder, parameters);
        }
    }
}
