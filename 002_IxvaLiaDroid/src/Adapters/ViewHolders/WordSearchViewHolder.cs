/*
 * A clickable search-result row whose Word setter writes the text and then applies a themed ripple
 * background to the item view.
 */
using System;
using Android.Views;
using Android.Widget;
using IxvaLia.Droid.Platform;

namespace IxvaLia.Droid.Adapters.ViewHolders
{
    public class WordSearchViewHolder : BaseViewHolder
    {
        TextView txtWord;

        public WordSearchViewHolder(View itemView, Action<int> clickAction) : base(itemView, clickAction)
        {
            txtWord = itemView.FindViewById<TextView>(Resource.Id.txtWord);
        }

        public string Word
        {
            get { return txtWord.Text; }
            set
            {
                txtWord.Text = value;
                ItemView.SetBackgroundResource(BackgroundDrawable);
            }
        }

        /// <summary>
        /// Resolved on each read from the clickableRipple attribute of the item view's context
        /// theme, through ViewExtensions.
        /// </summary>
        int BackgroundDrawable => ViewExtensions.GetDrawableFromThemeAttribute(ItemView.Context, Resource.Attribute.clickableRipple);
    }
}
