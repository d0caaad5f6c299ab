/*
 * Shows word search results as a list of rows, each holding one word in the preferred script. The
 * holder keeps the row's text view and the index it was last bound to, and clicks go to the
 * listener passed to each holder.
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
using static IxvaLia.Droid.Services.Designer;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
    public class WordSearchViewHolder : BaseViewHolder
    {
        public TextView txtWord { get; set; }
        /// <summary>
        /// Holds the index from the last bind; it changes only in OnBindViewHolder.
        /// </summary>
        public int Position { get; set; }

        public WordSearchViewHolder(View itemView, IOnRecyclerItemListener clickListener): base(itemView, clickListener)
        {
            txtWord = itemView.FindViewById<TextView>(Resource.Id.txtWord);
        }
    }

    public class WordSearchRecyclerAdapter : RecyclerView.Adapter, ITouchHelperAdapter
    {
        /// <summary>
        /// The caller's collection; ItemCount and binding read it directly on each call.
        /// </summary>
        ObservableCollection<WordPreview> Words;
        IOnRecyclerItemListener clickListener;

        public WordSearchRecyclerAdapter(ObservableCollection<WordPreview> words,
                                         IOnRecyclerItemListener clickListener)
        {
            Words = words;
            this.clickListener = clickListener;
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
            WordSearchViewHolder wholder = (WordSearchViewHolder)holder;
            // The name is stored in Devanagari and transcribed only when Latin is the preferred
            // script.
            var wordText = Settings.PreferableScript == SanskritScript.Devanagari ? Words[position].Name : Words[position].Name.ToTranscription();

            wholder.txtWord.Text = wordText;
            // Rebinding a recycled holder overwrites the index, so Position always matches the
            // row's current data.
            wholder.Position = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Rows use their own search-result layout. The holder looks up txtWord in it once,
            // when the holder is created.
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_word_search_result, parent, false);
            WordSearchViewHolder wholder = new WordSearchViewHolder(view, clickListener);

            return wholder;
        }

        public void OnItemDismiss(int position)
        {

        }

        public void OnItemMove(int startPosition, int endPosition)
        {
        }
    }
}
