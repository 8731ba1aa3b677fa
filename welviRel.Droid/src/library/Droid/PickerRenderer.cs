/*
 * Replaces the Android renderer for every Xamarin.Forms Picker. When noUnderlineEntryField is
 * true, it makes the control's background transparent, reading the setting once like
 * EntryRenderer.
 */
using Android.Content;
using Android.Graphics;
using welviRel.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(welviRel.library.Droid.PickerRenderer))]
namespace welviRel.library.Droid
{
    public class PickerRenderer : Xamarin.Forms.Platform.Android.PickerRenderer
    {
        /// <summary>
        /// Kept separately from EntryRenderer's cached copy, but it is read from the same setting.
        /// </summary>
        static bool? noUnderlineEntryField = null;
        readonly Context _context;

        public PickerRenderer(Context context) : base(context)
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

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // Unlike EntryRenderer, this runs on every element change and does not check Control
            // for null.
            if (NoUnderlineEntryField)
            {
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
