// Stand-in for the phone: the AndroidX types that SolsaTor.Droid and welviRel.Droid reach (AppCompatActivity, Toolbar,
// DrawerLayout, NotificationCompat.Builder) and the drawer icon that the platform gives the toolbar.
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        public AppCompatActivity() { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public Drawable NavigationIcon { get; set; }
    }
}

namespace AndroidX.AppCompat.Graphics.Drawable
{
    // The drawer icon that a drawer toggle puts on the toolbar.
    public class DrawerArrowDrawable : global::Android.Graphics.Drawables.Drawable
    {
        public DrawerArrowDrawable(Context context) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        NotificationCompat() { }

        public class Builder : Java.Lang.Object
        {
            readonly Notification.Builder _builder;

            public Builder(Context context, string channelId) { _builder = new Notification.Builder(context, channelId); }

            public Builder SetContentTitle(string title) { _builder.SetContentTitle(title); return this; }

            public Builder SetContentText(string text) { _builder.SetContentText(text); return this; }

            public Builder SetSmallIcon(int icon) { _builder.SetSmallIcon(icon); return this; }

            public Builder SetContentIntent(PendingIntent intent) { _builder.SetContentIntent(intent); return this; }

            public Notification Build() => _builder.Build();
        }
    }
}
