// Stand-in for the phone: how the WebView loads a page. It fetches the page over HTTP with the
// CookieManager's cookies (keeping the cookies the server sets), asks its WebViewClient as
// Android does (OnPageStarted; ShouldOverrideUrlLoading for redirects and tapped links;
// ShouldInterceptRequest, off the UI thread, for the page and its same-host src/href files;
// OnLoadResource; OnPageFinished), and takes the page's title. No script runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Android.Webkit
{
    public partial class WebView
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });
        int _generation;

        sealed class Request : IWebResourceRequest
        {
            public Request(string url, bool mainFrame)
            {
                Url = Android.Net.Uri.Parse(url);
                RequestHeaders = new Dictionary<string, string> { ["Accept"] = mainFrame ? "text/html" : "*/*" };
            }

            public Android.Net.Uri Url { get; }
            public string Method => "GET";
            public IDictionary<string, string> RequestHeaders { get; }
        }

        // The user taps a link in the page: the client may take it over, else it loads here.
        public void ClickLink(string url)
        {
            var target = Url != null ? new System.Uri(new System.Uri(Url), url).ToString() : url;
            if (!WebViewClient.ShouldOverrideUrlLoading(this, new Request(target, true)))
                LoadUrl(target);
        }

        // Whether the page has a file input, and the files the chooser gave it.
        public bool HasFileInput { get; private set; }
        public IReadOnlyList<string> ChosenFiles { get; private set; } = new string[0];

        sealed class ChooserParams : WebChromeClient.FileChooserParams { }

        sealed class FileCallback : Java.Lang.Object, IValueCallback
        {
            readonly WebView _view;
            public FileCallback(WebView view) { _view = view; }
            public void OnReceiveValue(Java.Lang.Object value) =>
                _view.ChosenFiles = value == null ? new string[0] : ((Java.Lang.Object[])value).Select(u => u.ToString()).ToArray();
        }

        // The user taps the page's file input: the chrome client may show a chooser.
        public bool ChooseFile() => WebChromeClient != null && WebChromeClient.OnShowFileChooser(this, new FileCallback(this), new ChooserParams());

        async void Show(string url)
        {
            var generation = ++_generation;
            Title = null;
            WebViewClient.OnPageStarted(this, url, null);
            WebChromeClient?.OnProgressChanged(this, 10);
            string html = null;
            for (var hops = 0; hops < 10; hops++)
            {
                var page = await Task.Run(() => Fetch(url, true));
                if (generation != _generation)
                    return;
                if (page.location == null)
                {
                    html = page.body;
                    break;
                }
                var next = new System.Uri(new System.Uri(url), page.location).ToString();
                if (WebViewClient.ShouldOverrideUrlLoading(this, new Request(next, true)))
                    return;
                _history[_index] = url = next;
            }
            var title = html == null ? null : Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            HasFileInput = html != null && Regex.IsMatch(html, "<input[^>]*type=\"file\"", RegexOptions.IgnoreCase);
            ChosenFiles = new string[0];
            Title = title != null && title.Success ? title.Groups[1].Value : html == null ? "Webpage not available" : url;
            foreach (var resource in ResourcesOf(html, url))
            {
                WebViewClient.OnLoadResource(this, resource);
                await Task.Run(() => Fetch(resource, false));
                if (generation != _generation)
                    return;
            }
            WebChromeClient?.OnProgressChanged(this, 100);
            WebViewClient.OnPageFinished(this, url);
        }

        // The page's scripts, styles and images on its own host, in page order.
        static IEnumerable<string> ResourcesOf(string html, string pageUrl)
        {
            if (html == null)
                return Enumerable.Empty<string>();
            var page = new System.Uri(pageUrl);
            return Regex.Matches(html, "<(?:script|img|link)[^>]*?(?:src|href)=\"([^\"]+)\"", RegexOptions.IgnoreCase)
                .Select(m => new System.Uri(page, m.Groups[1].Value))
                .Where(u => u.Host == page.Host && u.Port == page.Port)
                .Select(u => u.ToString()).Distinct().ToList();
        }

        // One request as the WebView's network stack makes it: the client may answer it, else it
        // goes to the server. Returns the redirect's target, or the body (null when unreachable).
        (string location, string body) Fetch(string url, bool mainFrame)
        {
            var intercepted = WebViewClient.ShouldInterceptRequest(this, new Request(url, mainFrame));
            if (intercepted != null)
            {
                using (var reader = new StreamReader(intercepted.Data))
                    return (null, reader.ReadToEnd());
            }
            var message = new HttpRequestMessage(HttpMethod.Get, url);
            var cookie = CookieManager.Instance.GetCookie(url);
            if (!string.IsNullOrEmpty(cookie))
                message.Headers.Add("Cookie", cookie);
            try
            {
                using (var response = Http.Send(message))
                {
                    if (response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                        foreach (var setCookie in setCookies)
                            CookieManager.Instance.SetCookie(url, setCookie);
                    var status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && response.Headers.Location != null)
                        return (response.Headers.Location.ToString(), null);
                    return (null, response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (HttpRequestException)
            {
                return (null, null);
            }
        }
    }
}
