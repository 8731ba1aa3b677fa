using System;
using System.IO;
using FreshMvvm;
using welviRel.Models;
using welviRel.Services;

namespace Tests
{
    // Starts Forms on the stand-in Android once per test run, as MainActivity does, so that
    // DependencyService serves the app's registered Droid classes and FreshIOC its settings.
    public static class Droid
    {
        static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            var home = Path.Combine(Path.GetTempPath(), "solsator-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Android.App.StandInSystem.InstallPackage("com.solsator.droid", "1.0", 1);
            Xamarin.Forms.Forms.Init(new SolsaTor.Droid.MainActivity(), null);
            FreshIOC.Container.Register<IXApplicationSettings, ApplicationSettings>();
            return true;
        });

        public static void Start() => _ = Started.Value;

        public static ApplicationSettings Settings
        {
            get
            {
                Start();
                return (ApplicationSettings)FreshIOC.Container.Resolve<IXApplicationSettings>();
            }
        }
    }
}
