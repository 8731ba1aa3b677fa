/*
 * Sets up the Xamarin.Forms application. Every constructor chains down to the parameterless one,
 * and the other two store the host, naming, loading image, resource cache and screen metrics in
 * static fields. OnStart registers the settings and login types in the FreshMvvm container,
 * records the platform version, clears older cache files and shows the splash page. OnResume sends
 * a resume message, plus a TimedOut message once the stored deadline has passed.
 * SetupBasedOnMetadata can later replace the custom font resources with files named in the
 * application settings.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace welviRel
{
    public partial class App : Application
    {
        static Helpers.ServicePointConfiguration _servicePointConfiguration;
        public static Size DeviceSize;
        public static double ScreenWidth;
        public static double ScreenHeight;

        public App()
        {
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(Helpers.CryptoUtils.Decrypt(""));
            // The configuration object is created only when pinning is enabled, and it is held in
            // a static field.
            if (Models.InitialSettings.enableCertificatePinning)
            {
                _servicePointConfiguration = new Helpers.ServicePointConfiguration();
            }

            InitializeComponent();
        }

        public App(string baseHostURI, string applicationPrefix, string externalApplicationName, string loadingApplicationImage, Services.IEmbeddedResourceCache embededResourceCache) : this()
        {
            IC.BaseHostUrl = baseHostURI;
            IC.ApplicationPrefix = applicationPrefix;
            IC.ApplicationName = externalApplicationName;
            IC.LoadingImage = loadingApplicationImage;
            Common.GlobalFunctions.embeddedResourceCache = embededResourceCache;
        }

        /// <summary>
        /// Runs the five-argument constructor first, so the screen metrics are stored after the
        /// host and naming values.
        /// </summary>
        public App(string baseHostURI, string applicationPrefix, string externalApplicationName, string loadingApplicationImage, Size deviceSize, double screenWidth, double screenHeight, Services.IEmbeddedResourceCache embededResourceCache) : this(baseHostURI, applicationPrefix, externalApplicationName, loadingApplicationImage, embededResourceCache)
        {
            DeviceSize = deviceSize;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
        }

        public static bool IsNative { get; set; }

        protected override void OnStart()
        {
            InitializeApp();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            MessagingCenter.Send(IC.MC, "OnResume");
            // The deadline is compared with local time. For example, a deadline of 10:00 and a
            // resume at 10:05 sends TimedOut right after OnResume.
            if (IC.TimeoutTime < DateTime.Now)
            {
                MessagingCenter.Send(IC.MC, "TimedOut");
            }
        }

        void InitializeApp()
        {
            IC.DeviceType = Common.GlobalFunctions.DeviceType;

            FreshIOC.Container.Register<Services.IXApplicationSettings, Models.ApplicationSettings>();
            FreshIOC.Container.Register<Services.ILoginResult, Models.LoginResult>();

            Common.GlobalFunctions.currentVersion = DependencyService.Get<Dependencies.IPlatformService>().GetCurrentVersion();

            // DeviceType is indexed at 0 and 1, so it needs at least two entries or this line
            // throws.
            DependencyService.Get<Dependencies.IPlatformService>().Log("APP", $"Running on {Common.GlobalFunctions.DeviceType[0]} {Common.GlobalFunctions.DeviceType[1]}");

            Dependencies.norreVanLocalCacheHelper.ClearOlderCacheFiles();

            IC.TimeoutDuration = 20;

            // MainPage is assigned last, so the splash page appears only after the registrations
            // and cache cleanup have run.
            MainPage = new Pages.SplashPage();

        }

        public void SetupBasedOnMetadata(Services.IXApplicationSettings app)
        {
            var regFont = Application.Current.Resources["CustomFontRegular"];
            var boldFont = Application.Current.Resources["CustomFontBold"];
            // If a resource is not an OnPlatform<string>, the as cast yields null and
            // SetFontResource skips it.
            if (Helpers.StringHelper.HasValue(app.alternateRegularFontFile))
            {
                SetFontResource(regFont as OnPlatform<string>, app.alternateRegularFontFile);
            }
            if (Helpers.StringHelper.HasValue(app.alternateBoldFontFile))
            {
                SetFontResource(boldFont as OnPlatform<string>, app.alternateBoldFontFile);
            }
        }

        /// <summary>
        /// Writes the same solved file name into every platform entry, so one font file serves all
        /// platforms. A null op leaves the resource unchanged.
        /// </summary>
        private void SetFontResource(OnPlatform<string> op, string fontFile)
        {
            if (op != null)
            {
                foreach (var onPlat in op.Platforms)
                {
                    onPlat.Value = Helpers.StringHelper.SolveFontFileName(fontFile);
                }
            }
        }
    }
}
