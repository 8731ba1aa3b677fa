/*
 * Styles a loading overlay, choosing between an activity indicator and a configured image and
 * sizing its box to fit. Colors come from application settings as hex strings, with fixed defaults
 * when a setting is empty and in design mode. RaiseAll re-notifies an explicit list of these
 * computed properties after the settings or text change.
 */
using welviRel.Helpers;
using Xamarin.Forms;

namespace welviRel.ViewModels
{
    public class LoadingPageViewModel : BaseViewModel
    {
        public Color BackgroundColor
        {
            get
            {
                if (DesignMode.IsDesignModeEnabled)
                {
                    return Color.FromHex("#80000000");
                }
                if (StringHelper.IsNullOrEmpty(AppSettings.loadingPageBackgroundColor)) return Color.FromHex("#80000000");
                // A configured value is passed straight to Color.FromHex, so it must be a hex
                // color string.
                return Color.FromHex(AppSettings.loadingPageBackgroundColor);
            }
        }

        public Color BoxColor
        {
            get
            {
                if (DesignMode.IsDesignModeEnabled)
                {
                    return Color.White;
                }
                if (StringHelper.IsNullOrEmpty(AppSettings.loadingPageBoxColor)) return Color.White;
                return Color.FromHex(AppSettings.loadingPageBoxColor);
            }
        }
        public Color TextColor
        {
            get
            {
                if (DesignMode.IsDesignModeEnabled)
                {
                    return Color.Black;
                }
                if (StringHelper.IsNullOrEmpty(AppSettings.loadingPageTextColor)) return Color.Black;
                return Color.FromHex(AppSettings.loadingPageTextColor);
            }
        }

        /// <summary>
        /// With an image the box is its width plus 24, so a 100-wide image gives 124; without one
        /// the width is 150.
        /// </summary>
        public double BoxWidth => ImageVisible ? ImageWidth + 24 : 150;

        public bool HasShadow => BoxColor.A != 0;

        /// <summary>
        /// The indicator shows when no image name is configured or in design mode, and ImageVisible
        /// is its inverse, so exactly one of the two is shown.
        /// </summary>
        public bool ActivityIndicatorVisible => DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(AppSettings.loadingPageImageName);

        public bool ImageVisible => !ActivityIndicatorVisible;

        public string ImageName => ImageVisible ? AppSettings.loadingPageImageName : null;

        /// <summary>
        /// Image size settings are used only when the image shows; otherwise -1 is returned.
        /// </summary>
        public double ImageWidth => ImageVisible ? AppSettings.loadingPageImageWidth : -1;
        public double ImageHeight => ImageVisible ? AppSettings.loadingPageImageHeight : -1;

        private string _text;
        public string Text
        {
            // Null or empty text reads back as "Loading...".
            get { return string.IsNullOrEmpty(_text) ? "Loading..." : _text; }
            set { SetProperty(ref _text, value); }
        }

        public bool ShowText
        {
            get
            {
                // Text shows unless the setting parses as false; bool.TryParse ignores case, so
                // "False" hides it, while unparsable values like "no" keep it visible.
                if (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(AppSettings.loadingPageShowText)) return true;
                if (bool.TryParse(AppSettings.loadingPageShowText, out var v)) return v;
                return true;
            }
        }

        /// <summary>
        /// This hides the reflection-based base RaiseAll, so calls through a BaseViewModel
        /// reference still run the base version.
        /// </summary>
        public void RaiseAll()
        {
            RaiseChanges("BackgroundColor;" +
                "BoxColor;" +
                "TextColor;" +
                "BoxWidth;" +
                "HasShadow;" +
                "ActivityIndicatorVisible;" +
                "ImageVisible;" +
                "ImageName;" +
                "ImageWidth;" +
                "ImageHeight;" +
                "Text;" +
                "ShowText");
        }
    }
}
