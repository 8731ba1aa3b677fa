/*
 * Signs a user in by posting the username, password and app prefix as form values to the tenant's
 * login endpoint and reading a JSON answer. Init must run first so that _webClient is set;
 * otherwise the call inside the try throws and the caller gets the unable-to-login text. After a
 * successful sign-in, the site's cookies and token go to the container's LoginResult and to the
 * web client, the user's fields go to IC, and Menu is replaced. Failures reach the caller as
 * message text, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using FreshMvvm;
using Newtonsoft.Json;
using welviRel.Dependencies;
using welviRel.Helpers;
using welviRel.Models;
using Xamarin.Forms;

namespace welviRel.Services
{
    /// <summary>
    /// Signs the user in against the tenant's site.
    /// </summary>
    public static class LoginService
    {
        public const string TAG = "LGS";
        public const string LoginPath = "/api/mobile/login";

        static IWebClientHelper _webClient;

        /// <summary>
        /// The cookies of the last response from the site; null until a request has been answered.
        /// </summary>
        public static IEnumerable<Cookie> LastResponseCookies { get; private set; }

        /// <summary>
        /// The signed-in user's menu, in the order the tenant gives it.
        /// </summary>
        public static List<SimpleMenuItem> Menu { get; private set; } = new List<SimpleMenuItem>();

        public static void Init()
        {
            _webClient = DependencyService.Get<IWebClientHelper>();
        }

        /// <summary>
        /// Signs in and fills LoginResult and IC's user values; returns null on success, else the
        /// message to show.
        /// </summary>
        public static async Task<string> SignInAsync(string username, string password)
        {
            WebRequestWithCookies response;
            LoginResultNew answer;
            try
            {
                // A malformed base host makes new Uri throw inside the try, so it is reported the
                // same way as a network or JSON failure.
                response = await _webClient.UploadValueWithUrlAsync(new Uri(IC.BaseHostUrl + LoginPath),
                    new Dictionary<string, string> { ["username"] = username, ["password"] = password, ["app"] = IC.ApplicationPrefix });
                answer = JsonConvert.DeserializeObject<LoginResultNew>(Encoding.UTF8.GetString(response.requestDetails));
            }
            catch (Exception ex)
            {
                Log.e(TAG, ex, nameof(SignInAsync));
                return ParseHelper.GetMsgOrDefault(MsgId.UnableToLogin);
            }
            // A parsed answer with no token means the site refused the credentials. This is kept
            // apart from a failed request: an empty body gives a null answer and lands here too.
            if (answer == null || !StringHelper.HasValue(answer.AuthenticationToken))
            {
                Log.d(TAG, $"sign-in refused: {answer?.ErrorMessage}");
                return ParseHelper.GetMsgOrDefault(MsgId.InvalidUserPass);
            }

            // The cast requires the container to hand back a concrete LoginResult for
            // ILoginResult.
            var loginResult = (LoginResult)FreshIOC.Container.Resolve<ILoginResult>();
            loginResult.siteCookies = response.cookieCollection;
            _webClient.SetAuthorizationFromToken(new Uri(IC.BaseHostUrl).Host, answer.AuthenticationToken, loginResult.siteCookies);
            // ToList takes a snapshot, so later changes to the site cookies don't show in
            // LastResponseCookies.
            LastResponseCookies = loginResult.siteCookies.Cast<Cookie>().ToList();
            loginResult.TenantName = answer.TenantName;
            loginResult.InterstitialWebPage = answer.InterstitialPage;
            loginResult.HasInterstitialWebPage = StringHelper.HasValue(answer.InterstitialPage);

            // A missing UserInfo falls back to "{}", and a JSON null becomes a new UserInfo, so
            // the IC fields below always have an object to read.
            var user = JsonConvert.DeserializeObject<UserInfo>(answer.UserInfo ?? "{}") ?? new UserInfo();
            IC.UserInfo = user;
            IC.Username = username;
            IC.TenantName = answer.TenantName;
            IC.FirstName = user.FirstName;
            IC.LastName = user.LastName;
            IC.FullName = user.FullName;
            IC.Email = user.Email;
            IC.Phone = user.Phone;
            // A missing menu becomes an empty list.
            Menu = JsonConvert.DeserializeObject<List<SimpleMenuItem>>(answer.SerializedMenu ?? "[]");
            // This is set last, so it only becomes true once every value above has been filled.
            loginResult.IsAuthenticated = true;
            return null;
        }
    }
}
