/*
 * Shows dictionary origins in a draggable list view. GetView inflates a new row each call and
 * fills it from the DictOrigin at that index: the language label, then the checkbox state and
 * title. SwapItems exchanges two origins in the shared Origins collection during a drag. It
 * records the target index in mMobileCellPosition and refreshes the list. The collection is the
 * one passed in, not a copy, so the caller sees the new order.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Helpers;
using System.Collections.ObjectModel;

namespace IxvaLia.Droid.Templates
{
	public class OriginsAdapter : BaseAdapter, IDraggableListAdapter
	{
		private Context context;
		private LayoutInflater layoutInflater;

		public ObservableCollection<DictOrigin> Origins { get; set; }

		public OriginsAdapter
			(Context context, ObservableCollection<DictOrigin> origins)
		{
			Origins = origins;
			layoutInflater = context.GetSystemService
				(Context.LayoutInflaterService) as LayoutInflater;
			this.context = context;
			// int.MinValue matches no index, so no cell counts as moving until the first swap.
			mMobileCellPosition = int.MinValue;
		}

		public override int Count
		{
			get
			{
				// A null collection counts as an empty list.
				if (Origins != null)
					return Origins.Count;
				return 0;
			}
		}

		public int mMobileCellPosition { get; set; }

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = layoutInflater.Inflate(Resource.Layout.row_origin, parent, false);
			TextView tvLanguage = view.FindViewById<TextView>(Resource.Id.txt_language);
			tvLanguage.Text = Origins[position].Language;

			CheckBox chbOrigin =
				view.FindViewById<CheckBox>(Resource.Id.chb_origin);
			chbOrigin.Checked = Origins[position].Selected;
			chbOrigin.Text = Origins[position].Title;

			var imgDrag =
				view.FindViewById<ImageView>(Resource.Id.img_drag);

			return view;
		}

		/// <summary>
		/// Example: SwapItems(0, 2) exchanges the origins at 0 and 2, sets mMobileCellPosition to 2
		/// and redraws the list.
		/// </summary>
		public void SwapItems(int from, int to)
		{
			DictOrigin buffer = Origins[from];
			Origins[from] = Origins[to];
			Origins[to] = buffer;
			mMobileCellPosition = to;
			this.NotifyDataSetChanged();
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// The item is the position itself, not the DictOrigin.
			return position;
		}
	}
}
