// Stand-in for Mono.Android's Android.Text, Android.Text.Method and Android.Text.Style types that 002 uses: text with spans kept by position.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Java.Lang;

namespace Android.Text
{
    public enum SpanTypes { InclusiveExclusive = 17, ExclusiveExclusive = 33, Composing = 256 }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
    }
    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    // Text plus spans (what, start, end) shared by SpannableString and SpannableStringBuilder.
    internal sealed class SpanText
    {
        internal readonly System.Text.StringBuilder Text;
        internal readonly List<(Java.Lang.Object what, int start, int end, SpanTypes flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        internal SpanText(string s) { Text = new System.Text.StringBuilder(s ?? ""); }
        internal SpanText(ICharSequence source) : this(source?.ToString())
        {
            if (source is ISpanned sp)
                foreach (var w in sp.GetSpans(0, sp.Length(), null)) Spans.Add((w, sp.GetSpanStart(w), sp.GetSpanEnd(w), 0));
        }
        internal void Set(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Android throws IndexOutOfBoundsException here; this throws
            // System.IndexOutOfRangeException.
            if (start < 0 || end > Text.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {Text.Length}");
            Remove(what);
            Spans.Add((what, start, end, flags));
        }
        internal void Remove(Java.Lang.Object what) => Spans.RemoveAll(s => ReferenceEquals(s.what, what));
        internal Java.Lang.Object[] Get(int start, int end, Class type) =>
            Spans.Where(s => s.start <= end && s.end >= start && (type == null || type.Type.IsInstanceOfType(s.what))).Select(s => s.what).ToArray();
        int Index(Java.Lang.Object tag) => Spans.FindIndex(s => ReferenceEquals(s.what, tag));
        internal int Start(Java.Lang.Object tag) => Index(tag) is int i && i >= 0 ? Spans[i].start : -1;
        internal int End(Java.Lang.Object tag) => Index(tag) is int i && i >= 0 ? Spans[i].end : -1;
        internal void Append(ICharSequence text)
        {
            int offset = Text.Length;
            var add = new SpanText(text);
            Text.Append(add.Text);
            foreach (var s in add.Spans) Spans.Add((s.what, s.start + offset, s.end + offset, s.flags));
        }
        internal void Delete(int start, int end)
        {
            Text.Remove(start, end - start);
            int n = end - start;
            for (int i = Spans.Count - 1; i >= 0; i--)
            {
                var s = Spans[i];
                // Spans that collapse to empty are dropped whatever their flags, where Android
                // drops only exclusive-exclusive ones. For example, Delete(2, 7) gives n = 5,
                // turns a span 3..6 into 2..2 and drops it, and moves a span 5..9 to 2..4.
                int a = s.start >= end ? s.start - n : System.Math.Min(s.start, start), b = s.end >= end ? s.end - n : System.Math.Min(s.end, start);
                if (a == b && s.start != s.end) Spans.RemoveAt(i); else Spans[i] = (s.what, a, b, s.flags);
            }
        }
    }

    // Here the base of both SpannableString and SpannableStringBuilder: the span members they share.
    public abstract class SpannableStringInternal : Java.Lang.Object, ISpannable
    {
        internal SpanText T;
        public int Length() => T.Text.Length;
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => T.Set(what, start, end, flags);
        public void RemoveSpan(Java.Lang.Object what) => T.Remove(what);
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => T.Get(start, end, type);
        public int GetSpanStart(Java.Lang.Object tag) => T.Start(tag);
        public int GetSpanEnd(Java.Lang.Object tag) => T.End(tag);
        public override string ToString() => T.Text.ToString();
        public IEnumerator<char> GetEnumerator() => ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class SpannableString : SpannableStringInternal
    {
        public SpannableString(string source) { T = new SpanText(source); }
        public SpannableString(ICharSequence source) { T = new SpanText(source); }
    }
    public class SpannableStringBuilder : SpannableStringInternal
    {
        public SpannableStringBuilder() { T = new SpanText(""); }
        public SpannableStringBuilder(string text) { T = new SpanText(text); }
        public SpannableStringBuilder(ICharSequence text) { T = new SpanText(text); }
        /// <summary>
        /// No existing span widens over appended text, whatever its flags; Android widens spans
        /// whose end is inclusive.
        /// </summary>
        public SpannableStringBuilder Append(string text) { T.Text.Append(text); return this; }
        public SpannableStringBuilder Append(ICharSequence text) { T.Append(text); return this; }
        public SpannableStringBuilder Delete(int start, int end) { T.Delete(start, end); return this; }
    }

    public class Layout : Java.Lang.Object
    {
        readonly string text;
        internal Layout(string text) { this.text = text ?? ""; }
        /// <summary>
        /// Counts only '\n' before the offset; nothing wraps at a width as Android's Layout does.
        /// </summary>
        public int GetLineForOffset(int offset) => text.Substring(0, System.Math.Min(offset, text.Length)).Count(c => c == '\n');
    }
    public class TextChangedEventArgs : EventArgs { }
    public class TextPaint : Paint { }
    public class TextUtils : Java.Lang.Object
    {
        public static IParcelableCreator CharSequenceCreator { get; } = new Creator();
        /// <summary>
        /// All spans are carried through the parcel, where Android keeps only spans it can parcel.
        /// </summary>
        public static void WriteToParcel(ICharSequence cs, Parcel p, ParcelableWriteFlags parcelableFlags) => p.Items.Enqueue(new SpannableString(cs));
        sealed class Creator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source) => (Java.Lang.Object)source.Items.Dequeue();
            public Java.Lang.Object[] NewArray(int size) => new Java.Lang.Object[size];
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : Android.Runtime.IJavaObject { }
    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod { }
    public class ScrollingMovementMethod : BaseMovementMethod { }
    public class LinkMovementMethod : ScrollingMovementMethod { }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public virtual void UpdateDrawState(TextPaint tp) { }
    }
    public abstract class MetricAffectingSpan : CharacterStyle { }
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(Android.Views.View widget);
        /// <summary>
        /// Only underlines; Android's ClickableSpan also sets the colour to the paint's link
        /// colour.
        /// </summary>
        public override void UpdateDrawState(TextPaint tp) => tp.UnderlineText = true;
    }
    public class ForegroundColorSpan : CharacterStyle
    {
        readonly Color color;
        public ForegroundColorSpan(Color color) { this.color = color; }
        public override void UpdateDrawState(TextPaint tp) => tp.Color = color;
    }
    public class BackgroundColorSpan : CharacterStyle
    {
        internal readonly Color Color;
        public BackgroundColorSpan(Color color) { Color = color; }
    }
    public class UnderlineSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint tp) => tp.UnderlineText = true;
    }
    public class RelativeSizeSpan : MetricAffectingSpan
    {
        readonly float proportion;
        public RelativeSizeSpan(float proportion) { this.proportion = proportion; }
        public override void UpdateDrawState(TextPaint tp) => tp.TextSize *= proportion;
    }
    public class StyleSpan : MetricAffectingSpan
    {
        internal readonly TypefaceStyle Style;
        public StyleSpan(TypefaceStyle style) { Style = style; }
    }
}
