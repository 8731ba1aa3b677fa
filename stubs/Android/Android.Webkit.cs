// Stand-in for the phone: Android.Webkit (WebView, its settings and clients, CookieManager).
// The WebView keeps its settings, clients, JavaScript interfaces, back list and URL; it fetches
// pages as Android.Webkit.Loading.cs says and runs no JavaScript. CookieManager keeps cookies
// per host (and domain) for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
        }

        public string MimeType { get; }
        public string Encoding { get; }
        public Stream Data { get; }
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }

        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool JavaScriptEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }

        bool _supportZoom = true;

        public void SetSupportZoom(bool support) => _supportZoom = support;

        public bool SupportZoom() => _supportZoom;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }

        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual void OnLoadResource(WebView view, string url) { }

        // Null lets the WebView load the resource itself.
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) =>
            ShouldOverrideUrlLoading(view, request.Url.ToString());

        [Obsolete("deprecated")]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }

        public virtual void OnProgressChanged(WebView view, int newProgress) { }

        // False: the WebView shows no chooser of its own and the request is dropped.
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public abstract class FileChooserParams : Java.Lang.Object
        {
            // An intent for picking any openable file.
            public virtual Intent CreateIntent() =>
                new Intent(Intent.ActionGetContent).AddCategory(Intent.CategoryOpenable).SetType("*/*");

            // The picked file's URI from a chooser's answer, or null when it was cancelled.
            public static Android.Net.Uri[] ParseResult(int resultCode, Intent data)
            {
                if (resultCode != (int)Android.App.Result.Ok || data?.Data == null)
                    return null;
                return new[] { data.Data };
            }
        }
    }

    public class WebHistoryItem : Java.Lang.Object
    {
        internal WebHistoryItem(string url) { Url = url; }

        public string Url { get; }
    }

    public class WebBackForwardList : Java.Lang.Object
    {
        readonly WebHistoryItem[] _items;

        internal WebBackForwardList(IEnumerable<string> urls, int currentIndex)
        {
            _items = urls.Select(u => new WebHistoryItem(u)).ToArray();
            CurrentIndex = currentIndex;
        }

        public int Size => _items.Length;

        public int CurrentIndex { get; }

        public WebHistoryItem CurrentItem => CurrentIndex >= 0 && CurrentIndex < _items.Length ? _items[CurrentIndex] : null;

        public WebHistoryItem GetItemAtIndex(int index) => index >= 0 && index < _items.Length ? _items[index] : null;
    }

    public partial class WebView : ViewGroup
    {
        readonly List<string> _history = new List<string>();
        int _index = -1;
        readonly Dictionary<string, Java.Lang.Object> _interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> _scripts = new List<string>();

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();

        public WebChromeClient WebChromeClient { get; private set; }

        // The URL of the current page, or null before the first load.
        public string Url => _index >= 0 ? _history[_index] : null;

        // The title of the current page, as its <title> gives it.
        public string Title { get; private set; }

        // What the app gave AddJavascriptInterface, by the name the page calls it by.
        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => new Dictionary<string, Java.Lang.Object>(_interfaces);

        // The scripts given to EvaluateJavascript, in order (nothing runs them).
        public IReadOnlyList<string> EvaluatedScripts => _scripts.ToArray();

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client ?? new WebViewClient();

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => _interfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string name) => _interfaces.Remove(name);

        public void LoadUrl(string url)
        {
            // A new page drops the pages ahead of the current one.
            if (_index + 1 < _history.Count)
                _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            _index = _history.Count - 1;
            Show(url);
        }

        public bool CanGoBack() => _index > 0;

        public void GoBack()
        {
            if (CanGoBack())
                Show(_history[--_index]);
        }

        public WebBackForwardList CopyBackForwardList() => new WebBackForwardList(_history, _index);

        public void StopLoading() { }

        // This WebView keeps no cache of its own, so there is nothing to clear.
        public void ClearCache(bool includeDiskFiles) { }

        // No JavaScript engine runs here: the script is kept, and the callback, if any, is told
        // the result "null" (what a script that returns nothing gives) on the UI thread.
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            _scripts.Add(script);
            if (resultCallback != null)
                Xamarin.Forms.Platform.Android.MainThread.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")));
        }
    }

    // Cookies per domain: a cookie set for a URL belongs to its host, or to the domain its Domain
    // attribute names (and then to that domain's subdomains too).
    public class CookieManager : Java.Lang.Object
    {
        readonly object _gate = new object();
        // domain -> (whether it covers subdomains, name -> value)
        readonly Dictionary<string, (bool subdomains, Dictionary<string, string> cookies)> _jar =
            new Dictionary<string, (bool, Dictionary<string, string>)>(StringComparer.OrdinalIgnoreCase);
        bool _accept = true;

        CookieManager() { }

        public static CookieManager Instance { get; } = new CookieManager();

        public void SetAcceptCookie(bool accept) { lock (_gate) _accept = accept; }

        public bool AcceptCookie() { lock (_gate) return _accept; }

        [Obsolete("deprecated")]
        public void RemoveAllCookie() { lock (_gate) _jar.Clear(); }

        public void RemoveAllCookies(IValueCallback callback)
        {
            bool removed;
            lock (_gate)
            {
                removed = _jar.Values.Any(d => d.cookies.Count > 0);
                _jar.Clear();
            }
            if (callback != null)
                Xamarin.Forms.Platform.Android.MainThread.Post(() => callback.OnReceiveValue(new Java.Lang.String(removed ? "true" : "false")));
        }

        public void SetCookie(string url, string value)
        {
            var host = HostOf(url);
            if (host == null || string.IsNullOrWhiteSpace(value))
                return;
            var parts = value.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
            if (parts.Length == 0)
                return;
            var eq = parts[0].IndexOf('=');
            var name = eq < 0 ? "" : parts[0].Substring(0, eq).Trim();
            var val = eq < 0 ? parts[0] : parts[0].Substring(eq + 1).Trim();
            var domain = host;
            var subdomains = false;
            var expired = false;
            foreach (var attr in parts.Skip(1))
            {
                var aeq = attr.IndexOf('=');
                var key = (aeq < 0 ? attr : attr.Substring(0, aeq)).Trim().ToLowerInvariant();
                var arg = aeq < 0 ? "" : attr.Substring(aeq + 1).Trim();
                if (key == "domain" && arg.Length > 0)
                {
                    var d = arg.TrimStart('.');
                    // A cookie may only name its own host or a domain the host belongs to.
                    if (host.Equals(d, StringComparison.OrdinalIgnoreCase) || host.EndsWith("." + d, StringComparison.OrdinalIgnoreCase))
                    {
                        domain = d;
                        subdomains = true;
                    }
                    else
                        return;
                }
                else if (key == "max-age" && int.TryParse(arg, out var maxAge) && maxAge <= 0)
                    expired = true;
                else if (key == "expires" && DateTimeOffset.TryParse(arg, out var expires) && expires <= DateTimeOffset.UtcNow)
                    expired = true;
            }
            lock (_gate)
            {
                if (!_accept)
                    return;
                if (!_jar.TryGetValue(domain, out var entry))
                    _jar[domain] = entry = (subdomains, new Dictionary<string, string>());
                else if (subdomains && !entry.subdomains)
                    _jar[domain] = entry = (true, entry.cookies);
                if (expired)
                    entry.cookies.Remove(name);
                else
                    entry.cookies[name] = val;
            }
        }

        // The cookies to send to a URL, as a Cookie header value ("a=1; b=2"), or null if none.
        public string GetCookie(string url)
        {
            var host = HostOf(url);
            if (host == null)
                return null;
            var pairs = new List<string>();
            lock (_gate)
            {
                foreach (var entry in _jar)
                {
                    var matches = host.Equals(entry.Key, StringComparison.OrdinalIgnoreCase)
                        || (entry.Value.subdomains && host.EndsWith("." + entry.Key, StringComparison.OrdinalIgnoreCase));
                    if (matches)
                        pairs.AddRange(entry.Value.cookies.Select(c => c.Key.Length == 0 ? c.Value : c.Key + "=" + c.Value));
                }
            }
            return pairs.Count == 0 ? null : string.Join("; ", pairs);
        }

        // A URL without a scheme ("example.com") is taken as http.
        static string HostOf(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            var text = url.Contains("://") ? url : "http://" + url.TrimStart('.');
            return System.Uri.TryCreate(text, UriKind.Absolute, out var uri) && uri.Host.Length > 0 ? uri.Host : null;
        }
    }

    public class CookieSyncManager : Java.Lang.Object
    {
        static readonly CookieSyncManager Instance = new CookieSyncManager();

        CookieSyncManager() { }

        public static CookieSyncManager CreateInstance(Context context) => Instance;

        // CookieManager keeps its cookies at once, so there is nothing to sync.
        public void StartSync() { }
    }
}
