// Part of the stand-in phone: counts the app's HTTP requests in flight (from the runtime's own
// HttpClient diagnostics), so that "idle" waits for the network as a person waits for a page.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Phone
{
    sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int _inFlight;
        static readonly Network Instance = new Network();

        // A request in flight, or work queued for or running on the thread pool (where a request
        // starts and its answer is read).
        public static bool Busy => Volatile.Read(ref _inFlight) > 0 || ThreadPool.PendingWorkItemCount > 0 || BusyWorkers > 0;

        static int BusyWorkers
        {
            get
            {
                ThreadPool.GetMaxThreads(out var max, out _);
                ThreadPool.GetAvailableThreads(out var available, out _);
                return max - available;
            }
        }

        public static void Watch() => DiagnosticListener.AllListeners.Subscribe(Instance);

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut"));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith(".Start"))
                Interlocked.Increment(ref _inFlight);
            else if (e.Key.EndsWith(".Stop"))
                Interlocked.Decrement(ref _inFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
