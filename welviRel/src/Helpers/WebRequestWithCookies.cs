/*
 * Plain holder for a web request's cookies, request bytes, response text and WebExceptionStatus.
 */
using System.Net;

namespace welviRel.Helpers
{
    public  class WebRequestWithCookies
    {
        public CookieCollection cookieCollection = new CookieCollection();
        public byte[] requestDetails;
        public string responseAsString;
        public WebExceptionStatus StatusCode;
    }
}
