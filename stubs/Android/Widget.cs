// Stand-in for Mono.Android's Android.Widget types that 002 uses: text, buttons, check boxes, radio groups, seek bars, layouts and list views that keep their state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    /// <summary>
    /// Widgets keep their text, checked state, progress and children in fields and raise their
    /// events synchronously. RadioGroup keeps one button checked, and list views are refilled from
    /// their adapter on the UI queue.
    /// </summary>
    public class TextView : View
    {
        ICharSequence text = new SpannableString("");
        public TextView(Context context) : base(context) { SetTextSize(ComplexUnitType.Sp, 14); }
        public string Text { get => text.ToString(); set => SetText(new SpannableString(value ?? ""), BufferType.Spannable); }
        public ICharSequence TextFormatted { get => text; set => SetText(value, BufferType.Spannable); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public void SetText(ICharSequence text, BufferType type) => Assign(text, this is EditText ? 0 : -1);
        internal void Assign(ICharSequence value, int cursor)
        {
            text = value ?? new SpannableString("");
            SelectionStart = SelectionEnd = cursor;
            TextChanged?.Invoke(this, new TextChangedEventArgs());
        }
        public int SelectionStart { get; private protected set; } = -1;
        public int SelectionEnd { get; private protected set; } = -1;
        public bool HasSelection => SelectionStart >= 0 && SelectionStart != SelectionEnd;
        internal void Select(int start, int end) { SelectionStart = start; SelectionEnd = end; }
        public int CompoundPaddingRight => PaddingRight;
        public GravityFlags Gravity { get; set; }
        public Android.Text.Layout Layout => new Android.Text.Layout(Text);
        public int LineHeight { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public TextPaint Paint { get; } = new TextPaint();
        public Typeface Typeface { get; set; }
        internal Color? textColor;
        internal bool selectable;
        /// <summary>
        /// The offset is estimated from x alone, with each character taken as 0.55 of the text size
        /// wide. Android looks the offset up in the text layout instead.
        /// </summary>
        public int GetOffsetForPosition(float x, float y) => System.Math.Clamp((int)(x / (Paint.TextSize * 0.55f)), 0, Text.Length);
        public void SetTextColor(Color color) => textColor = color;
        public void SetTextIsSelectable(bool selectable) => this.selectable = selectable;
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            Paint.TextSize = TypedValue.ApplyDimension(unit, size, Android.Content.Res.Resources.System.DisplayMetrics);
            LineHeight = (int)(Paint.TextSize * 1.2f);
        }
        /// <summary>
        /// The style is ignored in this stub, unlike Android, which applies it.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetWidth(int pixels) => fixedWidth = pixels;
        internal List<(ClickableSpan span, int start, int end)> ClickableSpans() => text is ISpanned s
            ? s.GetSpans(0, s.Length(), Class.FromType(typeof(ClickableSpan))).Select(o => ((ClickableSpan)o, s.GetSpanStart(o), s.GetSpanEnd(o))).OrderBy(x => x.Item2).ToList()
            : new List<(ClickableSpan, int, int)>();
        internal override string Describe() => base.Describe() + " \"" + Text + "\"";
        public sealed class BufferType : Java.Lang.Object
        {
            public static BufferType Spannable { get; } = new BufferType();
        }
    }
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        internal override bool Clickable => true;
        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length) throw new IndexOutOfRangeException($"setSpan ({index} ... {index}) ends beyond length {Text.Length}");
            SelectionStart = SelectionEnd = index;
        }
    }
    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        /// <summary>
        /// The attribute set is ignored by these constructors, unlike Android views, which read
        /// their attributes from it.
        /// </summary>
        public Button(Context context, IAttributeSet attrs) : base(context) { }
        internal override bool Clickable => true;
    }
    public abstract class CompoundButton : Button
    {
        bool isChecked;
        protected CompoundButton(Context context) : base(context) { }
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (parent as RadioGroup)?.ChildChanged(this);
            }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        internal override void PerformClick()
        {
            if (!(this is RadioButton) || !Checked) Checked = !Checked;
            base.PerformClick();
        }
        internal override string Describe() => base.Describe() + (Checked ? " [x]" : " [ ]");
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }
    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class RadioButton : CompoundButton { public RadioButton(Context context) : base(context) { } }

    public class ImageView : View
    {
        internal int imageResource;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
        public void SetImageResource(int resId) => imageResource = resId;
        internal override string Describe() => base.Describe() + (imageResource != 0 ? " @" + (Res.NameOfAny(imageResource) ?? imageResource.ToString()) : "")
            + (imageResource == 0 && backgroundResource != 0 ? " background @" + (Res.NameOfAny(backgroundResource) ?? backgroundResource.ToString()) : "");
    }
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        internal override bool Clickable => true;
    }

    public class ProgressBar : View
    {
        int progress, max = 100;
        public ProgressBar(Context context) : base(context) { }
        public Drawable IndeterminateDrawable { get; set; }
        public int Max { get => max; set { max = System.Math.Max(0, value); if (progress > max) Progress = max; } }
        public int Progress { get => progress; set => SetProgress(value, false); }
        internal void SetProgress(int value, bool fromUser)
        {
            value = System.Math.Clamp(value, 0, max);
            if (value == progress) return;
            progress = value;
            ProgressChanged(fromUser);
        }
        internal virtual void ProgressChanged(bool fromUser) { }
        internal override string Describe() => base.Describe() + $" {progress}/{max}";
    }
    public abstract class AbsSeekBar : ProgressBar { protected AbsSeekBar(Context context) : base(context) { } }
    public class SeekBar : AbsSeekBar
    {
        IOnSeekBarChangeListener listener;
        public SeekBar(Context context) : base(context) { }
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;
        internal override void ProgressChanged(bool fromUser) => listener?.OnProgressChanged(this, Progress, fromUser);
        internal void Seek(int value)
        {
            listener?.OnStartTrackingTouch(this);
            SetProgress(value, true);
            listener?.OnStopTrackingTouch(this);
        }
        public interface IOnSeekBarChangeListener : Android.Runtime.IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        /// <summary>
        /// Scrolling jumps at once in this stub, with no animation.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
        public Orientation Orientation { get; set; }
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int width, int height) : base(width, height) { } }
    }
    public class TableLayout : LinearLayout { public TableLayout(Context context) : base(context) { } }
    public class RadioGroup : LinearLayout
    {
        int checkedId = -1;
        bool protect;
        public RadioGroup(Context context) : base(context) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void Check(int id)
        {
            if (id == checkedId) return;
            if (id != -1 && children.OfType<RadioButton>().FirstOrDefault(r => r.Id == id) is RadioButton b) { b.Checked = true; return; }
            protect = true;
            foreach (var r in children.OfType<RadioButton>()) r.Checked = false;
            protect = false;
            SetChecked(id);
        }
        internal void ChildChanged(CompoundButton b)
        {
            if (protect || !b.Checked) return;
            protect = true;
            foreach (var r in children.OfType<RadioButton>()) if (r != b) r.Checked = false;
            protect = false;
            SetChecked(b.Id);
        }
        internal override void Added(View child) { if (child is RadioButton r && r.Checked) ChildChanged(r); }
        void SetChecked(int id)
        {
            checkedId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams
        {
            internal readonly Dictionary<LayoutRules, int> Rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// Rules are only stored here, and no layout in this stub positions children by them.
            /// </summary>
            public void AddRule(LayoutRules verb, int subject) => Rules[verb] = subject;
        }
    }
    public enum LayoutRules { RightOf = 1, Below = 3, CenterVertical = 15 }
    public enum Orientation { Vertical = 1 }

    public interface IListAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public virtual int GetItemViewType(int position) => 0;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? new Boxed(this[position]);
    }
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        internal virtual void AdapterChanged() { }
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(int position, View view) { Position = position; View = view; }
            public int Position { get; }
            public View View { get; }
        }
    }
    public abstract class AdapterView<T> : AdapterView where T : IListAdapter
    {
        T adapter;
        protected AdapterView(Context context) : base(context) { }
        public T Adapter { get => adapter; set { adapter = value; AdapterChanged(); } }
    }
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        BaseAdapter watched;
        bool dirty;
        protected AbsListView(Context context) : base(context) { }
        internal override void AdapterChanged()
        {
            if (watched != null) watched.Changed -= Schedule;
            watched = Adapter as BaseAdapter;
            if (watched != null) watched.Changed += Schedule;
            Schedule();
        }
        // Every item is asked for, on the UI queue, as a layout pass would.
        void Schedule()
        {
            if (dirty) return;
            dirty = true;
            AppHost.Post(() =>
            {
                dirty = false;
                RemoveAllViews();
                // Views are made for all items, not only the visible ones, and convertView is
                // always null. No view is recycled, unlike Android's list views.
                for (int i = 0; Adapter != null && i < Adapter.Count; i++) AddView(Adapter.GetView(i, null, this));
            });
        }
        internal override string Describe() => base.Describe() + $" {ChildCount} items";
        public interface IOnScrollListener : Android.Runtime.IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }
    public class ListView : AbsListView { public ListView(Context context) : base(context) { } }
    public enum ScrollState { }

    public class Toast : Java.Lang.Object
    {
        string text;
        public Toast(Context context) { }
        public View View { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text };
        /// <summary>
        /// Nothing is displayed: Show only passes the text to AppHost.Report, and the duration and
        /// View are ignored, unlike Android.
        /// </summary>
        public void Show() => AppHost.Report?.Invoke("toast: " + text);
        public void Cancel() { }
    }
    public enum ToastLength { Short = 0, Long = 1 }
}
