// Stand-in for the phone: Android.Net.Uri, parsed with System.Uri.
using System;
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        readonly System.Uri _uri;

        Uri(string text)
        {
            _text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
                throw new NullReferenceException("uriString");
            return new Uri(uriString);
        }

        // The scheme, or null for a relative reference.
        public string Scheme
        {
            get
            {
                if (_uri != null)
                    return _uri.Scheme;
                var colon = _text.IndexOf(':');
                var slash = _text.IndexOfAny(new[] { '/', '?', '#' });
                return colon > 0 && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
            }
        }

        // The decoded last segment of the path, or null when there is none (an opaque URI such
        // as "tel:123" has no path).
        public string LastPathSegment
        {
            get
            {
                string path;
                var scheme = Scheme;
                if (scheme != null)
                {
                    var rest = _text.Substring(scheme.Length + 1);
                    if (!rest.StartsWith("/"))
                        return null;
                    if (_uri != null)
                        path = _uri.AbsolutePath;
                    else
                    {
                        if (rest.StartsWith("//"))
                        {
                            var slash = rest.IndexOf('/', 2);
                            rest = slash < 0 ? "" : rest.Substring(slash);
                        }
                        path = rest.Split('?', '#')[0];
                    }
                }
                else
                    path = _text.Split('?', '#')[0];
                var last = path.Split('/').LastOrDefault(s => s.Length > 0);
                return last == null ? null : System.Uri.UnescapeDataString(last);
            }
        }

        public override string ToString() => _text;
    }
}
