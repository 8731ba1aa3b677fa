/*
 * Turns configuration strings into Xamarin.Forms values such as colors, booleans, doubles and font
 * attributes. It also picks the user-facing text for each MsgId. Every method returns its default
 * while the designer is active or when the input is null or empty, so previews never parse text or
 * touch settings. Tenant messages come from IXApplicationSettings, which is resolved through
 * FreshIOC only when a message lookup first needs it, with built-in English text used when a
 * tenant message is empty.
 */
using System;
using FreshMvvm;
using welviRel.Helpers;
using welviRel.Services;
using Xamarin.Forms;

namespace welviRel
{
    public class ParseHelper
    {
        /// <summary>
        /// Lazy keeps FreshIOC untouched until a message is actually read. Because each ternary in
        /// GetMsgOrDefault checks design mode first, designer previews never resolve the settings
        /// at all.
        /// </summary>
        static readonly Lazy<IXApplicationSettings> instanceHolder =
        new Lazy<IXApplicationSettings>(() => FreshIOC.Container.Resolve<IXApplicationSettings>());

        static IXApplicationSettings _appSettings => instanceHolder.Value;

        /// <summary>
        /// The default hex string is converted before the other overload runs, so it is parsed even
        /// when color is non-empty and ends up being used.
        /// </summary>
        public static Color GetColor(string color, string defaultColor)
        {
            return GetColor(color, Color.FromHex(defaultColor));
        }

        public static Color GetColor(string color, Color defaultColor)
        {
            if (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(color))
            {
                return defaultColor;
            }

            return Color.FromHex(color);
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case. Anything else, such as "yes"
        /// or "1", returns defaultValue.
        /// </summary>
        public static bool GetBool(string value, bool defaultValue = false)
        {
            if (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            bool boolValue;

            if (bool.TryParse(value, out boolValue))
            {
                return boolValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// double.TryParse uses the current culture, so whether "1.5" or "1,5" parses depends on
        /// the device locale. Text that fails to parse returns defaultValue.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {
            if (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            double doubleValue;

            if (double.TryParse(value, out doubleValue))
            {
                return doubleValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads '|'-separated tokens, ignoring case and surrounding spaces. For example, "Bold |
        /// Italic" gives Bold|Italic. Unknown tokens are skipped, so "underline" alone gives None
        /// rather than defaultValue, and so does "||", which splits into no entries.
        /// </summary>
        public static FontAttributes GetFontAttributes(string value, FontAttributes defaultValue)
        {
            if (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            FontAttributes resultValue = FontAttributes.None;

            string[] splitValue = value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string item in splitValue)
            {
                switch (item.ToLower().Trim())
                {
                    // A "none" token returns at once and discards flags already collected, so
                    // "bold|none" gives None.
                    case "none":
                        return FontAttributes.None;

                    case "bold":
                        resultValue |= FontAttributes.Bold;
                        break;

                    case "italic":
                        resultValue |= FontAttributes.Italic;
                        break;
                }
            }

            return resultValue;
        }

        /// <summary>
        /// Each case returns the tenant's configured text when it is non-empty. Otherwise, or in
        /// the designer, it returns the built-in text shown beside it.
        /// </summary>
        public static string GetMsgOrDefault(MsgId msg)
        {
            switch (msg)
            {
                case MsgId.UserPassReq:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.userPassReqMsg))
                        ? "Username and Password are mandatory. "
                        : _appSettings.userPassReqMsg;

                case MsgId.InvalidUserPass:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.invalidUserPassMsg))
                        ? "Invalid Username or Password"
                        : _appSettings.invalidUserPassMsg;

                case MsgId.UnableToLogin:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.unableToLoginMsg))
                        ? "Unable to login to server. If the problem persists, contact technical support."
                        : _appSettings.unableToLoginMsg;

                case MsgId.EnterMfaToken:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.enterMfaTokenMsg))
                        ? "Please enter a 6 digit token!"
                        : _appSettings.enterMfaTokenMsg;

