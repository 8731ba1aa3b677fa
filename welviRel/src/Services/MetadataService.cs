using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using FreshMvvm;
using Newtonsoft.Json;
using welviRel.Common;
using welviRel.Dependencies;
using welviRel.Models;
using Xamarin.Forms;

namespace welviRel.Services
{
    /// <summary>
    /// Loads the tenant's settings from its metadata.
    /// </summary>
    public static class MetadataService
    {
        public const string TAG = "MDS";
        public const string SettingsPath = "/api/mobile/settings";

        static IWebClientHelper _webClient;

        /// <summary>
        /// The one settings object, shared through the FreshIOC container, so it can only be read
        /// once App has registered it.
        /// </summary>
        public static IXApplicationSettings AppSettings => FreshIOC.Container.Resolve<IXApplicationSettings>();

        public static void Init()
        {
            _webClient = DependencyService.Get<IWebClientHelper>();
        }

        /// <summary>
        /// Fills AppSettings from the tenant and sets the IC values they carry; false when the
        /// tenant can't be reached or answers with something that is not its settings.
        /// </summary>
        public static async Task<bool> LoadAsync()
        {
            try
            {
                var url = $"{IC.BaseHostUrl}{SettingsPath}?app={IC.ApplicationPrefix}&device={GlobalFunctions.DeviceType[0]}";
                var answer = await _webClient.GetDataAsync(url, new CookieCollection());
                var settings = (ApplicationSettings)AppSettings;
                JsonConvert.PopulateObject(Encoding.UTF8.GetString(answer.requestDetails), settings);

                IC.IsDrawerApp = settings.isDrawerApp;
                IC.TabBarApp = settings.tabBarApp;
                IC.CombinedApp = settings.combinedApp;
                IC.disableDrawerMenuSlideOut = settings.disableDrawerMenuSlideOut;
                IC.BarBackgroundColorAsString = settings.barBackgroundColor;
                IC.MenuIconColorAsString = settings.menuIconColor;
                IC.MenuTextColorAsString = settings.menuTextColor;
                IC.TabBarBackColorAsString = settings.tabBarBackColor;
                IC.TabBarTextColorAsString = settings.tabBarTextColor;
                IC.TabBarIconColorAsString = settings.tabBarIconColor;
                IC.TabBarSelectedForeColorAsString = settings.tabBarSelectedForeColor;
                IC.TabBarSelectedBackColorAsString = settings.tabBarSelectedBackColor;
                IC.DrawerBackImage = settings.drawerBackImage;
                return true;
            }
            catch (Exception ex)
            {
                Log.e(TAG, ex, nameof(LoadAsync));
                return false;
            }
        }
    }
}
