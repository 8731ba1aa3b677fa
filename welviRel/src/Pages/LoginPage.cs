/*
 * Shows the sign-in form and signs the user in, either with typed credentials or, once per page
 * instance, with a fingerprint for the account saved after an earlier password sign-in. Both paths
 * meet in the async SignIn. It calls LoginService, saves the account only for typed sign-ins,
 * loads the menu, runs preStartup, closes the modal page and then broadcasts LoginStateChanged.
 * The static LoginInProgress flag blocks a second sign-in while one is running, and
 * LogoutInProgressOrSkipShowTouchId is cleared on success.
 */
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using welviRel.Controls;
using welviRel.Helpers;
using welviRel.Services;
using Xamarin.Forms;

namespace welviRel.Pages
{
    /// <summary>
    /// The sign-in page, pushed modally over MainPage while no user is signed in.
    /// </summary>
    public class LoginPage : ContentPage
    {
        readonly Action<StackLayout> _preStartup;
        readonly Action<StackLayout> _postStartup;
        readonly bool _showTouchId;
        readonly StackLayout _layout;
        readonly Entry _username;
        readonly Entry _password;
        readonly Label _message;

        /// <summary>
        /// True while a sign-in is running.
        /// </summary>
        public static bool LoginInProgress { get; set; }

        /// <summary>
        /// True while a logout is running, or when the fingerprint prompt is to be skipped.
        /// </summary>
        public static bool LogoutInProgressOrSkipShowTouchId { get; set; }

        /// <summary>
        /// postStartup is given the page's layout once it is built; preStartup gets it once the
        /// user is signed in, before the page closes.
        /// </summary>
        public LoginPage(Action<StackLayout> preStartup, Action<StackLayout> postStartup, bool showTouchId)
        {
            _preStartup = preStartup;
            _postStartup = postStartup;
            _showTouchId = showTouchId;

            var settings = MetadataService.AppSettings;
            BackgroundColor = ParseHelper.GetColor(settings.loginPageBackgroundColor, Color.White);
            _username = new norreVanEntry { Placeholder = "Username" };
            _password = new norreVanEntry { Placeholder = "Password", IsPassword = true };
            _message = new Label { TextColor = Color.Red };
            var signIn = new Button { Text = "Sign in" };
            signIn.Clicked += (s, e) => SignIn();

            _layout = new StackLayout
            {
                Padding = new Thickness(24),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { new Label { Text = IC.ApplicationName, FontSize = 22 }, _username, _password, signIn, _message }
            };
            Content = _layout;
            // postStartup runs at the end of the constructor, after Content is set, so it can add
            // to or change the finished layout.
            _postStartup?.Invoke(_layout);
        }

        /// <summary>
        /// The account kept after a password sign-in, for the fingerprint sign-in.
        /// </summary>
        public static string AccountServiceId => $"{IC.ApplicationPrefix}.account";

        /// <summary>
        /// Stops the fingerprint prompt from coming back each time the page reappears; it is set
        /// before the first await, so a second OnAppearing during the prompt also returns.
        /// </summary>
        bool _touchIdAsked;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!_showTouchId || _touchIdAsked)
            {
                return;
            }
            _touchIdAsked = true;
            var account = await SecureStorageAccountStore.FindAccount(AccountServiceId);
            // No saved account means no password sign-in has been kept yet, so the prompt is
            // skipped without a message.
            if (account == null)
            {
                return;
            }
            if (!await CrossFingerprint.Current.IsAvailableAsync())
            {
                _message.Text = ParseHelper.GetMsgOrDefault(MsgId.FingerPrintNotSet);
                return;
            }
            var result = await CrossFingerprint.Current.AuthenticateAsync($"Sign in as {account.Username}");
            if (result.Authenticated)
            {
                await SignIn(account.Username, account.Password, false);
            }
        }

        void SignIn()
        {
            if (!StringHelper.HasValue(_username.Text) || !StringHelper.HasValue(_password.Text))
            {
                _message.Text = ParseHelper.GetMsgOrDefault(MsgId.UserPassReq);
                return;
            }
            // The username is trimmed but the password is passed as typed; the returned task is
            // not awaited, so the click handler returns at once.
            SignIn(_username.Text.Trim(), _password.Text, true).NoWarning();
        }

        async Task SignIn(string username, string password, bool keepAccount)
        {
            // A tap or fingerprint result that arrives during a running sign-in is dropped, not
            // queued.
            if (LoginInProgress)
            {
                return;
            }
            LoginInProgress = true;
            _message.Text = null;
            var error = await LoginService.SignInAsync(username, password);
            if (error != null)
            {
                // The flag is reset on failure so the user can try again; any saved account is
                // left unchanged.
                LoginInProgress = false;
                _message.Text = error;
                return;
            }
            if (keepAccount)
            {
                await SecureStorageAccountStore.SaveAsync(new UserAccount(username, password), AccountServiceId);
            }
            LogoutInProgressOrSkipShowTouchId = false;
            MainDrawerPage.Instance.LoadMenu();
            _preStartup?.Invoke(_layout);
            // LoginInProgress stays true until the modal page is gone, and LoginStateChanged is
            // sent only after that.
            await Navigation.PopModalAsync(false);
            LoginInProgress = false;
            MessagingCenter.Send(IC.MC, "LoginStateChanged");
        }
    }
}
