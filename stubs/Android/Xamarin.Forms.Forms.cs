// Stand-in for the phone: what Xamarin.Forms.Platform.Android gives Core at start-up — the static
// Forms class (SetFlags, Init, Context), ExportRendererAttribute, and the platform services,
// ticker, device info and system resources that Forms.Init hands to Core. Init registers the
// [assembly: ExportRenderer] and [assembly: Dependency] attributes of the app's assemblies through
// Registrar, as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AActivity = Android.App.Activity;
using AContext = Android.Content.Context;
using Bundle = Android.OS.Bundle;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static bool _registered;

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static AContext Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        // Flags take effect when set before Init.
        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(AContext activity, Bundle bundle)
        {
            MainThread.Capture();
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo(activity);
            // A screen whose shorter side is 600 dp or more is a tablet's.
            var metrics = activity.Resources.DisplayMetrics;
            var smallestWidthDp = Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density;
            Device.SetIdiom(smallestWidthDp >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            if (!_registered)
            {
                _registered = true;
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            }
            Plugin.Fingerprint.AndroidFingerprint.Install();
            IsInitialized = true;
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();
        readonly AContext _context;

        internal AndroidPlatformServices(AContext context) { _context = context; }

        /// <summary>
        /// Always false in this stub, so Forms never posts work to the UI thread on its own
        /// account. On Android, the platform compares the current looper with the main looper.
        /// </summary>
        public bool IsInvokeRequired => false;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub; the platform reads the night mode from the configuration's
        /// UiMode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        // The platform's assembly first, so that the app's renderers, registered later, win over
        // the built-in ones; then what is loaded, and the app's own assemblies (its program, its
        // activity's assembly and what they reference, as an APK holds them).
        public Assembly[] GetAssemblies()
        {
            var result = new List<Assembly> { typeof(Forms).Assembly };
            foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
                if (!result.Contains(loaded) && !IsFramework(loaded.GetName()))
                    result.Add(loaded);
            var queue = new Queue<Assembly>(new[] { Assembly.GetEntryAssembly(), _context?.GetType().Assembly }.Where(a => a != null));
            var seen = new HashSet<string>();
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (!seen.Add(assembly.FullName))
                    continue;
                if (!result.Contains(assembly))
                    result.Add(assembly);
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (IsFramework(reference) || seen.Contains(reference.FullName))
                        continue;
                    try { queue.Enqueue(Assembly.Load(reference)); }
                    catch (IOException) { }
                    catch (BadImageFormatException) { }
                }
            }
            return result.ToArray();
        }

        static bool IsFramework(AssemblyName name)
        {
            var n = name.Name ?? "";
            return n == "mscorlib" || n == "netstandard" || n.StartsWith("System") || n.StartsWith("Microsoft");
        }

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));

        // Android's text sizes, in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };

        // Android has no named system colours.
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Xamarin.Forms.Internals.Log.Warning("HTTP Request", $"Could not retrieve {uri}, status code {response.StatusCode}");
                    return null;
                }
                var copy = new MemoryStream();
                await response.Content.CopyToAsync(copy).ConfigureAwait(false);
                copy.Position = 0;
                return copy;
            }
        }

        // The app's private files folder (the personal folder, as on a phone).
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new AppFilesStorage(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

        public void OpenUriAction(Uri uri)
        {
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));
            intent.AddFlags(Android.Content.ActivityFlags.NewTask);
            _context.StartActivity(intent);
        }

        // Runs the callback on the UI thread after each interval for as long as it returns true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var timer = new Timer(_ => { }, null, Timeout.Infinite, Timeout.Infinite);
            lock (Timers)
                Timers.Add(timer);
            void Stop()
            {
                lock (Timers)
                    Timers.Remove(timer);
                timer.Dispose();
            }
            timer = new Timer(_ => MainThread.Post(() =>
            {
                bool again;
                try { again = callback(); }
                catch { Stop(); throw; }
                if (again)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    Stop();
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (Timers)
                Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => (_context as AActivity)?.Finish();

        // Nothing native is measured here: text is taken to be as wide as its characters at about
        // half the font size each, wrapped to the width given, one line being 1.2 font sizes high.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var type = view.GetType();
            var text = type.GetProperty("Text")?.GetValue(view) as string;
            if (string.IsNullOrEmpty(text))
                text = (type.GetProperty("Placeholder")?.GetValue(view) as string) ?? (type.GetProperty("Title")?.GetValue(view) as string);
            if (text == null)
                return new SizeRequest(Size.Zero);
            var fontSize = type.GetProperty("FontSize")?.GetValue(view) is double f && f > 0 ? f : 14;
            var charWidth = fontSize * 0.5;
            var lineHeight = fontSize * 1.2;
            var lines = text.Split('\n');
            var widest = lines.Max(l => l.Length) * charWidth;
            var width = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? widest : Math.Min(widest, widthConstraint);
            var lineCount = width <= 0 ? lines.Length : lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * charWidth / width)));
            return new SizeRequest(new Size(width, lineCount * lineHeight), new Size(Math.Min(width, charWidth), lineHeight));
        }
    }

    // Animation frames about every 16 ms, run on the UI thread.
    sealed class AndroidTicker : Ticker
    {
        Timer _timer;
        int _pending;

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _pending, 1) == 0)
                    MainThread.Post(() =>
                    {
                        Interlocked.Exchange(ref _pending, 0);
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    // The screen, from the display metrics.
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        readonly AContext _context;

        internal AndroidDeviceInfo(AContext context)
        {
            _context = context;
            var m = context.Resources.DisplayMetrics;
            // The orientation is set once, when Forms.Init runs, and never changes here. The
            // platform updates it when the device configuration changes.
            CurrentOrientation = m.WidthPixels > m.HeightPixels ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize
        {
            get
            {
                var m = _context.Resources.DisplayMetrics;
                return new Size(m.WidthPixels, m.HeightPixels);
            }
        }

        public override Size ScaledScreenSize
        {
            get
            {
                var m = _context.Resources.DisplayMetrics;
                return new Size(m.WidthPixels / m.Density, m.HeightPixels / m.Density);
            }
        }

        public override double ScalingFactor => _context.Resources.DisplayMetrics.Density;
    }

    // The styles Device.Styles names, at Android's text sizes.
    sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var services = Device.PlatformServices;
            Style LabelStyle(NamedSize size) => new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = services.GetNamedSize(size, typeof(Label), false) } },
            };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Body),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small),
                [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption),
            };
        }
    }

    sealed class AppFilesStorage : IIsolatedStorageFile
    {
        readonly string _root;

        internal AppFilesStorage(string root) { _root = root; }

        string Full(string path) => Path.Combine(_root, path.TrimStart('/'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
