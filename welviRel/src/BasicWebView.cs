/*
 * A Xamarin.Forms WebView subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace welviRel
{
	public class BasicWebView : WebView
	{
		public BasicWebView()
		{

		}
	}
}
