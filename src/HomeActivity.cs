/*
 * Main launcher activity that swaps fragments in and out of one content frame and keeps navigation
 * state in static members. OnStarFragment writes the shown fragment's type name to Page, which
 * OnBackPressed uses to choose where back goes and which also decides whether the share button is
 * hidden. The share button sends the text last stored by SharedLicao. Because _manager, btn_share,
 * Page and the ad objects are static, they outlive a single activity instance, and static callers
 * such as OnStarFragment depend on OnCreate having set them first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Newtonsoft.Json;
using Com.Cengalabs.Flatui;
using Android.Util;
using Android.Support.V4.Content;
using Android.Webkit;
using Android.Text;
using Android.Media;
using Android.Graphics;

namespace EscolaSabatina.Android
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled here, so rotating the device
    /// does not recreate the activity and rerun OnCreate.
    /// </summary>
    [Activity(Label = "@string/ApplicationName", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class HomeActivity : BaseActivity
    {        
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_home;
            }
        }

        private DrawerLayout drawerLayout { get; set; }
        private NavigationView navigationView { get; set; }
        private IMenuItem previousItem { get; set; }

        /// <summary>
        /// Set twice at startup: synchronously in OnCreate and again on a background thread by
        /// GetTextSize.
        /// </summary>
        public static int TextSize { get; set; }
        public static string Page { get; set; }
        public static global::Android.Support.V4.App.FragmentManager _manager { get; set; }
        public static ImageButton btn_share { get; set; }
		/// <summary>
		/// Stays null until SharedLicao is called, and that null is what the share click passes on.
		/// </summary>
		private static string sharedText { get; set; }
		public static ProgressDialog _progressBar { get; set; }
        PowerManager.WakeLock wl { get; set; }

        public static AndroidAdsInterstitial _adsInterstitial { get; set; }
        public static AdMobRenderer _adsMob { get; set; }

        public static int RC_SIGN_IN = 9001;
       
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FlatUI.SetDefaultTheme(FlatUI.Blood);

            // The button and the fragment manager must be assigned before OnStarFragment runs
            // below, because that method uses both.
            btn_share = FindViewById<ImageButton>(Resource.Id.btn_share);
            btn_share.Click += Btn_share_Click;
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);
            // handle menu selection events
            navigationView = FindViewById<NavigationView>(Resource.Id.navigationView);
            navigationView.NavigationItemSelected += OnNavigationItemSelected;

            //Configs
            TextSize = Parametro.FontSize(this);

            Parametro.EstudouLicao(this, DateTime.Today);

            // Iniciando Ads Variables old
            if (_adsInterstitial == null)
            {
                _adsInterstitial = new AndroidAdsInterstitial();
            }
            //Iniciando Ads Variables New
            if (_adsMob == null)
            {
                _adsMob = new AdMobRenderer(this);
            }

            _manager = SupportFragmentManager;
            // Iniciando Page Principal
            OnStarFragment(new ListTrimestreFragment());

            ScheduleAlarm();
            ClearNotification();
            GetTextSize();
            AntiBloqueio();
        }

        /// <summary>
        /// Builds a cancelable spinner dialog and stores it in the static _progressBar, so code
        /// elsewhere can reach it after the share starts.
        /// </summary>
        void Btn_share_Click(object sender, EventArgs e)
        {
            _progressBar = new ProgressDialog(this)
            {
                Indeterminate = true
            };
            _progressBar.SetProgressStyle(ProgressDialogStyle.Spinner);
            _progressBar.SetMessage(Resources.GetString(Resource.String.LoadingForShared));
            _progressBar.SetCancelable(true);
            // The background task only posts Show back to the UI thread, because dialogs must be
            // shown on the UI thread.
            Task.Factory.StartNew(() => RunOnUiThread(() => _progressBar.Show()), CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
            new _CustonControls.Shared(this, sharedText);
        }
        /// <summary>
        /// The ?. operators make a null lesson produce empty title and content, giving
        /// "&lt;p&gt;&lt;/p&gt;&lt;p&gt;…store link…&lt;/p&gt;" rather than an exception.
        /// </summary>
        public static void SharedLicao(LicaoDia licao)
        {
            sharedText = "<p>"+licao?.Titulo+"</p>"+licao?.Content+"<p>https://play.google.com/store/apps/details?id=com.velnedex." + RestService.appID + "</p>";
        }

        /// <summary>
        /// Acquires a screen-dim wake lock that keeps the screen on while it is held. Any failure,
        /// for example a missing permission, is only logged.
        /// </summary>
        void AntiBloqueio()
        {
            try
            {
                PowerManager pm = (PowerManager)GetSystemService(Context.PowerService);
                wl = pm.NewWakeLock(WakeLockFlags.ScreenDim, "ESCOLASABATINA");
                wl.Acquire();
            }
            catch (Exception e) { Log.Error("ESCOLASABATINA", e.Message); }
        }
        /// <summary>
        /// Reads the font size off the UI thread. A failure is logged and leaves the value OnCreate
        /// already set.
        /// </summary>
        async void GetTextSize()
        {
            await Task.Run(() =>
            {
                try
                {
                    TextSize = Parametro.FontSize(this);
                }
                catch (Exception e) { Log.Error("ESCOLASABATINA", e.Message); }
            });
        }
        /// <summary>
        /// Replaces whatever is in contentFrame and records the new fragment's class name in Page
        /// before committing.
        /// </summary>
        public static void OnStarFragment(global::Android.Support.V4.App.Fragment _fragment)
        {
            Page = _fragment.GetType().Name;
            _manager.BeginTransaction()
            .Replace(Resource.Id.contentFrame, _fragment)
            .Commit();
            // This only ever hides the button. It stays as it was for the two lesson fragments,
            // and this method never makes it visible.
            if (Page != typeof(LicaoFragment).Name && Page != typeof(LicaoTabsFragment).Name)
				btn_share.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Unchecks the previously selected item by hand before checking the new one, so that only
        /// one item looks selected. Ids without a case here still update the checked state and
        /// close the drawer.
        /// </summary>
        void OnNavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            if (previousItem != null)
                previousItem.SetChecked(false);

            // check selected item
            navigationView.SetCheckedItem(e.MenuItem.ItemId);
            previousItem = e.MenuItem;

            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.menu_item_licaoantiga:
                    OnStarFragment(new LicaoAntigaFragment());
                    break;
                case Resource.Id.menu_item_home:
                    OnStarFragment(new HomeFragment());
                    break;
                case Resource.Id.menu_item_config:
                    OnStarFragment(new ConfiguracaoFragment());
                    break;
                case Resource.Id.menu_item_sobre:
                    OnStarFragment(new SobreFragment());
                    break;
            }
            // close drawer           
            drawerLayout.CloseDrawers();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The home (up) icon, which OnCreate replaced with the menu icon, opens the
                // navigation drawer.
                case global::Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Back moves along a fixed route: from a lesson, video or audio page to HomeFragment; from
        /// any other page except the quarter list to ListTrimestreFragment; from the quarter list
        /// it leaves the app.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Page == typeof(ListTrimestreFragment).Name)
            {
                base.OnBackPressed();
                // On API 14 and above FinishAffinity also closes the other activities in this
                // task, not only this one.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
                {
                    //higher than API 14, use new method to finish all
                    FinishAffinity();
                }
                else
                {
                    Finish();
                }
            }
            else if (Page == typeof(LicaoFragment).Name || Page == typeof(VideoFragment).Name || Page == typeof(AudioFragment).Name)
            {
                OnStarFragment(new HomeFragment());
                // A new AdMobRenderer replaces the shared one each time back leads to another
                // page.
                _adsMob = new AdMobRenderer(this);
            }
            else
            {
                OnStarFragment(new ListTrimestreFragment());
                _adsMob = new AdMobRenderer(this);
            }
        }
        
        /// <summary>
        /// Registers a repeating broadcast to UpdaterServiceReceiver at an inexact daily interval,
        /// then registers a local receiver for UpdaterServiceManager.ACTION.
        /// </summary>
        public void ScheduleAlarm()
        {
            try
            {
                Intent intent = new Intent(this, typeof(UpdaterServiceReceiver));
                // The same request code together with UpdateCurrent makes a later call update the
                // existing pending intent instead of adding a second one, so calling this on each
                // OnCreate does not pile up alarms.
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, UpdaterServiceReceiver.REQUEST_CODE, intent, PendingIntentFlags.UpdateCurrent);
                long firstMillis = System.Environment.TickCount; // alarm is set right away
                long intervalMillis = AlarmManager.IntervalDay;
                AlarmManager alarm = (AlarmManager)this.GetSystemService(Context.AlarmService);
                alarm.SetInexactRepeating(AlarmType.RtcWakeup, firstMillis, intervalMillis, pendingIntent);
                // register to receive a broadcast in this receiver when the service 
                // has finished its operation
                IntentFilter intentFilter = new IntentFilter(UpdaterServiceManager.ACTION);
                // The receiver is registered with LocalBroadcastManager, so it gets only
                // broadcasts sent inside this app.
                LocalBroadcastManager.GetInstance(this).RegisterReceiver(new CustonBroadcastReceiver(), intentFilter);

            }
            catch (Exception e) { Log.Error("ESCOLASABATINA", e.Message); }
        }

        public class CustonBroadcastReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
            }
        }
    }
}
