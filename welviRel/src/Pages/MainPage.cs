/*
 * Hosts the app's web content in a hybrid web view behind a login modal, and builds the chrome
 * around it: a side or drawer menu, an optional bottom tab bar, and toolbar back-button and colour
 * overrides driven by JavaScript commands from the page. The constructor creates the web view and
 * subscribes to login-state and timeout messages. OnAppearing pushes a LoginPage while the user is
 * unauthenticated, giving it callbacks that detach the web view and then warm cached URLs. Once
 * the user is authenticated, PrepareMainPage assembles the layout and opens either the
 * interstitial page or the first menu entry. The child count and positions in _mainLayout act as
 * shared structural state. The segmented-control flags keep the tab bar and the menu page from
 * re-triggering each other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using welviRel.Common;
using welviRel.Controls;
using welviRel.Dependencies;
using welviRel.Helpers;
using welviRel.Models;
using welviRel.Pages.Views;
using welviRel.Services;
using welviRel.ViewModels;

namespace welviRel.Pages
{
	public class MainPage : BaseiXingPage
	{
		public const string TAG = "MP";
		public const string TAGJS = "JSC";
		/// <summary>
		/// Visible tab segments. With a More button, four menu entries plus the More segment fill
		/// them. For example, seven menu entries give segments 0–3, then More, with entries 4–6
		/// placed in segmentedControlMoreEntries.
		/// </summary>
		public const int MaxSegmentControlEntries = 5;

		/// <summary>
		/// The most recently constructed page. The constructor unsubscribes the previous instance
		/// so only one page reacts to login and timeout messages.
		/// </summary>
		public static MainPage instance;
		readonly Image _backgroundImage;
		SfSegmentedControl segmentedControl;
		BoxView iPhoneViewSpacer;
		/// <summary>
		/// Number of segments shown, including the More segment when it is present.
		/// </summary>
		int segmentedControlLength = 0;
		/// <summary>
		/// True while code itself assigns SelectedIndex, so the resulting selection handling
		/// returns early instead of echoing back to the menu page.
		/// </summary>
		bool segmentedControlManualSelect = false;
		bool segmentedControlHasMore = false;
		bool segmentedControlMoreIndex = false;
		/// <summary>
		/// Set once the transparent overlay button for More has been added. PrepareMainPage resets
		/// it for each new segmented control.
		/// </summary>
		bool segmentedControlButtonSetup = false;
		List<DrawerMenuItem> segmentedControlMoreEntries;
		/// <summary>
		/// Title restored by the ResetTitle JavaScript command. SetPageTitleData keeps it in step
		/// with the menu title.
		/// </summary>
		string saveTitle;
		bool appBarIsSetup = false;

		readonly string[] _deviceType;
		public StackLayout _mainLayout;
		public View _menuView;
		public HybridWebView _webView;
		/// <summary>
		/// While set, menu URL clicks are ignored. OnWebViewNavigated clears it when the first menu
		/// URL is reached.
		/// </summary>
		bool _handlingInterstitialWebPage = false;

		public MainPage()
		{
			_deviceType = GlobalFunctions.DeviceType;
			// The page this one replaces stops taking login changes and timeouts.
			if (instance != null)
			{
				MessagingCenter.Unsubscribe<MC>(instance, "LoginStateChanged");
				MessagingCenter.Unsubscribe<MC>(instance, "TimedOut");
			}
			instance = this;

			_mainLayout = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			// Phones stack vertically so the menu sits below the content. Other devices lay out
			// horizontally with the menu beside it.
			if (String.Compare(_deviceType[0], "iphone") == 0 || String.Compare(_deviceType[0], "androidphone") == 0)
			{
				_mainLayout.Orientation = StackOrientation.Vertical;
			}
			else
			{
				_mainLayout.Orientation = StackOrientation.Horizontal;
			}

			_backgroundImage = new Image { Source = IC.LoadingImage, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

			BackgroundColor = _applicationSettings.loginPageBackgroundColor != null ? Color.FromHex(_applicationSettings.loginPageBackgroundColor) : Color.Transparent;

			// The loading image stays as Content until SetupTabbarIfNeeded replaces it with the
			// real layout.
			Content = _backgroundImage;

			_webView = new HybridWebView
			{
				HorizontalOptions = LayoutOptions.Start,
			};
			_webView.Navigated += OnWebViewNavigated;
			// Reads MainMenuPage.Instance, so the menu page must already exist when this page is
			// constructed.
			_webView.RegisterTopLevelUrls(MainMenuPage.Instance.MenuUrls);

			MessagingCenter.Subscribe<MC>(this, "LoginStateChanged", OnLoginStateChanged);
			MessagingCenter.Subscribe<MC>(this, "TimedOut", OnTimedOut);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Nothing happens while a login is running, so no second login modal is pushed and the
			// page is not built mid-login.
			if (LoginPage.LoginInProgress)
			{
				return;
			}
			if (!_loginResult.IsAuthenticated)
			{
				_mainLayout.Children.Clear();
				// The login page is pushed only when no modal is showing, which avoids stacking
				// duplicate login pages.
				if (Navigation.ModalStack.Count == 0)
				{
					Action<StackLayout> preStartup = (StackLayout layout) =>
					{
						layout.Children.Remove(_webView);
						_webView.Uri = null;
					};
					// Re-adds the web view at zero height and loads the comma-separated cachingURL
					// entries one by one. Entries are appended to BaseHostUrl untrimmed.
					Action<StackLayout> postStartup = (StackLayout layout) =>
					{
						if (!string.IsNullOrWhiteSpace(_applicationSettings.cachingURL))
						{
							string[] urls = _applicationSettings.cachingURL.Split(new[] { ',' });
							var urlsToCache = new Queue<string>();
							foreach (var url in urls)
							{
								urlsToCache.Enqueue(url);
							}

							_webView.HeightRequest = 0;
							layout.Children.Add(_webView);

							if (urlsToCache.Count > 1)
							{
								_webView.NavigationEndedSuccess = (e) =>
								{
									if (urlsToCache.Count <= 1 || _loginResult.IsAuthenticated)
									{
										_webView.NavigationEndedSuccess = null;
									}
									if (!_loginResult.IsAuthenticated)
									{
										_webView.NavigateTo(IC.BaseHostUrl + urlsToCache.Dequeue(), false, true);
									}
								};
							}
							_webView.NavigateTo(IC.BaseHostUrl + urlsToCache.Dequeue(), false, true);
						}
						else
						{
							layout.Children.Add(_webView);
						}
					};
					var loginPage = new LoginPage(preStartup, postStartup, !LoginPage.LogoutInProgressOrSkipShowTouchId);
					Navigation.PushModalAsync(loginPage, false);
				}
			}
			else if (_mainLayout == null || _mainLayout.Children.Count == 0)
			{
				PrepareMainPage();
			}
		}

		/// <summary>
		/// Order matters: AddNavBar creates _menuView before ShowNavBar places it, and
		/// SetupTabbarIfNeeded wraps the finished _mainLayout and sets Content last. All of this
		/// runs between showing and hiding the loading page.
		/// </summary>
		private void PrepareMainPage()
		{
			DependencyService.Get<ILoadingPageService>().ShowLoadingPage(null);
			// Allows the More overlay button to be added to the segmented control built below.
			segmentedControlButtonSetup = false;

			var menuViewHelper = new MenuViewHelper(this, GlobalFunctions.DeviceType);
			AddNavBar(menuViewHelper);
			ShowNavBarAndWebView();
			LoadMainPage();

			SetupTabbarIfNeeded();

			DependencyService.Get<ILoadingPageService>().HideLoadingPage();

			// Detached first, so preparing the page again after a new login adds it once.
			_webView.HistoryChanged -= _webView_HistoryChanged;
			_webView.HistoryChanged += _webView_HistoryChanged;

			_webView.RegisterJavaScriptAction(HandleJavaScriptAction);
			// Breaks into an attached debugger when the menu page is missing, since the lines
			// below use it.
			if (MainMenuPage.Instance == null)
			{
				Debugger.Break();
			}
			// The interstitial URL is registered as top level and loaded. The flag then blocks
			// menu clicks until the first menu URL loads.
			if (_loginResult.HasInterstitialWebPage)
			{
				_handlingInterstitialWebPage = true;
				var url = GetFullUrl(_loginResult.InterstitialWebPage);
				MainMenuPage.Instance.AddTopLevel(url);
				_webView.NavigateTo(url, false, false);
			}
			else
			{
				// A previous user's unfinished interstitial page no longer blocks the menu.
				_handlingInterstitialWebPage = false;
				MainMenuPage.Instance.SelectFirstEntry();
			}
		}

		/// <summary>
		/// Plain concatenation: base "H" and "/welcome" give "H/welcome", with no slash added or
		/// removed.
		/// </summary>
		private string GetFullUrl(string url)
		{
			return string.Format("{0}{1}", IC.BaseHostUrl, url);
		}

		/// <summary>
		/// Expects JSON carrying Command and Parameter. Any exception from parsing or from a
		/// handler is logged with the raw string and not rethrown.
		/// </summary>
		private void HandleJavaScriptAction(string dataStr)
		{
			try
			{
				var data = JsonConvert.DeserializeObject<JsCommand>(dataStr);
				switch (data.Command)
				{
					case JsCommand.SetTitle:
						SetPageTitle(data.Parameter);
						break;
					case JsCommand.ResetTitle:
						ResetPageTitle();
						break;
					case JsCommand.SetBackButton:
						SetBackButton(data.Parameter);
						break;
					case JsCommand.ResetBackButton:
						ResetBackButton();
						break;
					case JsCommand.SetNavTextColor:
						SetNavigationBarTextColor(data.Parameter);
						break;
					case JsCommand.ResetNavTextColor:
						ResetNavigationBarTextColor();
						break;
					case JsCommand.TabBarVisibility:
						TabBarVisibility(data.Parameter);
						break;
					case JsCommand.TabBarSelect:
						// Logs the warning on every TabBarSelect, then selects. A non-numeric
						// parameter makes int.Parse throw into the catch below.
						Log.d(TAGJS, string.Format("WARNING: command {0} can never be submitted with a REDIRECT command, you must choose one or the other", data.Command));
						SelecTabBarEntryAsync(int.Parse(data.Parameter)).NoWarning();
						break;
					default:
						Log.d(TAGJS, string.Format("command {0} not recognized", data.Command));
						break;
				}
			}
			catch (Exception e)
			{
				Log.e(TAGJS, string.Format("error parsing [{0}]", dataStr));
				Log.e(TAGJS, e, "HandleJavaScriptAction");
			}
		}

		private void SetPageTitle(string parameter)
		{
			Title = parameter;
		}

		private void ResetPageTitle()
		{
			Title = saveTitle;
		}

		private void SetBackButton(string parameter)
		{
			try
			{
				// The parameter is itself JSON with a Text field. The refresh is posted to the
				// main thread, unlike the other handlers, which refresh directly.
				var data = JsonConvert.DeserializeObject<JsBackButtonParameter>(parameter);
				IC.OverrideBackButtonText = data.Text;
				Device.BeginInvokeOnMainThread(() => { RefreshToolBar(); });
			}
			catch (Exception e)
			{
				Log.e(TAGJS, string.Format("error parsing back button parameter [{0}]", parameter));
				Log.e(TAGJS, e, "SetBackButton");
			}
		}

		private void ResetBackButton()
		{
			IC.OverrideBackButtonText = IC.DefaultBackButtonText;
			RefreshToolBar();
		}

		private void SetNavigationBarTextColor(string parameter)
		{
			try
			{
				// Errors from parsing the colour or refreshing the toolbar are logged, and the
				// override keeps its previous value if FromHex throws.
				IC.OverrideNavigationTextColor = Color.FromHex(parameter);
				RefreshToolBar();
			}
			catch (Exception e)
			{
				Log.e(TAGJS, string.Format("error parsing color [{0}]", parameter));
				Log.e(TAGJS, e, "SetNavigationBarTextColor");
			}
		}

		private void ResetNavigationBarTextColor()
		{
			IC.OverrideNavigationTextColor = IC.DefaultNavigationTextColor;
			RefreshToolBar();
		}

		private void TabBarVisibility(string parameter)
		{
			// Only the exact strings "show" and "hide" are accepted. The safe-area spacer is
			// toggled together with the bar.
			if (parameter == "show")
			{
				segmentedControl.IsVisible = true;
				iPhoneViewSpacer.IsVisible = true;
			}
			else if (parameter == "hide")
			{
				segmentedControl.IsVisible = false;
				iPhoneViewSpacer.IsVisible = false;
			}
			else
			{
				Log.e(TAGJS, string.Format("TabBarVisibility bad parameter [{0}]", parameter));
			}
		}

		/// <summary>
		/// Tab bar apps get a grid with three rows: the main layout (star), the segmented control
		/// (auto) and a bottom safe-area spacer (auto). Without a drawer menu page, the grid holds
		/// only the layout.
		/// </summary>
		private void SetupTabbarIfNeeded()
		{
			View rootView;
			if (IC.TabBarApp)
			{
				var grid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					RowSpacing = 0,
					ColumnSpacing = 0
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				grid.Children.Add(_mainLayout, 0, 0);
				rootView = grid;

				var menuPage = (Application.Current.MainPage as MainDrawerPage)?.Master as MainMenuPage;
				if (menuPage != null)
				{
					segmentedControl = new SfSegmentedControl
					{
						VisibleSegmentsCount = MaxSegmentControlEntries,
						DisplayMode = SegmentDisplayMode.ImageWithText,
						FontIconFontSize = 22,
						SegmentCornerRadius = 0,
						Color = IC.TabBarBackColor,
						BorderThickness = 0,
						FontColor = IC.TabBarTextColor,
						FontIconFontColor = IC.TabBarIconColor,
						SelectionTextColor = IC.TabBarSelectedForeColor,
						SelectionIndicatorSettings = new SelectionIndicatorSettings
						{
							Color = IC.TabBarSelectedBackColor,
							CornerRadius = 0
						},
						FontIconFontFamily = IC.DrawerMenuIconFile
					};

					var tabBarEntries = new List<SfSegmentItem>();
					segmentedControlMoreEntries = new List<DrawerMenuItem>();
					segmentedControlLength = 0;
					foreach (var menuEntry in menuPage.MenuEntries)
					{
						// An empty icon becomes a warning glyph. A single character is used as the
						// glyph. Anything else is parsed as a hex code point, so "f015" becomes
						// char 0xF015.
						var iconFont = StringHelper.IsNullOrEmpty(menuEntry.Icon) ? FontAwesomeIcon.ExclamationTriangle : menuEntry.Icon.Length == 1 ? menuEntry.Icon : ((char)int.Parse(menuEntry.Icon, NumberStyles.HexNumber)).ToString();
						// Once the visible slots are full, later entries go to the More list.
						// Without a More button, the loop stops at five segments.
						if (IC.TabBarHasMoreButton && segmentedControlLength >= MaxSegmentControlEntries)
						{
							segmentedControlMoreEntries.Add(menuEntry);
						}
						else
						{
							tabBarEntries.Add(new SfSegmentItem { Text = menuEntry.ShortTitleOrTitle, IconFont = iconFont });
							segmentedControlLength++;
							if (!IC.TabBarHasMoreButton && segmentedControlLength == MaxSegmentControlEntries)
							{
								break;
							}
						}
						// After the fourth entry, More takes the fifth slot, but only when there
						// are more than five entries. Exactly five entries show all five with no
						// More.
						if (IC.TabBarHasMoreButton && segmentedControlLength == MaxSegmentControlEntries - 1 && menuPage.MenuEntries.Count > MaxSegmentControlEntries)
						{
							iconFont = FontAwesomeIcon.More;
							tabBarEntries.Add(new SfSegmentItem { Text = IC.TabBarMoreButtonTitle, IconFont = IC.TabBarMoreButtonIcon });
							segmentedControlLength++;
							segmentedControlHasMore = true;
						}
					}
					segmentedControl.ItemsSource = tabBarEntries;
					grid.Children.Add(segmentedControl, 0, 1);
					// The spacer height is the device's bottom safe-area margin.
					iPhoneViewSpacer = new BoxView { HeightRequest = DependencyService.Get<IDeviceInfo>().SafeAreaBottomMargin, BackgroundColor = IC.BarBackgroundColor };
					grid.Children.Add(iPhoneViewSpacer, 0, 2);

					if (IC.IsDrawerApp)
					{
						// Mirrors menu selections onto the tab bar. A system-initiated change to
						// the already selected index is skipped.
						MainMenuPage.Instance.RegisterForMenuChanges((index, systemInitiated) =>
						{
							TabBarVisibility("show");
							SetPageTitleData(menuPage.MenuEntries[index].Title);
							if (segmentedControlManualSelect || (systemInitiated && segmentedControl.SelectedIndex == index))
							{
								return;
							}
							segmentedControlManualSelect = true;
							// Indexes in the More range map to the More segment, except the logout
							// entry. With five segments, index 6 selects segment 4, while index 3
							// selects segment 3.
							if (segmentedControlHasMore && index >= segmentedControlLength - 1)
							{
								if (menuPage.MenuEntries[index].Name != SimpleMenuItem.LogoutMenuAction)
								{
									segmentedControl.SelectedIndex = segmentedControlLength - 1;
								}
							}
							else if (index < segmentedControlLength)
							{
								segmentedControl.SelectedIndex = index;
							}
							segmentedControlManualSelect = false;
						});
					}

					// On the first selection change, a transparent button one segment wide is laid
					// over the last segment. Its clicks take the More path, sized from the
					// control's Width at that moment.
					segmentedControl.SelectionChanged += async (object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e) =>
					{
						if (segmentedControlHasMore && !segmentedControlButtonSetup)
						{
							segmentedControlButtonSetup = true;
							var moreButton = new Button
							{
								WidthRequest = segmentedControl.Width / MaxSegmentControlEntries,
								HeightRequest = segmentedControl.SegmentHeight,
								HorizontalOptions = LayoutOptions.End,
								VerticalOptions = LayoutOptions.End,
								BackgroundColor = Color.Transparent
							};
							moreButton.Clicked += async (object o, EventArgs args) => await ExecuteSelectionChanged(MaxSegmentControlEntries - 1, true);
							grid.Children.Add(moreButton, 0, 1);
						}
						// Every other selection is forwarded to the menu page as the same index.
						await ExecuteSelectionChanged(e.Index, false);
					};
				}
			}
			else
			{
				rootView = _mainLayout;
			}
			SetupToolBar();
			Content = rootView;
		}

		private void SetPageTitleData(string title)
		{
			ResetBackButton();
			ResetNavigationBarTextColor();
			// With hideTitleTextOnAllPages set, the title is empty. saveTitle always matches the
			// shown title.
			Title = saveTitle = _applicationSettings.hideTitleTextOnAllPages ? String.Empty : title;
		}

		/// <summary>
		/// For More, the chosen position in the More list is added to index 4. Picking the second
		/// of entries 4–6 gives 4 + 1, so SetSelected(5).
		/// </summary>
		private async Task ExecuteSelectionChanged(int index, bool isMoreButton)
		{
			if (segmentedControlManualSelect)
			{
				return;
			}
			if (isMoreButton)
			{
				var value = await HandleMoreSelected();
				if (value < 0)
				{
					return;
				}
				MainMenuPage.Instance.SetSelected(index + value);
			}
			else
			{
				MainMenuPage.Instance.SetSelected(index);
			}
		}

		/// <summary>
		/// Returns the position of the first title equal to the chosen action, so duplicate titles
		/// resolve to the first one. Cancel, or no match, gives -1.
		/// </summary>
		private async Task<int> HandleMoreSelected()
		{
			var menuEntries = segmentedControlMoreEntries.Select(menu => menu.Title).ToArray();
			var action = await DisplayActionSheet(null, "Cancel", null, menuEntries);
			if (action != "Cancel")
			{
				var counter = 0;
				foreach (var item in menuEntries)
				{
					if (item == action)
					{
						return counter;
					}
					counter++;
				}
			}
			return -1;
		}

		/// <summary>
		/// The More segment cannot be chosen from JavaScript. An index that is already selected is
		/// forwarded directly, since assigning the same SelectedIndex is not a change. Other
		/// indexes reach the menu through SelectionChanged.
		/// </summary>
		private async Task SelecTabBarEntryAsync(int index)
		{
			if (segmentedControlManualSelect)
			{
				return;
			}
			if (segmentedControlHasMore && index == MaxSegmentControlEntries - 1)
			{
				Log.e(TAGJS, "error: can't select more button with JS");
			}
			else if (segmentedControl.SelectedIndex == index)
			{
				await ExecuteSelectionChanged(index, false);
			}
			else
			{
				segmentedControl.SelectedIndex = index;
			}
		}

		private void ShowNavBarAndWebView()
		{
			// On tablets, ShowNavBar inserts the menu at position 0, to the left of the web stack.
			// On phones, the menu is appended after the web stack.
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				ShowNavBar(false);
				ShowMainPage();
			}
			else
			{
				ShowMainPage();
				ShowNavBar(true);
			}
		}

		private void AddNavBar(MenuViewHelper menuViewHelper)
		{
			if (IC.IsDrawerApp)
			{
				var menu = menuViewHelper.GenerateImageList().FirstOrDefault();
				Device.BeginInvokeOnMainThread(
					delegate
					{
						Title = _applicationSettings.hideTitleTextOnAllPages ? null : (menu == null || menu.MenuItem == null) ? IC.ApplicationName : menu.MenuItem.label;
					});
			}
			else if (_applicationSettings.useSideBar)
			{
				if (Device.Idiom == TargetIdiom.Tablet)
				{
					_menuView = new TabletMenuView(menuViewHelper);
				}
				else
				{
					_menuView = new PhoneMenuView(menuViewHelper);
				}
			}
		}

		private void ShowNavBar(bool phone)
		{
			// The navigation bar is turned on only for drawer apps with an authenticated user, and
			// is never switched off here.
			if (!NavigationPage.GetHasNavigationBar(this))
			{
				NavigationPage.SetHasNavigationBar(this, IC.IsDrawerApp && FreshMvvm.FreshIOC.Container.Resolve<ILoginResult>().IsAuthenticated);
			}
			// The menu is added only once, and only while the layout holds fewer than two
			// children.
			if (_menuView != null && !_mainLayout.Children.Contains(_menuView) && _mainLayout.Children.Count < 2)
			{
				if (phone)
				{
					_mainLayout.Children.Add(_menuView);
				}
				else
				{
					_mainLayout.Children.Insert(0, _menuView);
				}
			}
		}

		public void Pop()
		{
			Navigation.PopAsync();
		}

		public void LogOutButtonPop()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					// On confirmation, the layout is cleared here only when a menu view exists.
					// Otherwise OnAppearing clears it on the unauthenticated path, which also
					// pushes the login page.
					var result = await DependencyService.Get<ILoadingPageService>().ShowDialog(_applicationSettings.logoutButtonMessageHeader, _applicationSettings.logoutButtonMessage, "Yes", "No");
					if (result)
					{
						if (_menuView != null)
						{
							_mainLayout.Children.Clear();
						}
						_loginResult.LogoutUser("user logged out on menu");
						_securityVeil.IsVisible = true;
						IC.ClearFirstRun();
						OnAppearing();
					}
				}
				catch (Exception e)
				{
					Log.e(TAG, e, "LogOutButtonPop");
				}
			});
		}

		/// <summary>
		/// Acts as a toggle: three children means the slider sits at index 1 and is removed.
		/// Otherwise a new slider is inserted at index 1.
		/// </summary>
		public void CreateNavigationSlideOut(List<SimpleMenuItem> listofmenuItems, string baseHostURL)
		{
			if (_mainLayout.Children.Count == 3)
			{
				_mainLayout.Children.RemoveAt(1);
				return;
			}
			var menuViewHelper = new MenuViewHelper(this, GlobalFunctions.DeviceType);
			_mainLayout.Children.Insert(1, new PhoneMenuMoreSliderView(menuViewHelper));
		}

		public void CreateMenuItemButtonClickForURLMenu(SimpleMenuItem menuItem)
		{
			// Clicks are ignored on an MFA page, during a navigation, or while the interstitial
			// page is pending.
			if (InMFAPage() || InProgress() || _handlingInterstitialWebPage)
			{
				return;
			}
			_webView.NavigateTo(menuItem.Url, false, false);
			_mainLayout.Children.RemoveAt(1);
		}

		public void CreateMenuItemButtonClickForURL(SimpleMenuItem menuItem)
		{
			if (InMFAPage() || InProgress() || _handlingInterstitialWebPage)
			{
				return;
			}
			_webView.NavigateToTopLevelMenu(menuItem.Url);
			// Removes the slider at index 1 only when it is present beside the menu and web stack.
			if (_mainLayout.Children.Count > 2)
			{
				_mainLayout.Children.RemoveAt(1);
			}
			SetPageTitleData(menuItem.label);
		}

		/// <summary>
		/// Runs once per page. It captures the navigation bar's text colour as the default. Pure
		/// tab bar apps blank the drawer menu's icon and title, disable the swipe gesture, and
		/// close the drawer whenever it opens.
		/// </summary>
		private void SetupToolBar()
		{
			if (!appBarIsSetup)
			{
				appBarIsSetup = true;
				if (Parent is norreVanNavigationPage navigationPage)
				{
					IC.DefaultNavigationTextColor = navigationPage.BarTextColor;
					IC.OverrideNavigationTextColor = IC.DefaultNavigationTextColor;
				}
				if (IC.TabBarApp && !IC.CombinedApp)
				{
					((BaseViewModel)MainMenuPage.Instance.BindingContext).Icon = null;
					((BaseViewModel)MainMenuPage.Instance.BindingContext).Title = null;
					MainDrawerPage.Instance.IsGestureEnabled = false;
					MainDrawerPage.Instance.IsPresentedChanged += (sender, e) =>
					{
						if (MainDrawerPage.Instance.IsPresented)
						{
							MainDrawerPage.Instance.IsPresented = false;
						}
					};
				}
			}
		}

		private void _webView_HistoryChanged(object sender, EventArgs e)
		{
			UpdateToolBar();
		}

		private void UpdateToolBar()
		{
			if (Parent is norreVanNavigationPage navigationPage)
			{
				navigationPage.BarTextColor = IC.OverrideNavigationTextColor;
			}
			// A back item is added only when the toolbar is empty, history allows going back, and
			// the override text is non-empty. It is removed once going back is no longer possible.
			if (ToolbarItems.Count == 0 && _webView.CanGoBack)
			{
				if (StringHelper.HasValue(IC.OverrideBackButtonText))
				{
					var item = new ToolbarItem { Text = IC.OverrideBackButtonText };
					item.Clicked += (s, a) => { _webView.GoBackOne(); };
					ToolbarItems.Add(item);
				}
			}
			else if (!_webView.CanGoBack)
			{
				ToolbarItems.Clear();
			}
		}

		private void RefreshToolBar()
		{
			// Clearing first makes changed back-button text appear, because UpdateToolBar only
			// adds an item to an empty toolbar.
			ToolbarItems.Clear();
			UpdateToolBar();
		}

		public void GotBackIfCan()
		{
			// Going back is blocked on an MFA page and during a navigation.
			if (!InMFAPage() && !InProgress())
			{
				_webView.GoBackOne();
			}
		}

		private bool InMFAPage()
		{
			// An empty pattern or a null Uri means not on an MFA page.
			return !string.IsNullOrWhiteSpace(_applicationSettings.mfaServerRegularExpression) && _webView.Uri != null && Regex.IsMatch(_webView.Uri, _applicationSettings.mfaServerRegularExpression);
		}

		private bool InProgress()
		{
			return _webView.InProgress;
		}

		private void LoadMainPage()
		{
			var fullUrl = IC.BaseHostUrl;

			if (!string.IsNullOrWhiteSpace(_applicationSettings.landingPageURL))
			{
				fullUrl += _applicationSettings.landingPageURL;
			}
			else if (_applicationSettings.useSideBar)
			{
				fullUrl += "/?IX_IPFS=true";
			}

			// The web view was created with Start alignment, so it is widened here to fill its
			// parent.
			_webView.HorizontalOptions = LayoutOptions.FillAndExpand;
			_webView.VerticalOptions = LayoutOptions.FillAndExpand;
		}

		private void ShowMainPage()
		{
			_securityVeil.BackgroundColor = _applicationSettings.loginPageBackgroundColor != null ? Color.FromHex(_applicationSettings.loginPageBackgroundColor) : Color.Transparent;
			_securityVeil.IsVisible = true;

			// The web view and the veil share one grid cell, so the veil covers the content until
			// a navigation completes.
			var webViewStack = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			webViewStack.Children.Add(_webView);
			webViewStack.Children.Add(_securityVeil);
			_mainLayout.Children.Add(webViewStack);
		}

		private void OnWebViewNavigated(object s, WebNavigatedEventArgs e)
		{
			// Every navigation pushes the timeout to now plus TimeoutDuration minutes and lifts
			// the veil.
			IC.TimeoutTime = DateTime.Now.AddMinutes(IC.TimeoutDuration);
			_securityVeil.IsVisible = false;
			if (_handlingInterstitialWebPage && MainMenuPage.Instance.IsFirstUrl(e.Url))
			{
				_handlingInterstitialWebPage = false;
			}
			if (IC.TabBarApp)
			{
				// Matching uses the URL only up to its first '&': "X?a=1&b=2" becomes "X?a=1".
				var url = e.Url.Split('&')[0];
				MainMenuPage.Instance.SelectMenuByUrl(url);
			}
		}

		/// <summary>
		/// A timeout signs the user out as logging out does, without asking.
		/// </summary>
		private void OnTimedOut(MC sender)
		{
			// Ignored when no user is signed in. Unlike the logout confirmations, it does not call
			// OnAppearing itself.
			if (!_loginResult.IsAuthenticated)
			{
				return;
			}
			if (_menuView != null)
			{
				_mainLayout.Children.Clear();
			}
			_loginResult.LogoutUser("session timed out");
			_securityVeil.IsVisible = true;
			IC.ClearFirstRun();
		}

		private void OnLoginStateChanged(MC sender)
		{
			// Re-runs the appearing logic for the new login state, then clears the title and the
			// toolbar overrides.
			OnAppearing();
			SetPageTitleData(String.Empty);
		}

		/// <summary>
		/// Does the same as LogOutButtonPop but on the calling thread, and logs failures under the
		/// LogOutButtonPop label.
		/// </summary>
		private async void ConfirmLogOut()
		{
			try
			{
				var result = await DependencyService.Get<ILoadingPageService>().ShowDialog(_applicationSettings.logoutButtonMessageHeader, _applicationSettings.logoutButtonMessage, "Yes", "No");
				if (result)
				{
					if (_menuView != null)
					{
						_mainLayout.Children.Clear();
					}
					_loginResult.LogoutUser("user logged out on menu");
					_securityVeil.IsVisible = true;
					IC.ClearFirstRun();
					OnAppearing();
				}
			}
			catch (Exception e)
			{
				Log.e(TAG, e, "LogOutButtonPop");
			}
		}
	}
}
