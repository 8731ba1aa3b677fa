using System;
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

        /// <summary>
        /// True while a sign-in is running.
        /// </summary>
        public static bool LoginInProgress { get; set; }

        /// <summary>
        /// True while a logout is running, or when the fingerprint prompt is to be skipped.
        /// </summary>
        public static bool LogoutInProgressOrSkipShowTouchId { get; set; }

        /// <summary>
        /// preStartup and postStartup are given the page's layout, before and after it is built.
        /// </summary>
        public LoginPage(Action<StackLayout> preStartup, Action<StackLayout> postStartup, bool showTouchId)
        {
            _preStartup = preStartup;
            _postStartup = postStartup;
            _showTouchId = showTouchId;
        }
    }
}
