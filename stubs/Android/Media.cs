// Stand-in of Android.Media (no sound), Android.Webkit (pages kept as text), Android.Graphics (colours, fonts, bitmaps as bytes),
// Android.Text, Android.Net (always connected) and Android.Accounts (the device has no account until one is added).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views;

namespace Android.Media
{
    public enum Stream { Music = 3 }

    public class MediaPlayer : Java.Lang.Object
    {
        /// <summary>The stand-in's length of every source, as nothing is decoded.</summary>
        internal const int Length = 600000;
        readonly Stopwatch played = new Stopwatch();
        int offset;

        public event EventHandler Prepared;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Stays true past the end, since the stopwatch runs on while CurrentPosition stops at
        /// Length; Android stops playback when the media ends and then reports false.
        /// </summary>
        public bool IsPlaying { get { return played.IsRunning; } }
        public int Duration { get { return Length; } }
        public int CurrentPosition { get { return (int)Math.Min(Length, offset + played.ElapsedMilliseconds); } }

        public void SetAudioStreamType(Stream streamtype) { }
        public void SetDataSource(Context context, Android.Net.Uri uri) { }
        public void SetDisplay(ISurfaceHolder sh) { }
        public void Prepare() { Prepared?.Invoke(this, EventArgs.Empty); }
        public void Start() { played.Start(); }
        public void Pause() { played.Stop(); }
        public void Stop() { played.Reset(); offset = 0; }
        public void Release() { Stop(); }
        public void SeekTo(int msec) { offset = msec; if (played.IsRunning) played.Restart(); else played.Reset(); }

        public interface IOnPreparedListener
        {
            void OnPrepared(MediaPlayer mp);
        }

        public class ErrorEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebSettings : Java.Lang.Object
    {
        public bool AllowContentAccess { get; set; }
        public bool LoadsImagesAutomatically { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    public class WebView : Android.Widget.FrameLayout
    {
        WebChromeClient chrome;
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        internal string Page { get; private set; }

        public void SetInitialScale(int scaleInPercent) { }
        public void SetWebChromeClient(WebChromeClient client) { chrome = client; }

        /// <summary>Keeps the page's text, then tells the chrome client that it is loaded.</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            var body = Regex.Replace(data, "<(head|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Page = Android.Text.Html.FromHtml(body).ToString();
            // Reports 100 only, once, from the UI queue, whereas Android may call
            // OnProgressChanged several times with rising values while a page loads.
            Android.OS.Looper.Post(() => chrome?.OnProgressChanged(this, 100));
        }
    }
}

namespace Android.Graphics
{
    public enum Format { Unknown = 0 }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
        public static Color Transparent { get { return new Color(0); } }
        public static Color ParseColor(string colorString)
        {
            // Named colours such as "red", which Android accepts, throw FormatException here; hex
            // that is not 6 or 8 digits long, which Android rejects, is taken as a raw value.
            var hex = colorString.TrimStart('#');
            var value = Convert.ToUInt32(hex, 16);
            return new Color(unchecked((int)(hex.Length == 6 ? 0xFF000000 | value : value)));
        }
        public override string ToString()
        {
            return (uint)argb >> 24 == 0xFF ? "#" + (argb & 0xFFFFFF).ToString("X6") : "#" + ((uint)argb).ToString("X8");
        }
    }

    public class Typeface : Java.Lang.Object
    {
        public static readonly Typeface Default = new Typeface();

        /// <summary>Throws when the asset is missing, as Android does.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            using (mgr.Open(path)) { }
            return new Typeface();
        }
    }

    /// <summary>A bitmap keeps its bytes and its size.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal byte[] Bytes { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        internal static Bitmap Decode(byte[] data)
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // Anything that does not start with the eight bytes in png gives null, so formats that
            // Android's BitmapFactory also decodes, such as JPEG, fail to load here.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(png)) return null;
            Func<int, int> be = i => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
            return new Bitmap { Bytes = data, Width = be(16), Height = be(20) };
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // Only the size changes: the bytes stay the source's, and Compress writes them back
            // whatever the format and quality, whereas Android resamples and re-encodes.
            return new Bitmap { Bytes = src.Bytes, Width = dstWidth, Height = dstHeight };
        }

        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream)
        {
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Png = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            return Bitmap.Decode(data?.Skip(offset).Take(length).ToArray());
        }
    }
}

namespace Android.Graphics.Drawables
{
    internal class Unused { }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}

namespace Android.Text
{
    public enum InputTypes { TextVariationEmailAddress = 32 }

    public interface ISpanned : Java.Lang.ICharSequence { }

    internal class Spanned : Java.Lang.Object, ISpanned
    {
        readonly string text;
        public Spanned(string text) { this.text = text; }
        public override string ToString() { return text; }
    }

    public static class Html
    {
        /// <summary>The text without tags, entities decoded, paragraphs and breaks as line breaks.</summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", "\\s+", " ");
            text = Regex.Replace(text, "<br\\s*/?>|</?p[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            text = WebUtility.HtmlDecode(text).Replace('\u00A0', ' ');
            text = string.Join("\n", text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
            return new Spanned(text);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uri;
        Uri(string uri) { this.uri = uri; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public override string ToString() { return uri; }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnectedOrConnecting { get { return true; } }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Never null, whereas Android returns null when no network is active, so a check for a
        /// missing network never succeeds here.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo { get { return new NetworkInfo(); } }
    }
}

namespace Android.Accounts
{
    public class Account : Java.Lang.Object
    {
        public Account(string name, string type) { Name = name; Type = type; }
        public string Name { get; }
        public string Type { get; }
    }

    public class AccountManager : Java.Lang.Object
    {
        internal static List<Account> Accounts { get; } = new List<Account>();
        public static AccountManager Get(Context context) { return new AccountManager(); }
        public Account[] GetAccountsByType(string type) { lock (Accounts) return Accounts.Where(a => a.Type == type).ToArray(); }
    }
}

namespace Android.Database { internal class Unused { } }
namespace Android.Preferences { internal class Unused { } }
namespace Android.Views.Animations { internal class Unused { } }
