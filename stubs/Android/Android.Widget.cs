// Stand-in for the phone: Android.Widget views that SolsaTor.Droid and welviRel.Droid use (TextView, EditText, Button,
// Switch, ListView, FrameLayout). A TextView keeps its text, applying its input filters to it as
// Android does; nothing is drawn.
using System;
using Android.Content;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string _text = "";
        IInputFilter[] _filters = new IInputFilter[0];

        public TextView(Context context) : base(context) { }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Left;

        public string Text
        {
            get => _text;
            set => _text = Filter(value ?? "");
        }

        public void SetFilters(IInputFilter[] filters)
        {
            _filters = filters ?? new IInputFilter[0];
            _text = Filter(_text);
        }

        string Filter(string text)
        {
            foreach (var filter in _filters)
            {
                if (filter is InputFilterLengthFilter length && text.Length > length.Max)
                    text = text.Substring(0, Math.Max(0, length.Max));
            }
            return text;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class Switch : Button
    {
        public Switch(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class AbsListView : ViewGroup
    {
        public AbsListView(Context context) : base(context) { }

        // The drawable resource drawn behind the pressed item.
        public int SelectorResource { get; private set; }

        public Android.Graphics.Color CacheColorHint { get; set; }

        public void SetSelector(int resID) => SelectorResource = resID;
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
    }
}
