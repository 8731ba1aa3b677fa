/*
 * Extends the push plugin's default notification handler, changing only which payload keys supply
 * the shown notification's title and body; all other handling is inherited from the base handler.
 */
using Plugin.PushNotification;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using welviRel;
using welviRel.Common;
using welviRel.Controls;
using welviRel.library.Droid.Helpers;
using Android.Media;
using static Android.Manifest;
using Android.OS;
using Android.Graphics;
using static welviRel.IC;
using static Plugin.PushNotification.PushNotificationManager;

namespace welviRel.library.Droid.Helpers
{
    public class CustomPushHandler : DefaultPushNotificationHandler
    {
        public CustomPushHandler()
        {
            NotificationContentTitleKey = "twi_title";
            NotificationContentTextKey = "twi_body";
        }
    }
}
