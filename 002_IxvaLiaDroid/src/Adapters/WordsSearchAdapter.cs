/*
 * Lists word search results on top of the paging base adapter. An item whose Id is "-2" gets a
 * placeholder row, and every other item gets a word row wired to clickAction. Positions past the
 * results are left to the base, which supplies the loading row.
 */
using System;
using System.Collections.ObjectModel;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Adapters.ViewHolders;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Adapters
{
    public class WordsSearchAdapter: BaseRecyclerAdapter<WordPreview>
    {
        private Action<int> clickAction;
        private int ZERO_ELEMENTS_TYPE = 821;
        private int WORD_TYPE = 425;
        public WordsSearchAdapter(ObservableCollection<WordPreview> collection,RecyclerView recyclerView, Action<int> clickAction):base(collection, recyclerView)
        {
            this.clickAction = clickAction;
        }


        public override int GetItemViewType(int position)
        {
            if (position < collection.Count)
            {
                // Only Id "-2" marks the placeholder; any other Id, null included, yields a word
                // row.
                if (collection[position].Id == "-2")
                    return ZERO_ELEMENTS_TYPE;

                return WORD_TYPE;
            }
            else
            {
                return base.GetItemViewType(position);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(holder is WordSearchViewHolder wordViewHolder)
            {
                WordPreview wordPreview = collection[position];
                // The script setting is read on each bind, so rebound rows follow the current
                // PreferableScript: either the stored Name or its TextServices transcription.
                var text = Core.Settings.PreferableScript == SanskritScript.Devanagari ? wordPreview.Name : TextServices.ToTranscription(wordPreview.Name);
                wordViewHolder.Word = text;
            }
            else if(holder is ZeroElementsViewHolder zeroViewHolder)
            {
                var word = collection[position];
                // The placeholder shows the item's Name as its title.
                zeroViewHolder.Title = word.Name;
            }
            else
            {
                base.OnBindViewHolder(holder, position);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = base.OnCreateViewHolder(parent, viewType);
            // The base returns a holder only for its loading type; null means this adapter builds
            // it.
            if (vh != null)
                return vh;
            else
            {
                if(viewType == ZERO_ELEMENTS_TYPE)
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_zero_elements, null, false);
                    return new ZeroElementsViewHolder(view);
                }
                // Every type other than the placeholder gets a word holder that is passed
                // clickAction.
                View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_zero_elements, null, false);
                return new WordSearchViewHolder(v, clickAction);
            }
        }
    }
}
