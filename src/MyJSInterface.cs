/*
 * Shows a fixed toast, both as a Java Runnable and as a method that page JavaScript can call once
 * this object is added to a WebView as a JavaScript interface.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EscolaSabatina.Android;
using Java.Interop;
using Java.Lang;

namespace EscolaSabatina.Android
{
    public class MyJSInterface : Java.Lang.Object, IRunnable
    {
        private Context context;
        public MyJSInterface(Context context)
        {
            this.context = context;
        }

        public void Run()
        {
            Toast.MakeText(context, "Hello from C#", ToastLength.Short).Show();
        }

        /// <summary>
        /// JavascriptInterface exposes the method to page script on API 17 and later, and Export
        /// generates the Java method named ShowToast that the bridge calls.
        /// </summary>
        [JavascriptInterface, Export]
        public void ShowToast()
        {
            Toast.MakeText(context, "Hello from C#", ToastLength.Short).Show();
        }
    }
}
