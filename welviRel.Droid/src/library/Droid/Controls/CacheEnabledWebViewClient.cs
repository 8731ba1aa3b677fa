/*
 * A WebViewClient that answers GET requests for scripts, stylesheets,
 * DXR/ScriptResource/WebResource .axd handlers and images on IC.BaseHostUrl from a local file
 * cache. On a cache miss it downloads them with OkHttp, sending the logged-in user's cookies.
 * ShouldInterceptRequest filters requests through InterceptThis and IsResourceFile, then
 * HandleRequest looks up a file named by the MD5 of the URL and serves it as raw image bytes or
 * UTF-8 text, with a type from GetMimeType. A null result from HandleRequest hands the request
 * back to the WebView's normal loading. Counters on IC record total requests, intercepted requests
 * and cache misses, and the remaining overrides only call the base class.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Android.Net;
using Android.Webkit;
using welviRel.Services;

using Square.OkHttp3;

using FreshMvvm;

namespace welviRel.library.Droid.Controls
{
    public class CacheEnabledWebViewClient : WebViewClient
    {
        #region Navigation

    	public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
    	{
    		base.OnPageStarted(view, url, favicon);
    	}

        /// <summary>
        /// Called when a URL is about to be loaded in the current WebView
        /// </summary>
        /// <param name="view">WebView that will load the url</param>
        /// <param name="url">A String containing the URL that will be loaded</param>
        /// <returns></returns>
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return base.ShouldOverrideUrlLoading(view, url);
        }

        /// <summary>
        /// Called when a URL is about to be loaded in the current WebView
        /// </summary>
        /// <param name="view">WebView that will load the url</param>
        /// <param name="request">A WebResourceRequest object containing the URL</param>
        /// <returns></returns>
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            return base.ShouldOverrideUrlLoading(view, request);
        }

        #endregion

        #region Request Interception

        public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
        {
            // This counter rises for every request. TotalInterceptedRequests below rises only when
            // HandleRequest actually produced a response.
            IC.TotalRequests++;
            if (InterceptThis(request))
            {
                WebResourceResponse response = HandleRequest(request);
                if (response != null)
                {
                    IC.TotalInterceptedRequests++;
                    return response;
                }
            }

            // The base implementation returns null, so the WebView fetches the resource over its
            // own network stack.
            return base.ShouldInterceptRequest(view, request);
        }

    	private static bool InterceptThis(IWebResourceRequest request)
        {
            // A URL with no path segment, such as the bare site root, is never intercepted.
            if (request.Url.LastPathSegment == null)
                return false;

			// The URL is lowercased so that the extension checks in IsResourceFile match
			// regardless of case.
			var url = request.Url.ToString().ToLower();
            return request.Method == "GET" && (IsResourceFile(url));
        }

        /// <summary>
        /// Checks whether a url is a file that we should be handling
        /// </summary>
        private static bool IsResourceFile(string url)
        {
            var uri = global::Android.Net.Uri.Parse(url);
            // A missing last segment becomes empty so the StartsWith checks below cannot fail on
            // null.
            var lastSegment = uri.LastPathSegment ?? string.Empty;
            // The .axd handlers are matched by segment prefix, in any case, because their URLs
            // carry query strings that come after the extension.
            return 
                    (url.StartsWith(IC.BaseHostUrl, StringComparison.OrdinalIgnoreCase) &&
                    (url.EndsWith(".js") || url.EndsWith(".css") || lastSegment.StartsWith("DXR.axd", StringComparison.OrdinalIgnoreCase) || lastSegment.StartsWith("ScriptResource.axd", StringComparison.OrdinalIgnoreCase) || lastSegment.StartsWith("WebResource.axd", StringComparison.OrdinalIgnoreCase) || url.EndsWith(".png") || url.EndsWith(".jpg") || url.EndsWith(".gif") || url.EndsWith(".jpeg")));
        }

        WebResourceResponse HandleRequest(IWebResourceRequest request)
        {
            var url = request.Url.ToString();
            // The cache key is the MD5 of the full URL including its query string, so the same
            // path with a different query maps to a different file.
            string localfileName = Common.MD5.GetMd5StringFromUrl(url);
            // The MIME type chooses the branch in both the cache and network paths: "image/..." is
            // handled as raw bytes, and anything else is read as text and re-encoded as UTF-8.
            string mime = GetMimeType(url);
            string encoding = "UTF-8";


            if (welviRel.Dependencies.norreVanLocalCacheHelper.LocalFileExists(localfileName))
            {
                WebResourceResponse response = null;

                try
                {
                    if (mime.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                    {
                        var image = welviRel.Dependencies.norreVanLocalCacheHelper.GetLocalFileBinary(localfileName);
                        encoding = "binary";

                        // An empty cached image counts as a miss and falls through to the network
                        // fetch.
                        if (image.Length == 0)
                            response = null;
                        else
                            response =
                                new global::Android.Webkit.WebResourceResponse
                                    (
                                        mime,
                                        encoding,
                                        new MemoryStream(image)
                                    );
                    }
                    else
                    {
                        var text = welviRel.Dependencies.norreVanLocalCacheHelper.GetLocalFileAsText(localfileName);
                        // Empty or whitespace-only cached text is also treated as a miss.
                        if (string.IsNullOrWhiteSpace(text))
                            response = null;
                        else
                            response =
                                new global::Android.Webkit.WebResourceResponse
                                    (
                                        mime,
                                        encoding,
                                        new MemoryStream(Encoding.UTF8.GetBytes(text))
                                    );
                    }
                }
                catch (Exception)
                {
                    //no content, fetch from server
                }

                // A null response here, whether from empty content or a read exception, continues
                // to the network fetch instead of returning.
                if (response != null)
                    return response;
            }

            try
            {
                var client = new OkHttpClient();

                IC.CacheMisses++;

                // The current login is resolved from the FreshIOC container. Its siteCookies are
                // joined into one Cookie header, so cookies A=1 and B=2 become "A=1;B=2".
                var currentUser = FreshIOC.Container.Resolve<ILoginResult>();

                var requestBuilder = new Request.Builder().Url(url);
                if (currentUser.siteCookies != null)
                {
                    var cookies = currentUser.siteCookies.Cast<System.Net.Cookie>().Select(cookie => $"{cookie.Name}={cookie.Value}");
                    requestBuilder.AddHeader("Cookie", String.Join(";", cookies));
                }

                // Up to 3 tries; an empty body is retried, and neither it nor an error answer is
                // written to the cache.
                for (var retries = 0; retries < 3; retries++)
                {
                    // Execute is synchronous, so the calling thread blocks until the server
                    // answers.
                    var ok_response = client.NewCall(requestBuilder.Build()).Execute();
                    // A non-success status ends the loop at once without caching, and the method
                    // returns null.
                    if (!ok_response.IsSuccessful)
                        break;
                    if (mime.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                    {
                        encoding = "binary";
                        byte[] image = ok_response.Body().Bytes();
                        if (image.Length == 0)
                            continue;

                        // The image is saved before it is returned, so the next request for this
                        // URL is served from the cache.
                        welviRel.Dependencies.norreVanLocalCacheHelper.SaveAsLocalFile(localfileName, image);
                        return new global::Android.Webkit.WebResourceResponse(mime, encoding, new MemoryStream(image));
                    }

                    var text = ok_response.Body().String();
                    if (string.IsNullOrWhiteSpace(text))
                        continue;

                    welviRel.Dependencies.norreVanLocalCacheHelper.SaveAsLocalFile(localfileName, text);
                    // Text is written to the cache as a string and served back as UTF-8 bytes with
                    // the "UTF-8" encoding set at the top.
                    return new global::Android.Webkit.WebResourceResponse(mime, encoding, new MemoryStream(Encoding.UTF8.GetBytes(text)));

                }

            }
            catch (Exception)
            {
            }

            // Null on any failure, an error answer or after three empty replies, so the WebView
            // loads the resource itself.
            return null;
        }

        /// <summary>
        /// Finds out the MimeType for a CSS / JS url.
        /// Used in WebResourceResponse to get WebView understand our content
        /// </summary>
        /// <param name="urlStr"></param>
        /// <returns></returns>
        private static string GetMimeType(string urlStr)
        {
            // Only base-host URLs get a specific type. For example, ".../site.css" maps to
            // text/css, ".../DXR.axd?..." maps to application/javascript, and ".../logo.PNG" maps
            // to image/png because the table comparison ignores case.
            if (urlStr.StartsWith(IC.BaseHostUrl))
            {
                var uri = global::Android.Net.Uri.Parse(urlStr);
                if (urlStr.EndsWith(".js") || urlStr.EndsWith(".css") || uri.LastPathSegment.StartsWith("DXR.axd") || uri.LastPathSegment.StartsWith("ScriptResource.axd") || uri.LastPathSegment.StartsWith("WebResource.axd"))
                {
                    // All three .axd handlers and every .js URL are served as JavaScript; only a
                    // .css ending yields text/css.
                    return urlStr.EndsWith(".css") ? "text/css" : "application/javascript";
                }
                else
                {
                    // Each row pairs an extension with its MIME type. GetUpperBound(0) is the last
                    // row index, 3, so the loop checks all four rows.
                    string[,] ext = {
                    {"png", "image/png"},
                    {"jpg", "image/jpeg"},
                    {"jpeg", "image/jpeg"},
                    {"gif", "image/gif"}
                };
                    for (var i = 0; i <= ext.GetUpperBound(0); i++)
                    {
                        if (urlStr.EndsWith(ext[i, 0], StringComparison.CurrentCultureIgnoreCase))
                            return ext[i, 1];
                    }
                }
            }
            // This fallback is not an image type, so any such resource passes through the text
            // branch of HandleRequest.
            return "text/html";
        }
        #endregion
        #region page finished
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }
        #endregion
        #region Load Resource
        public override void OnLoadResource(WebView view, string url)
        {
            base.OnLoadResource(view, url);
        }
        #endregion

    }
}
