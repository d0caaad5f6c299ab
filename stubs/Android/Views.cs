// Stand-in for Mono.Android's Android.Views and Android.Views.InputMethods types that 002 uses: views keep their state and raise their events; LayoutInflater builds trees from the app's layout XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace Android.Views
{
    /// <summary>
    /// Views keep their properties in fields and raise their events directly. Layout passes and
    /// animations are posted to the AppHost queue. Tap and Swipe send made-up touch events through
    /// the registered handlers. LayoutInflater builds view trees by reflection from the app's
    /// layout XML.
    /// </summary>
    public class ContextThemeWrapper : ContextWrapper { }

    public class View : Java.Lang.Object
    {
        internal ViewGroup parent;
        internal int? fixedWidth;
        internal Drawable background;
        internal int backgroundResource;
        ViewGroup.LayoutParams layoutParams;
        IOnClickListener clickListener;
        IOnLongClickListener longClickListener;
        IOnTouchListener touchListener;
        ViewTreeObserver observer;
        EventHandler<LayoutChangeEventArgs> layoutChange;
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public bool Enabled { get; set; } = true;
        public int Id { get; set; } = -1;
        public virtual bool Pressed { get; set; }
        public bool Selected { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParams;
            set { layoutParams = value; RaiseLayoutChange(); }
        }
        /// <summary>
        /// Width and Height come from a fixed width or the layout params, else 1080 and 100, in
        /// this stub, and Top is always 0. In Android, the layout pass sets these values, and they
        /// stay 0 until it runs.
        /// </summary>
        public int Width => fixedWidth ?? (layoutParams != null && layoutParams.Width >= 0 ? layoutParams.Width : 1080);
        public int Height => layoutParams != null && layoutParams.Height >= 0 ? layoutParams.Height : 100;
        public int Top => 0;
        public int Right => Width;
        public int PaddingLeft { get; private set; }
        public int PaddingRight { get; private set; }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public Content.Res.Resources Resources => Context.Resources;
        public ViewTreeObserver ViewTreeObserver => observer ??= new ViewTreeObserver();
        public IBinder WindowToken { get; } = new Token();
        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange
        {
            add { layoutChange += value; RaiseLayoutChange(); }
            remove { layoutChange -= value; }
        }
        // A layout pass follows on the UI queue.
        void RaiseLayoutChange() { if (layoutChange != null) AppHost.Post(() => layoutChange?.Invoke(this, new LayoutChangeEventArgs())); }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => id == -1 ? null : Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;
        /// <summary>
        /// GetX gives only the translation in this stub, unlike Android, which adds the view's left
        /// edge.
        /// </summary>
        public float GetX() => TranslationX;
        public void Invalidate() { }
        public void RequestLayout() => RaiseLayoutChange();
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
        public bool Post(Action action) { AppHost.Post(action); return true; }
        public bool Post(IRunnable action) { AppHost.Post(action.Run); return true; }
        /// <summary>
        /// The delay is ignored in this stub: the action joins the UI queue at once, unlike
        /// Android, which runs it after delayMillis.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis) => Post(action);
        public bool RequestFocus() => Visibility == ViewStates.Visible && Enabled;
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        public void SetBackgroundColor(Color color) => background = new ColorDrawable { Color = color };
        public void SetBackgroundResource(int resid) => backgroundResource = resid;
        public void SetLayerType(LayerType layerType, Paint paint) { }
        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetOnLongClickListener(IOnLongClickListener l) => longClickListener = l;
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        /// <summary>
        /// The top and bottom padding are dropped in this stub.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingRight = right; }

        internal virtual bool Clickable => Click != null || clickListener != null || Touch != null || touchListener != null;
        // A finger down and up in the middle of the view: touch handlers first, a click only if none consumed it; a view that takes no touches passes it to its parent.
        internal bool Tap()
        {
            if (Visibility != ViewStates.Visible) return false;
            if (!Clickable) return parent?.Tap() ?? false;
            if (!Enabled) return false;
            bool consumed = Dispatch(MotionEventActions.Down);
            if (!consumed) Pressed = true;
            consumed |= Dispatch(MotionEventActions.Up);
            if (Pressed) Pressed = false;
            if (!consumed) PerformClick();
            return true;
        }
        // A finger swipe across the view by dx pixels: down, move and up through its touch handlers, the content scrolling with the finger.
        internal void Swipe(float dx)
        {
            float x = dx < 0 ? Width * 3 / 4f : Width / 4f;
            Dispatch(MotionEventActions.Down, x);
            ScrollX = System.Math.Max(0, ScrollX - (int)dx);
            Dispatch(MotionEventActions.Move, x + dx);
            Dispatch(MotionEventActions.Up, x + dx);
        }
        bool Dispatch(MotionEventActions action, float? x = null)
        {
            var e = new MotionEvent(action, x ?? Width / 2f, Height / 2f);
            if (touchListener != null) return touchListener.OnTouch(this, e);
            if (Touch == null) return false;
            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            return args.Handled;
        }
        internal virtual void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            clickListener?.OnClick(this);
        }
        internal virtual string Describe() => GetType().Name + (Visibility == ViewStates.Visible ? "" : " (" + Visibility.ToString().ToLowerInvariant() + ")") + (Enabled ? "" : " (disabled)") + (Selected ? " (selected)" : "");

        sealed class Token : Java.Lang.Object, IBinder { }
        public interface IOnClickListener : Android.Runtime.IJavaObject { void OnClick(View v); }
        public interface IOnLongClickListener : Android.Runtime.IJavaObject { bool OnLongClick(View v); }
        public interface IOnTouchListener : Android.Runtime.IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public class LayoutChangeEventArgs : EventArgs { }
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public MotionEvent Event { get; }
            public bool Handled { get; set; }
        }
    }

    public abstract class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();
        protected ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, LayoutParams p) { child.LayoutParameters = p; AddView(child); }
        public void AddView(View child, int index)
        {
            if (child.parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.parent = this;
            if (index < 0) children.Add(child); else children.Insert(index, child);
            Added(child);
        }
        internal virtual void Added(View child) { }
        public void RemoveView(View view) { if (children.Remove(view)) view.parent = null; }
        public void RemoveAllViews()
        {
            foreach (var c in children) c.parent = null;
            children.Clear();
        }
        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in children) if (c.Find(id) is View v) return v;
            return null;
        }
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
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        sealed class Inflater : LayoutInflater { public Inflater(Context c) : base(c) { } }
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new Inflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Res.NameOf("Layout", resource) ?? throw new KeyNotFoundException($"No layout with id {resource} (0x{resource:x}) in the app's Resource.Layout");
            var xml = Res.Layout(name);
            if (xml.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InvalidOperationException($"{name}: <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                foreach (var c in Children(xml)) root.AddView(Build(c, name));
                return root;
            }
            var v = Build(xml, name);
            if (root == null || !attachToRoot) return v;
            root.AddView(v);
            return root;
        }
        static IEnumerable<XElement> Children(XElement e) => e.Elements().Where(c => c.Name.LocalName != "requestFocus" && c.Name.LocalName != "tag");
        View Build(XElement e, string file)
        {
            if (e.Name.LocalName == "include")
            {
                var layout = (string)e.Attribute("layout") ?? throw new FormatException($"{file}: <include> without layout");
                var v = Build(Res.Layout(layout.Substring(layout.IndexOf('/') + 1)), file);
                Apply(v, e);
                return v;
            }
            var view = Create(e, file);
            Apply(view, e);
            // Every inflated view has layout params (Android requires layout_width/height; the layouts here may omit them).
            view.LayoutParameters ??= new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            if (view is ViewGroup g)
                foreach (var c in Children(e)) g.AddView(Build(c, file));
            return view;
        }
        View Create(XElement e, string file)
        {
            var tag = e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName;
            var type = ViewType(tag);
            // An unknown tag gives a LinearLayout or a plain View in this stub, unlike Android,
            // whose inflater throws an InflateException.
            if (type == null) return e.HasElements ? new LinearLayout(context) : new View(context);
            try
            {
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                return (View)(withAttrs != null ? withAttrs.Invoke(new object[] { context, new XmlAttrs(e) }) : Activator.CreateInstance(type, context));
            }
            catch (TargetInvocationException x) when (x.InnerException != null)
            {
                throw new InvalidOperationException($"Resources/layout/{file}.xml: creating <{tag}> failed: {x.InnerException.Message}", x.InnerException);
            }
        }
        // Short names are Android.Widget / Android.Views classes; full names are matched case-insensitively in this assembly and the app's.
        static readonly Lazy<Dictionary<string, Type>> viewTypes = new Lazy<Dictionary<string, Type>>(() => typeof(View).Assembly.GetTypes().Concat(Res.Types)
            .Where(t => t.IsSubclassOf(typeof(View)) && !t.IsAbstract && t.FullName != null)
            .GroupBy(t => t.FullName.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First()));
        static Type ViewType(string tag) => viewTypes.Value.TryGetValue((tag.Contains('.') ? tag : "android.widget." + tag).ToLowerInvariant(), out var t)
            || viewTypes.Value.TryGetValue("android.views." + tag.ToLowerInvariant(), out t) ? t : null;
        static void Apply(View v, XElement e)
        {
            // Only the attributes listed below are read, unlike Android views, which read all
            // their own attributes. Here layout_width and layout_height give a plain
            // ViewGroup.LayoutParams rather than the parent's own kind.
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == Res.A))
            {
                var value = a.Value;
                switch (a.Name.LocalName)
                {
                    case "id": v.Id = Res.IdOfReference(value); break;
                    case "text" when v is TextView t: t.Text = Res.Text(value); break;
                    case "visibility": v.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "enabled": v.Enabled = value != "false"; break;
                    case "checked" when v is CompoundButton b: b.Checked = value == "true"; break;
                    case "orientation" when v is LinearLayout l: l.Orientation = value == "vertical" ? Orientation.Vertical : 0; break;
                    case "max" when v is ProgressBar p: p.Max = int.Parse(value); break;
                    case "progress" when v is ProgressBar p: p.Progress = int.Parse(value); break;
                    case "src" when v is ImageView i && value.StartsWith("@"): i.SetImageResource(Res.IdOfReference(value)); break;
                    case "layout_width": v.LayoutParameters = new ViewGroup.LayoutParams(Size(value), v.LayoutParameters?.Height ?? -2); break;
                    case "layout_height": v.LayoutParameters = new ViewGroup.LayoutParams(v.LayoutParameters?.Width ?? -2, Size(value)); break;
                }
            }
        }
        static int Size(string v) => v == "match_parent" || v == "fill_parent" ? -1 : v == "wrap_content" ? -2 : (int)Res.ParseDimension(v);
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        float? translationX;
        IRunnable endAction;
        bool scheduled;
        internal ViewPropertyAnimator(View view) { this.view = view; }
        /// <summary>
        /// All calls are applied in one posted step with no duration, and ScaleX and ScaleY values
        /// are ignored in this stub. Android animates each property over time.
        /// </summary>
        ViewPropertyAnimator Schedule()
        {
            if (!scheduled) { scheduled = true; AppHost.Post(Run); }
            return this;
        }
        void Run()
        {
            if (translationX is float x) view.TranslationX = x;
            endAction?.Run();
        }
        public ViewPropertyAnimator ScaleX(float value) => Schedule();
        public ViewPropertyAnimator ScaleY(float value) => Schedule();
        public ViewPropertyAnimator SetDuration(long duration) => Schedule();
        public ViewPropertyAnimator TranslationX(float value) { translationX = value; return Schedule(); }
        public ViewPropertyAnimator WithEndAction(IRunnable runnable) { endAction = runnable; return Schedule(); }
        public void Start() => Schedule();
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnScrollChangedListener> scroll = new List<IOnScrollChangedListener>();
        public void AddOnScrollChangedListener(IOnScrollChangedListener listener) => scroll.Add(listener);
        internal void ScrollChanged() { foreach (var l in scroll.ToArray()) l.OnScrollChanged(); }
        public interface IOnScrollChangedListener : Android.Runtime.IJavaObject { void OnScrollChanged(); }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;
        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        public MotionEventActions Action { get; }
        /// <summary>
        /// The stub handles one pointer only, and RawX equals the view-relative x, unlike Android,
        /// where RawX is a screen coordinate.
        /// </summary>
        public MotionEventActions ActionMasked => Action;
        public int ActionIndex => 0;
        public float RawX => x;
        public float GetX() => x;
        public float GetY() => y;
        public int GetPointerId(int pointerIndex) => pointerIndex;
    }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
    public sealed class VelocityTracker : Java.Lang.Object
    {
        readonly List<MotionEvent> moves = new List<MotionEvent>();
        float velocity;
        public static VelocityTracker Obtain() => new VelocityTracker();
        public void AddMovement(MotionEvent e) => moves.Add(e);
        public void Clear() => moves.Clear();
        /// <summary>
        /// Velocity here is the x distance from the first to the last movement, scaled by
        /// units/1000, with no event times. Android divides by elapsed time.
        /// </summary>
        public void ComputeCurrentVelocity(int units) => velocity = moves.Count < 2 ? 0 : (moves[moves.Count - 1].GetX() - moves[0].GetX()) * units / 1000f;
        public float GetXVelocity(int id) => velocity;
        public void Recycle() => moves.Clear();
    }
    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener : Android.Runtime.IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
    }
    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var m = Content.Res.Resources.System.DisplayMetrics;
            outMetrics.Density = m.Density;
            outMetrics.WidthPixels = m.WidthPixels;
            outMetrics.HeightPixels = m.HeightPixels;
        }
    }
    public interface IWindowManager : Android.Runtime.IJavaObject { Display DefaultDisplay { get; } }
    [Flags] public enum GravityFlags { CenterHorizontal = 1, Center = 17, Top = 48, Bottom = 80 }
    public enum LayerType { Software = 1 }
    public enum TextAlignment { Center = 4 }
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowFeatures { NoTitle = 1 }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }
    public enum ShowFlags { Forced = 2 }
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static bool shown;
        /// <summary>
        /// The window token and flags are ignored in this stub, and one static flag serves for the
        /// keyboard of every window.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { var was = shown; shown = false; return was; }
        public bool ShowSoftInput(View view, ShowFlags flags) => shown = true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => shown = !shown;
    }
}
