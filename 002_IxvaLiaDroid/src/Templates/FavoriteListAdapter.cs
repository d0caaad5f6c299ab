/*
 * Shows the favorite words in a draggable list and lets the user delete them. GetView inflates a
 * new row each time. It renders the word in the preferred script and wires the delete icon to an
 * animation chain that collapses the row and then calls RemoveItemAt. RemoveItemAt deletes the
 * word from the stored favorites and from Words, and raises AllWordsRemoved when the list becomes
 * empty. During a drag, SwapItems reorders Words and marks the moved cell through
 * mMobileCellPosition, so GetView hides that row.
 */
using System;
using System.Collections.ObjectModel;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxvaLia.Core;
using IxvaLia.Droid.Helpers;
using static IxvaLia.Droid.Services.Designer;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
	public class FavoriteListAdapter : BaseAdapter<string>, IDraggableListAdapter
	{
		private Context context;
		private LayoutInflater layoutInflater;

		public ObservableCollection<string> Words { get; set; }

		public event EventHandler AllWordsRemoved;

		public FavoriteListAdapter(Context context, string[] words)
		{
			// The words are copied into a new collection, so later changes to the passed array do
			// not reach the adapter.
			Words = new ObservableCollection<string>();

			foreach (var word in words)
			{
				Words.Add(word);
			}
			this.context = context;
			layoutInflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
			// int.MinValue matches no row, so no row is hidden until a drag calls SwapItems.
			mMobileCellPosition = int.MinValue;
		}

		public override string this[int position]
		{
			get { return Words[position]; }
		}

		public override int Count
		{
			get
			{
				if (Words != null)
					return Words.Count;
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
			var view = convertView;

			view = layoutInflater.Inflate(Resource.Layout.search_history_row, parent, false);

			TextView txtSearchedWord = view.FindViewById<TextView>(Resource.Id.search_word_text);

			// Words stay in their stored form and are only transcribed for display.
			string text = Settings.PreferableScript == SanskritScript.Devanagari ? Words[position] : TextServices.ToTranscription(Words[position]);

			txtSearchedWord.Text = text;
			ImageView imgDelete = view.FindViewById<ImageView>(Resource.Id.img_delete);
			imgDelete.Click += (s, e) =>
			{
				// The icon shrinks to 85% in 30 ms and returns to full size in 70 ms. After that,
				// the row's height animates to 0 in 70 ms.
				imgDelete.Animate().ScaleX(0.85f).ScaleY(0.85f).SetDuration(30).WithEndAction(new Java.Lang.Runnable(() =>
				{
					imgDelete.Animate().ScaleX(1f).ScaleY(1f).SetDuration(70).WithEndAction(new Java.Lang.Runnable(() =>
					{
						int height = view.Height;
						ValueAnimator valueAnimator = ValueAnimator.OfInt(height, 0);
						valueAnimator.SetDuration(70);
						valueAnimator.AddUpdateListener(new HeightReducerAnimation(view));
						var animListener = new AnimationListener();
						animListener.AnimationEnd += (sender, ev) =>
						{
							// A second tap's animation ends on a row already removed.
							if (view.Visibility == ViewStates.Gone)
								return;
							// A one-pixel height and Gone keep the collapsed row from flashing
							// back before the list rebuilds.
							view.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);
							view.Visibility = ViewStates.Gone;
							// The position is the one captured when this row was built.
							// NotifyDataSetChanged in RemoveItemAt rebuilds the rows, so the
							// remaining rows get their new positions.
							RemoveItemAt(position);
						};
						valueAnimator.AddListener(animListener);
						valueAnimator.Start();
					})).Start();
				})).Start();
			};
			ImageView imgBook = view.FindViewById<ImageView>(Resource.Id.img_book);
			imgBook.SetImageResource(Resource.Drawable.ic_user_english);
			// The row under the dragged cell is drawn invisible, and TranslationY is reset so that
			// the row is not left offset after a drag.
			view.Visibility = mMobileCellPosition == position ? ViewStates.Invisible : ViewStates.Visible;
			view.TranslationY = 0;

			return view;
		}

		public void RemoveItemAt(int position)
		{
			// The guard makes a removal on an empty list do nothing.
			if (Words.Count > 0)
			{
				var removedWord = Words[position];

				Settings.RemoveWordFromFavorites(Settings.FavoriteWords, removedWord);

				Words.RemoveAt(position);

				if (Words.Count == 0)
				{
					// Listeners hear about the empty list before the list view is refreshed.
					AllWordsRemoved?.Invoke(this, EventArgs.Empty);
				}
				this.NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Example: SwapItems(2, 3) exchanges the words at indexes 2 and 3 and sets
		/// mMobileCellPosition to 3, so the next GetView hides row 3.
		/// </summary>
		public void SwapItems(int from, int to)
		{
			var buffer = Words[from];
			Words[from] = Words[to];
			Words[to] = buffer;
			mMobileCellPosition = to;
			this.NotifyDataSetChanged();
		}
	}
}
