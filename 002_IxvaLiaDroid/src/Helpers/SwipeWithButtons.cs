/*
 * Provides the buttons revealed by swiping a RecyclerView row. The helper adds a single bookmark
 * icon button, filled with the theme's window background color, whose click shows a toast with the
 * row position. DictionaryButton paints its rectangle with either centered text or an icon. It
 * remembers the rectangle and row it last drew, so a later tap at those coordinates is routed to
 * its listener. A tap can only match after OnDraw has recorded a region.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using NorraZo.Core.Services;
using NorraZo.Core.Interfaces.Services;

namespace IxvaLia.Droid.Helpers
{
    public class SwipeWithButtonsHelper : SwipeCallback
    {
        /// <summary>
        /// Kept so the nested click listener can reach the context for its toast.
        /// </summary>
        Context context;
        RecyclerView recyclerView;
        int buttonWidth;

        public SwipeWithButtonsHelper(Context context, RecyclerView recyclerView, int buttonWidth) : base(context, recyclerView, buttonWidth)
        {
            this.context = context;
            this.recyclerView = recyclerView;
            this.buttonWidth = buttonWidth;
        }

        public override void InstantiateButton(RecyclerView.ViewHolder viewHolder, List<DictionaryButton> buttons)
        {
            Color color = new Color();
            TypedValue typedValue = new TypedValue();

            // resolveRefs is true, so a reference attribute is followed to its final value.
            context.Theme.ResolveAttribute(Android.Resource.Attribute.WindowBackground, typedValue, true);

            // Only a color-typed value, from FirstColorInt up to 31, is read. Any other type
            // leaves the default-constructed Color.
            if((int)typedValue.Type >= (int)Android.Util.DataType.FirstColorInt && (int)typedValue.Type <= 31)
            {
                color = ((Android.Graphics.Drawables.ColorDrawable)Android.App.Application.Context.GetDrawable(typedValue.ResourceId)).Color;
            }

            // Empty text and text size 0, with an icon resource, so OnDraw takes the icon path.
            buttons.Add(new DictionaryButton(context, "", Resource.Drawable.ic_bookmark_red_24, color, 0, new OnAddToFavoritesListener(this)));
        }

        /// <summary>
        /// Click handler for the bookmark button; it holds the helper only to use its context.
        /// </summary>
        class OnAddToFavoritesListener : IUnderlayingButtonListener
        {
            SwipeWithButtonsHelper swipeWithButtonsHelper;

            public OnAddToFavoritesListener(SwipeWithButtonsHelper swipeWithButtonsHelper)
            {
                this.swipeWithButtonsHelper = swipeWithButtonsHelper;
            }

            public void OnClick(int position)
            {
                Toast.MakeText(swipeWithButtonsHelper.context, "Click on position: " + position, ToastLength.Long).Show();
            }
        }
    }


    /// <summary>
    /// One swipe button that draws itself into a given rectangle and reports taps inside the
    /// rectangle it last drew.
    /// </summary>
    public class DictionaryButton
    {
        Context context;
        string text;
        int imageResId;
        int textSize;
        Color color;
        int pos;
        /// <summary>
        /// Null until the first OnDraw, so taps before any drawing return false.
        /// </summary>
        RectF clickRegion;
        IUnderlayingButtonListener clickListener;

        public DictionaryButton(Context context, string text, int imageResId, Color color, int textSize, IUnderlayingButtonListener clickListener)
        {
            this.context = context;
            this.text = text;
            this.imageResId = imageResId;
            this.textSize = textSize;
            this.color = color;
            this.clickListener = clickListener;
        }

        public bool OnClick(float x, float y)
        {
            if(clickRegion != null && clickRegion.Contains(x, y))
            {
                // pos is the row passed to the latest OnDraw, not the row under the tap.
                clickListener.OnClick(pos);
                return true;
            }

            return false;
        }

        public void OnDraw(Canvas c, RectF rect, int pos)
        {
            Paint p = new Paint();
            p.Color = color;
            c.DrawRect(rect, p);

            //Text
            p.Color = Color.White;
            p.TextSize = textSize;

            Rect r = new Rect();
            float cHeight = rect.Height();
            float cWidth = rect.Width();

            p.TextAlign = Paint.Align.Left;
            // The text is measured on both paths, even when an icon is drawn instead.
            p.GetTextBounds(text, 0, text.Length, r);


            if(imageResId == 0)
            {
                // Centers the text. Example: a 100x60 rect with 40x20 text bounds, Left 0 and
                // Bottom 0, gives x = 50 - 20 = 30 and baseline y = 30 + 10 = 40.
                float x = cWidth / 2f - r.Width() / 2f - r.Left;
                float y = cHeight / 2f + r.Height() / 2f - r.Bottom;

                c.DrawText(text, rect.Left + x, rect.Top + y, p);
            }
            else
            {
                var drawable = AndroidX.Core.Content.ContextCompat.GetDrawable(context, imageResId);

                var bitmap = DrawableToBitmap(drawable);

                // DrawBitmap places the bitmap's top-left corner at the rect's center point.
                c.DrawBitmap(bitmap, (rect.Left + rect.Right) / 2f, (rect.Top + rect.Bottom) / 2f, p);
            }

            // Stored after painting, so the next OnClick hit-tests against where the button was
            // last drawn.
            clickRegion = rect;
            this.pos = pos;
        }

        /// <summary>
        /// A BitmapDrawable's own bitmap is returned. Any other drawable is rendered at its
        /// intrinsic size onto a new ARGB bitmap.
        /// </summary>
        private Bitmap DrawableToBitmap(Android.Graphics.Drawables.Drawable d)
        {
            if (d is Android.Graphics.Drawables.BitmapDrawable)
                return (d as Android.Graphics.Drawables.BitmapDrawable).Bitmap;

            Bitmap bitmap = Bitmap.CreateBitmap(d.IntrinsicWidth, d.IntrinsicHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            d.SetBounds(0, 0, canvas.Width, canvas.Height);
            d.Draw(canvas);

            return bitmap;
        }
    }
}
