// Stand-in for Syncfusion.SfComboBox.XForms (not served by the registry here): the combo box
// type that App.xaml's style names, as a plain View with the FontFamily property that the
// style's Setter sets. Nothing in the app shows one.
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : View
    {
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            nameof(FontFamily), typeof(string), typeof(SfComboBox), null);

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
    }
}
