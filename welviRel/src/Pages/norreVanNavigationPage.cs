using Xamarin.Forms;

namespace welviRel.Pages
{
    /// <summary>
    /// The navigation page that holds MainPage in the drawer's detail.
    /// </summary>
    public class norreVanNavigationPage : NavigationPage
    {
        public norreVanNavigationPage(Page root) : base(root)
        {
        }
    }
}
