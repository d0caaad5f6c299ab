/*
 * A non-clickable section header row whose Title property reads and writes its txtTitle text view
 * directly; it passes a null click action, so taps are ignored.
 */
using Android.Views;
using Android.Widget;

namespace IxvaLia.Droid.Adapters.ViewHolders
{
    public class OriginFormTitleViewHolder : BaseViewHolder
    {
        TextView txtTitle;

        public OriginFormTitleViewHolder(View itemView) : base(itemView, null)
        {
            txtTitle = itemView.FindViewById<TextView>(Resource.Id.txtTitle);
        }

        public string Title
        {
            get { return txtTitle.Text; }
            set
            {
                txtTitle.Text = value;
            }
        }
    }
}
