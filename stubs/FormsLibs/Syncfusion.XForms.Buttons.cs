// Stand-in for Syncfusion.XForms.Buttons (not served by the registry here): the segmented tab
// bar that MainPage builds, as a plain Xamarin.Forms View that keeps the values it is given and
// raises SelectionChanged when SelectedIndex changes. It draws nothing of its own.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum SegmentDisplayMode
    {
        ImageWithText
    }

    public class SfSegmentItem
    {
        public string Text { get; set; }

        public string IconFont { get; set; }
    }

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; }

        public double CornerRadius { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    public class SfSegmentedControl : View
    {
        int _selectedIndex = -1;

        public int VisibleSegmentsCount { get; set; }

        public SegmentDisplayMode DisplayMode { get; set; }

        public double FontIconFontSize { get; set; }

        public double SegmentCornerRadius { get; set; }

        public Color Color { get; set; }

        public double BorderThickness { get; set; }

        public Color FontColor { get; set; }

        public Color FontIconFontColor { get; set; }

        public Color SelectionTextColor { get; set; }

        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; }

        public string FontIconFontFamily { get; set; }

        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// The height of one segment: the requested height when one is set, otherwise 40.
        /// </summary>
        public double SegmentHeight => HeightRequest > 0 ? HeightRequest : 40;

        /// <summary>
        /// -1 until a segment is selected. Setting the index that is already selected raises
        /// nothing.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                {
                    return;
                }
                _selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(value));
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}
