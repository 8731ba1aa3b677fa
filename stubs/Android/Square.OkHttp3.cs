// Stand-in for the phone: Square.OkHttp3, the part welviRel.Droid calls. Requests are real: each call is
// sent through System.Net.Http.HttpClient, synchronously, as OkHttp's Execute is. Like a plain
// OkHttpClient it keeps no cookies and follows redirects.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace Square.OkHttp3
{
    public class OkHttpClient : Java.Lang.Object
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });

        public OkHttpClient() { }

        public ICall NewCall(Request request) => new RealCall(request);

        sealed class RealCall : Java.Lang.Object, ICall
        {
            readonly Request _request;

            internal RealCall(Request request) { _request = request; }

            public Response Execute()
            {
                using (var message = new HttpRequestMessage(new HttpMethod(_request.Method), _request.Url))
                {
                    foreach (var (name, value) in _request.Headers)
                        message.Headers.TryAddWithoutValidation(name, value);
                    using (var response = Http.Send(message, HttpCompletionOption.ResponseContentRead))
                    {
                        var bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        var charset = response.Content.Headers.ContentType?.CharSet;
                        return new Response((int)response.StatusCode, new ResponseBody(bytes, charset));
                    }
                }
            }
        }
    }

    public interface ICall
    {
        Response Execute();
    }

    public class Request : Java.Lang.Object
    {
        Request(string url, string method, List<(string, string)> headers)
        {
            Url = url;
            Method = method;
            Headers = headers;
        }

        internal string Url { get; }
        internal string Method { get; }
        internal List<(string name, string value)> Headers { get; }

        public class Builder : Java.Lang.Object
        {
            string _url;
            readonly List<(string, string)> _headers = new List<(string, string)>();

            public Builder() { }

            /// <summary>
            /// Unlike OkHttp, which turns "ws:" and "wss:" URLs into "http:" and "https:" ones,
            /// this stub rejects any scheme but http and https.
            /// </summary>
            public Builder Url(string url)
            {
                if (!System.Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                    throw new Java.Lang.IllegalArgumentException("Expected URL scheme 'http' or 'https' but was '" + url + "'");
                _url = url;
                return this;
            }

            public Builder AddHeader(string name, string value)
            {
                _headers.Add((name, value));
                return this;
            }

            public Request Build()
            {
                if (_url == null)
                    throw new Java.Lang.IllegalArgumentException("url == null");
                return new Request(_url, "GET", new List<(string, string)>(_headers));
            }
        }
    }

    public class Response : Java.Lang.Object
    {
        readonly ResponseBody _body;

        internal Response(int code, ResponseBody body)
        {
            Code = code;
            _body = body;
        }

        public int Code { get; }

        // A 2xx status.
        public bool IsSuccessful => Code >= 200 && Code < 300;

        public ResponseBody Body() => _body;
    }

    public class ResponseBody : Java.Lang.Object
    {
        readonly byte[] _bytes;
        readonly string _charset;

        internal ResponseBody(byte[] bytes, string charset)
        {
            _bytes = bytes;
            _charset = charset;
        }

        /// <summary>
        /// Unlike OkHttp, whose response body can be read only once, this stub keeps the bytes, so
        /// Bytes() and String() can be called again and give the same result.
        /// </summary>
        public byte[] Bytes() => _bytes;

        // The body decoded with the charset of its Content-Type, UTF-8 if none is named.
        public string String()
        {
            Encoding encoding;
            try { encoding = _charset == null ? Encoding.UTF8 : Encoding.GetEncoding(_charset.Trim('"')); }
            catch (ArgumentException) { encoding = Encoding.UTF8; }
            return encoding.GetString(_bytes);
        }
    }
}
