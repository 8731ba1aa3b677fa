/*
 * These tests check two behaviours of the app. Resuming sends TimedOut only once the stored
 * timeout time has passed. The loading overlay service shows a LoadingPage in a dialog with a
 * "Loading..." label, shows the tenant's image once the settings name one, and takes the page away
 * again when hidden. ShowingLoadingPage finds the page by walking the native view tree of each
 * dialog that is showing.
 */
using System;
using System.Linq;
using Android.App;
using Plugin.CurrentActivity;
using welviRel;
using welviRel.Pages;
using welviRel.Services;
using welviRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AView = Android.Views.View;

namespace Tests
{
    [Collection("App")]
    public class AppLifecycleTests
    {
        /// <summary>
        /// The constructor calls Droid.Start() before each test, and the shared "App" collection
        /// keeps these tests from running in parallel with the other tests in it.
        /// </summary>
        public AppLifecycleTests() => Droid.Start();

        [Fact]
        public void ResumingPastTheTimeoutSendsTimedOut()
        {
            var app = new App();
            var timedOut = 0;
            MessagingCenter.Subscribe<MC>(this, "TimedOut", _ => timedOut++);
            try
            {
                // With the timeout time five minutes ahead, a resume must not send TimedOut, so
                // the count stays 0; with it one minute past, the second resume makes it 1.
                IC.TimeoutTime = DateTime.Now.AddMinutes(5);
                app.SendResume();
                Assert.Equal(0, timedOut);
                IC.TimeoutTime = DateTime.Now.AddMinutes(-1);
                app.SendResume();
                Assert.Equal(1, timedOut);
            }
            finally
            {
                // Unsubscribing in finally, even when an assertion fails, stops this subscription
                // from counting messages sent by later tests.
                MessagingCenter.Unsubscribe<MC>(this, "TimedOut");
            }
        }

        static LoadingPage ShowingLoadingPage() =>
            StandInSystem.ShowingDialogs.SelectMany(d => Views(d.Window.DecorView)).OfType<IVisualElementRenderer>()
                .Select(r => r.Element).OfType<LoadingPage>().SingleOrDefault();

        /// <summary>
        /// Descent stops at a renderer, so the inner views of a page are not walked;
        /// SingleOrDefault in ShowingLoadingPage throws if two LoadingPages are showing.
        /// </summary>
        static System.Collections.Generic.IEnumerable<AView> Views(AView view) =>
            new[] { view }.Concat(view is Android.Views.ViewGroup g && !(view is IVisualElementRenderer)
                ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Views(g.GetChildAt(i))) : Enumerable.Empty<AView>());

        [Fact]
        public void TheLoadingOverlayShowsLoadingOrTheTenantsImage()
        {
            new App { MainPage = new ContentPage() };
            CrossCurrentActivity.Current.Activity = new Activity();
            var overlay = DependencyService.Get<ILoadingPageService>();
            overlay.ShowLoadingPage(null);
            var page = ShowingLoadingPage();
            Assert.NotNull(page);
            Assert.True(overlay.LoadingPageShowing());
            var label = ((StackLayout)((Frame)page.Content).Content).Children.OfType<Label>().Single();
            Assert.Equal("Loading...", label.Text);
            var image = ((StackLayout)((Frame)page.Content).Content).Children.OfType<Image>().Single();
            Assert.False(image.IsVisible);
            Droid.Settings.loadingPageImageName = "loading.png";
            try
            {
                ViewModelLocator.LoadingPageViewModel.RaiseAll();
                Assert.True(image.IsVisible);
                Assert.Equal("loading.png", ((FileImageSource)image.Source).File);
            }
            finally
            {
                // The image setting is cleared and RaiseAll is called again in finally, so the
                // changed setting does not carry into later tests even when an assertion fails.
                Droid.Settings.loadingPageImageName = null;
                ViewModelLocator.LoadingPageViewModel.RaiseAll();
            }
            overlay.HideLoadingPage();
            Assert.Null(ShowingLoadingPage());
            Assert.False(overlay.LoadingPageShowing());
        }
    }
}
