/*
 * Builds a small audio player inside a given view group, with a play/stop button, a seek bar, an
 * elapsed-time label and a spinner, and drives an Android MediaPlayer for the URL in FileSource.
 * Set FileSource before calling OnElementChanged, which builds the controls and sets the player's
 * data source; playback starts only when the button is tapped. Preparing runs on a background
 * task. When the player raises Prepared, EStart switches the UI to its playing state and starts a
 * one-second timer that updates the label and seek bar on the UI thread. EWait, EStart, EStop and
 * EErro each set which controls are visible, and OnStop stops and releases the player.
 */
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace EscolaSabatina.Android
{
    public class AudioViewRenderer
    {
        private MediaPlayer player;
        private ProgressBar mProgress;
        private SeekBar bar;
        private TextView time;
        private ImageButton buttonPlay;
        private Timer t;
        private Context Context;
        /// <summary>
        /// Must hold a URI string before OnElementChanged runs, since it is parsed there.
        /// </summary>
        public string FileSource;
        private RelativeLayout viewMain;
        public AudioViewRenderer(global::Android.App.Activity activity)
        {
            Context = activity;
        }

        public void OnElementChanged(ViewGroup nativeControl)
        {
            viewMain = new RelativeLayout(Context);
            viewMain.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            viewMain.SetBackgroundColor(global::Android.Graphics.Color.Transparent);

            var viewControls = new LinearLayout(Context);
            viewControls.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            viewControls.SetBackgroundColor(global::Android.Graphics.Color.Transparent);

            buttonPlay = new ImageButton(Context);
            buttonPlay.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            buttonPlay.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            buttonPlay.SetImageResource(Resource.Drawable.play);
            viewControls.AddView(buttonPlay);

            buttonPlay.Click += OnPlay;

            mProgress = new ProgressBar(Context);
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1.0f);
            layoutParams.Gravity = global::Android.Views.GravityFlags.CenterHorizontal;
            mProgress.LayoutParameters = layoutParams;

            mProgress.Visibility = global::Android.Views.ViewStates.Invisible;

            // The spinner goes into the outer RelativeLayout, not the controls row, so it takes no
            // space in the row.
            viewMain.AddView(mProgress);

            bar = new SeekBar(Context);
            bar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1.0f);
            // Placeholder range until playback passes one second; t_Elapsed then sets Max to the
            // duration in milliseconds, so progress values are milliseconds too.
            bar.Max = 1000;
            bar.Visibility = global::Android.Views.ViewStates.Invisible;
            bar.ProgressChanged += OnTouchBar;
            viewControls.AddView(bar);

            time = new TextView(Context);
            time.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // Converts 5dp to pixels with rounding, e.g. at density 2.0, 5*2+0.5 = 10.5 gives
            // 10px; the bottom padding is zero.
            time.SetPadding((int)(5 * Context.Resources.DisplayMetrics.Density + 0.5f), (int)(5 * Context.Resources.DisplayMetrics.Density + 0.5f), (int)(5 * Context.Resources.DisplayMetrics.Density + 0.5f), 0);
            time.Visibility = global::Android.Views.ViewStates.Invisible;
            viewControls.AddView(time);

            viewMain.AddView(viewControls);

            nativeControl.AddView(viewMain);
            // Only sets the data source and handlers; nothing plays until OnPlay runs.
            play(FileSource);
        }

        private void OnTouchBar(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            // FromUser ignores the changes t_Elapsed makes to Progress, so only a drag seeks;
            // e.Progress is used as a millisecond position.
            if (e.FromUser)
            {
                //pause the timer 
                t.Stop();
                //pause the play back    
                player.Pause();
                //seek to position in media player 
                player.SeekTo(e.Progress);
                //then play the player 
                player.Start();
                //restart the timer 
                t.Start();
            }
        }

        public void OnStop()
        {
            // Stops the timer and player only while playing, but releases the player in every
            // case; after release this instance cannot play again.
            if (player != null && player.IsPlaying)
            {
                t.Stop();
                player.Stop();
            }
            player?.Release();
        }

        /// <summary>
        /// A tap either prepares and starts playback or, while playing, stops it; when offline it
        /// only shows the error state.
        /// </summary>
        private void OnPlay(object sender, System.EventArgs e)
        {
            if (isOnline())
            {
                // A stopped MediaPlayer must be prepared again before it can start, which is why
                // every play tap calls Prepare, including the first one after SetDataSource.
                if (player != null && !player.IsPlaying)
                {
                    EWait();
                    try
                    {
                        // Prepare blocks, possibly on network I/O, so it runs on a dedicated
                        // long-running task off the UI thread; errors are sent back to the UI
                        // thread for EErro.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                player.Prepare();
                                player.Start();
                            }
                            catch (System.Exception ex)
                            {
                                ((global::Android.App.Activity)Context).RunOnUiThread(EErro);
                            }
                        }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                    }
                    catch (System.Exception ex)
                    {
                        // Reached only if the task itself cannot be started; errors inside the
                        // task are handled in its own catch.
                        EErro();
                    }
                }
                else
                {
                    // Resets the icon and halts the timer before stopping; the next tap prepares
                    // again from the start.
                    EStop();
                    player.Stop();
                }
            }
            else
            {
                EErro();
            }

        }

        private void play(string uriString)
        {
            try
            {
                // Reuses an existing player, but registers the Prepared and Error handlers again
                // on each call.
                if (player == null)
                {
                    player = new MediaPlayer();
                }
                // The stream type is set before SetDataSource, while the player is still idle.
                player.SetAudioStreamType(Stream.Music);
                player.SetDataSource(Context, Uri.Parse(uriString));
                player.Prepared += OnPrepared;
                player.Error += OnError;
            }
            catch (System.Exception ex)
            {
                // Any failure to set up the player shows the error state instead of throwing.
                EErro();
            }
        }

        private void OnError(object sender, MediaPlayer.ErrorEventArgs e)
        {
            EErro();
        }

        public void OnPrepared(object sender, System.EventArgs e)
        {
            // Fires after Prepare completes, so the controls switch to playing and the timer
            // starts.
            EStart();
        }

        /// <summary>
        /// Loading state: the spinner shows and the seek bar and time label hide until EStart or
        /// EErro.
        /// </summary>
        public void EWait()
        {
            if (mProgress != null)
                mProgress.Visibility = global::Android.Views.ViewStates.Visible;

            if (bar != null)
                bar.Visibility = global::Android.Views.ViewStates.Invisible;

            if (time != null)
                time.Visibility = global::Android.Views.ViewStates.Invisible;
        }

        /// <summary>
        /// Playing state: the stop icon, seek bar and time label show. Each call creates a new
        /// timer, and EStop only stops it.
        /// </summary>
        public void EStart()
        {
            if (buttonPlay != null)
                buttonPlay.SetImageResource(Resource.Drawable.stop);

            if (mProgress != null)
                mProgress.Visibility = global::Android.Views.ViewStates.Invisible;

            if (bar != null)
                bar.Visibility = global::Android.Views.ViewStates.Visible;

            if (time != null)
                time.Visibility = global::Android.Views.ViewStates.Visible;

            //instantiate a new instance of our timer 
            t = new Timer();
            //set its interval to every second 
            t.Interval = 1000;
            //associate it with a method that will execute when the timer fires 
            t.Elapsed += t_Elapsed;
            //start the timer 
            t.Start();
        }

        /// <summary>
        /// Leaves the seek bar and label as they are; only the icon and timer change.
        /// </summary>
        public void EStop()
        {
            if (buttonPlay != null)
                buttonPlay.SetImageResource(Resource.Drawable.play);

            if (t != null)
                t.Stop();
        }

        /// <summary>
        /// Error state: hides the spinner and bar and resets the icon, and shows the time label
        /// with a network error text in place of the time.
        /// </summary>
        public void EErro()
        {
            if (mProgress != null)
                mProgress.Visibility = global::Android.Views.ViewStates.Invisible;

            if (bar != null)
                bar.Visibility = global::Android.Views.ViewStates.Invisible;

            if (time != null)
                time.Visibility = global::Android.Views.ViewStates.Visible;

            if (buttonPlay != null)
                buttonPlay.SetImageResource(Resource.Drawable.play);

            if (viewMain != null)
                viewMain.Visibility = global::Android.Views.ViewStates.Visible;

            time.Text = "Erro Network....";

        }


        //timer event handler go here 
        //note the associated that this method MUST
        //have a var for the event as do other even handler functions
        protected void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ((global::Android.App.Activity)Context).RunOnUiThread(() =>
            {
                // The timer fires on a pool thread, hence RunOnUiThread. Position 125400 ms gives
                // current 125, sec 5, min 2, shown as "02:05"; minutes wrap at 60, so 3700 s shows
                // "01:40".
                var current = player.CurrentPosition / 1000;
                int sec = current % 60;
                int min = (current / 60) % 60;
                time.Text = $"{min:00}:{sec:00}";
            
                // Within the first second the bar keeps its placeholder range; after that it
                // tracks the real duration in milliseconds.
                if (current > 0)
                {
                    bar.Max = player.Duration;
                    bar.Progress = player.CurrentPosition;
                }
            
                // End of track is found when the position equals the duration exactly; the icon
                // then resets and the player stops.
                if (player.CurrentPosition == player.Duration)
                {
                    EStop();
                    player.Stop();
                }
            });
        }

        public bool isOnline()
        {
            // ActiveNetworkInfo is null with no network; a network that is still connecting counts
            // as online.
            NetworkInfo netInfo = ((ConnectivityManager)Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;

            return (netInfo != null && netInfo.IsConnectedOrConnecting);
        }
    }
}
