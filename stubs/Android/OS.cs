// Stand-in of Android.OS: one UI thread with its message queue, as on Android; build facts; device services that do nothing.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always M, whereas on Android this is the device's API level, so checks for older
            /// versions never pass here.
            /// </summary>
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.M; } }
        }
    }

    public class Environment { }

    /// <summary>The main looper: a queue of actions run in order on one thread.</summary>
    public static class Looper
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;
        internal static event Action<Exception> Crash;

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Looper.Post(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { Looper.Invoke(() => { d(state); return 0; }); }
        }

        public static bool IsUiThread { get { return Thread.CurrentThread == thread; } }

        internal static void Start()
        {
            if (thread != null) return;
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Crash?.Invoke(e); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static void Post(Action action) { queue.Add(action); }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsUiThread) return function();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { result = function(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw error;
            return result;
        }

        /// <summary>Waits until what is queued now, and what that queues, has run.</summary>
        public static void Idle()
        {
            for (int i = 0; i < 3; i++) Invoke(() => 0);
        }
    }

    public class Handler : Java.Lang.Object
    {
        public bool Post(Action action) { Looper.Post(action); return true; }
    }

    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds) { }
    }

    [Flags]
    public enum WakeLockFlags { ScreenDim = 6 }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) { return new WakeLock(); }

        public class WakeLock : Java.Lang.Object
        {
            /// <summary>
            /// Does nothing, whereas Android keeps the screen dimly on until the lock is released.
            /// </summary>
            public void Acquire() { }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            // Writes to standard error rather than logcat, and returns 0 where Android returns the
            // number of bytes written.
            System.Console.Error.WriteLine("E/" + tag + ": " + msg);
            return 0;
        }
    }
}
