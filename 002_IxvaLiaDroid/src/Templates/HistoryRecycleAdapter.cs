/*
 * Shows recently viewed words from a collection shared with the caller. Each row shows the word in
 * the preferred script and an icon that depends on whether the word is currently a favourite.
 * Holders get the click, add-to-favourites and remove listeners.
 */
using System.Collections.ObjectModel;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
    public class HistoryRecycleAdapter : RecyclerView.Adapter
    {
        IOnRecyclerItemListener clickListener;
        IOnRemoveItem removeListener;
        IOnAddToFavoritesListener addToFavoritesListener;
        /// <summary>
        /// The caller's own collection; ItemCount and binding read it directly.
        /// </summary>
        public ObservableCollection<WordPreview> Words { get; set; }

        public HistoryRecycleAdapter(ObservableCollection<WordPreview> words, IOnRecyclerItemListener clickListener, IOnAddToFavoritesListener addToFavoritesListener, IOnRemoveItem removeListener)
        {
            Words = words;
            this.clickListener = clickListener;
            this.removeListener = removeListener;
            this.addToFavoritesListener = addToFavoritesListener;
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
            // The favourite state is looked up at bind time, so the icon changes only after the
            // row is bound again.
            if(Settings.IsInFavorites(Words[position].Name))
            {
                wholder.imgBook.SetImageResource(Resource.Drawable.WordIsFavorite);
            }
            else
            {
                wholder.imgBook.SetImageResource(Resource.Drawable.AddWordToFavorite);
            }
            // The name is stored in Devanagari and transcribed only when Latin is preferred.
            var wordText = Settings.PreferableScript == SanskritScript.Devanagari ? Words[position].Name : Words[position].Name.ToTranscription();
            wholder.txtWord.Text = wordText;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_history_favorite, parent, false);
            // Unlike the favourites list, this one passes the add-to-favourites listener as well.
            HistoryFavoriteViewHolder wholder = new HistoryFavoriteViewHolder(view, this, clickListener, addToFavoritesListener, removeListener);

            return wholder;
        }
    }
}
