/*
 * Holds one value per platform and picks one when converted implicitly to T. Setting iOS or
 * Android also sets a flag, so a platform value explicitly set to default(T), such as null, still
 * beats Default. An unset platform, or any other platform, falls back to Default.
 */
using Xamarin.Forms;

namespace welviRel.Helpers
{
    public sealed class OnPlatform2<T>
    {
        private T _android;
        private bool _droidSet;
        private T _iOS;
        private bool _iOSSet;

        public T iOS
        {
            get { return _iOS; }
            set
            {
                _iOS = value;
                _iOSSet = true;
            }
        }

        public T Android
        {
            get { return _android; }
            set
            {
                _android = value;
                _droidSet = true;
            }
        }

        public T Default { get; set; }

        /// <summary>
        /// The platform is read on each conversion, so the same instance yields the running
        /// platform's value wherever it is assigned to T.
        /// </summary>
        public static implicit operator T(OnPlatform2<T> onPlatform)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return onPlatform._droidSet ? onPlatform.Android : onPlatform.Default;
                case Device.iOS:
                    if (onPlatform._iOSSet)
                        return onPlatform.iOS;
                    return onPlatform.Default;
                default:
                    return onPlatform.Default;
            }
        }
    }
}
