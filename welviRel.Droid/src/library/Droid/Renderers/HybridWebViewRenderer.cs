/*
 * Hosts a HybridWebView element in a native Android WebView and links the two in both directions.
 * OnElementChanged builds the WebView once, attaches a JSBridge under the name jsBridge and
 * subscribes to the element's UriChanged, EvalRequested and PlatformControlGoBack events, which
 * load URLs, run scripts and step back. After each page finishes, JavaScriptWebViewClient
 * re-defines invokeCSharpAction so page scripts can call into the element, and it reports
 * navigation start and finish back to the element. The client also sends special links and
 * external URLs to other apps and copies login cookies into the WebView once, while
 * FilePickerCapableChromeClient reports progress and serves file inputs.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Webkit;
using welviRel;
using welviRel.Common;
using welviRel.Controls;
using welviRel.Helpers;
using welviRel.library.Droid.Renderers;
using welviRel.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Uri = Android.Net.Uri;
using WebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof (HybridWebView), typeof (HybridWebViewRenderer))]
namespace welviRel.library.Droid.Renderers
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, WebView>, IValueCallback
    {
        /// <summary>
        /// Passed to the client with a "javascript: " prefix and evaluated after every finished
        /// page; the jsBridge name inside must match the interface name used in OnElementChanged.
        /// </summary>
        private const string JavaScriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);} ; ";
        private readonly Context _context;
        /// <summary>
        /// Kept so OnElementChanged and Dispose can register and clear navigation callbacks on the
        /// same client given to the native view.
        /// </summary>
        private JavaScriptWebViewClient _webViewClient;

        public HybridWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Reports page load progress and answers HTML file inputs by launching a picker through
        /// the host context, which must implement IStartActivityWithResult or the cast in
        /// OnShowFileChooser throws.
        /// </summary>
        private class FilePickerCapableChromeClient : WebChromeClient
        {
            /// <summary>
            /// Ties the picker's result back to this client; results carrying any other request
            /// code are ignored.
            /// </summary>
            private const int FileChooserResultCode = 1;
            private readonly Context _context;
            /// <summary>
            /// Holds the WebView's pending callback between showing the picker and receiving its
            /// result.
            /// </summary>
            private IValueCallback _filePathCallback;

            public FilePickerCapableChromeClient(Context context)
            {
                _context = context;
            }

            private void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                if (requestCode != FileChooserResultCode || _filePathCallback == null)
                    return;

                // ParseResult turns the picker's result code and intent into the selected URIs for
                // the WebView; the callback is then cleared so a later result is not delivered
                // twice.
                var uris = FileChooserParams.ParseResult((int) resultCode, data);
                _filePathCallback.OnReceiveValue(uris);
                _filePathCallback = null;
            }

            public override void OnProgressChanged(WebView view, int newProgress)
            {
                // Progress arrives as 0 to 100 and is sent as a fraction, e.g. 45 becomes 0.45.
                MessagingCenter.Send(IC.MC, "WebProgressUpdated", newProgress / 100d);
            }
            
            [Register("onShowFileChooser", "(Landroid/webkit/WebView;Landroid/webkit/ValueCallback;Landroid/webkit/WebChromeClient$FileChooserParams;)Z", "GetOnShowFileChooser_Landroid_webkit_WebView_Landroid_webkit_ValueCallback_Landroid_webkit_WebChromeClient_FileChooserParams_Handler")]
            public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback,
                FileChooserParams fileChooserParams)
            {
                // Stored so OnActivityResult can answer this request.
                _filePathCallback = filePathCallback;

                var intent = fileChooserParams.CreateIntent();
                // Restricts the picker to openable content and sets the MIME type to any file,
                // replacing whatever types the page's input requested.
                intent.AddCategory(Intent.CategoryOpenable);
                intent.SetType("*/*");
                ((IStartActivityWithResult) _context).StartActivityWithResult(intent, FileChooserResultCode, OnActivityResult);

                // Returning true tells the WebView the chooser is handled and the callback will be
                // invoked later.
                return true;
            }
        }

        /// <summary>
        /// Receives the results of scripts run by NewElement_EvalRequested, since this renderer is
        /// passed as their callback; only string results are logged.
        /// </summary>
        public void OnReceiveValue(Java.Lang.Object result)
        {
            if (result is Java.Lang.String s)
            {
                var stringResult = s.ToString();

                // A script that yields no value comes back as the JSON text "null", which is not
                // logged.
                if (stringResult == "null")
                {
                    // No-op.
                    return;
                }

                Log.d("HWB", "Eval result is " + stringResult, "OnReceiveValue");
            }
        }

        /// <summary>
        /// Unhooks the client and element before base.Dispose; any exception here is swallowed so
        /// base.Dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                _webViewClient.CleanupActions();

                // Removes the same handlers OnElementChanged attached, so the element keeps no
                // references back to this renderer.
                if (Element != null)
                {
                    _webViewClient = null;
                    Element.UriChanged -= NewElement_UriChanged;
                    Element.EvalRequested -= NewElement_EvalRequested;
                    Element.PlatformControlGoBack -= NewElement_GoBack;

                    Element.CleanupActions();
                }
            }
            catch (Exception)
            {
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is built only for the first element; later element swaps reuse it.
            if (Control == null && e.NewElement != null)
            {
                var webView = new WebView(_context);
                // Pinch zoom is on without on-screen zoom buttons, and JavaScript, DOM storage and
                // database storage are enabled for the hosted pages.
                webView.Settings.UseWideViewPort = false;
                webView.Settings.LoadWithOverviewMode = true;
                webView.Settings.SetSupportZoom(true);
                webView.Settings.BuiltInZoomControls = true;
                webView.Settings.DisplayZoomControls = false;
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.DatabaseEnabled = true;
                webView.Settings.DomStorageEnabled = true;

                // The client re-runs the bridge script after each page finishes, because a new
                // page loses functions defined on the previous one.
                _webViewClient = new JavaScriptWebViewClient("javascript: " + JavaScriptFunction);
                webView.SetWebViewClient(_webViewClient);
                webView.SetWebChromeClient(new FilePickerCapableChromeClient(_context));

                SetNativeControl(webView);
            }

            // Detaches the previous element first, including removing the jsBridge interface so
            // the bridge added below replaces it rather than joining it.
            if (e.OldElement != null)
            {
                e.OldElement.UriChanged -= NewElement_UriChanged;
                e.OldElement.EvalRequested -= NewElement_EvalRequested;
                e.OldElement.PlatformControlGoBack -= NewElement_GoBack;
                Control.RemoveJavascriptInterface("jsBridge");
                e.OldElement.CleanupActions();
            }

            if (e.NewElement != null)
            {
                // The bridge holds this renderer weakly and forwards page calls to whichever
                // Element is current.
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");

                e.NewElement.UriChanged += NewElement_UriChanged;
                e.NewElement.EvalRequested += NewElement_EvalRequested;
                e.NewElement.PlatformControlGoBack += NewElement_GoBack;

                // These lambdas read Element when they run, so they report to the element current
                // at that time.
                _webViewClient.RegisterNavigationStartedAction(
                    url => { Element.NavigationStarted(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url)); });
                _webViewClient.RegisterNavigationFinishedAction(url => { Element.NavigationFinished(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, null, url, WebNavigationResult.Success)); });


                // True only when the WebView has history to go back to and the current URL is not
                // a top-level page for the element.
                e.NewElement.RegisterOverrideHideBack(() =>
                {
                    return Control.CanGoBack() && !e.NewElement.IsTopLevel(Control.Url);
                });

                // Same test as above, except a top-level URL still allows going back when
                // UniversalBackButtonEnabled is true for it.
                e.NewElement.RegisterCanGoBackAction(() =>
                {
                    Control.CopyBackForwardList();
                    return Control.CanGoBack() && (!e.NewElement.IsTopLevel(Control.Url) || e.NewElement.UniversalBackButtonEnabled(Control.Url));
                });

                // Calls the handler directly so the new element's current Uri loads without
                // waiting for a UriChanged event.
                NewElement_UriChanged(e.NewElement, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empty, session-timeout and error-state URIs are dropped before anything else; only then
        /// is a URI either sent to another app or loaded in the WebView.
        /// </summary>
        private void NewElement_UriChanged(object sender, EventArgs e)
        {
            var webView = (HybridWebView) sender;
            if (webView.Uri.IsNullOrEmpty())
                return;

            if (HybridWebView.SessionTimeout(webView.Uri))
                return;

            if (HybridWebView.CheckErrorState(webView.Uri))
                return;

            // External URIs open through an ACTION_VIEW intent instead of loading in the WebView.
            if (HybridWebView.RedirectToExternal(webView.Uri))
            {
                var intent = new Intent(Intent.ActionView, Uri.Parse(webView.Uri));
                Control.Context.StartActivity(intent);
                return;
            }

            Control.LoadUrl(webView.Uri);
        }

        private void NewElement_EvalRequested(object sender, string script)
        {
            // Runs asynchronously; the result is delivered to OnReceiveValue.
            Control.EvaluateJavascript(script, this);
        }

        private void NewElement_GoBack(object sender, EventArgs e) { Control.GoBack(); }

        /// <summary>
        /// Injects the bridge script, forwards navigation events, routes special links out of the
        /// WebView and seeds cookies once per client instance.
        /// </summary>
        private class JavaScriptWebViewClient : welviRel.library.Droid.Controls.CacheEnabledWebViewClient
        {
            private readonly string _javascript;
            /// <summary>
            /// True until the first request reaches SetCookies, which clears it so cookies are
            /// copied only once per client.
            /// </summary>
            private bool _setupCookies;
            private Action<string> _navigationFinishedAction;
            private Action<string> _navigationStartedAction;

            public JavaScriptWebViewClient(string javascript)
            {
                _javascript = javascript;
                _setupCookies = true;
            }

            public void RegisterNavigationStartedAction(Action<string> callback)
            {
                _navigationStartedAction = callback;
            }

            public void RegisterNavigationFinishedAction(Action<string> callback)
            {
                _navigationFinishedAction = callback;
            }

            public void CleanupActions()
            {
                _navigationStartedAction = null;
                _navigationFinishedAction = null;
            }
            /// <summary>
            /// Links with these schemes open in other apps and are never loaded in the WebView.
            /// </summary>
            readonly System.Collections.Generic.List<string> externalSchemes = new System.Collections.Generic.List<string>()
            {
                "sms", "tel", "mailto"
            };

            /// <summary>
            /// The started callback fires before base processing, with the URL being loaded.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                _navigationStartedAction?.Invoke(url);

                base.OnPageStarted(view, url, favicon);
            }


            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                // The bridge script is evaluated before the finished callback fires, so handlers
                // reacting to navigation can already rely on invokeCSharpAction existing.
                view.EvaluateJavascript(_javascript, null);

                _navigationFinishedAction?.Invoke(url);
            }

            /// <summary>
            /// Seeds cookies before the first resource request, then leaves loading to the base
            /// client.
            /// </summary>
            public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
            {
                SetCookies(request);

                return base.ShouldInterceptRequest(view, request);
            }

            /// <summary>
            /// Returning true keeps the WebView from loading the URL; the checks run in order:
            /// session timeout, error state, special schemes, external redirect, and only then
            /// default handling.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                if (HybridWebView.SessionTimeout(request.Url.ToString()))
                    {
                    return true;
                }

                if (HybridWebView.CheckErrorState(request.Url.ToString()))
                {
                    view.StopLoading();
                    GlobalFunctions.ShowErrorDialog(MsgId.InvalidEndpoint);

                    return true;
                }

                // e.g. a tel: link becomes an ACTION_VIEW intent; if no app can handle it, the
                // error is logged and the link is still not loaded in the WebView.
                if (externalSchemes.Contains(request.Url.Scheme))
                {
                    var intent = new Intent(Intent.ActionView, request.Url);
                    try
                    {
                        view.Context.StartActivity(intent);
                    }
                    catch (ActivityNotFoundException ex)
                    {
                        // No app on the device handles the link's scheme.
                        Log.e("WEB", ex, "ShouldOverrideUrlLoading");
                    }
                    // Handled even when no activity was found, so the WebView never tries to load
                    // the special scheme itself.
                    return true;
                }

                // Unlike the scheme case above, this launch has no catch for a missing handler
                // app.
                if (HybridWebView.RedirectToExternal(request.Url.ToString()))
                {
                    var intent = new Intent(Intent.ActionView, request.Url);
                    view.Context.StartActivity(intent);
                    return true;
                }
                // Seeds cookies here too, in case this navigation comes before any intercepted
                // resource request.
                SetCookies(request);

                return base.ShouldOverrideUrlLoading(view, request);
            }

            /// <summary>
            /// Replaces every WebView cookie with LoginService.LastResponseCookies, so the web
            /// pages share the app's login session; the caller argument is not used.
            /// </summary>
            private void SetCookies(IWebResourceRequest request, [CallerMemberName] string caller = null)
            {
                if (!_setupCookies)
                    return;

                // Cleared before the work starts, so a failure below is logged once and not
                // retried on later requests.
                _setupCookies = false;

                var webViewCookieJar = CookieManager.Instance;
                try
                {
                    webViewCookieJar.RemoveAllCookie();
                    webViewCookieJar.RemoveAllCookies(null);
                    webViewCookieJar.SetAcceptCookie(true);

                    if (request.RequestHeaders != null)
                    {
                        var cookies = LoginService.LastResponseCookies;

                        if (cookies != null && cookies.Any())
                        {
                            foreach (var cookie in cookies)
                            {
                                // Each cookie becomes text such as "name=value; Path=/;
                                // Domain=host" and is stored against its own domain.
                                var cookieStr = cookie.Name + "=" + cookie.Value + "; Path=/; Domain=" + cookie.Domain;
                                webViewCookieJar.SetCookie(cookie.Domain, cookieStr);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.e("WEB", ex, "SetCookies");
                }
            }
        }
    }
}
