/*
 * Registered as the Android renderer for every Xamarin.Forms ListView, it gives the native list no
 * selection highlight and a transparent cache colour hint, logging instead of throwing if either
 * call fails.
 */
using welviRel.Common;
using welviRel.library.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Widget;

[assembly: ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(CustomListViewRenderer))]
namespace welviRel.library.Droid.Controls
{
    public class CustomListViewRenderer : ListViewRenderer
    {
        public CustomListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            // Skips styling when the base renderer has produced no native list.
            if (Control == null) return;

            try
            {
                Control.SetSelector(global::Android.Resource.Color.Transparent);
                Control.CacheColorHint = Xamarin.Forms.Color.Transparent.ToAndroid();
            }
            catch (System.Exception ex)
            {
                Log.e("RND", ex, nameof(OnElementChanged));
            }
        }
    }
}
