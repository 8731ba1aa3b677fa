using Xamarin.Forms;

namespace welviRel.Pages
{
    /// <summary>
    /// The first page App shows.
    /// </summary>
    public class SplashPage : ContentPage
    {
        public SplashPage()
        {
        }
    }
}
