using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// The side bar menu on a tablet, left of the web view.
    /// </summary>
    public class TabletMenuView : ContentView
    {
        readonly MenuViewHelper _menuViewHelper;

        public TabletMenuView(MenuViewHelper menuViewHelper)
        {
            _menuViewHelper = menuViewHelper;
        }
    }
}
