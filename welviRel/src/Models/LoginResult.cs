using System.Net;
using welviRel.Services;
using Xamarin.Forms;

namespace welviRel.Models
{
    /// <summary>
    /// The signed-in state of the current user, shared through the FreshIOC container.
    /// </summary>
    public class LoginResult : ILoginResult
    {
        public string TenantName { get; set; }

        public bool IsAuthenticated { get; set; }

        public bool HasInterstitialWebPage { get; set; }

        public string InterstitialWebPage { get; set; }

        public CookieCollection siteCookies { get; set; }

        /// <summary>
        /// Signs the user out and tells every listener of "LoginStateChanged".
        /// </summary>
        public void LogoutUser(string reason)
        {
            Log.d("LR", $"LogoutUser: {reason}");
            IsAuthenticated = false;
            Pages.LoginPage.LogoutInProgressOrSkipShowTouchId = true;
            MessagingCenter.Send(IC.MC, "LoginStateChanged");
        }
    }
}
