/*
 * Shrinks the button to 90% and back on every click, in two 100 ms steps, and raises
 * ClickAfterAnimation only when the second step ends. SetAnswerState keeps the state and colours
 * the background: lime green for correct, orange-red for wrong, transparent otherwise.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using IxvaLia.Droid.Views;

namespace IxvaLia.Droid
{
    /// <summary>
    /// Quiz answer button: raises ClickAfterAnimation once its press animation has played, and shows
    /// whether its answer was right or wrong.
    /// </summary>
    public class AnswerButton : SanButton
    {
        public enum AnsweredState { NotAnswered, AnseredCorrect, AnsweredWrong }

        public AnswerButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Click += (s, e) => PlayClickAnimation();
        }

        public event EventHandler ClickAfterAnimation;

        public AnsweredState State { get; private set; }

        public void SetAnswerState(AnsweredState state)
        {
            State = state;
            SetBackgroundColor(state == AnsweredState.AnseredCorrect ? Color.LimeGreen : state == AnsweredState.AnsweredWrong ? Color.OrangeRed : Color.Transparent);
        }

        public void PlayClickAnimation()
        {
            // The shrink step's end action starts the grow step, and the grow step's end action
            // raises the event. Listeners therefore run about 200 ms after the press, with the
            // button back at full size.
            Animate().SetDuration(100).ScaleX(0.9f).ScaleY(0.9f).WithEndAction(new Java.Lang.Runnable(() =>
                Animate().SetDuration(100).ScaleX(1f).ScaleY(1f).WithEndAction(new Java.Lang.Runnable(() => ClickAfterAnimation?.Invoke(this, EventArgs.Empty))).Start())).Start();
        }
    }
}
