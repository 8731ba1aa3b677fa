// Stand-in for the phone: Android.Views (View, ViewGroup, Window, the flags SolsaTor.Droid and welviRel.Droid use, and
// LayoutInflater, which inflates the app's layouts).
// Views form a real tree (parent, children, ids, layout parameters, padding, background) that
// the stand-in phone walks to draw the screen as text; nothing is measured or painted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>
        /// A new view's id is 0 here, while on Android it starts as NO_ID (-1), so FindViewById(0)
        /// finds a view that was never given an id.
        /// </summary>
        public int Id { get; set; }

        public IViewParent Parent { get; internal set; }

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public event EventHandler Click;

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new ColorDrawable(color);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public bool PerformClick()
        {
            var handler = Click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        /// <summary>
        /// Always reports the event as unhandled.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => false;

        public virtual View FindViewById(int id) => id == Id ? this : null;
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;

        public bool DisallowsInterceptTouchEvent { get; private set; }

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            // Android throws IllegalStateException in this case, not IllegalArgumentException.
            if (child.Parent != null)
                throw new Java.Lang.IllegalArgumentException("The specified child already has a parent.");
            // As on Android, a child added without layout parameters gets wrap-content ones.
            child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowsInterceptTouchEvent = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        // Places the view in its parent, as the platform's layout pass does; it lays out with OnLayout.
        public void Layout(int l, int t, int r, int b) => OnLayout(true, l, t, r, b);

        /// <summary>
        /// Layout always passes changed as true and stores no bounds; Android records the frame and
        /// reports whether it moved.
        /// </summary>
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }

        public override View FindViewById(int id)
        {
            if (id == Id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 0x2,
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 0x20,
    }

    [Flags]
    public enum GravityFlags
    {
        Top = 0x30,
        Bottom = 0x50,
        Left = 0x3,
        Right = 0x5,
        CenterVertical = 0x10,
        CenterHorizontal = 0x1,
        Center = 0x11,
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        internal WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public WindowManagerFlags Flags { get; set; }
    }

    // A window's decor view holds one content frame (id android.R.id.content) for the content
    // view that the activity or dialog sets.
    public class Window : Java.Lang.Object
    {
        readonly Android.Widget.FrameLayout _decor;
        readonly Android.Widget.FrameLayout _content;

        internal Window(Context context, bool forDialog = false)
        {
            Context = context;
            _decor = new Android.Widget.FrameLayout(context);
            _content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            _decor.AddView(_content);
            // A dialog's window dims what lies behind it until told otherwise.
            if (forDialog)
                Attributes.Flags = WindowManagerFlags.DimBehind;
        }

        public Context Context { get; }

        public View DecorView => _decor;

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        internal int Features { get; set; }

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;

        internal void SetContentView(View view)
        {
            while (_content.ChildCount > 0)
                _content.RemoveView(_content.GetChildAt(0));
            // The view is detached from any parent it already has; on Android, adding such a view
            // throws IllegalStateException.
            if (view != null)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                _content.AddView(view);
            }
        }
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class LayoutInflater : Java.Lang.Object
    {
        LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        // Inflates a layout of the app's: the app's Resource class (aapt's numbering) names the
        // layout's file in the resources folder and the ids of its views; an element's Java name
        // is its view's type.
        public View Inflate(int resource, ViewGroup root)
        {
            var r = Context.GetType().Assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            // A resource id with no matching field throws InvalidOperationException here; Android
            // throws Resources.NotFoundException.
            var name = r.GetNestedType("Layout").GetFields().First(f => (int)f.GetRawConstantValue() == resource).Name;
            var view = Create(XElement.Load(Directory.GetFiles(Path.Combine(Android.App.StandInSystem.ResourcesFolder, "layout"), name + ".*").First()), r.GetNestedType("Id"));
            root?.AddView(view);
            return root ?? view;
        }

        View Create(XElement element, Type ids)
        {
            // Only the element's type, its id and its children are read; attributes such as
            // layout_width or text are ignored, while Android applies them.
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType(element.Name.LocalName, true, true), Context);
            var id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null)
                view.Id = (int)ids.GetField(id.Substring(id.IndexOf('/') + 1)).GetRawConstantValue();
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child, ids));
            return view;
        }
    }
}
