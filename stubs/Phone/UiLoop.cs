// Stand-in for the phone's UI thread (Android's main Looper): one thread that runs what is posted
// to it, in order, as the SynchronizationContext of everything that runs there.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Phone
{
    public sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        readonly Stopwatch _sinceLastWork = Stopwatch.StartNew();
        int _running;

        public event Action<Exception> Crashed;

        public UiLoop()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref _running, 1);
                try { work(); }
                catch (Exception ex) { Crashed?.Invoke(ex); }
                finally
                {
                    lock (_sinceLastWork) _sinceLastWork.Restart();
                    Interlocked.Exchange(ref _running, 0);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        // Runs the action on the UI thread and waits for it.
        public void Run(Action action)
        {
            if (Thread.CurrentThread == _thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                Crashed?.Invoke(error);
        }

        // Idle: nothing queued, running or busy, and nothing has run for quietMs (a network answer or a
        // short timer still on its way posts within that time).
        public void WaitUntilIdle(Func<bool> busy, int quietMs = 800, int maxMs = 20000)
        {
            var total = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < maxMs)
            {
                Thread.Sleep(20);
                if (_queue.Count > 0 || Volatile.Read(ref _running) == 1 || busy())
                    continue;
                lock (_sinceLastWork)
                    if (_sinceLastWork.ElapsedMilliseconds >= quietMs)
                        return;
            }
        }
    }
}
