/*
 * Declares the read-only view of the tenant's settings that pages take from the FreshIOC
 * container, plus three methods for the user's host choice. Every property has only a getter, so
 * holders of the interface can read but not change the settings. The only change offered is
 * SetSelectedHostListIndex, which in ApplicationSettings also rewrites baseHostURL.
 */
using System.Collections.Generic;

namespace welviRel.Services
{
    /// <summary>
    /// The tenant's settings, read from its metadata. Names are kept exactly as the metadata spells
    /// them.
    /// </summary>
    public interface IXApplicationSettings
    {
        // Fonts
        string alternateRegularFontFile { get; }
        string alternateBoldFontFile { get; }

        // Host and navigation
        string baseHostURL { get; }
        string drawerMenuAlternateIconFile { get; }
        string tabBarMoreButtonTitle { get; }
        string tabBarMoreButtonIcon { get; }
        /// <summary>
        /// LoginPage passes this text to ParseHelper.GetColor with white as the fallback.
        /// </summary>
        string loginPageBackgroundColor { get; }
        string cachingURL { get; }
        string logoutButtonMessage { get; }
        string logoutButtonMessageHeader { get; }
        string mfaServerRegularExpression { get; }
        string landingPageURL { get; }

        // Messages (ParseHelper.GetMsgOrDefault)
        string userPassReqMsg { get; }
        string invalidUserPassMsg { get; }
        string unableToLoginMsg { get; }
        string enterMfaTokenMsg { get; }
        string failedToLoadAddressMsg { get; }
        string selectAnEntryMsg { get; }
        string answerQuestionMsg { get; }
        string failedToValidateSecQuestionMsg { get; }
        string failedToRequestTokenMsg { get; }
        string failedToValidateTokenMsg { get; }
        string fingerPrintNotSetMsg { get; }
        string touchIdNotSetMsg { get; }
        string notificationCantRegisterMsg { get; }
        string interstitialPageFailMsg { get; }
        string pageLoadFailedMsg { get; }
        string splashPageErrMsgTitle { get; }
        string splashPageErrMsgBody { get; }
        string splashPageErrMsgOkText { get; }
        string interstitialPageMandatoryFieldMissingMsgTitle { get; }
        string interstitialPageMandatoryFieldMissingMsgBody { get; }
        string interstitialPageMandatoryFieldMissingMsgOkText { get; }

        // Drawer header
        string drawerHeaderLogoImage { get; }
        string drawerHeaderLogoAlignment { get; }

        // Dialog page
        string dialogPageBackgroundColor { get; }
        string dialogPageBoxColor { get; }
        string dialogPageBoxWidth { get; }
        string dialogPageTitleTextColor { get; }
        string dialogPageTitleFontAttributes { get; }
        string dialogPageBodyTextColor { get; }
        string dialogPageButton1TextColor { get; }
        string dialogPageButton2TextColor { get; }
        string dialogPageButton1BackgroundColor { get; }
        string dialogPageButton2BackgroundColor { get; }
        string dialogPageBoxCornerRadius { get; }

        // Interstitial page
        string mandatoryFieldMissingBackgroundColor { get; }
        string InterstitialPageTitleColor { get; }
        string InterstitialPageTextColor { get; }
        string InterstitialPageFontSize { get; }

        // Loading page
        string loadingPageBackgroundColor { get; }
        string loadingPageBoxColor { get; }
        string loadingPageTextColor { get; }
        string loadingPageImageName { get; }
        string loadingPageShowText { get; }

        // Entry fields (read on Android as a bool in text)
        string noUnderlineEntryField { get; }

        // Switches
        bool tabBarHasMoreButton { get; }
        bool hideTitleTextOnAllPages { get; }
        bool useSideBar { get; }
        bool drawerHeaderLogoHidden { get; }
        bool drawerHeaderNameHidden { get; }
        bool drawerHeaderEmailHidden { get; }

        // Drawer header logo size and padding
        int drawerHeaderLogoHeight { get; }
        int drawerHeaderLogoPaddingX { get; }
        int drawerHeaderLogoPaddingRight { get; }
        int drawerHeaderLogoPaddingTop { get; }
        int drawerHeaderLogoPaddingBottom { get; }

        // Loading page image size
        double loadingPageImageWidth { get; }
        double loadingPageImageHeight { get; }

        // Hosts the user can switch to
        IEnumerable<HostInfo> HostOverrideList { get; }

        /// <summary>
        /// In ApplicationSettings the index is stored unchecked and baseHostURL follows it: index 1
        /// of a three-host list sets it to that host's Url, while 0 or an out-of-range index sets
        /// it to null.
        /// </summary>
        void SetSelectedHostListIndex(int index);

        /// <summary>
        /// Returns the stored index as it was passed, which may lie outside the host list.
        /// </summary>
        int GetSelectedHostListIndex();

        /// <summary>
        /// Null when the stored index falls outside the list; index 0 still yields the first host's
        /// name.
        /// </summary>
        string GetSelectedHostName();
    }
}
