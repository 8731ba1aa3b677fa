/*
 * Runs the phone program as a child dotnet process with its own data folder and talks to it
 * through standard input and output. Each command is written as one line, and the reply is every
 * line up to a "=====" marker. Standard error is collected into Errors in the background. Tenant
 * starts a TenantServer on a free loopback port unless a port is given.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Tenant;

namespace Tests
{
    // The stand-in phone as a program, running the app with the given launch extras; each
    // command returns the screen that follows it.
    public sealed class PhoneSession : IDisposable
    {
        readonly Process _process;

        public string Data { get; }
        public string Screen { get; private set; }
        public readonly StringBuilder Errors = new StringBuilder();
        public string Log => File.ReadAllText(Path.Combine(Data, "log.txt"));

        public PhoneSession(string baseHostUrl, Action<string> beforeLaunch = null, string data = null, bool fingerprint = true, bool tablet = false)
        {
            // A new folder for each session keeps sessions from sharing settings; passing data
            // reuses an existing folder.
            Data = data ?? Path.Combine(Path.GetTempPath(), "solsator-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Data);
            // Runs before the process starts, so a test can seed files in the folder.
            beforeLaunch?.Invoke(Data);
            // Finds the phone build by replacing tests/bin in the test output path with
            // stubs/Phone/bin, so both projects must build to the same configuration layout.
            var phone = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "Phone", "bin"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var arg in new[] { Path.Combine(phone, "Phone.dll"), "--data", Data, "--log", Path.Combine(Data, "log.txt"), "baseHostUrl=" + baseHostUrl })
                start.ArgumentList.Add(arg);
            if (!fingerprint)
                start.ArgumentList.Add("--no-fingerprint");
            if (tablet)
                start.ArgumentList.Add("--tablet");
            _process = Process.Start(start);
            // The callback runs on another thread, hence the lock on Errors.
            _process.ErrorDataReceived += (s, e) => { lock (Errors) Errors.AppendLine(e.Data); };
            _process.BeginErrorReadLine();
            // The phone prints a screen on launch; reading it here keeps each later command paired
            // with its own reply.
            Screen = ReadScreen();
        }

        public string Do(string command)
        {
            _process.StandardInput.WriteLine(command);
            Screen = ReadScreen();
            // A reply that starts with "?? " is thrown together with the command that caused it.
            if (Screen.StartsWith("?? "))
                throw new InvalidOperationException($"{command}: {Screen}");
            return Screen;
        }

        string ReadScreen()
        {
            var screen = new StringBuilder();
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && line != "=====")
                screen.AppendLine(line);
            // Output ended before the marker, so the phone process has stopped and its error text
            // explains why.
            if (line == null)
                throw new InvalidOperationException("the phone stopped: " + Errors);
            return screen.ToString();
        }

        public void Dispose()
        {
            try
            {
                // Asks the phone to quit and kills it after 5 seconds; a failure is ignored, for
                // example when the process has already exited.
                _process.StandardInput.WriteLine("quit");
                if (!_process.WaitForExit(5000))
                    _process.Kill();
            }
            catch (Exception) { }
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped, so
            // the port is free again but could be taken before it is reused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A port of 0 means a free one is chosen; the server's log is discarded and Start returns
        /// the running server.
        /// </summary>
        public static TenantServer Tenant(string name = "drawer", int port = 0) =>
            new TenantServer(port == 0 ? FreePort() : port, name) { Log = TextWriter.Null }.Start();
    }
}
