/*
 * Shares off the calling thread so the constructor returns at once; the task waits for
 * HomeActivity's static progress dialog, then does the intent work and the dismissal on the UI
 * thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Util;

namespace EscolaSabatina.Android._CustonControls
{
    public class Shared
    {
        /// <summary>
        /// Shares the lesson's text through a chooser, then closes HomeActivity's progress dialog.
        /// </summary>
        public Shared(Activity activity, string html)
        {
            Task.Run(() =>
            {
                // Stops waiting after 5000 ms and shares anyway, even if the dialog never showed.
                SpinWait.SpinUntil(() => HomeActivity._progressBar.IsShowing, 5000);
                activity.RunOnUiThread(() =>
                {
                    try
                    {
                        var intent = new Intent(Intent.ActionSend);
                        intent.SetType("text/plain");
                        intent.PutExtra(Intent.ExtraText, Html.FromHtml(html).ToString());
                        activity.StartActivity(Intent.CreateChooser(intent, "Compartilhar"));
                    }
                    catch (Exception e) { Log.Error("ESCOLASABATINA", e.Message); }
                    // Outside the try, so the dialog closes even when the chooser fails to start.
                    HomeActivity._progressBar.Dismiss();
                });
            });
        }
    }
}
