using System.Collections.Generic;
using System.Linq;
using welviRel.Common;
using welviRel.Helpers;
using welviRel.Services;
using welviRel.Dependencies;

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
    }
}
