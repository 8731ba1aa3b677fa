/*
 * Shows Xamarin.Forms pages as full-screen, non-cancelable, transparent Android dialogs: one holds
 * a loading indicator and the other a message with buttons. Each page is parented to MainPage,
 * laid out to its size and rendered natively through GetOrCreateRenderer, then set as the content
 * of a Dialog on the current activity. This setup runs lazily the first time the matching Show
 * method is called. ShowDialog returns a task that completes when a DialogPage button invokes a
 * callback wired through DialogPageViewModel. Dialogs are hidden, not dismissed, so the same
 * Dialog instances are reused.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

using welviRel.Pages;
using welviRel.Services;
using welviRel.ViewModels;

using Plugin.CurrentActivity;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Application = Xamarin.Forms.Application;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

[assembly: Xamarin.Forms.Dependency(typeof(welviRel.library.Droid.Dependancies.LoadingPageServiceDroid))]
namespace welviRel.library.Droid.Dependancies {
    public class LoadingPageServiceDroid : ILoadingPageService {
        /// <summary>
        /// _dialog, _nativeDialogView and _isDialogInitialized belong to the message dialog, while
        /// the _loading fields and _nativeLoadingView belong to the loading indicator.
        /// </summary>
        Dialog _dialog;
        Dialog _loadingDialog;
        bool _isLoadingInitialized;
        View _nativeLoadingView;
        /// <summary>
        /// This flag mirrors calls to ShowLoadingPage and HideLoadingPage, not the dialog's real
        /// visibility.
        /// </summary>
        bool _pageShowing;
        bool _isDialogInitialized;
        View _nativeDialogView;

        public void InitLoadingPage(ContentPage loadingIndicatorPage)
        {
            // A null page leaves the service uninitialized, so the next ShowLoadingPage tries
            // again with a new LoadingPage.
            if (loadingIndicatorPage != null) {
                //Xamarin.Fomrs BackgroundColor Freezes... Windows all become transparent after the 1st time. Is this a normal problem with Xamarin.Forms? Or its an undocumented trick?
                loadingIndicatorPage.Parent = Application.Current.MainPage;
                // The page is laid out only here, at init time, so it keeps the main page's size
                // as measured then.
                loadingIndicatorPage.Layout(new Rectangle(0, 0, Application.Current.MainPage.Width, Application.Current.MainPage.Height));
                IVisualElementRenderer nativeLoadingView = loadingIndicatorPage.GetOrCreateRenderer();
                this._nativeLoadingView = nativeLoadingView.View;

                // The dialog is bound to whichever activity is current at init time and is reused
                // afterwards.
                this._loadingDialog = new Dialog(CrossCurrentActivity.Current.Activity);
                this._loadingDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                this._loadingDialog.SetCancelable(false);
                this._loadingDialog.SetContentView(this._nativeLoadingView);

                var window = this._loadingDialog.Window;
                window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                // With dimming cleared and a transparent window background, only the page's own
                // content covers the screen.
                window.ClearFlags(WindowManagerFlags.DimBehind);
                window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                this._isLoadingInitialized = true;
            }

        }

        public void ShowLoadingPage(string msg = null)
        {
            if (!_isLoadingInitialized) {
                this.InitLoadingPage(new LoadingPage());
            }

            // The text is set on the shared view model before showing, so a null message replaces
            // any earlier text with null.
            ViewModelLocator.LoadingPageViewModel.Text = msg;
            this._loadingDialog.Show();
            _pageShowing = true;
        }

        public void HideLoadingPage()
        {
            _pageShowing = false;

            // Hiding before any show only clears the flag.
            if (!this._isLoadingInitialized)
                return;
            this._loadingDialog.Hide();
        }

        public bool LoadingPageShowing()
        {
            return _pageShowing;
        }

        public void InitDialogPage(ContentPage dialogPage = null)
        {
            if (dialogPage != null) {
                //Xamarin.Fomrs BackgroundColor Freezes... Windows all become transparent after the 1st time. Is this a normal problem with Xamarin.Forms? Or its an undocumented trick?
                dialogPage.Parent = Application.Current.MainPage;
                dialogPage.Layout(new Rectangle(0, 0, Application.Current.MainPage.Width, Application.Current.MainPage.Height));
                IVisualElementRenderer nativeDialogView = dialogPage.GetOrCreateRenderer();
                this._nativeDialogView = nativeDialogView.View;

                this._dialog = new Dialog(CrossCurrentActivity.Current.Activity);
                this._dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                this._dialog.SetCancelable(false);
                this._dialog.SetContentView(this._nativeDialogView);

                var window = this._dialog.Window;
                window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                window.ClearFlags(WindowManagerFlags.DimBehind);
                window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                this._isDialogInitialized = true;
            }
        }

        public Task ShowDialog(string title, string msg, string button)
        {
            // Passes null as the cancel label and exposes the bool result as a plain Task.
            return ShowDialog(title, msg, button, null);
        }

        public Task ShowDialog(string msg, string button)
        {
            return ShowDialog(null, msg, button);
        }

        public Task<bool> ShowDialog(string title, string msg, string okButton, string cancelButton)
        {
            // SetResult completes this source: true from the first button callback and false from
            // the second.
            var result = new TaskCompletionSource<bool>();
            if (!this._isDialogInitialized) {
                this.InitDialogPage(new DialogPage());
            }

            ViewModelLocator.DialogPageViewModel.Setup(title, msg, okButton, cancelButton, delegate { SetResult(result, true); }, delegate { SetResult(result, false); });
            this._dialog.Show();
            return result.Task;
        }

        private void SetResult(TaskCompletionSource<bool> result, bool value)
        {
            // The button handlers are reset before the dialog is hidden, and TrySetResult ignores
            // any later attempt to complete the same task.
            ViewModelLocator.DialogPageViewModel.ResetButton1ClickedHandler(); // unregister first
            ViewModelLocator.DialogPageViewModel.ResetButton2ClickedHandler(); // then hide.
            this._dialog.Hide();
            result.TrySetResult(value);
        }
    }

    static class PlatformExtension {
        /// <summary>
        /// Reuses the renderer already attached to the element, or creates one with the current
        /// activity as context and attaches it. Repeated init of the same page therefore never
        /// builds a second renderer.
        /// </summary>
        public static IVisualElementRenderer GetOrCreateRenderer(this VisualElement bindable)
        {
            IVisualElementRenderer renderer = Platform.GetRenderer(bindable);
            if (renderer == null) {
                renderer = Platform.CreateRendererWithContext(bindable, CrossCurrentActivity.Current.Activity);
                Platform.SetRenderer(bindable, renderer);
            }

            return renderer;
        }
    }
}
