namespace welviRel.Dependencies
{
    /// <summary>
    /// Platform facilities: version, logging, web view cache and push notifications.
    /// </summary>
    public interface IPlatformService
    {
        string UserAgent { get; }

        string GetCurrentVersion();

        string GetAppVersion();

        /// <summary>
        /// The level is carried in the tag, as "[tag]/D".
        /// </summary>
        void Log(string tag, string msg);

        void Log(char level, string tag, string msg);

        void ClearWebViewCache();

        bool InitializePush(object platformDataForPushInitialization, object parameter);

        bool RegisterPush();

        bool PushSettingsEnabled { get; }

        bool RegisteredForPush { get; }

        void OpenNotificationSettingsPage();
    }
}
