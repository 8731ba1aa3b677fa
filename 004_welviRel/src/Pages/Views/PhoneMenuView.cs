using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// The side bar menu on a phone, below the web view.
    /// </summary>
    public class PhoneMenuView : ContentView
    {
        readonly MenuViewHelper _menuViewHelper;

        public PhoneMenuView(MenuViewHelper menuViewHelper)
        {
            _menuViewHelper = menuViewHelper;
        }
    }
}
