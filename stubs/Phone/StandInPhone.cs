// Stand-in for the phone (Android, its platform for Xamarin.Forms, and the user's hand): it
// installs and launches the app as Android does, runs its UI thread, keeps its pages' appearing
// and renderers as the platform does, draws the screen as text and takes typed commands. As a
// program it reads one command a line and prints the screen after each, ending with "=====".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using FApplication = Xamarin.Forms.Application;

namespace Phone
{
    public sealed partial class StandInPhone
    {
        /// <summary>
        /// Construction sets the screen size, the HOME folder and the capture of crashes, alerts
        /// and action sheets; Launch starts the launcher activity on the UI loop, then Settle
        /// repeats appearing, renderer and layout passes.
        /// </summary>
        public const string EndOfScreen = "=====";
        public readonly UiLoop Ui = new UiLoop();
        readonly Instrumentation _instrumentation = new Instrumentation();
        readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        readonly List<ActionSheetArguments> _sheets = new List<ActionSheetArguments>();
        readonly HashSet<Page> _appeared = new HashSet<Page>();
        readonly List<string> _crashes = new List<string>();
        readonly List<(string text, Action tap)> _tappables = new List<(string, Action)>();
        readonly List<(string name, Action<string> type)> _fields = new List<(string, Action<string>)>();
        public Activity Activity { get; private set; }

        public StandInPhone(string dataFolder, bool tablet = false)
        {
            // The phone's screen (a tablet's when asked), as its display metrics and Essentials'
            // DeviceDisplay give it to the app.
            var screen = Android.Content.Res.Resources.System.DisplayMetrics;
            if (tablet)
            {
                // The tablet screen is a fixed 2560 by 1600 pixels at density 2, which is 1280 by
                // 800 units once UpdatePlatform divides by density.
                screen.WidthPixels = 2560;
                screen.HeightPixels = 1600;
                screen.Density = 2f;
            }
            Xamarin.Essentials.DeviceDisplay.MainDisplayInfo = new Xamarin.Essentials.DisplayInfo(screen.WidthPixels, screen.HeightPixels, screen.Density);
            // The app's private files folder (Environment.SpecialFolder.Personal, which .NET finds
            // as HOME/Documents) is Documents in this folder.
            Network.Watch();
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataFolder);
            Ui.Crashed += ex =>
            {
                _crashes.Add(ex.GetBaseException().Message);
                Android.Util.Log.WriteLine(Android.Util.LogPriority.Error, "AndroidRuntime", ex.ToString());
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => _alerts.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => _sheets.Add(a));
        }

