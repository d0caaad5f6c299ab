/*
 * A clickable text span that draws its text in a chosen color with no underline and passes clicks
 * to the optional Click delegate; Text is stored but not read here.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace IxvaLia.Droid.Helpers
{
    public class SanClickableSpan : ClickableSpan
    {
        public Action<View> Click;

        public SanClickableSpan(Color color, string text)
        {
            Color = color;
            Text = text;
        }

        public Color Color { get; set; }
        public string Text { get; set; }

        public override void OnClick(View widget)
        {
            Click?.Invoke(widget);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            // The base call applies the default link style first, and the next two lines then
            // override its underline and color.
            base.UpdateDrawState(ds);
            ds.UnderlineText = false;
            ds.Color = Color;
        }
    }
}
