using System.Collections.Generic;
using System.Linq;
using welviRel.Common;
using welviRel.Helpers;
using welviRel.Services;
using welviRel.Dependencies;
using welviRel.Models;
using Xamarin.Forms;

namespace welviRel.Pages.Views
{
    /// <summary>
    /// Builds the menu's entries, with their images, for the drawer and the side bar views.
    /// </summary>
    public class MenuViewHelper
    {
        readonly MainPage _mainPage;
        readonly string[] _deviceType;

        /// <summary>
        /// mainPage may be null when only the entries are wanted.
        /// </summary>
        public MenuViewHelper(MainPage mainPage, string[] deviceType)
        {
            _mainPage = mainPage;
            _deviceType = deviceType;
        }

        /// <summary>
        /// One result per menu entry, in menu order.
        /// </summary>
        public ICollection<DownloadImageResult> GenerateImageList()
        {
            return LoginService.Menu.Select(item => new DownloadImageResult
            {
                MenuItem = item,
                DrawerMenuData = StringHelper.HasValue(item.hamburgerMenuImage)
                    ? GlobalFunctions.LoadImageDataFromUrl(GlobalFunctions.GetSimpleImageURL(IC.BaseHostUrl, item.hamburgerMenuImage))?.Data
                    : null
            }).ToList();
        }

        /// <summary>
        /// How many entries the phone's bar shows; with more, the last place opens the rest.
        /// </summary>
        public const int PhoneBarEntries = 4;

        public List<SimpleMenuItem> MenuItems => LoginService.Menu;

        public bool PhoneBarHasMore => MenuItems.Count > PhoneBarEntries;

        public IEnumerable<SimpleMenuItem> PhoneBarItems => PhoneBarHasMore ? MenuItems.Take(PhoneBarEntries - 1) : MenuItems;

        public List<SimpleMenuItem> PhoneMoreItems => MenuItems.Skip(PhoneBarEntries - 1).ToList();

        /// <summary>
        /// A button for the entry: log out asks first; in the slider an entry opens its page and
        /// closes the slider.
        /// </summary>
        public Button MenuButton(SimpleMenuItem item, bool inSlider)
        {
            var button = new Button { Text = item.label, TextColor = IC.MenuTextColor, BackgroundColor = IC.BarBackgroundColor };
            button.Clicked += (s, e) =>
            {
                if (item.name == SimpleMenuItem.LogoutMenuAction)
                    _mainPage.LogOutButtonPop();
                else if (inSlider)
                    _mainPage.CreateMenuItemButtonClickForURLMenu(item);
                else
                    _mainPage.CreateMenuItemButtonClickForURL(item);
            };
            return button;
        }

        /// <summary>
        /// The phone bar's last button: opens or closes the slider with the other entries.
        /// </summary>
        public Button MoreButton()
        {
            var button = new Button { Text = IC.TabBarMoreButtonTitle, TextColor = IC.MenuTextColor, BackgroundColor = IC.BarBackgroundColor };
            button.Clicked += (s, e) => _mainPage.CreateNavigationSlideOut(PhoneMoreItems, IC.BaseHostUrl);
            return button;
        }
    }
}
