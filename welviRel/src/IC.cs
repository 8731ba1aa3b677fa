/*
 * Holds app-wide customization as static state that other code sets and reads directly: branding
 * colors and icons, host selection, user identity, a session timeout and request counters. Several
 * members read through to IXApplicationSettings, which is resolved from FreshIOC on first use, and
 * fall back to built-in defaults when a setting is empty. Colors are kept as hex strings and
 * converted on every read, and tab-bar colors fall back to the navigation and menu colors.
 * First-run, push-prompt, device-token and MFA values are kept in the platform ILocalStore. The
 * push nag timer is a stored tick count plus a stage name. MarkAskedForPush, FlagFirstRunGone,
 * ClearFirstRun and MovePushNotificationNagTimerToNextStage reset or advance it, and
 * PushNotificationNagTimerDue evaluates it.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using welviRel.Models;
using Xamarin.Forms;
using welviRel.Dependencies;
using welviRel.Helpers;
using welviRel.Services;
using welviRel.Controls;

namespace welviRel
{
	/// <summary>
	/// A name and URL pair, exposed as public fields rather than properties, as served by
	/// HostOverrideList.
	/// </summary>
	public class HostInfo
	{
		public string Name;
		public string Url;
	}


	/// <summary>
	/// This is the global class which holds tenant specific customizations
	/// which are available to the app at large.
	/// </summary>
	public static class IC
	{
		#region Properties on IXApplicationSettings
		private static IXApplicationSettings _applicationSettings;
		/// <summary>
		/// Resolved on first access and cached in _applicationSettings. IXApplicationSettings must
		/// already be registered in FreshIOC before any member that reads settings is touched.
		/// </summary>
		private static IXApplicationSettings ApplicationSettings => _applicationSettings ?? (_applicationSettings = FreshIOC.Container.Resolve<IXApplicationSettings>());
		#endregion

		#region Properties to determine which ICTarget we are running under

		public static bool IsNativeApp { get; set; }

		public static bool IsAppPushEnabled { get; set; }
		#endregion

		#region Properties on norreVan app Application Instance
		/// <summary>
		/// The name of the application
		/// </summary>
		public static string ApplicationName { get; set; }

		/// <summary>
		/// The prefix used for our private subscriptions
		/// </summary>
		public static string ApplicationPrefix { get; set; }
		#endregion

		#region LoadingImage
		public static string LoadingImage { get; set; }
		#endregion

		#region TimeoutTimer

		private static double _timeoutDuration;

		/// <summary>
		/// Setting the duration also restarts the deadline from the current clock. For example,
		/// setting 15 at 10:00 gives a TimeoutTime of 10:15, and setting it again later pushes the
		/// deadline forward.
		/// </summary>
		public static double TimeoutDuration
		{
			get { return _timeoutDuration; }
			set
			{
				_timeoutDuration = value;

				TimeoutTime = DateTime.Now.AddMinutes(_timeoutDuration);
			}
		}

		/// <summary>
		/// Can also be assigned directly, which moves the deadline without changing
		/// TimeoutDuration.
		/// </summary>
		public static DateTime TimeoutTime { get; set; }

		#endregion

		#region BaseHostUrl

		/// <summary>
		/// A non-empty baseHostURL from the settings always wins. The setter only fills
		/// _baseHostUrl, which is returned just while that setting is null or empty.
		/// </summary>
		public static string BaseHostUrl
		{
			get => ApplicationSettings.baseHostURL.HasValue() ? ApplicationSettings.baseHostURL : _baseHostUrl;
			set => _baseHostUrl = value;
		}


		#region Known hosts
		public static IEnumerable<HostInfo> HostOverrideList => ApplicationSettings.HostOverrideList;

		/// <summary>
		/// Forwards to the settings object, which also owns the value read back by KnowsSecret and
		/// SelectedHostName.
		/// </summary>
		public static void SetSelectedHostListIndex(int index) => ApplicationSettings.SetSelectedHostListIndex(index);

		#endregion

		/// <summary>
		/// True only when the stored selected host index is above 0, so index 0 or any negative
		/// index gives false.
		/// </summary>
		public static bool KnowsSecret => ApplicationSettings.GetSelectedHostListIndex() > 0;

		public static string SelectedHostName => ApplicationSettings.GetSelectedHostName();

		private static string _baseHostUrl;

		#endregion

		#region Override flags
		public static bool IsDrawerApp { get; set; }
		public static bool TabBarApp { get; set; }
		public static bool CombinedApp { get; set; }
		public static bool disableDrawerMenuSlideOut { get; set; }
		#endregion

		#region Device Type
		public static string[] DeviceType { get; set; }
		#endregion

		#region Navigation Bar Color
		public static string BarBackgroundColorAsString { get; set; }

		/// <summary>
		/// A null or empty string yields the fixed default. Otherwise the hex string is parsed on
		/// each read, so assigning BarBackgroundColorAsString takes effect on the next read.
		/// </summary>
		public static Color BarBackgroundColor
		{
			get
			{
				if (!BarBackgroundColorAsString.HasValue())
				{
					return Color.FromHex("#1d2753");
				}

				return Color.FromHex(BarBackgroundColorAsString);
			}
		}

		/// <summary>
		/// Priority is the tenant's alternate icon file, passed through SolveFontFileName, then the
		/// FontAwesome typeface name on iOS, then the plain font file name on every other platform.
		/// </summary>
		public static string DrawerMenuIconFile
		{
			get
			{
				if (ApplicationSettings.drawerMenuAlternateIconFile.HasValue())
				{
					return ApplicationSettings.drawerMenuAlternateIconFile.SolveFontFileName();
				}

				if (Device.RuntimePlatform == Device.iOS)
					return FontAwesomeIcon.Typeface;

				return "FontAwesome.ttf";
			}

		}

		public static string MenuIconColorAsString { get; set; }

		public static Color MenuIconColor
		{
			get
			{
				if (!MenuIconColorAsString.HasValue())
				{
					return Color.FromHex("#339bed");
				}

				return Color.FromHex(MenuIconColorAsString);
			}
		}

		public static string MenuTextColorAsString { get; set; }

		public static Color MenuTextColor
		{
			get
			{
				if (!MenuTextColorAsString.HasValue())
				{
					return Color.FromHex("#f2f2f2");
				}

				return Color.FromHex(MenuTextColorAsString);
			}
		}

		public static string DrawerBackImage { get; set; }



		/// <summary>
		/// Falls back to BarBackgroundColor, which has its own default. With both strings empty,
		/// the tab bar gets the navigation default color.
		/// </summary>
		public static Color TabBarBackColor
		{
			get
			{
				if (!TabBarBackColorAsString.HasValue())
				{
					return BarBackgroundColor;
				}

				return Color.FromHex(TabBarBackColorAsString);
			}
		}

		public static string TabBarBackColorAsString { get; set; }

		/// <summary>
		/// Falls back to MenuTextColor. For example, if TabBarTextColorAsString and
		/// MenuTextColorAsString are both empty, the result is the "#f2f2f2" default.
		/// </summary>
		public static Color TabBarTextColor
		{
			get
			{
				if (!TabBarTextColorAsString.HasValue())
				{
					return MenuTextColor;
				}

				return Color.FromHex(TabBarTextColorAsString);
			}
		}

		public static string TabBarTextColorAsString { get; set; }

		public static Color TabBarIconColor
		{
			get
			{
				if (!TabBarIconColorAsString.HasValue())
				{
					return MenuIconColor;
				}

				return Color.FromHex(TabBarIconColorAsString);
			}
		}

		public static string TabBarIconColorAsString { get; set; }

		/// <summary>
		/// Unlike the other tab-bar colors, the selected colors do not chain to menu colors; they
		/// default to white text on a transparent background.
		/// </summary>
		public static Color TabBarSelectedForeColor
		{
			get
			{
				if (!TabBarSelectedForeColorAsString.HasValue())
				{
					return Color.White;
				}

				return Color.FromHex(TabBarSelectedForeColorAsString);
			}
		}

		public static string TabBarSelectedForeColorAsString { get; set; }

		public static Color TabBarSelectedBackColor
		{
			get
			{
				if (!TabBarSelectedBackColorAsString.HasValue())
				{
					return Color.Transparent;
				}

				return Color.FromHex(TabBarSelectedBackColorAsString);
			}
		}

		public static string TabBarSelectedBackColorAsString { get; set; }

		public static bool TabBarHasMoreButton => ApplicationSettings.tabBarHasMoreButton;

		/// <summary>
		/// An empty or missing tenant title falls back to the literal "More".
		/// </summary>
		public static string TabBarMoreButtonTitle => ApplicationSettings.tabBarMoreButtonTitle.HasValue() ? ApplicationSettings.tabBarMoreButtonTitle : "More";

		/// <summary>
		/// A one-character setting is used as the glyph itself. A longer setting is read as a
		/// hexadecimal code and cast to a char, so "41" becomes the character with code 0x41, 'A'.
		/// Text that is not valid hex makes int.Parse throw. An empty setting uses the FontAwesome
		/// "more" glyph.
		/// </summary>
		public static string TabBarMoreButtonIcon
		{
			get
			{
				if (!ApplicationSettings.tabBarMoreButtonIcon.IsNullOrEmpty())
				{
					if (ApplicationSettings.tabBarMoreButtonIcon.Length == 1)
					{
						return ApplicationSettings.tabBarMoreButtonIcon;
					}

					return ((char) int.Parse(ApplicationSettings.tabBarMoreButtonIcon,
						System.Globalization.NumberStyles.HexNumber)).ToString();
				}

				return FontAwesomeIcon.More;

			}
		}

		#endregion Navigation Bar Color

		#region UserInfo

		public static UserInfo UserInfo { get; internal set; }

		public static string Username { get; internal set; }

		private static string _fullName;
		public static string TenantName { get; internal set; }

		public static string FullName
		{
			// An explicitly set full name wins. Otherwise the first and last names are joined with
			// a space, so two null parts give a single space.
			get { return _fullName.HasValue() ? _fullName : $"{FirstName} {LastName}"; }
			set => _fullName = value;
		}

		public static string FirstName { get; set; }

		public static string LastName { get; set; }

		public static string Email { get; set; }

		public static string Phone { get; set; }

		public static string DefaultBackButtonText { get; internal set; }

		public static string OverrideBackButtonText { get; internal set; }

		public static Color DefaultNavigationTextColor { get; internal set; }

		public static Color OverrideNavigationTextColor { get; internal set; }

		#endregion

		#region Pipes Conditional

		public static bool ICPipes => !UGPipes;

		/// <summary>
		/// Compares TenantName case-sensitively against two names. ICPipes is defined as its
		/// negation, so exactly one of the two flags is true at any time.
		/// </summary>
		public static bool UGPipes => (TenantName == "UserGroup2017" || TenantName == "icsalesTest");

		#endregion

		#region 'First Run' Flag - used by the push stuff

		/// <summary>
		/// Both flags read as true while the stored value is null or empty. Any non-empty text,
		/// whatever it says, marks them as done.
		/// </summary>
		public static bool IsFirstRun =>
			DependencyService.Get<ILocalStore>().GetSetting("IsFirstRun").IsNullOrEmpty();

		public static bool NeverAskedForPush =>
			DependencyService.Get<ILocalStore>().GetSetting("NeverAskedForPush").IsNullOrEmpty();

		/// <summary>
		/// Clears the "never asked" flag and restarts the nag timer from now with an empty stage.
		/// Because an empty stage cannot be parsed, PushNotificationNagTimerDue reports due as soon
		/// as it is next checked.
		/// </summary>
		public static void MarkAskedForPush()
		{
			DependencyService.Get<ILocalStore>().SetSetting("NeverAskedForPush", "just did");
			DependencyService.Get<ILocalStore>().SetSetting("PushNotificationNagTimerTicks",
				DateTime.Now.Ticks.ToString());
			DependencyService.Get<ILocalStore>().SetSetting("PushNotificationNagTimerStage", "");
		}

		/// <summary>
		/// Ends the first-run state and restarts the nag timer the same way as MarkAskedForPush,
		/// leaving NeverAskedForPush untouched.
		/// </summary>
		public static void FlagFirstRunGone()
		{
			DependencyService.Get<ILocalStore>().SetSetting("IsFirstRun", "not");
			DependencyService
				.Get<ILocalStore>()
				.SetSetting("PushNotificationNagTimerTicks", DateTime.Now.Ticks.ToString());
			DependencyService.Get<ILocalStore>().SetSetting("PushNotificationNagTimerStage", "");
		}

		/// <summary>
		/// Empties both flags so IsFirstRun and NeverAskedForPush read true again, and restarts the
		/// nag timer with an empty stage.
		/// </summary>
		public static void ClearFirstRun()
		{
			DependencyService.Get<ILocalStore>().SetSetting("IsFirstRun", "");
			DependencyService.Get<ILocalStore>().SetSetting("NeverAskedForPush", "");
			DependencyService
				.Get<ILocalStore>()
				.SetSetting("PushNotificationNagTimerTicks", DateTime.Now.Ticks.ToString());
			DependencyService.Get<ILocalStore>().SetSetting("PushNotificationNagTimerStage", "");
		}

		/// <summary>
		/// Blanks the three stored MFA values, so their getters return string.Empty.
		/// </summary>
		public static void ClearUserSettings()
		{
			DependencyService.Get<ILocalStore>().SetSetting("MfaDefaultEmail", "");
			DependencyService.Get<ILocalStore>().SetSetting("MfaDefaultPhone", "");
			DependencyService.Get<ILocalStore>().SetSetting("MfaRememberMeToken", "");
		}

		#endregion

		#region 'Device Token' Attributes - also  used by the push stuff

		/// <summary>
		/// A missing or empty stored token is returned as string.Empty, so callers never get null.
		/// The setter stores whatever it is given.
		/// </summary>
		public static string DeviceToken
		{
			get
			{
				var setting = DependencyService.Get<ILocalStore>().GetSetting("CurrentDeviceToken");

				if (!setting.IsNullOrEmpty())
				{
					return setting;
				}

				return string.Empty;
			}
			set { DependencyService.Get<ILocalStore>().SetSetting("CurrentDeviceToken", value); }
		}

		public static string OldDeviceToken
		{
			get
			{
				var setting = DependencyService.Get<ILocalStore>().GetSetting("OldDeviceToken");

				if (!setting.IsNullOrEmpty())
				{
					return setting;
				}

				return string.Empty;
			}
			set { DependencyService.Get<ILocalStore>().SetSetting("OldDeviceToken", value); }
		}

		/// <summary>
		/// Both push flags query the platform service on every read and are not cached here.
		/// </summary>
		public static bool PushHasBeenAccepted => DependencyService.Get<IPlatformService>().RegisteredForPush;

		public static bool PushSettingsEnabled => DependencyService.Get<IPlatformService>().PushSettingsEnabled;

		/// <summary>
		/// Missing or non-numeric stored ticks mean not due. For a parsed stage, the time elapsed
		/// since the stored ticks is compared with the stage's wait of 1, 7, 30 or 90 days. For
		/// example, Week with ticks stored 8 days ago gives 8 &gt; 7, so the timer is due. ForgetIt
		/// and any other value never become due.
		/// </summary>
		public static bool PushNotificationNagTimerDue
		{
			get
			{
				var ticksAsString =
					DependencyService
						.Get<ILocalStore>()
						.GetSetting("PushNotificationNagTimerTicks");

				if (ticksAsString.IsNullOrEmpty())
					return false;

				if (!long.TryParse(ticksAsString, out long ticks))
					return false;

				// An empty or unrecognised stage name counts as due right away, which is the state
				// left by the reset methods above.
				if (!Enum.TryParse<PushNotificationNagTimerStage>(
					DependencyService.Get<ILocalStore>().GetSetting("PushNotificationNagTimerStage"),
					out PushNotificationNagTimerStage stage))
					return true;

				var ellapsedTimeSinceTicks = TimeSpan.FromTicks(DateTime.Now.Ticks - ticks);

				Log.d("PNS", $"PushNotificationNagTimerDue Stage: {stage}, Ellapsed {ellapsedTimeSinceTicks}");

				switch (stage)
				{
					case PushNotificationNagTimerStage.Day:
						return ellapsedTimeSinceTicks > TimeSpan.FromDays(1);

					case PushNotificationNagTimerStage.Week:
						return ellapsedTimeSinceTicks > TimeSpan.FromDays(7);

					case PushNotificationNagTimerStage.Month:
						return ellapsedTimeSinceTicks > TimeSpan.FromDays(30);

					case PushNotificationNagTimerStage.ThreeMonths:
						return ellapsedTimeSinceTicks > TimeSpan.FromDays(90);

					case PushNotificationNagTimerStage.ForgetIt:
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// The current token must be copied before it is cleared. Reversing the two steps would
		/// store an empty old token.
		/// </summary>
		public static void UnregisterOldDevice()
		{
			OldDeviceToken = DeviceToken;
			DeviceToken = "";
		}

		/// <summary>
		/// On a stored stage that parses, moves to the stage whose integer value is one higher.
		/// When nothing parses, including after a reset, it starts at Day. A stage of ForgetIt is
		/// left as it is, with its ticks untouched. In every other case the timer restarts from
		/// now, so the next wait is measured from this call.
		/// </summary>
		public static void MovePushNotificationNagTimerToNextStage()
		{
			var currentStageAsString =
				DependencyService
					.Get<ILocalStore>()
					.GetSetting("PushNotificationNagTimerStage");

			PushNotificationNagTimerStage currentStage = PushNotificationNagTimerStage.Day;

			var nextStage = PushNotificationNagTimerStage.Day;
			if (Enum.TryParse<PushNotificationNagTimerStage>(currentStageAsString, out currentStage))
			{
				nextStage = (PushNotificationNagTimerStage) ((int) currentStage + 1);
			}

			if (currentStage == PushNotificationNagTimerStage.ForgetIt)
				return;

			DependencyService
				.Get<ILocalStore>()
				.SetSetting("PushNotificationNagTimerStage", nextStage.ToString());


			DependencyService
				.Get<ILocalStore>()
				.SetSetting("PushNotificationNagTimerTicks", DateTime.Now.Ticks.ToString());
		}


		#endregion

		#region User settings

		/// <summary>
		/// The three MFA properties share the DeviceToken pattern: an empty or missing value reads
		/// back as string.Empty.
		/// </summary>
		public static string MfaDefaultEmail
		{
			get
			{
				var setting = DependencyService.Get<ILocalStore>().GetSetting("MfaDefaultEmail");

				if (!setting.IsNullOrEmpty())
				{
					return setting;
				}

				return string.Empty;
			}
			set { DependencyService.Get<ILocalStore>().SetSetting("MfaDefaultEmail", value); }
		}

		public static string MfaDefaultPhone
		{
			get
			{
				var setting = DependencyService.Get<ILocalStore>().GetSetting("MfaDefaultPhone");

				if (!setting.IsNullOrEmpty())
				{
					return setting;
				}

				return string.Empty;
			}
			set { DependencyService.Get<ILocalStore>().SetSetting("MfaDefaultPhone", value); }
		}

		public static string MfaRememberMeToken
		{
			get
			{
				var setting = DependencyService.Get<ILocalStore>().GetSetting("MfaRememberMeToken");

				if (!setting.IsNullOrEmpty())
				{
					return setting;
				}

				return string.Empty;
			}
			set { DependencyService.Get<ILocalStore>().SetSetting("MfaRememberMeToken", value); }
		}
		#endregion

		#region Network request statistics

		/// <summary>
		/// Plain settable counters that callers update themselves.
		/// </summary>
		public static int TotalRequests { get; set; }
		public static int TotalInterceptedRequests { get; set; }
		/// <summary>
		/// Derived on each read, so 3 local hits and 5 resource hits give 8.
		/// </summary>
		public static int CacheHits => CacheHitsLocal + CacheHitsResources;
		public static int CacheHitsLocal { get; set; }
		public static int CacheHitsResources { get; set; }
		public static int CacheMisses { get; set; }

		#endregion

		public static MC MC = new MC();
	}

	public class MC
	{


	}
}
