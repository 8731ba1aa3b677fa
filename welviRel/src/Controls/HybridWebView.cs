using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace welviRel.Controls
{
    /// <summary>
    /// The web view that shows the tenant's pages and passes their invokeCSharpAction calls on to
    /// the app. The platform renderer loads Uri when UriChanged is raised and reports each
    /// navigation back through NavigationStarted and NavigationFinished.
    /// </summary>
    public class HybridWebView : View
    {
        Action<string> _javaScriptAction;
        Func<bool> _overrideHideBack;
        Func<bool> _canGoBackAction;
        IEnumerable<string> _topLevelUrls = new List<string>();

        public event EventHandler UriChanged;

        public event EventHandler<string> EvalRequested;

        public event EventHandler PlatformControlGoBack;

        public event EventHandler<WebNavigatedEventArgs> Navigated;

        public event EventHandler HistoryChanged;

        /// <summary>
        /// The page being shown, or last asked for.
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// Called after each navigation that succeeds.
        /// </summary>
        public Action<WebNavigatedEventArgs> NavigationEndedSuccess { get; set; }

        /// <summary>
        /// True from the start of a navigation until it finishes.
        /// </summary>
        public bool InProgress { get; private set; }

        /// <summary>
        /// False until the platform has registered how to ask its web view.
        /// </summary>
        public bool CanGoBack => _canGoBackAction != null && _canGoBackAction();

        /// <summary>
        /// The list is kept, not copied, so URLs added to it later count too.
        /// </summary>
        public void RegisterTopLevelUrls(IEnumerable<string> urls)
        {
            _topLevelUrls = urls;
        }

        /// <summary>
        /// topLevel is true for a menu entry's page; preload is true for a page loaded only to fill
        /// the cache.
        /// </summary>
        public void NavigateTo(string url, bool topLevel, bool preload)
        {
            Uri = url;
            UriChanged?.Invoke(this, EventArgs.Empty);
        }

        public void NavigateToTopLevelMenu(string url)
        {
            NavigateTo(url, true, false);
        }

        public void GoBackOne()
        {
            PlatformControlGoBack?.Invoke(this, EventArgs.Empty);
        }

        public void RegisterJavaScriptAction(Action<string> action)
        {
            _javaScriptAction = action;
        }

        /// <summary>
        /// Called by the platform when a page calls invokeCSharpAction(data).
        /// </summary>
        public void InvokeJavaScriptAction(string data)
        {
            _javaScriptAction?.Invoke(data);
        }

        public void RegisterOverrideHideBack(Func<bool> func)
        {
            _overrideHideBack = func;
        }

        public void RegisterCanGoBackAction(Func<bool> func)
        {
            _canGoBackAction = func;
        }

        /// <summary>
        /// Drops what the platform renderer registered; a new renderer registers its own.
        /// </summary>
        public void CleanupActions()
        {
            _overrideHideBack = null;
            _canGoBackAction = null;
        }

        public void NavigationStarted(WebNavigatingEventArgs e)
        {
            InProgress = true;
        }

        public void NavigationFinished(WebNavigatedEventArgs e)
        {
            InProgress = false;
            Uri = e.Url;
            Navigated?.Invoke(this, e);
            if (e.Result == WebNavigationResult.Success)
            {
                NavigationEndedSuccess?.Invoke(e);
            }
            HistoryChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True for one of the top-level URLs, compared without regard to case.
        /// </summary>
        public bool IsTopLevel(string url)
        {
            return url != null && _topLevelUrls != null && _topLevelUrls.Any(topLevelUrl => string.Equals(topLevelUrl, url, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// No page yet allows going back from a top-level URL.
        /// </summary>
        public bool UniversalBackButtonEnabled(string url)
        {
            return false;
        }

        /// <summary>
        /// Whether the URL, less its query, is the tenant's page at this path.
        /// </summary>
        static bool IsTenantPage(string url, string path)
        {
            return Helpers.StringHelper.HasValue(path) && url != null
                && url.Split('?')[0].Equals(IC.BaseHostUrl + path, StringComparison.OrdinalIgnoreCase);
        }

        public static bool SessionTimeout(string url)
        {
            // The tenant's timeout page signs the user out, as a timeout does.
            if (!IsTenantPage(url, ((Models.ApplicationSettings)Services.MetadataService.AppSettings).sessionTimeoutURL))
            {
                return false;
            }
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(IC.MC, "TimedOut"));
            return true;
        }

        /// <summary>
        /// Whether the URL is the tenant's error page.
        /// </summary>
        public static bool CheckErrorState(string url)
        {
            return IsTenantPage(url, ((Models.ApplicationSettings)Services.MetadataService.AppSettings).errorPageURL);
        }

        /// <summary>
        /// Whether the URL is a web page on another host, which opens in another app.
        /// </summary>
        public static bool RedirectToExternal(string url)
        {
            // Web pages on any other host open in another app.
            return System.Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                && !string.Equals(uri.Authority, new System.Uri(IC.BaseHostUrl).Authority, StringComparison.OrdinalIgnoreCase);
        }
    }
}
