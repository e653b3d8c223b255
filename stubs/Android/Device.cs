// Stand-in of the phone itself: starts the app's launcher activity and carries out the launcher's commands on the UI thread;
// the screen is read as text, one numbered line a view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Resources = Android.Content.Res.Resources;

namespace Android
{
    public static class Device
    {
        static Activity top;
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<KeyValuePair<Toast, DateTime>> toasts = new List<KeyValuePair<Toast, DateTime>>();
        static List<Entry> last = new List<Entry>();
        internal static List<Intent> Started { get; } = new List<Intent>();
        internal static List<Thread> Services { get; } = new List<Thread>();

        static Device() { Looper.Crash += Report; }

        class Entry
        {
            public View View;
            public Dialog Dialog;
            public string Text;
            public string Line;
            public Action Click;
            public Action LongClick;
        }

        /// <summary>A new device: starts the activity marked MainLauncher in the app.</summary>
        public static Activity Start(Assembly app)
        {
            Looper.Start();
            Stop();
            // The app's own folder (Personal, on Android the app's files) is $HOME: a new HOME is a new install.
            System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
            Resources.Load(app);
            lock (dialogs) dialogs.Clear();
            lock (toasts) toasts.Clear();
            lock (Started) Started.Clear();
            lock (Android.Accounts.AccountManager.Accounts) Android.Accounts.AccountManager.Accounts.Clear();
            lock (NotificationManager.Instance.Active) NotificationManager.Instance.Active.Clear();
            Android.Support.V4.Content.LocalBroadcastManager.Reset();
            Application.Context = new Application();
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            top = Looper.Invoke(() =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Title = Resources.App.Value(type.GetCustomAttribute<ActivityAttribute>().Label);
                activity.Create();
                return activity;
            });
            Looper.Idle();
            return top;
        }

        /// <summary>Closes the app: its activity ends, its alarms are cancelled and its running services finish their work.</summary>
        public static void Stop()
        {
            top?.Finish();
            AlarmManager.CancelAll();
            List<Thread> running;
            lock (Services) { running = Services.ToList(); Services.Clear(); }
            foreach (var t in running) t.Join(30000);
        }

        /// <summary>Adds an account to the device.</summary>
        public static void AddAccount(string name, string type)
        {
            lock (Android.Accounts.AccountManager.Accounts) Android.Accounts.AccountManager.Accounts.Add(new Android.Accounts.Account(name, type));
        }

        internal static void Report(Exception e)
        {
            Console.Error.WriteLine("crash: " + e);
        }

        internal static void ShowDialog(Dialog dialog, bool show)
        {
            lock (dialogs)
            {
                dialogs.Remove(dialog);
                if (show) dialogs.Add(dialog);
            }
        }

        internal static void ShowToast(Toast toast)
        {
            lock (toasts) toasts.Add(new KeyValuePair<Toast, DateTime>(toast, DateTime.Now.AddMilliseconds(toast.Duration)));
        }

