// Stand-in for the phone: the framework's resource ids (android.R) that welviRel.Droid names, the Manifest
// class and the Android.Media namespace that welviRel.Droid imports.
namespace Android
{
    public sealed class Resource
    {
        Resource() { }

        public sealed class Color
        {
            Color() { }

            public const int Transparent = 0x0106000d;
        }

        public sealed class Id
        {
            Id() { }

            public const int Content = 0x01020002;
        }
    }

    public sealed class Manifest
    {
        Manifest() { }
    }
}

namespace Android.Media
{
    // welviRel.Droid imports the namespace and uses nothing from it.
    internal sealed class NamespaceMarker { }
}
