/*
 * An animator update listener that writes each animated int value into the view's layout width and
 * reassigns the layout params so the view is laid out again.
 */
using System;
using Android.Animation;
using Android.Views;

namespace IxvaLia.Droid.Helpers
{
    public class WidthReducerAnimation : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        View view;
        public WidthReducerAnimation(View view) 
        {
            this.view = view;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            // The animator must produce int values, such as one from ValueAnimator.OfInt; any
            // other value type fails this cast.
            int updatedAnimationValue = (int)animation.AnimatedValue;
            var layoutParams = view.LayoutParameters;

            layoutParams.Width = updatedAnimationValue;

            view.LayoutParameters = layoutParams;
        }
    }
}
