/*
 * Holds the TextView of a title row in the base-forms list so the adapter can set the base word on
 * bind.
 */
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace IxvaLia.Droid.Templates
{
	public class BaseFormsTitleViewHolder : RecyclerView.ViewHolder
	{
		public TextView txtBaseFormsTitle { get; set; }

		public BaseFormsTitleViewHolder(Android.Views.View itemView) : base(itemView)
		{
			txtBaseFormsTitle = itemView.FindViewById<TextView>(Resource.Id.txt_base_forms_title);
		}
	}
}
