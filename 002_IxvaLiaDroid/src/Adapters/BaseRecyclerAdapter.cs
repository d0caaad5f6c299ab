/*
 * Drives a RecyclerView list of T that loads page by page. Scroll changes on the given
 * RecyclerView raise LoadMore when the visible range reaches the last row, provided there are
 * items and fewer than TotalCount. The page owner then reports progress through SetLoading, which
 * adds, refreshes or removes one loading row after the collection items. That row sits at position
 * collection.Count; subclasses handle every other position and treat a null holder from the base
 * as a type they must build.
 */
using System;
using System.Collections.ObjectModel;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Droid.Adapters.ViewHolders;

namespace IxvaLia.Droid.Adapters
{
    public class BaseRecyclerAdapter<T> : RecyclerView.Adapter, ViewTreeObserver.IOnScrollChangedListener
    {
        public event EventHandler LoadMore;
        protected int LOADING_TYPE = 732;

        /// <summary>
        /// Adapter position of the loading row, or -1 when none is tracked.
        /// </summary>
        private int loadHolderPosition = -1;
        /// <summary>
        /// Only ever 0 or 1: the number of loading rows counted by ItemCount.
        /// </summary>
        private int loadViewHolderCount = 0;
        /// <summary>
        /// Set by OnScrollChanged before LoadMore fires and cleared through SetLoading; while true,
        /// scrolling raises no further LoadMore.
        /// </summary>
        private bool isLoading;
        private bool isLoadingFailure;

        protected ObservableCollection<T> collection;
        public int TotalCount { get; set; }
        private RecyclerView recyclerView;

        public BaseRecyclerAdapter(ObservableCollection<T> collection, RecyclerView recyclerView)
        {
            this.collection = collection;
            this.recyclerView = recyclerView;
            recyclerView.ViewTreeObserver.AddOnScrollChangedListener(this);

        }

        public override int ItemCount
        {
            get
            {
                return collection.Count + loadViewHolderCount;
            }
        }

        public override int GetItemViewType(int position)
        {
            // The row right after the last collection item is the loading row.
            if (position == collection.Count)
                return LOADING_TYPE;

            return base.GetItemViewType(position);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is LoadingViewHolder loadingViewHolder)
                loadingViewHolder.SetLoading(!isLoadingFailure, !isLoadingFailure);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == LOADING_TYPE)
            {
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_loading, null, false);
                return new LoadingViewHolder(v, null);
            }

            return null;
        }

        /// <summary>
        /// With isLoading true the row is shown or refreshed. With false and success it is removed;
        /// with false and failure it stays in its failed state. Example: with 20 items,
        /// SetLoading(true, x) puts the row at 20, ItemCount becomes 21 and an insert is reported
        /// at 20.
        /// </summary>
        public void SetLoading(bool isLoading, bool isLoadedSuccess)
        {
            this.isLoading = isLoading;
            if (isLoading)
            {
                isLoadingFailure = false;
                if (loadViewHolderCount == 0)
                {
                    loadViewHolderCount = 1;
                    loadHolderPosition = collection.Count;
                    NotifyItemInserted(loadHolderPosition);
                }
                else if(loadHolderPosition != -1 && loadHolderPosition <= collection.Count)
                {
                    NotifyItemChanged(loadHolderPosition);
                }
            }
            else
            {
                isLoadingFailure = !isLoadedSuccess;
                if(isLoadedSuccess && loadViewHolderCount == 1)
                {
                    // Removing the row and redrawing everything also shows items the new page
                    // added.
                    loadViewHolderCount = 0;
                    loadHolderPosition = -1;
                    NotifyDataSetChanged();
                }
                else if (!isLoadedSuccess)
                {
                    if(loadViewHolderCount == 0)
                    {
                        loadViewHolderCount = 1;
                        loadHolderPosition = collection.Count;
                        NotifyDataSetChanged();
                    }
                    else if(loadViewHolderCount == 1 && loadHolderPosition <= collection.Count)
                    {
                        NotifyItemChanged(loadHolderPosition);
                    }
                    else
                    {
                        NotifyDataSetChanged();
                    }
                }
                else
                {
                    // Success with no row present only forgets the position.
                    loadHolderPosition = -1;
                }
            }
        }

        public void OnScrollChanged()
        {
            var layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
            var visibleItemCount = recyclerView.ChildCount;
            var adapterItemCount = recyclerView.GetAdapter().ItemCount;
            var pastVisibleItems = layoutManager.FindFirstVisibleItemPosition();
            // Example: 10 rows, first visible at 6 and 4 children gives 10 >= 10, so LoadMore
            // fires. An empty collection never triggers it.
            if (visibleItemCount + pastVisibleItems >= adapterItemCount && collection.Count > 0 && collection.Count < TotalCount 
                && !isLoading)
            {
                // Marked before invoking, so repeated scroll callbacks during one load raise
                // LoadMore once.
                isLoading = true;
                LoadMore?.Invoke(this, EventArgs.Empty);
            }

        }
    }
}
