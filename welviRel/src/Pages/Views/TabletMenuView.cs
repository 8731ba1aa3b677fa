using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// The side bar menu on a tablet, left of the web view.
    /// </summary>
    public class TabletMenuView : ContentView
    {
        public TabletMenuView(MenuViewHelper menuViewHelper)
        {
            var list = new StackLayout { Spacing = 0, WidthRequest = 220, BackgroundColor = IC.BarBackgroundColor };
            foreach (var item in menuViewHelper.MenuItems)
            {
                list.Children.Add(menuViewHelper.MenuButton(item, false));
            }
            Content = list;
        }
    }
}
