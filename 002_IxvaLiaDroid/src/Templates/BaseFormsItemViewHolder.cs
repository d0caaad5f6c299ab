/*
 * A row holder that exposes the base-form text view found in its item view, plus a Position
 * property the holder itself never sets; clickListener goes to the base constructor as its click
 * action.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using IxvaLia.Droid.Adapters.ViewHolders;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Services;

namespace IxvaLia.Droid.Templates
{
    public class BaseFormsItemViewHolder : BaseViewHolder
    {
        public TextView txtBaseForm { get; set; }
        public int Position { get; set; }

		public BaseFormsItemViewHolder(View itemView, IOnRecyclerItemListener clickListener) : base(itemView, clickListener)
		{
            txtBaseForm = base.ItemView.FindViewById<TextView>(Resource.Id.txtBaseForm);
		}
    }
}
