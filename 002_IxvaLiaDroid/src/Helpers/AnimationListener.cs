/*
 * Turns an animator's end callback into a .NET AnimationEnd event, after the base adapter's
 * handling; with no subscriber nothing is raised.
 */
using System;
using Android.Animation;

namespace IxvaLia.Droid.Helpers
{
    public class AnimationListener : AnimatorListenerAdapter
    {
        public event EventHandler AnimationEnd;

        public override void OnAnimationEnd(Animator animation)
        {
            base.OnAnimationEnd(animation);
            this.AnimationEnd?.Invoke(this, EventArgs.Empty);
        }
    }
}
