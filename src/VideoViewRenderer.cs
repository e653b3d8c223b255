/*
 * Plays a video from FileSource in a VideoView added to a given view group. It drives its own
 * MediaPlayer and acts as the MediaController's player, so the controller's buttons and progress
 * go to that player. Set FileSource before OnElementChanged. play prepares and starts
 * synchronously, and the surface callbacks attach the display when the surface is created, resume
 * on change and pause when it is destroyed. Dispose releases the player.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace EscolaSabatina.Android
{
    public class VideoViewRenderer : Java.Lang.Object, MediaController.IMediaPlayerControl,
            MediaPlayer.IOnPreparedListener, ISurfaceHolderCallback
    {

        private VideoView videoview;
        private MediaController mediaController;
        private MediaPlayer player;
        private Context Context;
        public string FileSource;
        private Handler handler = new Handler();
        public VideoViewRenderer(global::Android.App.Activity activity)
        {
            Context = activity;
        }

        /// <summary>
        /// Resumes a player that is not playing whenever the surface changes, and shows the
        /// controls.
        /// </summary>
        public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
            if (player != null && !player.IsPlaying)
            {
                player.Start();
                mediaController.Show();
            }
        }

        /// <summary>
        /// Pauses while the surface is gone, so playback does not continue without a display.
        /// </summary>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            if (player != null && player.IsPlaying)
            {
                player.Pause();
                mediaController.Show();
            }
        }

        public void OnElementChanged(ViewGroup nativeControl)
        {
            videoview = new VideoView(Context);
            if (mediaController == null)
            {
                mediaController = new MediaController(Context);
            }
            // The controller queries and commands this object, which forwards each call to player
            // rather than to the VideoView.
            mediaController.SetMediaPlayer(this);
            mediaController.SetAnchorView(videoview);
            mediaController.SetMinimumWidth(videoview.Width);
            videoview.SetMediaController(mediaController);

            videoview.Touch += (sender, e1) =>
            {
                // Only Down events toggle the controller, so a single tap shows or hides it once.
                if (e1.Event.Action == MotionEventActions.Down)
                {
                    if (!mediaController.IsShown)
                        mediaController.Show();
                    else
                        mediaController.Hide();
                }

            };

            nativeControl.AddView(videoview);
            play(FileSource);
        }

        private void play(string uriString)
        {
            try
            {
                // The VideoView is never given a URI; it only supplies the surface, which
                // SurfaceCreated hands to the separate player.
                videoview.Holder.AddCallback(this);
                // Releases any earlier player so a repeated play does not keep an old native
                // player alive.
                player?.Release();
                player = new MediaPlayer();
                player.SetDataSource(Context, global::Android.Net.Uri.Parse(uriString));
                // Prepare blocks until the source is ready, so Start follows at once; the picture
                // appears after SurfaceCreated sets the display.
                player.Prepare();
                player.Start();
            }
            catch (System.Exception ex)
            {
                // Any setup or playback failure is shown as a simple alert instead of propagating.
                AlertDialog.Builder alert = new AlertDialog.Builder(Context);
                alert.SetTitle("Video");
                alert.SetMessage("Erro do video.");
                alert.Create().Show();
            }
        }

        public void OnPrepared(MediaPlayer mp)
        {
            mediaController.Show();
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // Needs player to exist already, so play must have run before the surface is created.
            player.SetDisplay(holder);

        }

        public bool CanPause()
        {
            return true;
        }

        public bool CanSeekBackward()
        {
            return true;
        }

        public bool CanSeekForward()
        {
            return true;
        }

        public void Pause()
        {
            player.Pause();
        }

        public void SeekTo(int i)
        {
            player.SeekTo(i);
        }

        public void Start()
        {
            player.Start();
        }

        protected override void Dispose(bool disposing)
        {
            player?.Release();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fixed zero values: no audio session is reported and the controller shows no buffering
        /// progress.
        /// </summary>
        public int AudioSessionId
        {
            get { return 0; }
        }
        public int BufferPercentage
        {
            get { return 0; }
        }
        /// <summary>
        /// Positions and duration are in milliseconds, read straight from the player to drive the
        /// controller's progress.
        /// </summary>
        public int CurrentPosition
        {
            get { return player.CurrentPosition; }
        }

        public int Duration
        {
            get { return player.Duration; }
        }

        public bool IsPlaying
        {
            get { return player.IsPlaying; }
        }
    }
}