        // Installs the app from its manifest and starts its launcher activity with these extras.
        public void Launch(IDictionary<string, string> extras)
        {
            var dir = AppContext.BaseDirectory;
            // Package name and versions come from the project's manifest file on disk, not from an
            // installed APK as on Android.
            var manifest = XDocument.Load(Path.Combine(dir, "Properties", "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            StandInSystem.InstallPackage((string)manifest.Attribute("package"),
                (string)manifest.Attribute(android + "versionName"), (int)manifest.Attribute(android + "versionCode"));
            StandInSystem.ResourcesFolder = Path.Combine(dir, "Resources");
            var types = Directory.GetFiles(dir, "*.dll").Select(LoadOrNull).Where(a => a != null)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .ToList();
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            // The launcher is the type whose Activity attribute has MainLauncher set, not one
            // picked by a MAIN/LAUNCHER intent filter as Android does; First throws if there is
            // none.
            var activityType = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Ui.Run(() =>
            {
                if (appType != null)
                    _instrumentation.CallApplicationOnCreate((Android.App.Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
                Activity = (Activity)Activator.CreateInstance(activityType);
                var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
                foreach (var extra in extras)
                    intent.PutExtra(extra.Key, extra.Value);
                Activity.Intent = intent;
                _instrumentation.CallActivityOnCreate(Activity, null);
                _instrumentation.CallActivityOnStart(Activity);
                _instrumentation.CallActivityOnResume(Activity);
            });
            Settle();
        }

        static Assembly LoadOrNull(string path)
        {
            var name = Path.GetFileNameWithoutExtension(path);
            if (name.StartsWith("System") || name.StartsWith("Microsoft") || name.StartsWith("xunit") || name.StartsWith("testhost"))
                return null;
            try { return Assembly.Load(AssemblyName.GetAssemblyName(path)); }
            catch (Exception) { return null; }
        }

        // Runs until the app is idle, sending appearing, making renderers and laying them out as the
        // platform does, until nothing more changes.
        public void Settle()
        {
            // Stops after 20 passes even if the last still changed something, a limit Android does
            // not have.
            for (var i = 0; i < 20; i++)
            {
                Ui.WaitUntilIdle(() => Network.Busy);
                var changed = false;
                Ui.Run(() => changed = UpdatePlatform());
                if (!changed)
                    return;
            }
        }

        bool UpdatePlatform()
        {
            var app = FApplication.Current;
            if (app?.MainPage == null)
                return false;
            var modals = app.MainPage.Navigation.ModalStack;
            var root = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
            var metrics = Activity.Resources.DisplayMetrics;
            var bounds = new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            if (root.Bounds != bounds)
                root.Layout(bounds);
            var visible = VisiblePages(root).ToList();
            var changed = false;
            foreach (var gone in _appeared.Where(p => !visible.Contains(p)).ToList())
            {
                _appeared.Remove(gone);
                gone.SendDisappearing();
                changed = true;
            }
            foreach (var page in visible.Where(p => _appeared.Add(p)))
            {
                page.SendAppearing();
                changed = true;
            }
            foreach (var element in VisibleElements(root).Concat(DialogElements()))
            {
                if (Platform.GetRenderer(element) == null)
                {
                    Platform.SetRenderer(element, Platform.CreateRendererWithContext(element, Activity));
                    changed = true;
                }
                // Android's layout pass places each renderer at its element's bounds, in pixels.
                var b = element.Bounds;
                if (Platform.GetRenderer(element).View is Android.Views.ViewGroup view)
                    view.Layout((int)(b.X * metrics.Density), (int)(b.Y * metrics.Density), (int)(b.Right * metrics.Density), (int)(b.Bottom * metrics.Density));
            }
            return changed;
        }

        static IEnumerable<Page> VisiblePages(Page page)
        {
            yield return page;
            IEnumerable<Page> inner = Enumerable.Empty<Page>();
            if (page is MasterDetailPage md)
                inner = (md.IsPresented && md.Master != null ? VisiblePages(md.Master) : inner).Concat(md.Detail != null ? VisiblePages(md.Detail) : inner);
            else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                inner = VisiblePages(container.CurrentPage);
            foreach (var p in inner)
                yield return p;
        }

        static IEnumerable<VisualElement> VisibleElements(Element element)
        {
            if (element is VisualElement ve && !ve.IsVisible)
                yield break;
            if (element is VisualElement self)
                yield return self;
            IEnumerable<Element> children = element switch
            {
                MasterDetailPage md => VisiblePages(md).Skip(1).Where(p => p.Parent == md),
                IPageContainer<Page> c => c.CurrentPage != null ? new Element[] { c.CurrentPage } : new Element[0],
                _ => ((IElementController)element).LogicalChildren,
            };
            foreach (var child in children.ToList())
                foreach (var e in VisibleElements(child))
                    yield return e;
        }

        static IEnumerable<VisualElement> DialogElements() =>
            StandInSystem.ShowingDialogs.SelectMany(d => NativeViews(d.Window.DecorView))
                .OfType<IVisualElementRenderer>().SelectMany(r => VisibleElements(r.Element));

        static IEnumerable<AView> NativeViews(AView view)
        {
            yield return view;
            if (view is IVisualElementRenderer)
                yield break;
            if (view is Android.Views.ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var v in NativeViews(group.GetChildAt(i)))
                        yield return v;
        }
    }
}
