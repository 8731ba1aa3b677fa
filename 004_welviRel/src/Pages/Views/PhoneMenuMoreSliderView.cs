using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// The slide-out list of the menu entries that do not fit on a phone's side bar.
    /// </summary>
    public class PhoneMenuMoreSliderView : ContentView
    {
        readonly MenuViewHelper _menuViewHelper;

        public PhoneMenuMoreSliderView(MenuViewHelper menuViewHelper)
        {
            _menuViewHelper = menuViewHelper;
        }
    }
}
