// Stand-in of Android.App: activities, services, dialogs, notifications and alarms, run on the stand-in's UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : ContextWrapper
    {
        internal View Content { get; private set; }
        public string Title { get; set; }
        public bool IsFinishing { get; private set; }
        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        internal void Create() { OnCreate(null); }

        public void SetContentView(int layoutResID) { Content = LayoutInflater.Inflate(layoutResID, null); }

        public T FindViewById<T>(int id) where T : View { return Content?.FindViewById<T>(id); }

        public void RunOnUiThread(Action action)
        {
            if (Looper.IsUiThread) action();
            else Looper.Post(action);
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnBackPressed() { Finish(); }
        public void Finish() { IsFinishing = true; }
        /// <summary>
        /// Only marks this activity finishing; Android's FinishAffinity also finishes the
        /// activities below it in the same task.
        /// </summary>
        public void FinishAffinity() { Finish(); }
    }

    public class Service : ContextWrapper { }

    public abstract class IntentService : Service
    {
        protected IntentService(string name) { }
        protected abstract void OnHandleIntent(Intent intent);
        /// <summary>
        /// Runs OnHandleIntent on the caller's thread; Android queues intents and handles them one
        /// at a time on a worker thread.
        /// </summary>
        internal void HandleIntent(Intent intent) { OnHandleIntent(intent); }
    }

    public class Dialog : Java.Lang.Object
    {
        protected readonly Context context;
        public Dialog(Context context) { this.context = context; }

        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        internal View Window { get; private set; }

        public void SetCancelable(bool flag) { Cancelable = flag; }

        public void Show()
        {
            if (IsShowing || (context as Activity)?.IsFinishing == true) return;
            Window = Build();
            IsShowing = true;
            Android.Device.ShowDialog(this, true);
        }

        public void Dismiss()
        {
            IsShowing = false;
            Android.Device.ShowDialog(this, false);
        }

        internal virtual View Build() { return new LinearLayout(context); }
    }

    public class AlertDialog : Dialog
    {
        string title, message;
        View view;
        readonly Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new Dictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
        internal Button Positive { get; private set; }
        internal Button Negative { get; private set; }

        protected AlertDialog(Context context) : base(context) { }

        /// <summary>
        /// Only stores the text, so a dialog already showing keeps its old message until shown
        /// again; Android updates the shown dialog.
        /// </summary>
        public void SetMessage(string message) { this.message = message; }

        internal override View Build()
        {
            var window = new LinearLayout(context);
            if (title != null) window.AddView(new TextView(context) { Text = title });
            if (message != null) window.AddView(new TextView(context) { Text = message });
            if (view != null) window.AddView(view);
            Negative = Add(window, -2);
            Positive = Add(window, -1);
            return window;
        }

        Button Add(LinearLayout window, int which)
        {
            if (!buttons.TryGetValue(which, out var b)) return null;
            var button = new Button(context) { Text = b.Key };
            button.Click += (s, e) =>
            {
                b.Value?.Invoke(this, new DialogClickEventArgs(which));
                Dismiss();
            };
            window.AddView(button);
            return button;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.title = title; return this; }
            public Builder SetMessage(string message) { dialog.message = message; return this; }
            public Builder SetView(View view) { dialog.view = view; return this; }
            /// <summary>
            /// The icon is ignored here, while Android shows it in the title.
            /// </summary>
            public Builder SetIcon(int iconId) { return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[-1] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[-2] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }
            public AlertDialog Create() { return dialog; }
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// Ignored: this stub draws no spinner or progress bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title { get; set; }
        internal string Text { get; set; }
        public long When { get; set; }

        /// <summary>
        /// Takes the ticker text as the title and ignores the icon; on Android the ticker is a
        /// separate text.
        /// </summary>
        public Notification(int icon, string tickerText, long when) { Title = tickerText; When = when; }
        internal Notification() { }

        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            Title = contentTitle;
            Text = contentText;
        }

        public override string ToString() { return "\"" + Title + "\" \"" + Text + "\""; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static NotificationManager Instance { get; } = new NotificationManager();
        internal Dictionary<int, Notification> Active { get; } = new Dictionary<int, Notification>();

        public void Notify(int id, Notification notification) { lock (Active) Active[id] = notification; }
        public void Cancel(int id) { lock (Active) Active.Remove(id); }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent : Java.Lang.Object
    {
        internal Intent Intent { get; private set; }
        internal int RequestCode { get; private set; }

        /// <summary>
        /// Flags are ignored and each call makes a new object.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent, RequestCode = requestCode };
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent, RequestCode = requestCode };
        }
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        Intent last;
        public static TaskStackBuilder Create(Context context) { return new TaskStackBuilder(); }
        public TaskStackBuilder AddNextIntent(Intent nextIntent) { last = nextIntent; return this; }
        /// <summary>
        /// Keeps only the last intent added; Android's builder turns all added intents into a back
        /// stack.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags) { return PendingIntent.GetActivity(null, requestCode, last, flags); }
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>A trigger time already past fires at once, then every interval: the intent is broadcast to the receiver class it names.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        static readonly Dictionary<string, System.Threading.Timer> alarms = new Dictionary<string, System.Threading.Timer>();
        public const long IntervalDay = 86400000;

        /// <summary>
        /// Fires at exact intervals with a timer and ignores the wakeup kinds; Android batches
        /// inexact alarms and may shift their times.
        /// </summary>
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            long now = type <= AlarmType.Rtc ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : System.Environment.TickCount64;
            var key = operation.Intent.Component?.FullName + "#" + operation.RequestCode;
            var timer = new System.Threading.Timer(_ => Fire(operation.Intent), null, Math.Max(0, triggerAtMillis - now), intervalMillis);
            lock (alarms)
            {
                if (alarms.TryGetValue(key, out var old)) old.Dispose();
                alarms[key] = timer;
            }
        }

        static void Fire(Intent intent)
        {
            var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Component);
            Looper.Post(() => receiver.OnReceive(Application.Context, intent));
        }

        internal static void CancelAll()
        {
            lock (alarms)
            {
                foreach (var t in alarms.Values) t.Dispose();
                alarms.Clear();
            }
        }
    }
}
