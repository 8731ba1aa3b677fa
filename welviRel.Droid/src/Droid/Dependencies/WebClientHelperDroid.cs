using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

using welviRel.Dependencies;

using welviRel.Helpers;

using Android.Webkit;

using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(welviRel.Droid.Dependencies.WebClientHelperDroid))]
namespace welviRel.Droid.Dependencies 
{
    /// <summary>
    /// Android implementation of IWebClientHelper; each request method builds its own
    /// CookieAwareWebClient, so no cookies carry over between calls except those passed in.
    /// </summary>
    public class WebClientHelperDroid : IWebClientHelper
    {
        public WebClientHelperDroid()
        {
        }

        public static void Init()
        {
        }

        /// <summary>
        /// Class to create a web request that keeps track of cookies
        /// Used when passing values to a URL
        /// </summary>
        public class CookieAwareWebClient : WebClient
        {
            public readonly CookieContainer cookieContainer = new CookieContainer();
            /// <summary>
            /// Every request from this client shares the one cookieContainer, so cookies set by a
            /// response are sent on later requests from the same client.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest result = base.GetWebRequest(address);
                HttpWebRequest httpWebRequest = result as HttpWebRequest;

                if (httpWebRequest != null)
                {
                    httpWebRequest.CookieContainer = cookieContainer;
                    // Timeout is in milliseconds, so 30000 gives each request 30 seconds.
                    result.Timeout = 30000;
                    foreach (Cookie cookie in cookieContainer.GetCookies(httpWebRequest.RequestUri))
                    {
                        // Only the first XSRF-TOKEN cookie for the URI is echoed back as the
                        // X-XSRF-TOKEN header.
                        if (cookie.Name == "XSRF-TOKEN")
                        {
                            httpWebRequest.Headers.Add("X-XSRF-TOKEN", cookie.Value);
                            break;
                        }
                    }
                    //  Some DevExpress sites are returning an "weird" Mime on the request. Adding the user agent resolves the issue.
                    //  Note that the IOS client is not getting the weird Mime type, so it appears to just be when passing json data.
                    httpWebRequest.UserAgent = "Mozilla/5.0 (Macintosh; Intel Mac OS X 10.13; rv:58.0) Gecko/20100101 Firefox/58.0";
                }
                return result;
            }
        }

        /// <summary>
        /// //Creates a web request to verify  the user's login
        /// </summary>
        /// <param name="requestUri">URL used to verify the user's login</param>
        /// <param name="nameValueCollection">Collection used to pass values such as username and password</param>
        /// <returns>WebRequestWithCookies</returns>
        public async Task<WebRequestWithCookies> UploadValueWithUrlAsync(Uri requestUri, Dictionary<string,string> nameValueCollection)
        {
            var client = new CookieAwareWebClient();

            System.Collections.Specialized.NameValueCollection values = new System.Collections.Specialized.NameValueCollection();

            // A null collection returns null before any request is sent, so callers must handle a
            // null result as well as an exception.
            if (nameValueCollection == null)
                return null;

            foreach (var param in nameValueCollection)
            {
                values.Add(param.Key, param.Value);
            }

            var webRequest = new WebRequestWithCookies();
            //  Request the data from the client using Pcl
            webRequest.requestDetails = await client.UploadValuesTaskAsync(requestUri, values);
            // Only cookies that match requestUri are returned, not everything in the container.
            webRequest.cookieCollection = client.cookieContainer.GetCookies(requestUri);

            return webRequest;
        }

        public void SetAuthorizationFromToken(string baseHostNoProtocol, string _authToken, CookieCollection siteCookies)
        {
            /* These cookies have to be in the CookieManger before the Webview is ready */

            //  Based upon the following solution:  http://stackoverflow.com/a/34856733/1882616
            CookieSyncManager csm = CookieSyncManager.CreateInstance(global::Android.App.Application.Context);
            CookieManager cookieManager = CookieManager.Instance;
            cookieManager.SetAcceptCookie(true);

            if (StringHelper.HasValue(_authToken))
            {
                // The token holds several cookies joined by '|', each in "name=value" form; empty
                // pieces are dropped.
                string[] tokens = _authToken.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var authToken in tokens)
                {
                    cookieManager.SetCookie(baseHostNoProtocol, authToken);

                    //  Now save it in the siteCookies which is a global in the mobile app
                    string[] cookieParts = authToken.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    // Pieces with no '=' or an empty value are still sent to the CookieManager but
                    // are not added to siteCookies.
                    if (cookieParts.Length == 2 && siteCookies != null)
                    {
                        bool alreadyAdded = false;
                        // A name already in siteCookies is kept as it is, so an older value wins
                        // over the one in the token.
                        foreach (Cookie c in siteCookies)
                        {
                            if (c.Name == cookieParts[0])
                            {
                                alreadyAdded = true;
                                break;
                            }
                        }

                        if (!alreadyAdded)
                        {
                            siteCookies.Add(new Cookie(cookieParts[0], cookieParts[1], "/", baseHostNoProtocol));
                        }
                    }

                }

            }


