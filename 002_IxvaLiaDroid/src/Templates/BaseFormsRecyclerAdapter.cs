/*
 * Feeds a RecyclerView from a list of SimpleGrammar entries that mixes two row kinds. An entry
 * whose FormattedGrammar is null or empty becomes a title row showing its BaseWord. Any other
 * entry becomes an item row showing its colored grammar text. The view type picked by
 * GetItemViewType decides which holder OnCreateViewHolder inflates, and OnBindViewHolder casts on
 * that same type.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Services;
using System.Collections.ObjectModel;

namespace IxvaLia.Droid.Templates
{
	public class BaseFormsRecyclerAdapter : RecyclerView.Adapter
	{
		const int TYPE_TITLE = 0, TYPE_WORD = 1;

		private ObservableCollection<SimpleGrammar> GrammarList;
		private IOnRecyclerItemListener clickListener;

		public BaseFormsRecyclerAdapter(ObservableCollection<SimpleGrammar> grammarList,
			IOnRecyclerItemListener clickListener)
		{
			GrammarList = grammarList;
			this.clickListener = clickListener;
		}

		public override int ItemCount => GrammarList.Count;

		/// <summary>
		/// The same test runs for creation and binding, so the holder cast in OnBindViewHolder
		/// always matches the holder made for that position.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			if (string.IsNullOrEmpty(GrammarList[position].FormattedGrammar))
			{
				return TYPE_TITLE;
			}

			return TYPE_WORD;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			int rowType = GetItemViewType(position);

			if (rowType == TYPE_TITLE)
			{
				BaseFormsTitleViewHolder viewHolder = (BaseFormsTitleViewHolder)holder;
				viewHolder.txtBaseFormsTitle.Text = GrammarList[position].BaseWord;
			}
			else
			{
				BaseFormsItemViewHolder viewHolder = (BaseFormsItemViewHolder)holder;
				// The result is set as Spannable so that the colored spans are kept in the
				// TextView.
				var coloredGrammar =
					TextServiceAndroid.GetColoredBaseForm(GrammarList[position].FormattedGrammar, true);
				viewHolder.txtBaseForm.SetText(coloredGrammar, TextView.BufferType.Spannable);
				// The item holder keeps its row index for its own click handling.
				viewHolder.Position = position;
			}
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			if (viewType == TYPE_TITLE)
			{
				return new BaseFormsTitleViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_base_forms_title, parent, false));
			}

			// Only item rows get the click listener; title rows are built without one.
			return new BaseFormsItemViewHolder(
				LayoutInflater.From(parent.Context).Inflate(Resource.Layout.row_base_forms_item, parent, false), clickListener);
		}
	}
}
