// Stand-in for the phone: Android.Text input filters (TextView applies them to its text).
namespace Android.Text
{
    public interface IInputFilter
    {
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }

        public int Max { get; }
    }
}
