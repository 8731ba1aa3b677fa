/*
 * Sets up the app's drawer shell, with a menu page as the master and a navigation page around one
 * main page as the detail. NavigateOnClick closes the drawer on non-tablets, then passes the
 * tapped item to that main page as either a logout or a URL action.
 */
using welviRel.Common;
using welviRel.Models;
using welviRel.Pages.Views;
using welviRel.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace welviRel.Pages
{
    public class MainDrawerPage: BaseiXingDrawerPage
    {
        readonly MainPage _mainPage;

        /// <summary>
        /// Each construction overwrites this, so it points at the most recently built drawer.
        /// </summary>
        public static MainDrawerPage Instance { get; private set; }

        public MainDrawerPage()
        {
            Instance = this;

            Master = new MainMenuPage();

            BindingContext = new BaseViewModel
            {
                Title = IC.ApplicationName
            };

            _mainPage = new MainPage();

            var navigationPage = new norreVanNavigationPage(_mainPage);

            Detail = navigationPage;

            InvalidateMeasure();
        }

        public async Task NavigateOnClick(SimpleMenuItem menuItem)
        {
            // With no detail page, the drawer and delay steps are skipped but the item is still
            // dispatched.
            if (Detail != null)
            {
                if (Device.Idiom != TargetIdiom.Tablet)
                {
                    IsPresented = false;
                }

                // This 300 ms pause also runs on Android tablets, where the drawer was left open.
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Task.Delay(300);
                }
            }

            if (menuItem.name == SimpleMenuItem.LogoutMenuAction)
            {
                _mainPage.LogOutButtonPop();
            }
            else
            {
                _mainPage.CreateMenuItemButtonClickForURL(menuItem);
            }
        }

        public void LoadMenu()
        {
            // The cast below holds only while Master is the MainMenuPage the constructor assigned.
            var viewHelper = new MenuViewHelper(null, GlobalFunctions.DeviceType);

            var imageList = viewHelper.GenerateImageList();

            ((MainMenuPage) Master).InitMenu(imageList);
        }
    }
}
