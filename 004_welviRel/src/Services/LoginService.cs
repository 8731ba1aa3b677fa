using System.Collections.Generic;
using System.Net;

namespace welviRel.Services
{
    /// <summary>
    /// Signs the user in against the tenant's site.
    /// </summary>
    public static class LoginService
    {
        /// <summary>
        /// The cookies of the last response from the site; null until a request has been answered.
        /// </summary>
        public static IEnumerable<Cookie> LastResponseCookies { get; private set; }

        public static void Init()
        {
        }
    }
}
