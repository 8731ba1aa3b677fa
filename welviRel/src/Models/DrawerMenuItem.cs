using welviRel.Dependencies;
using welviRel.Helpers;
using Xamarin.Forms;

namespace welviRel.Models
{
    /// <summary>
    /// One entry of the drawer menu.
    /// </summary>
    public class DrawerMenuItem
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string ShortTitle { get; set; }

        public ImageSource DrawerMenuImageSource { get; set; }

        /// <summary>
        /// One icon glyph, or empty.
        /// </summary>
        public string Icon { get; set; }

        public Image Image { get; set; }

        public Color IconColor { get; set; }

        public Color TextColor { get; set; }

        public DownloadImageResult MenuDetails { get; set; }

        /// <summary>
        /// The short title when there is one, for the tab bar.
        /// </summary>
        public string ShortTitleOrTitle => StringHelper.HasValue(ShortTitle) ? ShortTitle : Title;

        // The names the drawer's XAML binds to.
        public string DrawerTitle => Title;

        public string DrawerIcon => Icon;
    }
}
