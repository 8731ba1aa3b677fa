using System;
using System.Timers;
using welviRel.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(welviRel.library.Droid.Dependencies.PclTimer))]
namespace welviRel.library.Droid.Dependencies
{
    /// <summary>
    /// Implements the PCL timer for Android
    /// </summary>
    public class PclTimer : IPclTimer
    {
        #region Properties
        /// <summary>
        /// Gets or sets the interval to execute (setting restarts the timer)
        /// </summary>
        public TimeSpan Interval
        {
            get { return _interval; }
            set
            {
                StopTimer();
                StartTimer(value, _callback);
            }
        }

        public void Restart() { StopTimer(); StartTimer(_interval, _callback); }

        /// <summary>
        /// Gets a value indicating whether the timer is currently running.
        /// </summary>
        public bool Enabled
        {
            get { return _timer != null && _timer.Enabled; }
        }

        private TimeSpan _interval;
        private System.Func<bool> _callback;
        private System.Timers.Timer _timer;
        #endregion

        #region Methods
        /// <summary>
        /// Gets  a new timer instance.
        /// </summary>
        /// <returns>a IPclTimer object</returns>
        public IPclTimer GetNew()
        {
            return new PclTimer();
        }

        /// <summary>
        /// Starts the timer with a specified interval and a callback method executed with each interval. while the callback returns true the timer will continue
        /// </summary>
        /// <param name="interval">the interval between timer calls</param>
        /// <param name="callback">the callback method to execute on each interval. The method
        /// returns a bool value, return 'true' to continue execution, return 'false' to stop execution.</param>
        public IPclTimer StartTimer(TimeSpan interval, Func<bool> callback)
        {
            _interval = interval;
            _callback = callback;

            if (_timer != null) { StopTimer(); _timer.Dispose(); }

            // create and setup the timer
            _timer = new System.Timers.Timer(interval.TotalMilliseconds);
            _timer.Elapsed += (s, e) => { if (!_callback()) StopTimer(); };
            _timer.Start();

            return this;
        }

        public void InitTimer(int interval, EventHandler e, bool autoReset)
        {
            _interval = TimeSpan.FromMilliseconds(interval);
            _callback = () => { e(_timer, EventArgs.Empty); return autoReset; };
            _timer = new System.Timers.Timer(interval) { AutoReset = autoReset };
            _timer.Elapsed += (s, args) => e(s, args);
        }

        public void StartTimer()
        {
            if (_timer != null)
            {
                if (!_timer.Enabled) { _timer.Start(); }
            }
            else
            {
                throw new NullReferenceException("Timer not initialized. You should call initTimer function first!");
            }
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                if (_timer.Enabled) { _timer.Stop(); }
            }
            else
            {
                throw new NullReferenceException("Timer not initialized. You should call initTimer function first!");
            }
        }
        #endregion
    }
}
