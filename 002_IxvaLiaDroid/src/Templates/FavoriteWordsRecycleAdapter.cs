/*
 * Shows favourite words from an ObservableCollection shared with the caller. Each bound row gets
 * the favourite icon and the word in the preferred script. Drag moves reorder the collection
 * itself, one neighbour step at a time, and dismissing removes the item and tells the list.
 */
using System.Collections.ObjectModel;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
    public class FavoriteWordsRecycleAdapter : RecyclerView.Adapter, ITouchHelperAdapter
    {
        IOnRecyclerItemListener clickListener;
        IOnRemoveItem removeListener;
        /// <summary>
        /// The caller's own collection, not a copy, so every reorder and removal made here is seen
        /// by the caller.
        /// </summary>
        public ObservableCollection<WordPreview> Words { get; set; }

        public FavoriteWordsRecycleAdapter(ObservableCollection<WordPreview> words, IOnRecyclerItemListener clickListener, IOnRemoveItem removeListener)
        {
            Words = words;
            this.clickListener = clickListener;
            this.removeListener = removeListener;
        }

        public override int ItemCount
        {
            get
            {
                return Words.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            HistoryFavoriteViewHolder wholder = (HistoryFavoriteViewHolder)holder;
            // Every row in this list is a favourite, so the icon is set with no lookup.
            wholder.imgBook.SetImageResource(Resource.Drawable.WordIsFavorite);
            var wordText = Settings.PreferableScript == SanskritScript.Devanagari ? Words[position].Name : Words[position].Name.ToTranscription();
            wholder.txtWord.Text = wordText;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_history_favorite, parent, false);
            // No add-to-favourites listener is passed, since the words are already favourites.
            HistoryFavoriteViewHolder wholder = new HistoryFavoriteViewHolder(view, this, clickListener, null, removeListener);

            return wholder;
        }

        /// <summary>
        /// Moves the item one neighbour at a time. For example, from 1 to 4 the steps are 1→2, 2→3
        /// and 3→4; the item ends at index 4 and the items that were at 2 to 4 each shift up by
        /// one. The list is then told of the single move.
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

        public void OnItemDismiss(int position)
        {
            // The data is removed first, so that when the list is notified it already sees the new
            // count.
            Words.RemoveAt(position);
            NotifyItemRemoved(position);
        }

        /// <summary>
        /// Removing and then re-inserting at the neighbouring index swaps the two items. Each call
        /// raises its own collection change.
        /// </summary>
        private void ChangeItemIndex(int startInd, int endInd)
        {
            var item = Words[startInd];
            Words.RemoveAt(startInd);
            Words.Insert(endInd, item);
        }
    }
}
