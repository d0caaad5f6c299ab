/*
 * Lists the origin forms of a word on top of the paging base adapter, using three kinds of rows.
 * An item whose BaseWord is "-2" gets a placeholder row, an item with FormattedGrammar text gets a
 * form row, and any other item gets a title row. GetItemViewType picks the kind and
 * OnCreateViewHolder lets the base build the loading row first. OnBindViewHolder fills each holder
 * from the item at its position, and form rows receive clickAction.
 */
using System;
using System.Collections.ObjectModel;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Adapters.ViewHolders;

namespace IxvaLia.Droid.Adapters
{
    public class OriginFormsAdapter : BaseRecyclerAdapter<SimpleGrammar>
    {
        int TITLE_TYPE = 373;
        int FORM_TYPE = 638;
        int ZERO_ELEMENTS_TYPE = 821;
        Action<int> clickAction;
        public OriginFormsAdapter(ObservableCollection<SimpleGrammar> originForms, RecyclerView recyclerView, Action<int> clickAction) : base(originForms, recyclerView)
        {
            this.clickAction = clickAction;
        }

        public override int GetItemViewType(int position)
        {
            // Positions past the collection belong to the base loading row.
            if(position < collection.Count)
            {
                var word = collection[position];
                // The "-2" check comes first, so such an item is a placeholder even when it
                // carries FormattedGrammar.
                if (word.BaseWord == "-2")
                    return ZERO_ELEMENTS_TYPE;
                if (!string.IsNullOrEmpty(word.FormattedGrammar))
                    return FORM_TYPE;

                return TITLE_TYPE;
            }
            else
            {
                return base.GetItemViewType(position);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var vh = base.OnCreateViewHolder(parent, viewType);
            // A non-null holder means the base recognised its loading type.
            if (vh != null)
                return vh;
            else
            {
                if (viewType == ZERO_ELEMENTS_TYPE)
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_zero_elements, null, false);
                    return new ZeroElementsViewHolder(view);
                }
                if (viewType == TITLE_TYPE)
                {
                    View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_origin_form_title, null, false);
                    return new OriginFormTitleViewHolder(view);
                }
                else
                {
                    // Any type other than placeholder and title, FORM_TYPE included, gets a form
                    // holder wired to clickAction.
                    View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_zero_elements, null, false);
                    return new OriginFormViewHolder(v, clickAction);
                }
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is OriginFormTitleViewHolder originViewHolder)
            {
                var word = collection[position];
                originViewHolder.Title = word.BaseWord;
            }
            else if(holder is OriginFormViewHolder formViewHolder)
            {
                var word = collection[position];
                formViewHolder.SetOriginForm(word.FormattedGrammar);
            }
            else if(holder is ZeroElementsViewHolder zeroViewHolder)
            {
                var word = collection[position];
                // The placeholder displays FormattedGrammar; BaseWord only marks it.
                zeroViewHolder.Title = word.FormattedGrammar;
            }
            else
            {
                // The remaining holder, the loading row, goes to the base to show loading or
                // failure.
                base.OnBindViewHolder(holder, position);
            }
        }
    }
}