            if (siteCookies != null)
            {
                for (int i = 0; i < siteCookies.Count; i++)
                {
                    // Compares Cookie.ToString(), which is "name=value", against the bare names,
                    // so this only matches a cookie whose whole text equals that name.
                    if (siteCookies[i] != null && String.Compare(siteCookies[i].ToString(), "ASP.NET_SessionId", StringComparison.Ordinal) != 0 && String.Compare(siteCookies[i].ToString(), ".ASPXAUTH", StringComparison.Ordinal) != 0)
                    {
                        cookieManager.SetCookie(baseHostNoProtocol, siteCookies[i].ToString());
                    }
                }
            }
            // Sync starts only after all cookies are set, so the WebView sees the full set.
            csm.StartSync();
        }

        /// <summary>
        /// Gets data from the specified web request and cookies
        /// </summary>
        /// <param name="requestUri">URL to be processed</param>
        /// <param name="cookies">Cookies associated with the web request</param>
        /// <returns></returns>
        public async Task<WebRequestWithCookies> GetDataAsync(string requestUri, CookieCollection cookies)
        {
            var client = new CookieAwareWebClient();

            var uri = new Uri(requestUri);
            // A null cookies collection throws here; an empty one sends the request with no
            // cookies.
            foreach (var cookie in cookies)
            {
                client.cookieContainer.Add(cookie as Cookie);
            }

            var webRequest = new WebRequestWithCookies();
            //  Request the data from the client using Pcl
            webRequest.requestDetails = await client.DownloadDataTaskAsync(uri);
            webRequest.cookieCollection = client.cookieContainer.GetCookies(uri);

            return webRequest;
        }

        /// <summary>
        /// Posts data from the specified web request and cookies
        /// </summary>
        /// <param name="requestUri">URL to be processed</param>
        /// <param name="cookies">Cookies associated with the web request</param>
        /// <returns></returns>
        public async Task<WebRequestWithCookies> PostAsync(string requestUri, CookieCollection cookies)
        {
            var client = new CookieAwareWebClient();

            var uri = new Uri(requestUri);
            foreach (var cookie in cookies)
            {
                client.cookieContainer.Add(cookie as Cookie);
            }

            var webRequest = new WebRequestWithCookies();
            //  Request the data from the client using Pcl
            webRequest.requestDetails = await client.UploadValuesTaskAsync(uri, new System.Collections.Specialized.NameValueCollection());
            webRequest.cookieCollection = client.cookieContainer.GetCookies(uri);

            return webRequest;
        }

        public async Task<WebRequestWithCookies> PostStringAsync(string requestUri, CookieCollection cookies, string msg)
        {
            var client = new CookieAwareWebClient();

            var webRequest = new WebRequestWithCookies();
            var uri = new Uri(requestUri);
            foreach (var cookie in cookies)
            {
                client.cookieContainer.Add(cookie as Cookie);
            }

            try
            {
                var responseAsString = await client.UploadStringTaskAsync(uri, msg);
                // An empty response becomes "{}" so callers can always parse it as JSON.
                webRequest.responseAsString = String.IsNullOrEmpty(responseAsString) ? "{}" : responseAsString;
                webRequest.StatusCode = WebExceptionStatus.Success;
                webRequest.cookieCollection = client.cookieContainer.GetCookies(uri);
            }
            catch (WebException webException)
            {
                // On a WebException only the status is set; responseAsString and cookieCollection
                // stay unset.
                webRequest.StatusCode = webException.Status;
            }
            catch (System.Exception)
            {

            }

            return webRequest;
        }

    }
}
