/*
 * Raises LoadMore on every RecyclerView scroll callback in which the visible rows reach the
 * adapter's last item. Nothing here remembers an earlier trigger, so each scroll event near the
 * bottom raises it again.
 */
using System;
using AndroidX.RecyclerView.Widget;
using LinearLayoutManager = AndroidX.RecyclerView.Widget.LinearLayoutManager;

namespace IxvaLia.Droid.Helpers
{

    public class RecyclerInfiniteScrollListener : RecyclerView.OnScrollListener
    {
        public delegate void LoadMoreEventHandler(object sender, EventArgs e);
        public event LoadMoreEventHandler LoadMore;

        private LinearLayoutManager layoutManager;

        public RecyclerInfiniteScrollListener(LinearLayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            // ChildCount counts the row views currently attached and is used as the visible count.
            var visibleItemCount = recyclerView.ChildCount;
            var totalItemCount = recyclerView.GetAdapter().ItemCount;
            var firstVisibleItem = layoutManager.FindFirstVisibleItemPosition();

            // Example: 20 items, first visible position 14 and 6 attached rows give 20 >= 20, so
            // LoadMore fires.
            if ((visibleItemCount + firstVisibleItem) >= totalItemCount)
            {
                LoadMore?.Invoke(this, EventArgs.Empty);
            }
        }

    }
}
