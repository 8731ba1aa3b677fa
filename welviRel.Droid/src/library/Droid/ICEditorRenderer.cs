/*
 * Renders ICEditorInternal editors on Android with no background or outer spacing. It also limits
 * typed input to the editor's MaxLength.
 */
using Android.Content;
using welviRel.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Switch = Android.Widget.Switch;
using Android.Widget;
using Android.Text;

[assembly: Xamarin.Forms.ExportRenderer(typeof(welviRel.Controls.ICEditorInternal), typeof(welviRel.library.Droid.ICEditorRenderer))]
namespace welviRel.library.Droid
{
    public class ICEditorRenderer : EditorRenderer
    {
        readonly Context _context;

        public ICEditorRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            var editText = Control;
            var editor = e.NewElement as ICEditorInternal;

            // Plain Editors, and renders that have no native control yet, are left untouched.
            if (editText == null || editor == null)
                return;

            // Removing the background also removes the default underline.
            editText.Background = null;

            // The same zero-margin parameters are applied to both this renderer and the EditText.
            // Padding is zeroed on both, then set on the text view alone.
            var newParams = new MarginLayoutParams(editText.LayoutParameters);
            newParams.SetMargins(0, 0, 0, 0);
            LayoutParameters = newParams;
            editText.LayoutParameters = newParams;
            editText.SetPadding(0, 0, 0, 0);
            SetPadding(0, 0, 0, 0);
            // Values are in raw pixels, so the visible inset differs with screen density.
            editText.SetPadding(20, 10, 20, 10);

            // Replaces any existing input filters. MaxLength is read only when the element is
            // attached.
            editText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(editor.MaxLength) });
        }
    }
}
