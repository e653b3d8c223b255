// Stand-in of Android Support v4/v7/Design, Google Play Services Ads (no ad ever loads) and FlatUI (plain buttons and fields).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
        public Context Context { get { return Activity; } }
        public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }
        public LayoutInflater LayoutInflater { get { return Activity.LayoutInflater; } }
        public bool HasOptionsMenu { get; set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnDestroyView() { }
        public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager manager;
        public FragmentManager SupportFragmentManager { get { return manager ?? (manager = new FragmentManager(this)); } }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity activity;
        internal readonly Dictionary<int, Fragment> added = new Dictionary<int, Fragment>();
        internal FragmentManager(FragmentActivity activity) { this.activity = activity; }
        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
    }

    /// <summary>Commit runs on the UI thread, as on Android: the old fragment's view ends, the new one's view fills the container.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> operations = new List<Action>();
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            operations.Add(() =>
            {
                var container = manager.activity.FindViewById<ViewGroup>(containerViewId);
                if (manager.added.TryGetValue(containerViewId, out var old)) old.OnDestroyView();
                // Clears every child of the container, including views that did not come from
                // fragments, whereas Android's replace removes only the fragments added to that
                // container.
                container.RemoveAllViews();
                manager.added[containerViewId] = fragment;
                fragment.Activity = manager.activity;
                // Only OnCreateView here and OnDestroyView above run, whereas Android also calls
                // the rest of the lifecycle, such as OnAttach, OnCreate, OnStart and OnResume.
                var view = fragment.OnCreateView(manager.activity.LayoutInflater, container, null);
                if (view != null) container.AddView(view);
            });
            return this;
        }

        public int Commit()
        {
            foreach (var op in operations) Looper.Post(op);
            // Returns 0, whereas Android gives the back stack entry's id, or a negative number
            // when the transaction was not added to the back stack.
            return 0;
        }
    }
}

namespace Android.Support.V4.Widget
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }

    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        internal bool IsOpen { get; private set; }
        /// <summary>
        /// The gravity is ignored and any call opens the one drawer, whereas Android opens the
        /// drawer at the given edge.
        /// </summary>
        public void OpenDrawer(int gravity) { IsOpen = true; }
        public void CloseDrawers() { IsOpen = false; }
    }
}

namespace Android.Support.V4.Content
{
    public class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new LocalBroadcastManager();
        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public static LocalBroadcastManager GetInstance(Context context) { return instance; }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
        }

        public bool SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> matching;
            lock (receivers)
            {
                // Matches on action alone, whereas Android's filter matching also weighs data,
                // type and categories.
                matching = receivers.Where(r => r.Value.Action == intent.Action).Select(r => r.Key).ToList();
            }
            foreach (var r in matching) Looper.Post(() => r.OnReceive(Android.App.Application.Context, intent));
            return matching.Count > 0;
        }

        internal static void Reset()
        {
            lock (instance.receivers) instance.receivers.Clear();
        }
    }
}

namespace Android.Support.V4.View
{
    internal class Unused { }
}

namespace Android.Support.V7.View.Menu
{
    internal class Unused { }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public void SetNavigationIcon(int resId) { }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) { }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        internal Android.Support.V7.Widget.Toolbar Toolbar { get; private set; }
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { Toolbar = toolbar; SupportActionBar = new ActionBar(); }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context) { }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification notification = new Android.App.Notification();
            public Builder(Context context) { }
            public Builder SetAutoCancel(bool autoCancel) { return this; }
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// The intent is dropped, as are the icon and auto-cancel, so the notification keeps
            /// only its title and text.
            /// </summary>
            public Builder SetContentIntent(Android.App.PendingIntent intent) { return this; }
            public Android.App.Notification Build() { return notification; }
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }

        internal List<Item> Items { get; } = new List<Item>();
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        internal void LoadMenu(string file)
        {
            var android = XNamespace.Get("http://schemas.android.com/apk/res/android");
            var res = Android.Content.Res.Resources.App;
            foreach (var e in XDocument.Load(file).Descendants("item"))
            {
                var id = (string)e.Attribute(android + "id");
                Items.Add(new Item(res.IdOf("Id", id.Substring(id.IndexOf('/') + 1)), res.Value((string)e.Attribute(android + "title"))));
            }
        }

        public void SetCheckedItem(int id)
        {
            foreach (var i in Items) i.SetChecked(i.ItemId == id);
        }

        internal void Select(IMenuItem item) { NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item, true)); }

        internal class Item : Java.Lang.Object, IMenuItem
        {
            public Item(int id, string title) { ItemId = id; TitleFormatted = title; }
            public int ItemId { get; }
            public string TitleFormatted { get; }
            public bool IsChecked { get; private set; }
            public IMenuItem SetChecked(bool check) { IsChecked = check; return this; }
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(IMenuItem menuItem, bool handled) { MenuItem = menuItem; Handled = handled; }
            public IMenuItem MenuItem { get; }
            public bool Handled { get; set; }
        }
    }
}

namespace Com.Cengalabs.Flatui
{
    public static class FlatUI
    {
        public const int Blood = 7;
        public static void SetDefaultTheme(int theme) { }
    }
}

namespace Com.Cengalabs.Flatui.Views
{
    public class FlatButton : Button { public FlatButton(Context context) : base(context) { } }
    public class FlatEditText : EditText { public FlatEditText(Context context) : base(context) { } }
}

namespace Android.Gms.Ads
{
    public class AdSize : Java.Lang.Object
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdClosed() { }
    }

    /// <summary>An empty view: no ad ever loads and no listener is called.</summary>
    public class AdView : View
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public void LoadAd(AdRequest request) { }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get { return false; } }
        public void LoadAd(AdRequest request) { }
        public void Show() { }
    }
}
