using System;
using Xamarin.Forms;

namespace welviRel.Controls
{
    /// <summary>
    /// A label whose links, made by HtmlLabelConverter, open when tapped.
    /// </summary>
    public class TapLabel : Label
    {
        public void TapOn(string link)
        {
            Device.OpenUri(new Uri(link));
        }
    }
}
