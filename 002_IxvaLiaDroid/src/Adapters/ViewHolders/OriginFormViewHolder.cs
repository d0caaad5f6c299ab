/*
 * A clickable row that renders a formatted grammar string as styled text.
 */
using System;
using Android.Text;
using Android.Views;
using Android.Widget;
using IxvaLia.Droid.Services;

namespace IxvaLia.Droid.Adapters.ViewHolders
{
    public class OriginFormViewHolder : BaseViewHolder
    {
        TextView txtWord;

        public OriginFormViewHolder(View itemView, Action<int> clickAction) : base(itemView, clickAction)
        {
            txtWord = itemView.FindViewById<TextView>(Resource.Id.txtWord);
        }

        public void SetOriginForm(string formattedGrammar)
        {
            // Designer builds the styled text, which is then set with the Spannable buffer type so
            // the text view keeps it as spannable text with its spans.
            var styledText = Designer.GetStyledOriginForm(formattedGrammar, true);

            txtWord.SetText(styledText, TextView.BufferType.Spannable);
        }
    }
}
