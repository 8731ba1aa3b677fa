/*
 * Keys for the app's user-facing messages, covering sign-in, second-factor tokens, security
 * questions, biometrics, notifications and page loads.
 */
namespace welviRel.Services
{
    /// <summary>
    /// The user-facing messages; ParseHelper.GetMsgOrDefault gives each one's text.
    /// </summary>
    public enum MsgId
    {
        UserPassReq,
        /// <summary>
        /// SignInAsync returns this when the answer has no token, and UnableToLogin when the
        /// request or its parsing throws.
        /// </summary>
        InvalidUserPass,
        UnableToLogin,
        EnterMfaToken,
        FailedToLoadAddress,
        SelectAnEntry,
        AnswerQuestion,
        FailedToValidateSecQuestion,
        FailedToRequestToken,
        FailedToValidateToken,
        FingerPrintNotSet,
        TouchIdNotSet,
        NotificationCantRegister,
        InterstitialPageFail,
        PageLoadFailed,
        SplashPageErrTitle,
        SplashPageErrBody,
        SplashPageErrOkText,
        InterstitialPageMandatoryFieldMissingMsgTitle,
        InterstitialPageMandatoryFieldMissingMsgBody,
        InterstitialPageMandatoryFieldMissingMsgOkText,
        InvalidEndpoint
    }
}
