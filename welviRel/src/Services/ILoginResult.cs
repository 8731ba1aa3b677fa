using System.Net;

namespace welviRel.Services
{
    /// <summary>
    /// The signed-in state of the current user.
    /// </summary>
    public interface ILoginResult
    {
        string TenantName { get; }

        bool IsAuthenticated { get; }

        bool HasInterstitialWebPage { get; }

        /// <summary>
        /// A URL relative to the base host.
        /// </summary>
        string InterstitialWebPage { get; }

        /// <summary>
        /// The cookies of the signed-in session on the tenant's site.
        /// </summary>
        CookieCollection siteCookies { get; }

        void LogoutUser(string reason);
    }
}
