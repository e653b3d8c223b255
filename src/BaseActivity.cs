/*
 * Abstract base for the app's activities. It inflates the layout that each subclass names and,
 * when that layout has a toolbar, makes the toolbar the action bar with up navigation. Static
 * helpers post a status-bar notification under one shared id, first cancelling the earlier one and
 * vibrating, and another helper removes it. A further static helper sets the calling thread's .NET
 * culture from the Android default locale and returns that locale as a tag.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Cengalabs.Flatui;
using Java.Util;
using System.IO;
using Android.Text;
using Com.Cengalabs.Flatui.Views;
using System.Globalization;
using System.Threading;
using Uri = Android.Net.Uri;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Fragment = Android.Support.V4.App.Fragment;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace EscolaSabatina.Android
{
    public abstract class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// NotificationMessage and ClearNotification both use this id, so a new notification
        /// replaces the one already shown instead of adding a second one.
        /// </summary>
        public static int notifyId = 9999;
        /// <summary>
        /// Subclasses supply the layout resource here, and OnCreate passes it to SetContentView
        /// before it looks for the toolbar.
        /// </summary>
        protected abstract int LayoutResource { get; }
        public Toolbar Toolbar { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(LayoutResource);
            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            // A layout without a toolbar view gives null here and skips action bar setup;
            // ActionBarIcon reads Toolbar directly, so it needs a layout that has one.
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                this.SupportActionBar.SetHomeButtonEnabled(true);
            }
        }

        public static void NotificationMessage(Context context, string title, string message)
        {
            try
            {
                // Cancelling and vibrating sit in their own try block, so a failure there, such as
                // a missing vibrator service, does not stop the notification from being posted.
                try
                {
                    string notificationService = Context.NotificationService;  //Get the notification manager
                    ((NotificationManager)global::Android.App.Application.Context.GetSystemService(notificationService)).Cancel(notifyId);
                    var vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
                    vibrator.Vibrate(500);  //Vibrate for 500 milliseconds
                }
                catch (System.Exception ex) { }
                // JellyBean and later use the compat builder with a back stack; older versions use
                // the Notification constructor and SetLatestEventInfo.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                {

                    var builder = new global::Android.Support.V7.App.NotificationCompat.Builder(context)
                       .SetAutoCancel(true)                    //Dismiss the notification from the notification area when the user clicks on it
                       .SetSmallIcon(Resource.Drawable.pins100)
                       .SetContentTitle(title)      //This is the title of the notification
                       .SetContentText(message);    //the message to display.
                    Intent intent = new Intent(context, typeof(HomeActivity));
                    // The task stack builder makes tapping the notification open HomeActivity with
                    // a back stack built for it. UpdateCurrent with request code 0 makes a
                    // repeated call update the existing pending intent.
                    global::Android.App.TaskStackBuilder stackBuilder = global::Android.App.TaskStackBuilder.Create(context);
                    stackBuilder.AddNextIntent(intent);
                    var pendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);
                    builder.SetContentIntent(pendingIntent);

                    //Finally publish the notification
                    var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                    notificationManager.Notify(notifyId, builder.Build());
                }
                else
                {
                    var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                    var notification = new Notification(Resource.Drawable.pins100, title, System.Environment.TickCount);
                    // This overwrites the time that was passed to the constructor just above.
                    notification.When = 0;
                    Intent intent = new Intent(context, typeof(HomeActivity));
                    var pIntent = PendingIntent.GetActivity(context, 0, intent, 0);
                    notification.SetLatestEventInfo(context, title, message, pIntent);
                    notificationManager.Notify(notifyId, notification);
                }
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Removes whatever notification is posted under the shared id. Any exception is caught and
        /// ignored.
        /// </summary>
        public void ClearNotification()
        {
            try
            {
                string notificationService = Context.NotificationService;  //Get the notification manager
                ((NotificationManager)global::Android.App.Application.Context.GetSystemService(notificationService)).Cancel(notifyId);
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Write-only; the value is a drawable resource id for the toolbar's navigation icon.
        /// </summary>
        protected int ActionBarIcon
        {
            set
            {
                Toolbar.SetNavigationIcon(value);
            }
        }

        /// <summary>
        /// Turns the Java default locale into a hyphenated tag, for example "pt_BR" into "pt-BR".
        /// It sets that culture as both CurrentCulture and CurrentUICulture of the calling thread
        /// only, and returns the tag. NetLanguage is only logged. A tag that .NET does not
        /// recognize makes the CultureInfo constructor throw, and nothing here catches it.
        /// </summary>
        public static string GetLocale()
        {
            Locale jLocale = Locale.Default;
            string NetLanguage = jLocale.Language.Replace("_", "-");
            string androidLocale = jLocale.ToString().Replace("_", "-");
            System.Console.WriteLine("android:  " + jLocale.ToString());
            System.Console.WriteLine("netlang:  " + NetLanguage);
            System.Console.WriteLine("netlocale:" + androidLocale);

            CultureInfo ci = new CultureInfo(androidLocale);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            System.Console.WriteLine("thread:  " + Thread.CurrentThread.CurrentCulture);
            System.Console.WriteLine("threadui:" + Thread.CurrentThread.CurrentUICulture);

            return (androidLocale);
        }
    }
}
