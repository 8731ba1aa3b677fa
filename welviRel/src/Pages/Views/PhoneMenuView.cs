/*
 * Lays the phone's menu out as one horizontal row of buttons. With six entries, the first three
 * appear and a fourth More button opens the rest; with four or fewer entries, all of them appear
 * and there is no More button.
 */
using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// The side bar menu on a phone, below the web view.
    /// </summary>
    public class PhoneMenuView : ContentView
    {
        public PhoneMenuView(MenuViewHelper menuViewHelper)
        {
            var bar = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, BackgroundColor = IC.BarBackgroundColor };
            foreach (var item in menuViewHelper.PhoneBarItems)
            {
                bar.Children.Add(menuViewHelper.MenuButton(item, false));
            }
            if (menuViewHelper.PhoneBarHasMore)
            {
                bar.Children.Add(menuViewHelper.MoreButton());
            }
            Content = bar;
        }
    }
}
