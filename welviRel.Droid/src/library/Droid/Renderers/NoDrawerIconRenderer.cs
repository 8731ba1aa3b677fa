/*
 * Renders every ContentMasterPage on Android and, when IC.TabBarApp is true, clears the toolbar's
 * navigation icon after each layout pass. The toolbar is taken from the hosting context through
 * the nested IGetToolbar interface, and any failure is logged instead of thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using welviRel;
using welviRel.Common;
using welviRel.Controls;
using welviRel.library.Droid.Renderers;
using Android.Content;

[assembly: ExportRenderer(typeof(ContentMasterPage), typeof(NoDrawerIconRenderer))]
namespace welviRel.library.Droid.Renderers
{
    public class NoDrawerIconRenderer : MasterDetailPageRenderer
    {
        private readonly Context _context;

        public NoDrawerIconRenderer (Context context) : base(context) { _context = context; }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            if (!IC.TabBarApp)
                return;

            try
            {
                // Throws InvalidCastException when the context does not implement IGetToolbar; the
                // catch below logs it instead.
                var toolbar = ((IGetToolbar)_context).GetToolbar();

                // A null toolbar is skipped, so the icon is left as it was.
                if (toolbar != null)
                    toolbar.NavigationIcon = null;
            }
            catch (Exception ex)
            {
                Log.e("failed on OnLayout", ex, nameof(OnLayout));
            }
        }

        /// <summary>
        /// Implemented by the hosting context so this renderer can reach its toolbar.
        /// </summary>
        public interface IGetToolbar
        {
            AndroidX.AppCompat.Widget.Toolbar GetToolbar();
        }
    }
}
