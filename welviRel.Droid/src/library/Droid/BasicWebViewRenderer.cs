/*
 * Renders the shared web view on Android by replacing how touch events are dispatched, so that
 * each touch first tells the enclosing view hierarchy to leave the gesture to this control.
 */
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using welviRel.Controls;
using Java.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(welviRel.BasicWebView), typeof(welviRel.library.Droid.BasicWebViewRenderer))]
namespace welviRel.library.Droid
{
    public class BasicWebViewRenderer : WebViewRenderer
    {
        readonly Context _context;

        public BasicWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        public override bool DispatchTouchEvent(Android.Views.MotionEvent e)
        {
            // Keeps parent scroll views from taking touches, so the web view scrolls and zooms
            // itself.
            Parent.RequestDisallowInterceptTouchEvent(true);
            // The event still goes through normal dispatch afterwards, so the web view handles it
            // as usual; the disallow request applies to the current gesture.
            return base.DispatchTouchEvent(e);
        }
    }
}
