/*
 * Replaces the Android renderer for every Xamarin.Forms Entry. It centres text vertically and,
 * when the app setting noUnderlineEntryField is true, makes the background transparent, which
 * hides the underline.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using welviRel.Controls;
using welviRel.Services;
using Switch = Android.Widget.Switch;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(welviRel.library.Droid.EntryRenderer))]
namespace welviRel.library.Droid
{
    public class EntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
    {
        /// <summary>
        /// Null until first read. It is then cached for the process and shared by every Entry
        /// renderer.
        /// </summary>
        static bool? noUnderlineEntryField = null;
        readonly Context _context;

        public EntryRenderer(Context context) : base(context)
        {
            _context = context;
        }

        static bool NoUnderlineEntryField {
            get {
                if (!noUnderlineEntryField.HasValue)
                    noUnderlineEntryField = ParseHelper.GetBool(MetadataService.AppSettings.noUnderlineEntryField);
                return noUnderlineEntryField.Value;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {
                // Styling is applied only when the renderer first gets an element, not when the
                // element is replaced.
                if (e.OldElement == null)
                {
                    Control.Gravity = Android.Views.GravityFlags.CenterVertical;
                    if (NoUnderlineEntryField) {
                        Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    }
                }
            }
        }
    }
}
