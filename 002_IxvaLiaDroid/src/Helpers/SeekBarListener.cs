/*
 * Adapts seek bar callbacks to two optional actions and logs each callback to the console.
 * moveAction runs on every progress change, and endAction runs when the touch is released.
 */
using System;
using Android.Widget;
using Java.Lang;

namespace IxvaLia.Droid.Helpers
{
    public class SeekBarListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
    {
        readonly Action moveAction;
        readonly Action endAction;

        public SeekBarListener(Action moveAction, Action endAction)
        {
            this.moveAction = moveAction;
            this.endAction = endAction;
        }

        /// <summary>
        /// fromUser is not checked, so progress set from code also runs moveAction.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            Console.WriteLine("MOVE touch");
            moveAction?.Invoke();
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            Console.WriteLine("START touch");
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            Console.WriteLine("STOP touch");
            endAction?.Invoke();
        }
    }
}
