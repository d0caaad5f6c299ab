/*
 * On finger release, this touch listener returns true, consuming the event, when the touch X lies
 * outside a horizontal band, and false otherwise. The band's edges come from the constructor. When
 * the left edge is 0, they are measured on release from customSelectedTextView inside the touched
 * view and kept for later touches.
 */
using System;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Android.Views.View;

namespace IxvaLia.Droid.Helpers
{

    public class TouchWithIconListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// These act as absolute x positions of the band's left and right edges, not as widths.
        /// </summary>
        private int leftIconWidth;
        private int rightIconWidth;

        public TouchWithIconListener(int leftIconWidth = 0, int rightIconWidth = 0)
        {
            this.leftIconWidth = leftIconWidth;
            this.rightIconWidth = rightIconWidth;
        }

        public bool OnTouch(View v, MotionEvent e)
        {

            var touchX = e.GetX();
            // Only Up is inspected, and every other action returns false.
            if (e.Action == MotionEventActions.Up)
            {
                if (leftIconWidth == 0)
                {
                    TextView text = null;
                    text = v.FindViewById<TextView>(Resource.Id.customSelectedTextView);
                    if (text != null)
                    {
                        // The text's content starts at its X in the parent plus its left padding.
                        // Only positive values are stored, so a zero result keeps the band
                        // unmeasured and it is measured again next time.
                        var itemIconStart = text.GetX() + text.PaddingLeft;
                        if(itemIconStart > 0)
                        {
                            leftIconWidth = (int)(itemIconStart);
                        }

                        // The content end is the view's X plus its width minus its right padding.
                        var itemIconEnd = text.GetX() + text.Width - text.PaddingRight;
                        if (itemIconEnd > 0)
                        {
                            rightIconWidth = (int)(itemIconEnd);
                        }
                    }
                }
                // With a right edge set, touches on either side are consumed. Example: band
                // 48..300 gives true for x = 20 or x = 320 and false for x = 150.
                if(rightIconWidth > 0)
                {
                    if(touchX < leftIconWidth || touchX > rightIconWidth)
                    {
                        return true;
                    }
                }
                else if(rightIconWidth == 0)
                {
                    // With no right edge, only touches left of the left edge are consumed.
                    if(touchX < leftIconWidth)
                    {
                        return true;
                    }
                }
                else
                {
                    // Reached only when the right edge is negative.
                    return false;
                }

                
            }
            return false;
        }
    }
}
