/*
 * Supplies an interstitial page's data and its display styling, mixing colors from application
 * settings with font sizes that fall back to platform text-size resources. Initialize only stores
 * the page data and raises no notification.
 */
using welviRel.Helpers;
using welviRel.Models;
using welviRel.Services;
using Xamarin.Forms;

namespace welviRel.ViewModels
{
    public class InterstitialPageViewModel : BaseViewModel, IFormattingSpec
    {

        public InterstitialPage InterstitialPageData { get; private set; }

        public bool LogoutInProgressOrSkipShowTouchId { get; set; }

        public Color MandatoryFieldMissingBackgroundColor => ParseHelper.GetColor(AppSettings.mandatoryFieldMissingBackgroundColor, "#FF4D4D");

        public Color LoadingGridColor
        {
            get
            {
                var color = ParseHelper.GetColor(AppSettings.loginPageBackgroundColor, Color.Transparent);
                // Keeps the login background's RGB but forces alpha to 0.85, so an opaque
                // configured color becomes a translucent overlay.
                return new Color(color.R, color.G, color.B, 0.85d);
            }
        }

        public Color TitleColor
        {
            get
            {
                return ParseHelper.GetColor(AppSettings.InterstitialPageTitleColor, Color.White);
            }
        }

        public Color TextColor
        {
            get
            {
                return ParseHelper.GetColor(AppSettings.InterstitialPageTextColor, Color.White);
            }
        }

        public double TitleFontSize
        {
            get
            {
                // Title and text read the same InterstitialPageFontSize setting, so when it is set
                // both sizes match; only their fallback resources differ.
                return ParseHelper.GetDouble(AppSettings.InterstitialPageFontSize, (double)(Application.Current.Resources["OnPlatformTinyTextSize"] as OnPlatform2<double>));
            }
        }

        public double TextFontSize
        {
            get
            {
                return ParseHelper.GetDouble(AppSettings.InterstitialPageFontSize, (double)(Application.Current.Resources["OnPlatformTinierTextSize"] as OnPlatform2<double>));
            }
        }


        /// <summary>
        /// Because no change notification fires here, bindings to InterstitialPageData refresh only
        /// if the caller raises it.
        /// </summary>
        public void Initialize(InterstitialPage interstitialPage)
        {
            InterstitialPageData = interstitialPage;
        }
    }
}
