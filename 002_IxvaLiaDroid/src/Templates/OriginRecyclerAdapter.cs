/*
 * Lists dictionary origins in an order the user can change. Each row shows a checked state, a
 * title and a language. Pressing the row's drag handle starts a drag through the listener, and
 * moves from the touch helper reorder the shared collection one step at a time before telling the
 * list.
 */
using System;
using System.Collections.ObjectModel;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Helpers;

namespace IxvaLia.Droid.Templates
{
    public class OriginRecyclerAdapter : RecyclerView.Adapter, ITouchHelperAdapter
    {
        /// <summary>
        /// The caller's collection, reordered in place, so the new order is visible to the caller.
        /// </summary>
        ObservableCollection<DictOrigin> origins;
        ICheckedChanged checkListener;
        IOnStartDragListener dragListener;

        public OriginRecyclerAdapter(ObservableCollection<DictOrigin> origins, ICheckedChanged checkListener, IOnStartDragListener dragListener)
        {
            this.origins = origins;
            this.checkListener = checkListener;
            this.dragListener = dragListener;
        }

        public override int ItemCount
        {
            get
            {
                return origins.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            OriginViewHolder oholder = (OriginViewHolder)holder;
            var origin = origins[position];

            // The checked state is set from the model on every bind, so recycled holders show the
            // right state.
            oholder.Checked = origin.Selected;
            oholder.Text = origin.Title;
            oholder.txtLang.Text = origin.Language;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_origin, parent, false);
            OriginViewHolder oholder = new OriginViewHolder(view, checkListener);

            // The handler is added once per holder, so a recycled holder does not gather more.
            // Pressing down on the handle starts a drag with no long press.
            oholder.imgDrag.Touch += (s,e) =>
            {
                if(e.Event.Action == MotionEventActions.Down)
                {
                    dragListener.OnStartDrag(oholder);
                }
            };

            return oholder;
        }

        public void OnItemDismiss(int position)
        {
        }

        /// <summary>
        /// Steps the item past one neighbour at a time. For example, from 3 to 0 the steps are 3→2,
        /// 2→1 and 1→0, leaving the item first and shifting the items at 0 to 2 down by one.
        /// </summary>
        public void OnItemMove(int startPosition, int endPosition)
        {
            if (startPosition < endPosition)
            {
                for (int i = startPosition; i < endPosition; ++i)
                {
                    ChangeItemIndex(i, i + 1);
                }
            }
            else
            {
                for (int i = startPosition; i > endPosition; --i)
                {
                    ChangeItemIndex(i, i - 1);
                }
            }
            NotifyItemMoved(startPosition, endPosition);
        }

        /// <summary>
        /// Remove followed by insert at the adjacent index swaps the two origins.
        /// </summary>
        private void ChangeItemIndex(int startInd, int endInd)
        {
            var origin = origins[startInd];
            origins.RemoveAt(startInd);
            origins.Insert(endInd, origin);
        }
    }
}
