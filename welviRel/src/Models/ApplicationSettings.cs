/*
 * Holds the tenant's settings as plain settable properties and lets the user pick one of several
 * hosts. The rest of the app reads most of these through IXApplicationSettings, but a few groups
 * further down exist only on this class. The host choice is kept as an index.
 * SetSelectedHostListIndex stores it and rewrites baseHostURL from HostOverrideList, and the two
 * getters read the stored index back. SetSelectedHostListIndex is the one method here that changes
 * both the index and baseHostURL together.
 */
using System.Collections.Generic;
using welviRel.Services;

namespace welviRel.Models
{
    /// <summary>
    /// The tenant's settings. The metadata JSON fills the public properties by name; a setting the
    /// metadata leaves out keeps its default (null, false or 0).
    /// </summary>
    public class ApplicationSettings : IXApplicationSettings
    {
        /// <summary>
        /// Starts at 0 and is changed only by SetSelectedHostListIndex; it is not checked against
        /// the list when stored, so GetSelectedHostName checks it on every read.
        /// </summary>
        int _selectedHostListIndex;

        // Fonts
        public string alternateRegularFontFile { get; set; }
        public string alternateBoldFontFile { get; set; }

        // Host and navigation
        public string baseHostURL { get; set; }
        public string drawerMenuAlternateIconFile { get; set; }
        public string tabBarMoreButtonTitle { get; set; }
        public string tabBarMoreButtonIcon { get; set; }
        public string loginPageBackgroundColor { get; set; }
        public string cachingURL { get; set; }
        public string logoutButtonMessage { get; set; }
        public string logoutButtonMessageHeader { get; set; }
        public string mfaServerRegularExpression { get; set; }
        public string landingPageURL { get; set; }

        // Messages (ParseHelper.GetMsgOrDefault)
        public string userPassReqMsg { get; set; }
        public string invalidUserPassMsg { get; set; }
        public string unableToLoginMsg { get; set; }
        public string enterMfaTokenMsg { get; set; }
        public string failedToLoadAddressMsg { get; set; }
        public string selectAnEntryMsg { get; set; }
        public string answerQuestionMsg { get; set; }
        public string failedToValidateSecQuestionMsg { get; set; }
        public string failedToRequestTokenMsg { get; set; }
        public string failedToValidateTokenMsg { get; set; }
        public string fingerPrintNotSetMsg { get; set; }
        public string touchIdNotSetMsg { get; set; }
        public string notificationCantRegisterMsg { get; set; }
        public string interstitialPageFailMsg { get; set; }
        public string pageLoadFailedMsg { get; set; }
        public string splashPageErrMsgTitle { get; set; }
        public string splashPageErrMsgBody { get; set; }
        public string splashPageErrMsgOkText { get; set; }
        public string interstitialPageMandatoryFieldMissingMsgTitle { get; set; }
        public string interstitialPageMandatoryFieldMissingMsgBody { get; set; }
        public string interstitialPageMandatoryFieldMissingMsgOkText { get; set; }

        // Drawer header
        public string drawerHeaderLogoImage { get; set; }
        public string drawerHeaderLogoAlignment { get; set; }

        // Dialog page
        public string dialogPageBackgroundColor { get; set; }
        public string dialogPageBoxColor { get; set; }
        /// <summary>
        /// Sizes and radii of the dialog are kept as text, not numbers, so the metadata's value
        /// reaches the reader unparsed.
        /// </summary>
        public string dialogPageBoxWidth { get; set; }
        public string dialogPageTitleTextColor { get; set; }
        public string dialogPageTitleFontAttributes { get; set; }
        public string dialogPageBodyTextColor { get; set; }
        public string dialogPageButton1TextColor { get; set; }
        public string dialogPageButton2TextColor { get; set; }
        public string dialogPageButton1BackgroundColor { get; set; }
        public string dialogPageButton2BackgroundColor { get; set; }
        public string dialogPageBoxCornerRadius { get; set; }

        // Interstitial page
        public string mandatoryFieldMissingBackgroundColor { get; set; }
        public string InterstitialPageTitleColor { get; set; }
        public string InterstitialPageTextColor { get; set; }
        public string InterstitialPageFontSize { get; set; }

