/*
 * A placeholder row for a message, styled italic and centered with its colour bar hidden; it
 * passes a null click action, so taps do nothing.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using IxvaLia.Droid.Platform;

namespace IxvaLia.Droid.Adapters.ViewHolders
{
    public class ZeroElementsViewHolder : BaseViewHolder
    {
        TextView txtWord;

        public ZeroElementsViewHolder(View itemView) : base(itemView, null)
        {
            txtWord = itemView.FindViewById<TextView>(Resource.Id.txtWord);

            txtWord.SetTypeface(txtWord.Typeface, TypefaceStyle.Italic);
            txtWord.TextAlignment = TextAlignment.Center;

            itemView.FindViewById<View>(Resource.Id.colorBar).Gone();
        }

        public string Title
        {
            get { return txtWord.Text; }
            set
            {
                txtWord.Text = value;
                // Setting Title also replaces the item background, passing Color.Transparent cast
                // to an int as the resource argument.
                ItemView.SetBackgroundResource((int)Color.Transparent);
            }
        }
    }
}
