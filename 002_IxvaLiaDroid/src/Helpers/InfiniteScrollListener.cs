/*
 * Watches an AbsListView and raises ScrolledToEnd once after each growth of the list, when the
 * user scrolls within threshold items of the end. It does so only while fewer items are shown than
 * the total given at construction.
 */
using System;
using Android.Runtime;
using Android.Widget;
using static Android.Widget.AbsListView;

namespace IxvaLia.Droid.Helpers
{
    public class InfiniteScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
    {
        private int previousTotal;
        private int totalInDB;
        /// <summary>
        /// Starts true, and the first scroll that reports more items than before clears it. It is
        /// set true again after each trigger, so one growth gives at most one event.
        /// </summary>
        public bool loading = true;
        private int threshold = 10;

        public InfiniteScrollListener(int total)
        {
            totalInDB = total;
        }

        public event EventHandler ScrolledToEnd;

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (totalItemCount > previousTotal)
            {
                loading = false;
                previousTotal = totalItemCount;
            }

            // Example: with 50 items and threshold 10, the check passes once first plus visible
            // reaches 40, such as 35 + 5.
            if (!loading && (firstVisibleItem + visibleItemCount) >= totalItemCount - threshold)
            {
                loading = true;
                // Once all totalInDB items are shown, loading stays true, so nothing fires unless
                // the count grows again.
                if(totalItemCount < totalInDB)
                {
                    ScrolledToEnd?.Invoke(this, EventArgs.Empty); 
                }
            }
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }
    }
}
