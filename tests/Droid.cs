using System;
using System.IO;
using FreshMvvm;
using welviRel.Models;
using welviRel.Services;

namespace Tests
{
    // Starts Forms on the stand-in phone once per test run, as MainActivity does, so that
    // DependencyService serves the app's registered Droid classes and FreshIOC its settings.
    public static class Droid
    {
        static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            // The stand-in phone gives the app its data folder (HOME) and its screen.
            _ = new Phone.StandInPhone(Path.Combine(Path.GetTempPath(), "solsator-tests-" + Guid.NewGuid().ToString("N")));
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