        internal static IEnumerable<View> Descendants(View view)
        {
            return view.Children.SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>Carries out one launcher command and gives what it prints.</summary>
        public static string Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line == "quit") return "";
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                if (command == "sleep")
                {
                    Thread.Sleep(int.Parse(rest));
                    return "";
                }
                var output = Looper.Invoke(() => Execute(command, rest));
                Looper.Idle();
                return output;
            }
            catch (Exception e)
            {
                Report(e);
                return "crash: " + e.Message + "\n";
            }
        }

        /// <summary>The screen as text.</summary>
        public static string Dump() { return Run("dump"); }

        static string Execute(string command, string rest)
        {
            if (command == "dump") return Screen(true);
            if (top == null || top.IsFinishing) return "error: the app is closed\n";
            string target = rest, arg = "";
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                target = rest.Substring(0, end + 1);
                arg = rest.Substring(end + 1).Trim();
            }
            else if (rest.Contains(' '))
            {
                target = rest.Substring(0, rest.IndexOf(' '));
                arg = rest.Substring(target.Length + 1).Trim();
            }
            var numbers = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out var n) ? n : -1).ToArray();
            var dialog = Top();
            switch (command)
            {
                case "click":
                case "longclick":
                case "type":
                    var e = Find(target);
                    if (e == null) return "error: nothing shown as " + target + "\n";
                    if (dialog != null && e.Dialog != dialog) return "error: a dialog is open\n";
                    if (command == "click") e.Click();
                    else if (command == "longclick") e.LongClick();
                    else if (e.View is EditText edit)
                    {
                        edit.Text = arg.Length > 1 && arg.StartsWith("\"") && arg.EndsWith("\"") ? arg.Substring(1, arg.Length - 2) : arg;
                        edit.RaiseFocusChange(false);
                    }
                    else return "error: " + target + " is no edit field\n";
                    return "";
                case "item":
                case "longitem":
                case "child":
                case "select":
                    var list = Find(target)?.View as AdapterView;
                    if (list == null) return "error: no list shown as " + target + "\n";
                    if (command == "select" && list is Spinner spinner && numbers.Length > 0 && numbers[0] >= 0 && numbers[0] < (spinner.Adapter?.Count ?? 0)) spinner.SetSelection(numbers[0]);
                    else if (command == "child" && list is ExpandableListView ex && numbers.Length > 1 && ex.ExpandableListAdapter != null
                        && numbers[0] >= 0 && numbers[0] < ex.ExpandableListAdapter.GroupCount && numbers[1] >= 0 && numbers[1] < ex.ExpandableListAdapter.GetChildrenCount(numbers[0]))
                        ex.PerformChildClick(null, numbers[0], numbers[1]);
                    else if (command == "item" && numbers.Length > 0 && numbers[0] >= 0 && numbers[0] < (list.Adapter?.Count ?? 0)) list.PerformItemClick(null, numbers[0], numbers[0]);
                    else if (command == "longitem" && numbers.Length > 0 && numbers[0] >= 0 && numbers[0] < (list.Adapter?.Count ?? 0)) list.PerformItemLongClick(null, numbers[0]);
                    else return "error: no such row in " + target + "\n";
                    return "";
                case "home":
                    top.OnOptionsItemSelected(new NavigationView.Item(Android.Resource.Id.Home, "home"));
                    return "";
                case "menu":
                    var nav = Descendants(top.Content).OfType<NavigationView>().FirstOrDefault();
                    var item = nav?.Items.FirstOrDefault(i => Resources.App.NameOf("Id", i.ItemId) == target);
                    if (item == null) return "error: no menu item " + target + "\n";
                    nav.Select(item);
                    return "";
                case "back":
                    if (dialog != null)
                    {
                        if (dialog.Cancelable) dialog.Dismiss();
                    }
                    else top.OnBackPressed();
                    return "";
                case "account":
                    AddAccount(rest, "com.google");
                    return "";
                case "ok":
                case "cancel":
                    var button = command == "ok" ? (dialog as AlertDialog)?.Positive : (dialog as AlertDialog)?.Negative;
                    if (button == null) return "error: no dialog with that button\n";
                    button.PerformClick();
                    return "";
            }
            return "error: unknown command " + command + "\n";
        }

        static Dialog Top()
        {
            lock (dialogs) return dialogs.LastOrDefault();
        }

        static Entry Find(string target)
        {
            if (target.StartsWith("#"))
                return int.TryParse(target.Substring(1), out var n) && n >= 1 && n <= last.Count && last[n - 1].View.IsShown ? last[n - 1] : null;
            Screen(false);
            var entries = Entries();
            var dialog = Top();
            if (dialog != null) entries = entries.Where(e => e.Dialog == dialog).ToList();
            if (target.StartsWith("\"") && target.EndsWith("\"") && target.Length > 1)
            {
                var text = target.Substring(1, target.Length - 2);
                return entries.FirstOrDefault(e => e.Text == text) ?? entries.FirstOrDefault(e => e.Text != null && e.Text.Contains(text));
            }
            return entries.FirstOrDefault(e => e.View.Id != 0 && Resources.App.NameOf("Id", e.View.Id) == target);
        }

        static List<Entry> Entries()
        {
            var entries = new List<Entry>();
            if (top?.Content != null && !top.IsFinishing) Walk(top.Content, 0, null, null, entries);
            List<Dialog> open;
            lock (dialogs) open = dialogs.ToList();
            foreach (var d in open) Walk(d.Window, 1, null, d, entries);
            return entries;
        }

        static string Screen(bool print)
        {
            var entries = Entries();
            if (print) last = entries;
            var text = new StringBuilder();
            text.AppendLine(top == null || top.IsFinishing ? "(the app is closed)" : top.GetType().Name + " \"" + top.Title + "\"");
            var dialog = (Dialog)null;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].Dialog != dialog && (dialog = entries[i].Dialog) != null) text.AppendLine("dialog");
                text.AppendLine(entries[i].Line.Replace("#?", "#" + (i + 1)));
            }
            lock (toasts)
            {
                toasts.RemoveAll(t => t.Value < DateTime.Now);
                foreach (var t in toasts) text.AppendLine("toast \"" + t.Key.Text + "\"");
            }
            lock (NotificationManager.Instance.Active)
                foreach (var n in NotificationManager.Instance.Active) text.AppendLine("notification " + n.Key + " " + n.Value);
            lock (Started)
                foreach (var intent in Started) text.AppendLine("started " + intent);
            return text.ToString();
        }

        static void Walk(View view, int depth, Action[] row, Dialog dialog, List<Entry> entries)
        {
            if (view.Visibility != ViewStates.Visible) return;
            if (view is NavigationView && !(view.Parent is DrawerLayout drawer && drawer.IsOpen)) return;
            var indent = new string(' ', depth * 2);
            var e = new Entry { View = view, Dialog = dialog, Text = (view as TextView)?.Text, Line = indent + Describe(view) };
            e.Click = row != null ? row[0] : () => view.PerformClick();
            e.LongClick = row != null ? row[1] : () => view.PerformLongClick();
            entries.Add(e);
            foreach (var child in view.Children) Walk(child, depth + 1, row, dialog, entries);
            switch (view)
            {
                case NavigationView nav:
                    foreach (var item in nav.Items)
                        entries.Add(new Entry
                        {
                            View = view, Dialog = dialog, Text = item.TitleFormatted, Click = () => nav.Select(item), LongClick = () => { },
                            Line = indent + "  #? " + Resources.App.NameOf("Id", item.ItemId) + " MenuItem \"" + item.TitleFormatted + "\"" + (item.IsChecked ? " checked" : "")
                        });
                    break;
                case ExpandableListView ex when ex.ExpandableListAdapter != null:
                    var adapter = ex.ExpandableListAdapter;
                    for (int g = 0; g < adapter.GroupCount; g++)
                    {
                        Row(adapter.GetGroupView(g, true, null, ex), depth + 1, "[group " + g + "] ", () => { }, () => { }, dialog, entries);
                        var count = adapter.GetChildrenCount(g);
                        for (int c = 0; c < count; c++)
                        {
                            int gg = g, cc = c;
                            Row(adapter.GetChildView(g, c, c == count - 1, null, ex), depth + 2, "[child " + g + " " + c + "] ", () => ex.PerformChildClick(null, gg, cc), () => { }, dialog, entries);
                        }
                    }
                    break;
                case AdapterView list when !(list is Spinner) && list.Adapter != null:
                    for (int i = 0; i < list.Adapter.Count; i++)
                    {
                        int p = i;
                        // Every row's view is built here with no recycled view, unlike Android's
                        // ListView, which builds only the rows on screen and passes back recycled
                        // ones.
                        Row(list.Adapter.GetView(i, null, list), depth + 1, "[row " + i + "] ", () => list.PerformItemClick(null, p, p), () => list.PerformItemLongClick(null, p), dialog, entries);
                    }
                    break;
            }
        }

        static void Row(View view, int depth, string label, Action click, Action longClick, Dialog dialog, List<Entry> entries)
        {
            if (view == null) return;
            int first = entries.Count;
            Walk(view, depth, new[] { click, longClick }, dialog, entries);
            if (entries.Count > first) entries[first].Line = entries[first].Line.Replace("#? ", "#? " + label);
        }

        static string Describe(View view)
        {
            var line = new StringBuilder("#? ");
            line.Append(view.Id != 0 ? Resources.App.NameOf("Id", view.Id) ?? "-" : "-").Append(' ').Append(view.GetType().Name);
            if (view is TextView text)
            {
                if (!string.IsNullOrEmpty(text.Text)) line.Append(" \"").Append(text.Text.Replace("\n", " / ")).Append('"');
                if (!string.IsNullOrEmpty(text.Hint)) line.Append(" hint=\"").Append(text.Hint).Append('"');
                line.Append(" size=").Append(text.TextSize);
            }
            if (view is CompoundButton check) line.Append(check.Checked ? " checked" : " unchecked");
            if (view is ImageView image && image.Image != null) line.Append(" image=").Append(image.Image);
            if (view is Spinner spinner && spinner.Adapter != null)
            {
                line.Append(" \"").Append(spinner.SelectedItem).Append("\" items=[");
                line.Append(string.Join(" | ", Enumerable.Range(0, spinner.Adapter.Count).Select(i => spinner.Adapter.GetItem(i)))).Append(']');
            }
            if (view is SeekBar bar) line.Append(" progress=").Append(bar.Progress).Append('/').Append(bar.Max);
            if (view is Android.Webkit.WebView web && web.Page != null) line.Append(" page=\"").Append(web.Page.Replace("\n", " / ")).Append('"');
            if (view.Background != null) line.Append(" bg=").Append(view.Background);
            return line.ToString();
        }
    }
}
