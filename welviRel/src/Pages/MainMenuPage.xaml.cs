/*
 * Builds the side drawer menu from downloaded menu data and turns taps into navigation through the
 * drawer page and a registered index callback. InitMenu fills two parallel lists, the menu entries
 * and their lower-cased URLs, so a URL's position is also its entry's position. SelectFirstEntry,
 * IsFirstUrl and SetSelected index into those lists, so InitMenu has to run before them.
 * OnAppearing applies header logo spacing, the title and the background once per page instance,
 * and a login message runs it again. The static Instance always points at the most recently built
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using welviRel.Common;
using welviRel.Controls;
using welviRel.Dependencies;
using welviRel.Helpers;
using welviRel.Models;
using welviRel.Services;
using welviRel.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace welviRel.Pages
{
    public partial class MainMenuPage : ContentPage
    {
        /// <summary>
        /// Resolved in the constructor only outside design mode; otherwise it stays null, and
        /// OnAppearing still reads TenantName from it.
        /// </summary>
        private readonly ILoginResult _loginResult;
        /// <summary>
        /// Last entry selected other than logout, put back when logout is tapped so the highlight
        /// does not move onto logout.
        /// </summary>
        private DrawerMenuItem CurrentSelected;
        /// <summary>
        /// Set just before a programmatic SelectedItem change, so the ItemSelected event that
        /// change raises is ignored and the flag is cleared.
        /// </summary>
        private bool manualSelect;
        private BaseViewModel ViewModel => (BaseViewModel)BindingContext;
        public static MainMenuPage Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Guards so that repeated OnAppearing runs, including those from login messages, add the
        /// padding only once instead of growing the margins each time.
        /// </summary>
        bool topMarginApplied;
        bool logoTopMarginApplied;
        public List<DrawerMenuItem> MenuEntries
        {
            get { return menuItems; }
        }
        List<DrawerMenuItem> menuItems;

        /// <summary>
        /// Gets the entry index and a flag: true when the index came from a URL match, false when
        /// it came from a tap.
        /// </summary>
        Action<int, bool> _menuChangesCallback;
        /// <summary>
        /// Positions match menuItems for the URLs InitMenu adds; AddTopLevel appends further URLs
        /// after those.
        /// </summary>
        List<string> _menuUrls = new List<string>();
        public List<string> MenuUrls { get { return _menuUrls; } }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list takes the top padding itself only while the logo is hidden, so the gap
            // stays without a logo.
            if (ViewModel.DrawerHeaderLogoPaddingTop > 0 && ViewModel.DrawerHeaderLogoHidden && !topMarginApplied)
            {
                topMarginApplied = true;
                var newTopMargin = ListViewMenu.Margin;
                newTopMargin.Top += ImageHelper.GetRealWidth(ViewModel.DrawerHeaderLogoPaddingTop);
                ListViewMenu.Margin = newTopMargin;
            }

            if (!ViewModel.DrawerHeaderLogoHidden && StringHelper.HasValue(ViewModel.DrawerHeaderLogo) && !logoTopMarginApplied)
            {
                logoTopMarginApplied = true;
                var newLogoMargin = DrawerLogo.Margin;
                newLogoMargin.Left += ImageHelper.GetRealWidth(ViewModel.DrawerHeaderLogoPaddingX);
                newLogoMargin.Right += ImageHelper.GetRealWidth(ViewModel.DrawerHeaderLogoPaddingRight);
                newLogoMargin.Top += ImageHelper.GetRealWidth(ViewModel.DrawerHeaderLogoPaddingTop);
                newLogoMargin.Bottom += ImageHelper.GetRealWidth(ViewModel.DrawerHeaderLogoPaddingBottom);
                DrawerLogo.Margin = newLogoMargin;
                // A height of -1 means none is set; the SizeChanged handler then derives it from
                // the aspect ratio, e.g. a 300-wide container and a 600x200 image give 300*200/600
                // = 100.
                if (ViewModel.DrawerHeaderLogoHeight != -1)
                {
                    DrawerLogo.HeightRequest = ImageHelper.GetRealWidth(ViewModel.DrawerHeaderLogoHeight);
                }

                DrawerLogo.HorizontalOptions = ViewModel.DrawerHeaderLogoAlignment;
                var imageData = GlobalFunctions.LoadImageDataFromUrl(
                        GlobalFunctions.GetSimpleImageURL(IC.BaseHostUrl, ViewModel.DrawerHeaderLogo));
                if (imageData?.Image != null)
                {
                    LogoContainer.SizeChanged += (s, e) =>
                    {
                        if (ViewModel.DrawerHeaderLogoHeight == -1)
                        {
                            DrawerLogo.HeightRequest = LogoContainer.Width * imageData.Height / imageData.Width;
                        }
                    };

                    // The factory wraps the same bytes in a new MemoryStream on every call, so the
                    // image can be read again.
                    DrawerLogo.Source = new StreamImageSource() { Stream = token => Task.FromResult<System.IO.Stream>(new System.IO.MemoryStream(imageData.Data)) };
                }
            }

            // The tenant name replaces the title unless the app is a tab-bar app that is not
            // combined.
            if (!IC.TabBarApp || (IC.CombinedApp))
            {
                if (StringHelper.HasValue(_loginResult.TenantName))
                {
                    ViewModel.Title = _loginResult.TenantName;
                }
            }

            if (StringHelper.HasValue(IC.DrawerBackImage))
            {
                var url = GlobalFunctions.GetSimpleImageURL(IC.BaseHostUrl, IC.DrawerBackImage);
                var imageData = GlobalFunctions.LoadImageDataFromUrl(url);

                if (imageData != null && imageData.Image != null)
                {
                    hamburgerBackgroundImage.Source = new StreamImageSource()
                    { Stream = ct => Task.FromResult<System.IO.Stream>(new System.IO.MemoryStream(imageData.Data)) };
                }
            }
            else
            {
                // With no background image, the list gets a plain white background.
                ListViewMenu.BackgroundColor = Color.White;
            }

            ViewModel.RaiseChanges($"FullName;Email;DrawerLogoVisible;FullNameVisible;EmailVisible");
        }

        /// <summary>
        /// Linear scan where the first stored URL that begins with mainUrl wins, ignoring case;
        /// e.g. "/news" matches "/news/list". A null or empty mainUrl, or no match, does nothing.
        /// </summary>
        internal void SelectMenuByUrl(string mainUrl)
        {
            if (StringHelper.HasValue(mainUrl))
            {
                for (int i = 0; i < _menuUrls.Count; i++)
                {
                    if (_menuUrls[i].StartsWith(mainUrl, StringComparison.CurrentCultureIgnoreCase))
                    {
                        _menuChangesCallback?.Invoke(i, true);
                        return;
                    }
                }
            }
        }

        public MainMenuPage()
        {
            var effect = Effect.Resolve("EvlaTo.SafeAreaPaddingEffect");
            Effects.Add(effect);

            InitializeComponent();

            // The page this one replaces stops taking login changes.
            if (Instance != null)
            {
                // The old page stops getting LoginStateChanged, so only the newest page reacts.
                MessagingCenter.Unsubscribe<MC>(Instance, "LoginStateChanged");
            }
            Instance = this;

            if (!DesignMode.IsDesignModeEnabled)
            {
                _loginResult = FreshIOC.Container.Resolve<ILoginResult>();

                this.BindingContext = new BaseViewModel()
                {
                    Title = StringHelper.HasValue(_loginResult.TenantName) ? _loginResult.TenantName : IC.ApplicationName,
                    Icon = "slideout.png",
                };

                // Calls OnAppearing directly to reapply the title and raise the changes; the
                // margin flags keep the padding from being added twice.
                MessagingCenter.Subscribe<MC>(this, "LoginStateChanged", (sender) =>
                {
                    if (_loginResult.IsAuthenticated)
                    {
                        OnAppearing();
                    }
                });
            }
        }

        public void InitMenu(ICollection<DownloadImageResult> menuList)
        {
            // A new list is made on every call and then bound to the ListView.
            menuItems = new List<DrawerMenuItem>();
            // The list is cleared in place, since the web view holds it as its top-level URLs.
            _menuUrls.Clear();

            foreach (DownloadImageResult data in menuList)
            {
                // Icon is empty when none is given, kept as is when it is one character, or else
                // parsed as a hex code and cast to char, e.g. "f015" gives char 0xF015; a value
                // that is not hex makes int.Parse throw.
                menuItems.Add(new DrawerMenuItem()
                {
                    Name = data.MenuItem.name,
                    Title = data.MenuItem.label,
                    ShortTitle = data.MenuItem.shortTitle,
                    DrawerMenuImageSource = data.DrawerMenuImageSource,
                    Icon = StringHelper.IsNullOrEmpty(data.MenuItem.fontAwesomeIcon) ? "" :
                    data.MenuItem.fontAwesomeIcon.Length == 1 ? data.MenuItem.fontAwesomeIcon :
                    ((char)int.Parse(data.MenuItem.fontAwesomeIcon, System.Globalization.NumberStyles.HexNumber)).ToString(),
                    Image = data.Image,
                    IconColor = IC.MenuIconColor,
                    TextColor = IC.MenuTextColor,
                    MenuDetails = data
                });

                // URLs are stored lower-cased, at the same positions as their menu items.
                _menuUrls.Add(data.MenuItem.Url.ToLowerInvariant());
           }

            // The handler is detached before it is attached again, so a second InitMenu call does
            // not subscribe it twice; on the first call ItemsSource is still null.
            if (ListViewMenu.ItemsSource != null)
                ListViewMenu.ItemSelected -= ListViewItemSelected;

            // Init Menu
            ListViewMenu.ItemsSource = menuItems;
            ListViewMenu.ItemSelected += ListViewItemSelected;

        }

        public void SelectFirstEntry()
        {
            // Throws if the menu has no entries.
            CurrentSelected = menuItems[0];
            ListViewMenu.SelectedItem = CurrentSelected;
        }

        public bool IsFirstUrl(string url)
        {
            // First throws if no URLs are stored yet.
            return url.StartsWith(_menuUrls.First(), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Appended after the menu's URLs, so the positions of menu entries stay the same.
        /// </summary>
        public void AddTopLevel(string url)
        {
            _menuUrls.Add(url.ToLowerInvariant());
        }

        async void ListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // This also catches the event raised when the selection is reset to null at the end of
            // a tap.
            if (ListViewMenu.SelectedItem == null || manualSelect)
            {
                manualSelect = false;
                return;
            }
            var item = (DrawerMenuItem)e.SelectedItem;
            // Logout puts the previous highlight back, and manualSelect hides the event that
            // raises; navigation still goes ahead below.
            if (item.MenuDetails.MenuItem.name == SimpleMenuItem.LogoutMenuAction)
            {
                manualSelect = true;
                ListViewMenu.SelectedItem = CurrentSelected;
            }
            else
                CurrentSelected = item;
            // The index in ItemsSource is also the position of the entry's URL in _menuUrls.
            var index = ((List<DrawerMenuItem>)ListViewMenu.ItemsSource).IndexOf(item);
            _menuChangesCallback?.Invoke(index, false);
            await MainDrawerPage.Instance.NavigateOnClick(item.MenuDetails.MenuItem);

            // Clearing lets the same entry be tapped again; the event this raises returns early
            // because SelectedItem is null.
            ListViewMenu.SelectedItem = null;
        }

        public void RegisterForMenuChanges(Action<int, bool> action)
        {
            // Holds only one callback; each call replaces the one before.
            _menuChangesCallback = action;
        }

        public void SetSelected(int index)
        {
            // Runs on the main thread; because manualSelect is not set, this selection goes
            // through ListViewItemSelected just as a tap does.
            Device.BeginInvokeOnMainThread(() => ListViewMenu.SelectedItem = menuItems[index]);
        }
    }
}
