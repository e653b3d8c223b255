// Stand-in of Android.Views and Android.Widget: views keep their state and raise the app's events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Top = 48, Left = 3, CenterHorizontal = 1, Center = 17 }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsChecked { get; }
        IMenuItem SetChecked(bool check);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool Focusable { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; } = true;
        /// <summary>
        /// Width is always 0 in this stub, because nothing is measured or laid out; on Android it
        /// gives the view's width after layout.
        /// </summary>
        public int Width { get { return 0; } }
        public ViewGroup Parent { get; internal set; }
        internal Color? Background { get; private set; }

        /// <summary>
        /// A view with no parent counts as shown here, while Android's IsShown gives false for a
        /// view that is not attached to a window.
        /// </summary>
        public bool IsShown { get { return Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown); } }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetBackgroundColor(Color color) { Background = color; }
        /// <summary>
        /// Padding and minimum width are ignored in this stub; Android stores them and uses them
        /// when measuring and drawing the view.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetMinimumWidth(int minWidth) { }

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// This gives true whenever a handler exists, even if the handler sets Handled to false; on
        /// Android the result follows the Handled value the handler leaves.
        /// </summary>
        public bool PerformLongClick()
        {
            if (LongClick == null) return false;
            LongClick(this, new LongClickEventArgs(true));
            return true;
        }

        internal void RaiseFocusChange(bool hasFocus) { FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus)); }

        public T FindViewById<T>(int id) where T : View { return Find(id) as T; }

        internal virtual View Find(int id) { return Id == id ? this : null; }

        internal virtual IEnumerable<View> Children { get { return Enumerable.Empty<View>(); } }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount { get { return children.Count; } }

        /// <summary>
        /// A child that already has a parent is silently moved here, where Android throws an
        /// IllegalStateException until the child is removed from its old parent.
        /// </summary>
        public virtual void AddView(View child)
        {
            child.Parent?.children.Remove(child);
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveAllViews()
        {
            foreach (var c in children) c.Parent = null;
            children.Clear();
        }

        internal override View Find(int id)
        {
            return base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
        }

        internal override IEnumerable<View> Children { get { return children; } }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class SurfaceView : View, ISurfaceHolder
    {
        public SurfaceView(Context context) : base(context) { }
        public ISurfaceHolder Holder { get { return this; } }
        /// <summary>
        /// The callback is dropped, so SurfaceCreated, SurfaceChanged and SurfaceDestroyed are
        /// never called in this stub, unlike Android, which calls them as the surface comes and
        /// goes.
        /// </summary>
        public void AddCallback(ISurfaceHolderCallback callback) { }
    }

    /// <summary>Builds views from the app's layout files.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static readonly XNamespace app = "http://schemas.android.com/apk/res-auto";
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            // Any layout that Android.Resource.Layout.NameOf names becomes a bare TextView here
            // instead of being inflated from that layout's own XML.
            if (Android.Resource.Layout.NameOf(resource) != null)
                view = new Android.Widget.TextView(context);
            else
                view = Build(XDocument.Load(Content.Res.Resources.App.LayoutFile(resource)).Root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        /// <summary>
        /// Only id, text, hint, visibility and app:menu are read; sizes, margins and all other
        /// attributes are ignored, which Android would apply.
        /// </summary>
        View Build(XElement element)
        {
            var type = TypeOf(element.Name.LocalName) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, context);
            var res = Content.Res.Resources.App;
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = res.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
            if (view is Android.Widget.TextView text)
            {
                text.Text = res.Value((string)element.Attribute(android + "text")) ?? text.Text;
                text.Hint = res.Value((string)element.Attribute(android + "hint"));
            }
            switch ((string)element.Attribute(android + "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            var menu = (string)element.Attribute(app + "menu");
            if (menu != null && view is Android.Support.Design.Widget.NavigationView navigation)
                navigation.LoadMenu(Path.Combine(res.Folder, "Resources", "menu", menu.Substring(menu.IndexOf('/') + 1) + ".xml"));
            if (view is ViewGroup group)
                foreach (var child in element.Elements()) group.AddView(Build(child));
            return view;
        }

        static Type TypeOf(string name)
        {
            var assembly = typeof(View).Assembly;
            if (name.Contains('.'))
                return assembly.GetType(string.Join(".", name.Split('.').Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1))));
            return new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        internal string Text { get; private set; }
        internal int Duration { get; private set; }
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { Text = text, Duration = duration == ToastLength.Long ? 3500 : 2000 };
        }
        public void Show() { Android.Device.ShowToast(this); }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
    public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; } = "";
        public string Hint { get; set; }
        public float TextSize { get; set; } = 14;
        public GravityFlags Gravity { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public Typeface Typeface { get; set; } = Typeface.Default;

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return new Android.Text.Spanned(Text); }
            set { Text = value?.ToString() ?? ""; }
        }

        public void SetTextColor(Android.Content.Res.ColorStateList colors) { }
        /// <summary>
        /// The style argument is ignored in this stub, while Android applies the bold or italic
        /// style to the typeface.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; }
        public void SetLines(int lines) { }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        /// <summary>A radio button is checked by a click, never unchecked.</summary>
        public override bool PerformClick()
        {
            Checked = true;
            return base.PerformClick();
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal string Image { get; private set; }
        public void SetImageResource(int resId) { Image = Content.Res.Resources.App.NameOf("Drawable", resId); }
        public void SetImageBitmap(Bitmap bm) { Image = bm != null ? "bitmap " + bm.Width + "x" + bm.Height : null; }
        public void SetScaleType(ScaleType scaleType) { }

        public class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType CenterCrop = new ScaleType();
        }
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class ProgressBar : View
    {
        int progress;
        public ProgressBar(Context context) : base(context) { }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
        public int Progress
        {
            get { return progress; }
            // ProgressChanged is raised on every set, even when the clamped value is unchanged,
            // while Android skips the callback when the progress stays the same.
            set { progress = Math.Max(0, Math.Min(value, Max)); OnProgress(false); }
        }
        internal virtual void OnProgress(bool fromUser) { }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        internal override void OnProgress(bool fromUser) { ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser)); }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual Java.Lang.Object GetItem(int position) { return null; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) { return new Java.Lang.Item(this[position]); }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly int resource;
        readonly List<T> items = new List<T>();

        public ArrayAdapter(Context context, int textViewResourceId) { this.context = context; resource = textViewResourceId; }

        public void Add(T item) { items.Add(item); }
        public void SetDropDownViewResource(int resource) { }
        public override int Count { get { return items.Count; } }
        public override T this[int position] { get { return items[position]; } }
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            var text = view as TextView ?? Device.Descendants(view).OfType<TextView>().First();
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public virtual BaseAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        internal bool PerformItemLongClick(View view, int position)
        {
            if (ItemLongClick == null) return false;
            ItemLongClick(this, new ItemLongClickEventArgs(true, this, view, position, position));
            return true;
        }

        internal void RaiseItemSelected(int position) { ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position)); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView { public ListView(Context context) : base(context) { } }

    public class Spinner : AdapterView
    {
        BaseAdapter adapter;
        int notified = -1;

        public Spinner(Context context) : base(context) { }

        public int SelectedItemPosition { get; private set; } = -1;
        public Java.Lang.Object SelectedItem { get { return SelectedItemPosition >= 0 ? Adapter?.GetItem(SelectedItemPosition) : null; } }

        /// <summary>As on Android, a new adapter selects its first item, and the selection is told once laid out.</summary>
        public override BaseAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1;
                notified = -1;
                Android.OS.Looper.Post(Notify);
            }
        }

        public void SetSelection(int position)
        {
            // The position is not range-checked, and ItemSelected is raised at once, while Android
            // reports a new selection only after the next layout.
            SelectedItemPosition = position;
            Notify();
        }

        void Notify()
        {
            if (SelectedItemPosition >= 0 && SelectedItemPosition != notified)
            {
                notified = SelectedItemPosition;
                RaiseItemSelected(SelectedItemPosition);
            }
        }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
    {
        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract bool HasStableIds { get; }
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public class ExpandableListView : ListView
    {
        public ExpandableListView(Context context) : base(context) { }

        public BaseExpandableListAdapter ExpandableListAdapter { get; private set; }
        public void SetAdapter(BaseExpandableListAdapter adapter) { ExpandableListAdapter = adapter; }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        internal bool PerformChildClick(View view, int groupPosition, int childPosition)
        {
            if (ChildClick == null) return false;
            ChildClick(this, new ChildClickEventArgs(true, this, view, groupPosition, childPosition, childPosition));
            return true;
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }
    }

    public class MediaController : FrameLayout
    {
        public interface IMediaPlayerControl
        {
            int AudioSessionId { get; }
            int BufferPercentage { get; }
            int CurrentPosition { get; }
            int Duration { get; }
            bool IsPlaying { get; }
            bool CanPause();
            bool CanSeekBackward();
            bool CanSeekForward();
            void Pause();
            void SeekTo(int pos);
            void Start();
        }

        public MediaController(Context context) : base(context) { }
        public new bool IsShown { get; private set; }
        public void SetMediaPlayer(IMediaPlayerControl player) { }
        public void SetAnchorView(View view) { }
        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }
    }

    public class VideoView : SurfaceView
    {
        public VideoView(Context context) : base(context) { }
        public void SetMediaController(MediaController controller) { }
    }
}
