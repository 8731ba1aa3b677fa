// Stand-in for the phone: Xamarin.Forms.Platform.Android, the part SolsaTor.Droid and welviRel.Droid build on
// (FormsAppCompatActivity, the renderer base classes, Platform's renderer calls, ColorExtensions)
// and the UI-thread posting that the platform services, timers and WebView use. A renderer is
// made through Registrar for an element's type, as on a phone; the built-in renderers here make
// their native control and nothing more (they neither measure nor draw). The activity inflates
// its toolbar, which the drawer page's renderer gives the drawer icon.
using System.Reflection;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Bundle = Android.OS.Bundle;
using Configuration = Android.Content.Res.Configuration;
using Intent = Android.Content.Intent;
using Result = Android.App.Result;

[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(EditorRenderer))]
[assembly: ExportRenderer(typeof(Picker), typeof(PickerRenderer))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(ListViewRenderer))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(WebViewRenderer))]
[assembly: ExportRenderer(typeof(FlyoutPage), typeof(FlyoutPageRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    // The UI thread: work is posted to the SynchronizationContext that was current when
    // Forms.Init ran (the stand-in phone's UI thread), else to the caller's current one, else it
    // runs at once on the calling thread.
    internal static class MainThread
    {
        static SynchronizationContext _main;

        internal static void Capture()
        {
            var current = SynchronizationContext.Current;
            if (current != null)
                _main = current;
        }

        internal static void Post(Action action)
        {
            var context = _main ?? SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => action(), null);
            else
                action();
        }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Xamarin.Forms.Application _application;
        bool _started;
        bool _paused;

        protected FormsAppCompatActivity() { }

        // The layouts the tab bar and the toolbar are inflated from.
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// This stub only keeps the app and makes it current, and nothing renders its MainPage. The
        /// platform's LoadApplication also sets up the main page's renderer.
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
        }

        // The toolbar inflated from ToolbarResource: the activity's view, as on a phone.
        internal global::AndroidX.AppCompat.Widget.Toolbar Toolbar { get; private set; }

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ToolbarResource != 0)
                Window.SetContentView(Toolbar = (global::AndroidX.AppCompat.Widget.Toolbar)global::Android.Views.LayoutInflater.From(this).Inflate(ToolbarResource, null));
        }

        // The Forms app starts with the activity's first start, sleeps when the activity pauses
        // and resumes when it resumes again.
        protected internal override void OnStart()
        {
            base.OnStart();
            if (!_started && _application != null)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            if (_paused && _application != null)
            {
                _paused = false;
                _application.SendResume();
            }
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            if (_application != null)
            {
                _paused = true;
                _application.SendSleep();
            }
        }

        // The Forms page deals with back first; if it does not, the activity does.
        public override void OnBackPressed()
        {
            if (_application?.MainPage != null && _application.MainPage.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        protected internal override void OnActivityResult(int requestCode, Result resultCode, Intent data) =>
            base.OnActivityResult(requestCode, resultCode, data);

        public override void OnConfigurationChanged(Configuration newConfig) => base.OnConfigurationChanged(newConfig);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class FormsViewGroup : AViewGroup
    {
        public FormsViewGroup(AContext context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element != null && !(element is TElement))
                throw new ArgumentException($"{element.GetType().Name} is not a {typeof(TElement).Name}", nameof(element));
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null && Platform.GetRenderer(Element) == this)
                Platform.SetRenderer(Element, null);
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : Xamarin.Forms.View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                RemoveView(Control);
                Control.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }

    // The renderer for an element no renderer is registered for.
    internal sealed class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(AContext context) : base(context) { }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(AContext context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
        }
    }

    public class ListViewRenderer : ViewRenderer<Xamarin.Forms.ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.ListView(Context));
        }
    }

    public class WebViewRenderer : ViewRenderer<Xamarin.Forms.WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Webkit.WebView(Context));
        }
    }

    public class FlyoutPageRenderer : global::AndroidX.DrawerLayout.Widget.DrawerLayout, IVisualElementRenderer
    {
        public FlyoutPageRenderer(AContext context) : base(context) { }

        public VisualElement Element { get; private set; }

        public AView View => this;

        /// <summary>
        /// Only the element is kept. The flyout and detail pages get no renderers here, unlike the
        /// platform's drawer renderer.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            if (element != null && !(element is FlyoutPage))
                throw new ArgumentException("Element must be of type FlyoutPage", nameof(element));
            Element = element;
        }

        // As Forms' drawer toggle does: while the detail shows its navigation bar, the activity's
        // toolbar carries the drawer icon.
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            if (Context is FormsAppCompatActivity activity && activity.Toolbar != null)
                activity.Toolbar.NavigationIcon = ((FlyoutPage)Element).Detail is NavigationPage nav && nav.CurrentPage != null
                    && NavigationPage.GetHasNavigationBar(nav.CurrentPage) ? new global::AndroidX.AppCompat.Graphics.Drawable.DrawerArrowDrawable(Context) : null;
        }
    }

    public sealed class Platform
    {
        static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), default(IVisualElementRenderer));

        Platform() { }

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) =>
            (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        // An element with a renderer is enabled on the platform: its queued alerts go out.
        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value)
        {
            bindable.SetValue(RendererProperty, value);
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.SetValue(bindable, value != null);
        }

        // The renderer registered for the element's type (or its nearest base type), made with
        // the context, and given the element.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context)
                ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// Each channel is clamped to 0–1 and rounded, so 0.5 gives 128 and Color.Default's −1
        /// gives 0. Forms' ToAndroid casts 255 × channel without rounding, so 0.5 gives 127 there.
        /// </summary>
        public static AColor ToAndroid(this Color self)
        {
            static byte Channel(double v) => (byte)Math.Round(255 * Math.Max(0, Math.Min(1, v)));
            return new AColor(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class MasterDetailPageRenderer : FlyoutPageRenderer
    {
        public MasterDetailPageRenderer(AContext context) : base(context) { }
    }
}
