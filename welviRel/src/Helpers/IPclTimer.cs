using System;

namespace welviRel.Helpers
{
    /// <summary>
    /// A repeating timer from the platform.
    /// </summary>
    public interface IPclTimer
    {
        TimeSpan Interval { get; set; }

        void Restart();

        bool Enabled { get; }

        IPclTimer GetNew();

        /// <summary>
        /// The callback runs on each interval for as long as it returns true.
        /// </summary>
        IPclTimer StartTimer(TimeSpan interval, Func<bool> callback);

        void InitTimer(int interval, EventHandler e, bool autoReset);

        void StartTimer();

        void StopTimer();
    }
}
