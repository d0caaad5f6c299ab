// Stand-in for AndroidX Core (ContextCompat) and AndroidX RecyclerView as 002 uses them: a RecyclerView binds every item of its adapter as a child view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        LayoutManager layout;
        bool dirty;
        internal readonly List<ViewHolder> holders = new List<ViewHolder>();
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        internal ItemTouchHelper touchHelper;
        public RecyclerView(Context context) : base(context) { }
        public Adapter GetAdapter() => adapter;
        public LayoutManager GetLayoutManager() => layout;
        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.views.Remove(this);
            this.adapter = adapter;
            adapter?.views.Add(this);
            Schedule();
        }
        /// <summary>
        /// The flag is ignored and this is a plain SetAdapter. In AndroidX, SwapAdapter keeps the
        /// existing views unless the flag is true.
        /// </summary>
        public void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews) => SetAdapter(adapter);
        public void SetLayoutManager(LayoutManager layout)
        {
            this.layout = layout;
            if (layout != null) layout.view = this;
            Schedule();
        }
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);
        // Every item is created and bound, on the UI queue, as the next layout pass would.
        internal void Schedule()
        {
            if (dirty) return;
            dirty = true;
            AppHost.Post(() =>
            {
                dirty = false;
                RemoveAllViews();
                holders.Clear();
                if (adapter == null || layout == null) return;
                for (int i = 0; i < adapter.ItemCount; i++)
                {
                    var h = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                    h.position = i;
                    adapter.OnBindViewHolder(h, i);
                    holders.Add(h);
                    AddView(h.ItemView);
                }
            });
        }
        internal void ScrollToEnd()
        {
            int dy = Math.Max(1, holders.Count * 100 - ScrollY);
            ScrollY += dy;
            if (layout != null) layout.first = Math.Max(0, holders.Count - 10);
            foreach (var l in scrollListeners.ToArray()) l.OnScrolled(this, 0, dy);
            ViewTreeObserver.ScrollChanged();
        }
        // A moved row keeps its holder and view, as the user left them; nothing is created or bound.
        internal void Move(int from, int to)
        {
            if (dirty || from < 0 || to < 0 || from >= holders.Count || to >= holders.Count) return;
            var h = holders[from];
            holders.RemoveAt(from);
            holders.Insert(to, h);
            for (int i = 0; i < holders.Count; i++) holders[i].position = i;
            RemoveView(h.ItemView);
            AddView(h.ItemView, to);
        }
        internal bool Drag(int from, int to) => touchHelper != null && touchHelper.Drag(from, to);
        internal override string Describe() => base.Describe() + $" {ChildCount} items";

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> views = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public void NotifyDataSetChanged() { foreach (var v in views.ToArray()) v.Schedule(); }
            /// <summary>
            /// Changed, inserted and removed items rebuild and rebind every row here, as
            /// NotifyDataSetChanged does. AndroidX updates only the named positions and animates
            /// them.
            /// </summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();
            public void NotifyItemInserted(int position) => NotifyDataSetChanged();
            public void NotifyItemMoved(int fromPosition, int toPosition) { foreach (var v in views.ToArray()) v.Move(fromPosition, toPosition); }
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        }
        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int position = -1;
            public ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView), "itemView may not be null"); }
            public View ItemView { get; set; }
            public int AdapterPosition => position;
            public int Position => position;
        }
        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView view;
            internal int first;
            public View FindViewByPosition(int position) => view?.holders.FirstOrDefault(h => h.position == position)?.ItemView;
            /// <summary>
            /// Every layout manager saves a LinearLayoutManager.SavedState here. In AndroidX the
            /// base LayoutManager saves nothing and returns null.
            /// </summary>
            public IParcelable OnSaveInstanceState() => new LinearLayoutManager.SavedState(first);
            public void OnRestoreInstanceState(IParcelable state) { if (state is LinearLayoutManager.SavedState s) first = s.First; }
        }
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }
        public abstract class ItemDecoration : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// The result here is the stored first index clamped to the last item; for example, 25 rows
        /// after ScrollToEnd give 15. AndroidX reads it from the laid-out children.
        /// </summary>
        public int FindFirstVisibleItemPosition() => view == null || view.holders.Count == 0 ? -1 : Math.Min(first, view.holders.Count - 1);
        public class SavedState : Java.Lang.Object, IParcelable
        {
            internal readonly int First;
            internal SavedState(int first) { First = first; }
            public int DescribeContents() => 0;
            public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.Items.Enqueue(First);
        }
    }

    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int ActionStateIdle = 0;
        public const int Up = 1;
        public const int Left = 4;
        public const int Down = 2;
        const int ActionStateDrag = 2;
        readonly Callback callback;
        RecyclerView view;
        public ItemTouchHelper(Callback callback) { this.callback = callback; }
        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            view = recyclerView;
            if (view != null) view.touchHelper = this;
        }
        // Drag started from code (a handle touched): selected now, released once the touch is over.
        public void StartDrag(RecyclerView.ViewHolder viewHolder)
        {
            callback.OnSelectedChanged(viewHolder, ActionStateDrag);
            AppHost.Post(() => { callback.OnSelectedChanged(null, ActionStateIdle); callback.ClearView(view, viewHolder); });
        }
        // Moves the item one place at a time, as a finger dragging it would; the adapter's move notification moves its row.
        internal bool Drag(int from, int to)
        {
            var hs = view.holders;
            if (from < 0 || to < 0 || from >= hs.Count || to >= hs.Count) return false;
            var h = hs[from];
            int step = Math.Sign(to - from);
            if (((callback.GetMovementFlags(view, h) >> 16) & (step > 0 ? Down : Up)) == 0) return false;
            callback.OnSelectedChanged(h, ActionStateDrag);
            for (int p = from; p != to; p = h.position)
                if (!callback.OnMove(view, h, hs[p + step]) || h.position == p) break;
            callback.OnSelectedChanged(null, ActionStateIdle);
            callback.ClearView(view, h);
            return true;
        }
        public abstract class Callback : Java.Lang.Object
        {
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (dragFlags | swipeFlags) | swipeFlags << 8 | dragFlags << 16;
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public virtual bool IsLongPressDragEnabled => true;
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState) { }
            /// <summary>
            /// The empty body changes nothing; AndroidX's default resets the item view's
            /// translation.
            /// </summary>
            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }
            /// <summary>
            /// The empty body leaves the row in place; AndroidX's default moves the item view by dX
            /// and dY.
            /// </summary>
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
        }
    }
}
