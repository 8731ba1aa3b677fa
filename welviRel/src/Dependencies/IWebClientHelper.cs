/*
 * Declares the tenant calls that carry cookies. The GET and POST methods take a URL and the
 * cookies to send and complete with a WebRequestWithCookies. UploadValueWithUrlAsync sends
 * name-value pairs instead, and SetAuthorizationFromToken takes a host without its protocol, a
 * token and the site's cookies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using welviRel.Helpers;

namespace welviRel.Dependencies
{
    /// <summary>
    /// Web requests to the tenant's site that carry and return cookies.
    /// </summary>
    public interface IWebClientHelper
    {
        Task<WebRequestWithCookies> UploadValueWithUrlAsync(Uri requestUri, Dictionary<string, string> nameValueCollection);

        void SetAuthorizationFromToken(string baseHostNoProtocol, string _authToken, CookieCollection siteCookies);

        Task<WebRequestWithCookies> GetDataAsync(string requestUri, CookieCollection cookies);

        Task<WebRequestWithCookies> PostAsync(string requestUri, CookieCollection cookies);

        Task<WebRequestWithCookies> PostStringAsync(string requestUri, CookieCollection cookies, string msg);
    }
}