                case MsgId.FailedToLoadAddress:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.failedToLoadAddressMsg))
                        ? "Failed to load your addresses, you can try again!"
                        : _appSettings.failedToLoadAddressMsg;

                case MsgId.SelectAnEntry:
                    return (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(_appSettings.selectAnEntryMsg))
                        ? "You should select an entry "
                        : _appSettings.selectAnEntryMsg;

                case MsgId.AnswerQuestion:
                    return (DesignMode.IsDesignModeEnabled || StringHelper.IsNullOrEmpty(_appSettings.answerQuestionMsg))
                        ? "You should answer the question"
                        : _appSettings.answerQuestionMsg;

                case MsgId.FailedToValidateSecQuestion:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.failedToValidateSecQuestionMsg))
                        ? "Failed to validate security question, you can try again!"
                        : _appSettings.failedToValidateSecQuestionMsg;

                case MsgId.FailedToRequestToken:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.failedToRequestTokenMsg))
                        ? "Failed to request security token, you can try again!"
                        : _appSettings.failedToRequestTokenMsg;

                case MsgId.FailedToValidateToken:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.failedToValidateTokenMsg))
                        ? "Failed to validate security token, you can try again!"
                        : _appSettings.failedToValidateTokenMsg;

                case MsgId.FingerPrintNotSet:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.fingerPrintNotSetMsg))
                        ? "Fingerprint not configured. Please login using username and password"
                        : _appSettings.fingerPrintNotSetMsg;

                case MsgId.TouchIdNotSet:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.touchIdNotSetMsg))
                        ? "TouchID not configured. Please login using username and password."
                        : _appSettings.touchIdNotSetMsg;

                case MsgId.NotificationCantRegister:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.notificationCantRegisterMsg))
                        ? "Device could not be registered for push notifications."
                        : _appSettings.notificationCantRegisterMsg;

                case MsgId.InterstitialPageFail:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.interstitialPageFailMsg))
                        ? "Failed to update page, system will logout now."
                        : _appSettings.interstitialPageFailMsg;

                case MsgId.PageLoadFailed:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.pageLoadFailedMsg))
                        ? "The page could not be loaded. If the problem persists, please contact technical support."
                        : _appSettings.pageLoadFailedMsg;

                case MsgId.SplashPageErrTitle:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.splashPageErrMsgTitle))
                        ? "Unable to contact Server"
                        : _appSettings.splashPageErrMsgTitle;

                case MsgId.SplashPageErrBody:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.splashPageErrMsgBody))
                        ? "The server cannot be contacted."
                        : _appSettings.splashPageErrMsgBody;

                case MsgId.SplashPageErrOkText:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.splashPageErrMsgOkText))
                        ? "Try again"
                        : _appSettings.splashPageErrMsgOkText;

                case MsgId.InterstitialPageMandatoryFieldMissingMsgTitle:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.interstitialPageMandatoryFieldMissingMsgTitle))
                        ? "Error"
                        : _appSettings.interstitialPageMandatoryFieldMissingMsgTitle;

                case MsgId.InterstitialPageMandatoryFieldMissingMsgBody:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.interstitialPageMandatoryFieldMissingMsgBody))
                        ? "Please make sure all mandatory fields are populated."
                        : _appSettings.interstitialPageMandatoryFieldMissingMsgBody;

                case MsgId.InterstitialPageMandatoryFieldMissingMsgOkText:
                    return (DesignMode.IsDesignModeEnabled ||
                            StringHelper.IsNullOrEmpty(_appSettings.interstitialPageMandatoryFieldMissingMsgOkText))
                        ? "Ok"
                        : _appSettings.interstitialPageMandatoryFieldMissingMsgOkText;

                // A MsgId with no case of its own gets this generic text instead of a settings
                // lookup.
                default:
                    return "No error message !";
            }
        }
    }
}
