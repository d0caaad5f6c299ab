/*
 * A base RecyclerView holder that registers itself as the item view's click, long-click and touch
 * listener. It forwards debounced taps to an injected Action<int> with the adapter position,
 * swallows long presses, and toggles the view's Selected state during a touch so pressed styling
 * follows the finger. Subclasses pass a null action when their rows should not react to taps.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Views;
using Android.Animation;
using Android.Util;

namespace IxvaLia.Droid.Adapters.ViewHolders
{
    public class BaseViewHolder : RecyclerView.ViewHolder, View.IOnClickListener, View.IOnLongClickListener, View.IOnTouchListener
    {
        Action<int> clickAction;
        /// <summary>
        /// Minimum milliseconds between two accepted clicks. Because lastClickTime starts at
        /// construction, a tap within 300 ms of creating the holder is also rejected.
        /// </summary>
        long clickInterval = 300;
        long lastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        public BaseViewHolder(View itemView, Action<int> action) : base(itemView)
        {
            clickAction = action;

            itemView.SetOnClickListener(this);
            itemView.SetOnLongClickListener(this);
            itemView.SetOnTouchListener(this);
        }

        public bool IsClickAllowed
        {
            // Reading this property has a side effect: an accepted check stamps the current time.
            // For example, after a tap accepted at 1000 ms, a tap at 1200 ms is refused (200 <
            // 300) without moving the stamp, and one at 1350 ms passes.
            get
            {
                if (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - lastClickTime < clickInterval)
                    return false;

                lastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                return true;
            }
        }

        #region Interface implementation

        public void OnClick(View v)
        {
            if (IsClickAllowed)
                clickAction?.Invoke(base.AdapterPosition);
        }

        public bool OnLongClick(View v)
        {
            // Returning true consumes the long press, so no click follows it.
            return true;
        }

        /// <summary>
        /// Drives the selected state by hand; the click listener raises the click on finger up.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Down action
            if (e.Action == MotionEventActions.Down)
            {
                v.Selected = true;
                return false;
            }

            // Cancel action
            if (e.Action == MotionEventActions.Cancel)
            {
                v.Selected = false;
                return false;
            }

            // Up action
            if (e.Action == MotionEventActions.Up)
            {
                v.Selected = false;
                // Returning false leaves the up event to the view, which clicks unless a long
                // press consumed it.
                return false;
            }

            // Other actions, such as Move, leave Selected unchanged.
            return false;
        }
        #endregion
    }
}