        // Loading page
        public string loadingPageBackgroundColor { get; set; }
        public string loadingPageBoxColor { get; set; }
        public string loadingPageTextColor { get; set; }
        public string loadingPageImageName { get; set; }
        /// <summary>
        /// Text, not a bool, like the other loading page values; the metadata's value is kept
        /// unparsed.
        /// </summary>
        public string loadingPageShowText { get; set; }

        // Entry fields (read on Android as a bool in text)
        public string noUnderlineEntryField { get; set; }

        // Switches
        public bool tabBarHasMoreButton { get; set; }
        public bool hideTitleTextOnAllPages { get; set; }
        public bool useSideBar { get; set; }
        public bool drawerHeaderLogoHidden { get; set; }
        public bool drawerHeaderNameHidden { get; set; }
        public bool drawerHeaderEmailHidden { get; set; }

        // Drawer header logo size and padding
        public int drawerHeaderLogoHeight { get; set; }
        public int drawerHeaderLogoPaddingX { get; set; }
        public int drawerHeaderLogoPaddingRight { get; set; }
        public int drawerHeaderLogoPaddingTop { get; set; }
        public int drawerHeaderLogoPaddingBottom { get; set; }

        // Loading page image size
        public double loadingPageImageWidth { get; set; }
        public double loadingPageImageHeight { get; set; }

        // App shape and colours, which MetadataService hands on to IC
        public bool isDrawerApp { get; set; }
        public bool tabBarApp { get; set; }
        public bool combinedApp { get; set; }
        public bool disableDrawerMenuSlideOut { get; set; }
        public string barBackgroundColor { get; set; }
        public string menuIconColor { get; set; }
        public string menuTextColor { get; set; }
        public string tabBarBackColor { get; set; }
        public string tabBarTextColor { get; set; }
        public string tabBarIconColor { get; set; }
        public string tabBarSelectedForeColor { get; set; }
        public string tabBarSelectedBackColor { get; set; }
        public string drawerBackImage { get; set; }

        // The tenant's pages that mean the session has ended, or that the address is wrong
        public string sessionTimeoutURL { get; set; }
        public string errorPageURL { get; set; }

        // Hosts the user can switch to
        public List<HostInfo> HostOverrideList { get; set; } = new List<HostInfo>();

        /// <summary>
        /// Interface callers get the same list object as an enumeration, so they can read the hosts
        /// but not add or remove through the interface; a null list set through the class's public
        /// setter shows up here as null.
        /// </summary>
        IEnumerable<HostInfo> IXApplicationSettings.HostOverrideList => HostOverrideList;

        /// <summary>
        /// A host after the first replaces the base host; 0 goes back to the app's own host.
        /// </summary>
        public void SetSelectedHostListIndex(int index)
        {
            // The index is stored as given, even when negative or out of range, so
            // GetSelectedHostListIndex returns exactly what was passed.
            _selectedHostListIndex = index;
            // baseHostURL is replaced, not merely set: with three hosts, index 2 gives
            // HostOverrideList[2].Url, while index 0, a negative index, 5 or a null list all give
            // null, wiping any baseHostURL the metadata supplied.
            baseHostURL = index > 0 && HostOverrideList != null && index < HostOverrideList.Count ? HostOverrideList[index].Url : null;
        }

        /// <summary>
        /// Returns the last index passed to SetSelectedHostListIndex, or 0 before any call.
        /// </summary>
        public int GetSelectedHostListIndex()
        {
            return _selectedHostListIndex;
        }

        /// <summary>
        /// Null when the selected index is not inside the list.
        /// </summary>
        public string GetSelectedHostName()
        {
            // Unlike the setter, index 0 is accepted here: with three hosts, index 0 returns
            // HostOverrideList[0].Name even though baseHostURL is null, and index 3 or -1 returns
            // null.
            if (HostOverrideList == null || _selectedHostListIndex < 0 || _selectedHostListIndex >= HostOverrideList.Count)
            {
                return null;
            }
            return HostOverrideList[_selectedHostListIndex].Name;
        }
    }
}
