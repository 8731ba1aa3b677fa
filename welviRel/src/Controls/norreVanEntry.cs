using Xamarin.Forms;

namespace welviRel.Controls
{
    /// <summary>
    /// The app's text entry; App.xaml styles its font.
    /// </summary>
    public class norreVanEntry : Entry
    {
    }
}
