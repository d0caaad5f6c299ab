/*
 * A button that gives press feedback by scaling. Each change of Pressed updates the base state
 * first, then runs a 30 ms animation to 98% scale on press or back to full size on release.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Animation;

namespace IxvaLia.Droid.Views
{
    public class SanButton : Button
    {
        #region Ctor

        public SanButton(Context context) : base(context)
        {
        }

        public SanButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        #endregion

        #region Methods

        public override bool Pressed
        {
            get => base.Pressed;
            set
            {
                base.Pressed = value;
                if (value)
                    OnAnimateClick();
                else
                    OnAnimateRelease();
            }
        }

        /// <summary>
        /// Virtual, so subclasses can replace the press and release animations; the end action is
        /// an empty runnable.
        /// </summary>
        protected virtual void OnAnimateClick()
        {
            Animate().SetDuration(30).ScaleX(0.98f).ScaleY(0.98f).WithEndAction(new Java.Lang.Runnable(() => { })).Start();
        }

        protected virtual void OnAnimateRelease()
        {
            Animate().SetDuration(30).ScaleX(1f).ScaleY(1f).WithEndAction(new Java.Lang.Runnable(() => { })).Start();

        }
        #endregion
    }
}
