using Android.Animation;
using Android.Views;

namespace IxvaLia.Droid
{
    /// <summary>
    /// Twin of WidthReducerAnimation: applies each animated value as the view's height.
    /// </summary>
    public class HeightReducerAnimation : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        View view;
        public HeightReducerAnimation(View view)
        {
            this.view = view;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            var layoutParams = view.LayoutParameters;
            layoutParams.Height = (int)animation.AnimatedValue;
            view.LayoutParameters = layoutParams;
        }
    }
}
