/*
 * Holds one row of the origin list: a checkbox with title and state, a drag handle and a language
 * label. User changes to the checkbox are reported to the listener with the row's current adapter
 * position. Programmatic changes made through Checked are not reported. OnItemSelected and
 * OnItemClear give the row its raised look while it is dragged.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Helpers;
using Android.Views;
using static IxvaLia.Droid.Services.Designer;

namespace IxvaLia.Droid.Templates
{
	public class OriginViewHolder : RecyclerView.ViewHolder, IOnRecyclerMoveItem
	{
		readonly CheckBox checkbox;
		private ICheckedChanged checkListener;
		private View view;

		public bool Checked
		{
			get => checkbox.Checked;
			// The handler is detached while the value is set, so binding a row does not report a
			// change back to the listener. It is attached again right after for user taps.
			set
			{
				checkbox.CheckedChange -= OnCheckedChange;
				checkbox.Checked = value;
				checkbox.CheckedChange += OnCheckedChange;
			}
		}

		public string Text
		{
			get => checkbox.Text;
			set => checkbox.Text = value;
		}

		public ImageView imgDrag { get; set; }

		public TextView txtLang { get; set; }


		public OriginViewHolder(View itemView, ICheckedChanged checkListener) : base(itemView)
		{
			this.checkListener = checkListener;
			checkbox = itemView.FindViewById<CheckBox>(Resource.Id.chb_origin);
			imgDrag = itemView.FindViewById<ImageView>(Resource.Id.img_drag);
			txtLang = itemView.FindViewById<TextView>(Resource.Id.txt_language);

			checkbox.CheckedChange += OnCheckedChange;
			view = itemView;
		}

		void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// AdapterPosition is read when the event fires, so the index is correct even after
			// rows have been reordered.
			checkListener.CheckedChange(AdapterPosition, e.IsChecked);
		}

		public void OnItemSelected()
		{
			// The row grows to 101% over 200 ms with the selector background. OnItemClear returns
			// it to full size in 70 ms on a transparent background.
			view.Animate().ScaleX(1.01f).ScaleY(1.01f).SetDuration(200).Start();
			view.SetBackgroundResource(Theme.SelectorView);
		}

		public void OnItemClear()
		{
			view.Animate().ScaleX(1f).ScaleY(1f).SetDuration(70).Start();
			view.SetBackgroundColor(Color.Transparent);
		}
	}
}
