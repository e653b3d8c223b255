// Stand-in of Android.Content: contexts, intents, broadcasts and the app's resources read from its Resources/ and Assets/ folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string VibratorService = "vibrator";
        public const string PowerService = "power";
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";

        public virtual Res.Resources Resources { get { return Res.Resources.App; } }
        public Res.AssetManager Assets { get { return Res.Resources.App.Assets; } }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return Android.App.NotificationManager.Instance;
                case VibratorService: return new Android.OS.Vibrator();
                case PowerService: return new Android.OS.PowerManager();
                case AlarmService: return new Android.App.AlarmManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
            }
            return null;
        }

        /// <summary>
        /// Only queues the intent in Device.Started; unlike Android, no activity is created,
        /// started or shown.
        /// </summary>
        public virtual void StartActivity(Intent intent) { lock (Android.Device.Started) Android.Device.Started.Add(intent); }

        /// <summary>An IntentService handles the intent on a thread of its own.</summary>
        public ComponentName StartService(Intent intent)
        {
            // Each call builds a new service and a new thread, so intents run at the same time,
            // whereas Android's IntentService hands them one by one to a single worker thread.
            var service = (Android.App.IntentService)Activator.CreateInstance(intent.Component);
            var thread = new System.Threading.Thread(() =>
            {
                try { service.HandleIntent(intent); }
                catch (Exception e) { Android.Device.Report(e); }
            }) { IsBackground = true };
            lock (Android.Device.Services) Android.Device.Services.Add(thread);
            thread.Start();
            return new ComponentName();
        }
    }

    public class ContextWrapper : Context { }

    public class ComponentName : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public Type Component { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { Component = type; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }
        public int GetIntExtra(string name, int defaultValue) { return Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString()
        {
            var parts = new List<string> { Action ?? Component?.Name };
            if (Data != null) parts.Add("data=" + Data);
            if (Type != null) parts.Add("type=" + Type);
            foreach (var e in Extras) parts.Add(e.Key.Split('.').Last().ToLowerInvariant() + "=" + (e.Value is Intent i ? "[" + i + "]" : e.Value));
            return string.Join(" ", parts).Replace("\n", " / ");
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public string Action { get; }
        public IntentFilter(string action) { Action = action; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; }
        public DialogClickEventArgs(int which) { Which = which; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: names come from ids through the app's Resource class.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static Resources App { get; private set; }
        internal string Folder { get; }
        readonly Type resource;
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public AssetManager Assets { get; }
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        Resources(Type resource, string folder)
        {
            this.resource = resource;
            Folder = folder;
            Assets = new AssetManager(Path.Combine(folder, "Assets"));
            var file = Path.Combine(folder, "Resources", "values", "Strings.xml");
            if (File.Exists(file))
                foreach (var s in XDocument.Load(file).Root.Elements("string"))
                    strings[(string)s.Attribute("name")] = s.Value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
        }

        internal static void Load(Assembly app)
        {
            var type = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            App = new Resources(type, Path.GetDirectoryName(app.Location));
        }

        /// <summary>The name of an id of one kind (Layout, Id, String, Drawable, Raw), or null.</summary>
        public string NameOf(string kind, int id)
        {
            var nested = resource.GetNestedType(kind);
            var field = nested?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            if (field == null && kind == "Layout") return Android.Resource.Layout.NameOf(id);
            return field?.Name;
        }

        /// <summary>The id of a name of one kind, or 0.</summary>
        public int IdOf(string kind, string name)
        {
            var field = resource.GetNestedType(kind)?.GetField(name);
            return field != null ? (int)field.GetRawConstantValue() : 0;
        }

        internal string Value(string text)
        {
            if (text != null && text.StartsWith("@string/")) return strings.TryGetValue(text.Substring(8), out var s) ? s : null;
            return text;
        }

        public string GetString(int id)
        {
            var name = NameOf("String", id);
            if (name == null || !strings.ContainsKey(name)) throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return strings[name];
        }

        public Stream OpenRawResource(int id)
        {
            var name = NameOf("Raw", id) ?? throw new NotFoundException("Raw resource ID #0x" + id.ToString("x"));
            var dir = Path.Combine(Folder, "Resources", "raw");
            return File.OpenRead(Directory.GetFiles(dir, name + ".*").First());
        }

        internal string LayoutFile(int id)
        {
            var name = NameOf("Layout", id) ?? throw new NotFoundException("Layout resource ID #0x" + id.ToString("x"));
            return Path.Combine(Folder, "Resources", "layout", name + ".xml");
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        readonly string folder;
        internal AssetManager(string folder) { this.folder = folder; }
        public Stream Open(string fileName) { return File.OpenRead(Path.Combine(folder, fileName)); }
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The colour is dropped and an empty list is returned, whereas Android's ValueOf gives a
        /// list that holds that colour for every state.
        /// </summary>
        public static ColorStateList ValueOf(Android.Graphics.Color color) { return new ColorStateList(); }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Always 1, as on a medium-density screen, whereas Android reports the device's own
        /// density, so dp-to-pixel sums come out unscaled here.
        /// </summary>
        public float Density { get { return 1f; } }
    }
}

namespace Android
{
    /// <summary>The framework's resources that the app names.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 0x0102002c;
        }

        public static class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            internal static string NameOf(int id)
            {
                return id == SimpleSpinnerItem ? "simple_spinner_item" : id == SimpleSpinnerDropDownItem ? "simple_spinner_dropdown_item" : null;
            }
        }
    }
}
