using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// The entries that the phone bar has no room for, slid out above it.
    /// </summary>
    public class PhoneMenuMoreSliderView : ContentView
    {
        public PhoneMenuMoreSliderView(MenuViewHelper menuViewHelper)
        {
            Content = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = IC.BarBackgroundColor
            };
            foreach (var item in menuViewHelper.PhoneMoreItems)
            {
                ((StackLayout)Content).Children.Add(menuViewHelper.MenuButton(item, true));
            }
        }
    }
}
