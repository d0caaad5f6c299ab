/*
 * Builds a rounded, filled background with a drop shadow for a view. It takes resource ids for the
 * corner radius, elevation and colors, plus a gravity value that shifts the shadow up or down or
 * keeps it centered. The shape is wrapped in an inset LayerDrawable so the shadow has room around
 * it. The view is switched to a software layer so the paint's shadow layer is drawn.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Android.Views;
using Xamarin.Essentials;

namespace IxvaLia.Droid.Helpers
{
    public static class ViewUtils
    {
        public static Drawable GenerateBackgroundWithShadow(View view, int backgroundColor, int cornerRadius, int shadowColor, int elevation, int shadowGravity)
        {
            // cornerRadius and elevation are dimension resource ids resolved to pixels. The colors
            // are color resource ids.
            float cornerRadiusValue = view.Context.Resources.GetDimension(cornerRadius);
            int offsetDpValue = (int)view.Context.Resources.GetDimension(elevation);
            int shadowColorValue = (int)Android.App.Application.Context.Resources.GetColor(shadowColor);
            int backgroundColorValue = (int)Android.App.Application.Context.Resources.GetColor(backgroundColor);

            // Eight values, one x/y radius pair for each of the four corners.
            float[] outerRadii = new[] { cornerRadiusValue, cornerRadiusValue, cornerRadiusValue,
                cornerRadiusValue, cornerRadiusValue, cornerRadiusValue,
                cornerRadiusValue, cornerRadiusValue};

            var p = new Paint();
            p.SetStyle(Paint.Style.Fill);
            p.SetShadowLayer(cornerRadiusValue, 0, 0, new Color(shadowColorValue));

            var padding = new Rect();
            padding.Left = offsetDpValue;
            padding.Right = offsetDpValue;
            int offsetY = 0;

            // Bottom also covers any other gravity. Example: elevation 12px with Bottom gives
            // padding top 12 and bottom 24, with the shadow 4px down. Top mirrors this with an
            // offset of -4.
            switch (shadowGravity)
            {
                case (int)GravityFlags.Center:
                    padding.Top = offsetDpValue;
                    padding.Bottom = offsetDpValue;
                    offsetY = 0;
                    break;
                case (int)GravityFlags.Top:
                    padding.Top = offsetDpValue * 2;
                    padding.Bottom = offsetDpValue;
                    offsetY = (-1 * offsetDpValue) / 3;
                    break;
                default:
                case (int)GravityFlags.Bottom:
                    padding.Top = offsetDpValue;
                    padding.Bottom = offsetDpValue * 2;
                    offsetY = offsetDpValue / 3;
                    break;
                
            }

            ShapeDrawable shapeDrawable = new ShapeDrawable();
            shapeDrawable.SetPadding(padding);
            shapeDrawable.Paint.Color = new Color(backgroundColorValue);
            // The shadow blur is a third of the corner radius, and its offset is vertical only.
            shapeDrawable.Paint.SetShadowLayer(cornerRadiusValue / 3, 0f, offsetY, new Color(shadowColorValue));

            // The shape's paint is given to the software layer used for the whole view.
            view.SetLayerType(LayerType.Software, shapeDrawable.Paint);

            shapeDrawable.Shape = new RoundRectShape(outerRadii, null, null);

            LayerDrawable layerDrawable = new LayerDrawable(new Drawable[] { shapeDrawable });
            // Insets leave the offset on the left and right and twice the offset above and below.
            layerDrawable.SetLayerInset(0, offsetDpValue, offsetDpValue * 2, offsetDpValue, offsetDpValue * 2);

            return layerDrawable;
        }
    }
}
