/*
 * Binds a history or favorites row that carries a word, a delete icon and a dictionary icon. The
 * icons report their clicks to separate listeners with the holder's current adapter position. The
 * row's own touch handling treats only the horizontal band of the word text as the clickable area,
 * and the band's edges are measured on the first touch. OnItemSelected and OnItemClear give the
 * row its raised look while it is dragged.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Droid.Helpers;
using Android.Views;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using static IxvaLia.Droid.Services.Designer;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
	public class HistoryFavoriteViewHolder : BaseViewHolder, IOnRecyclerMoveItem
	{
		public TextView txtWord { get; set; }
		public ImageView imgDelete { get; set; }
		public ImageView imgBook { get; set; }

		/// <summary>
		/// These hold the x bounds of the word text within the row, not icon sizes. A value of 0
		/// means the bound is not measured yet.
		/// </summary>
		private int leftIconWidth = 0;
		private int rightIconWidth = 0;

		private IOnAddToFavoritesListener addToFavoritesListener;
		private IOnRemoveItem removeListener;
		private RecyclerView.Adapter adapter;
		private View view;


		public HistoryFavoriteViewHolder(View itemView, RecyclerView.Adapter adapter, IOnRecyclerItemListener clickListener,
			IOnAddToFavoritesListener addToFavoritesListener, IOnRemoveItem removeListener) : base(itemView, clickListener)
		{
			this.adapter = adapter;
			txtWord = itemView.FindViewById<TextView>(Resource.Id.search_word_text);
			imgDelete = itemView.FindViewById<ImageView>(Resource.Id.img_delete);
			imgBook = itemView.FindViewById<ImageView>(Resource.Id.img_book);
			this.addToFavoritesListener = addToFavoritesListener;
			this.removeListener = removeListener;
			imgDelete.Click += OnRemoveClick;
			imgBook.Click += OnDictClick;
			view = itemView;
		}

		void OnDictClick(object sender, EventArgs e)
		{
			// AdapterPosition is read at click time, so the index is correct even after rows above
			// have moved.
			addToFavoritesListener?.OnAddToFavoritesClick(AdapterPosition);
		}

		void OnRemoveClick(object sender, EventArgs e)
		{
			imgDelete.Animate().ScaleX(0.85f).ScaleY(0.85f).SetDuration(30).WithEndAction(new Java.Lang.Runnable(() =>
			{
				imgDelete.Animate().ScaleX(1f).ScaleY(1f).SetDuration(70).WithEndAction(new Java.Lang.Runnable(() =>
				{
					// The position is read only after the 30 ms shrink and the 70 ms restore have
					// finished.
					removeListener.OnItemRemoved(AdapterPosition);
				})).Start();
			})).Start();
		}

		public void OnItemSelected()
		{
			// The row grows to 101% over 200 ms with the selector background while it is being
			// dragged. OnItemClear undoes this in 70 ms.
			view.Animate().ScaleX(1.01f).ScaleY(1.01f).SetDuration(200).Start();
			view.SetBackgroundResource(Theme.SelectorView);
		}

		public void OnItemClear()
		{
			view.Animate().ScaleX(1f).ScaleY(1f).SetDuration(70).Start();
			view.SetBackgroundColor(Color.Transparent);
		}

		public override bool OnTouch(View v, MotionEvent e)
		{
			float X = e.GetX();
			// The bounds are measured lazily because the layout has widths only after the row is
			// drawn. If the left bound stays 0, the measurement repeats on every touch.
			if (leftIconWidth == 0)
			{
				GetIconWidth(v);
			}

			// Down marks the row pressed only inside the band. A Down outside the band falls
			// through to the final return and leaves the row unselected.
			if ((leftIconWidth > 0 && rightIconWidth > 0 && X > leftIconWidth && X < rightIconWidth) && e.Action == MotionEventActions.Down)
			{
				v.Selected = true;
				return false;
			}
			else if (e.Action == MotionEventActions.Cancel)
			{
				v.Selected = false;
				return false;
			}
			else if (e.Action == MotionEventActions.Up)
			{
				v.Selected = false;
				if (rightIconWidth > 0)
				{
					// Example: with a left bound of 56 and a right bound of 240, an Up at x = 100
					// clicks the row, while an Up at x = 250 is consumed. Because the base click
					// throttle is 300 ms, a second click on the same gesture within that window is
					// dropped.
					if (X >= leftIconWidth && X <= rightIconWidth)
					{
						OnClick(v);
					}
					else
					{
						return true;
					}
				}
				else
				{
					OnClick(v);
				}
			}

			return false;
		}

		void GetIconWidth(View v)
		{
			TextView txtWord = null;
			txtWord = v.FindViewById<TextView>(Resource.Id.search_word_text);

			if (txtWord != null)
			{
				// The left bound is the text view's x plus its left padding. The right bound is
				// its x plus its width minus its right padding. Example: x 48, width 200 and 8 px
				// of padding on each side give 56 and 240. A bound is stored only when it is
				// positive.
				float x = txtWord.GetX() + txtWord.PaddingLeft;
				if (x > 0)
				{
					leftIconWidth = (int)x;
				}

				float x2 = txtWord.GetX() + txtWord.Width - txtWord.PaddingRight;
				if (x2 > 0)
				{
					rightIconWidth = (int)x2;
				}
			}
		}
	}
}
