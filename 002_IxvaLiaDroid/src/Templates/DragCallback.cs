/*
 * Lets list rows be dragged up and down only, with swiping disabled. Each step of a drag is
 * forwarded to the adapter, and the dragged row is drawn clamped inside the list's bounds. When a
 * drag starts or ends, holders that implement IOnRecyclerMoveItem are notified so they can change
 * their look.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Droid.Helpers;

namespace IxvaLia.Droid.Templates
{
    public class DragCallback : ItemTouchHelper.Callback
    {
        private ITouchHelperAdapter touchAdapter;
        private bool dragByLongClick;

        public DragCallback(ITouchHelperAdapter touchAdapter, bool dragByLongClick)
        {
            this.touchAdapter = touchAdapter;
            this.dragByLongClick = dragByLongClick;
        }

        /// <summary>
        /// When the flag is false, a long press does nothing and the drag has to be started by
        /// other code.
        /// </summary>
        public override bool IsLongPressDragEnabled
        {
            get
            {
                return dragByLongClick;
            }
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Only Up and Down are allowed for dragging, and the swipe flags are zero, so no swipe
            // ever reaches OnSwiped.
            var drag = ItemTouchHelper.Up | ItemTouchHelper.Down;
            var swipe = 0;

            return MakeMovementFlags(drag, swipe);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // The adapter reorders its data and notifies the list. Returning true tells the helper
            // that the move took place.
            touchAdapter.OnItemMove(viewHolder.AdapterPosition, target.AdapterPosition);
            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }

        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // The row's drawn position is clamped. For example, a row with top 100 and height 80
            // in a 500-pixel list, dragged by dY 350, would end at 530, so dY becomes 500 - 80 -
            // 100 = 320 and the row rests against the bottom edge.
            float top = viewHolder.ItemView.Top + dY;
            float bot = top + viewHolder.ItemView.Height;
            if (top < 0)
            {
                // Puts the row's top edge exactly at the list's top.
                dY = -viewHolder.ItemView.Top;
            }
            else if (bot > recyclerView.Height)
            {
                dY = recyclerView.Height - viewHolder.ItemView.Height - viewHolder.ItemView.Top;
            }
            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            // Any non-idle state, meaning a drag has begun, tells the holder it was picked up. The
            // idle state that follows a drop is handled in ClearView instead.
            if (actionState != ItemTouchHelper.ActionStateIdle)
            {
                if (viewHolder is IOnRecyclerMoveItem itemViewHolder)
                {
                    itemViewHolder.OnItemSelected();
                }
            }

            base.OnSelectedChanged(viewHolder, actionState);
        }
        /// <summary>
        /// Runs when the interaction on the row ends, so the holder can undo what OnItemSelected
        /// changed.
        /// </summary>
        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            if (viewHolder is IOnRecyclerMoveItem itemViewHolder)
            {
                itemViewHolder.OnItemClear();
            }

            base.ClearView(recyclerView, viewHolder);
        }
    }
}
