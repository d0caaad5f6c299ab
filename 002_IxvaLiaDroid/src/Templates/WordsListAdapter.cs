/*
 * Shows the search history as a list in which each row can be deleted or toggled in the favorites.
 * GetView builds a new row per call, shows the word in the preferred script and wires two icons.
 * The delete icon runs an animation chain that collapses the row and then calls RemoveItemAt.
 * RemoveItemAt drops the word from the stored history and from Words. The dictionary icon adds the
 * word to the favorites or removes it, but only for the Ultimate version type, and reports the
 * outcome in a toast. The adapter keeps one toast so that each tap can cancel the previous
 * message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
	public class WordsListAdapter : BaseAdapter<string>
	{
		private Context context;
		private LayoutInflater layoutInflater;

		public Toast toast;

		public ObservableCollection<string> Words { get; set; }

		public event EventHandler AllWordsRemoved;

		public WordsListAdapter(Context context, string[] words)
		{
			// The array is copied into a new collection, so later changes to the array do not
			// reach the adapter.
			Words = new ObservableCollection<string>();
			foreach (var word in words)
			{
				Words.Add(word);
			}

			// An empty toast is created up front so that the first tap has something to cancel.
			toast = new Toast(context);
			this.context = context;
			layoutInflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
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

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView;
			var word = Words[position];
			view = layoutInflater.Inflate(Resource.Layout.search_history_row, parent, false);
			TextView txtSearchedWord = view.FindViewById<TextView>(Resource.Id.search_word_text);
			// Words are shown as stored when the preferred script is Devanagari and are transcribed
			// otherwise.
			string text = Settings.PreferableScript == SanskritScript.Devanagari ? word : TextServices.ToTranscription(word);
			txtSearchedWord.Text = text;
			ImageView imgDelete = view.FindViewById<ImageView>(Resource.Id.img_delete);
			imgDelete.Click += (s, e) =>
			{
				// The icon shrinks to 85% in 40 ms and returns to full size in 100 ms. After that,
				// the row's height animates to 0 in 70 ms.
				imgDelete.Animate().ScaleX(0.85f).ScaleY(0.85f).SetDuration(40).WithEndAction(new Java.Lang.Runnable(() =>
				{
					imgDelete.Animate().ScaleX(1f).ScaleY(1f).SetDuration(100).WithEndAction(new Java.Lang.Runnable(() =>
					{
						int height = view.Height;
						ValueAnimator valueAnimator = ValueAnimator.OfInt(height, 0);
						valueAnimator.SetDuration(70);
						valueAnimator.AddUpdateListener(new HeightReducerAnimation(view));
						var animListener = new AnimationListener();
						animListener.AnimationEnd += (sender, ev) =>
						{
							// The row is held at one pixel and Gone until NotifyDataSetChanged
							// rebuilds the list, which gives the later rows their new positions.
							view.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);
							view.Visibility = ViewStates.Gone;
							RemoveItemAt(position);
						};
						valueAnimator.AddListener(animListener);
						valueAnimator.Start();
					})).Start();
				})).Start();
			};
			ImageView imgBook = view.FindViewById<ImageView>(Resource.Id.img_book);
			// The filled icon is shown when any favorite entry's element at index 1 equals this
			// word.
			if (Settings.FavoriteWords.Any(i => i[1].Equals(Words[position])))
				imgBook.SetImageResource(Resource.Drawable.ic_user_english);
			imgBook.Click += (s, e) =>
			{
				// Cancelling first means that rapid taps replace the message instead of queueing
				// it.
				toast.Cancel();
				if (VersionManager.VersionType == SanVersionType.Ultimate)
				{
					// The stored favorites are checked again on each tap rather than trusting the
					// icon, so the toggle follows the current state.
					if (Settings.IsInFavorites(Words[position]))
					{
						(s as ImageView).SetImageResource(Resource.Drawable.ic_dict_add);

						Settings.RemoveWordFromFavorites(Settings.FavoriteWords, Words[position]);
						toast = Toast.MakeText(context, "Removed from My Dictionary", ToastLength.Long);
					}
					else
					{
						(s as ImageView).SetImageResource(Resource.Drawable.ic_user_english);

						toast = Toast.MakeText(context, "Added to My Dictionary", ToastLength.Long);

						// An empty string is passed as the third argument, while the search list
						// passes the word's Id there.
						Settings.AddWordToFavorites(Settings.FavoriteWords, Words[position], "");
						EventAnalyst.TrackEvent(SanEvents.AddToMLD);
					}
				}
				else
				{
					// For other version types the favorites stay unchanged and only the message is
					// shown.
					toast = Toast.MakeText(context, VersionManager.AddToDictOnlyInProMessage, ToastLength.Short);
				}
				toast.Show();

			};

			return view;
		}

		public void RemoveItemAt(int position)
		{
			// The stored history is updated before Words, and listeners hear about an empty list
			// before the refresh.
			var removedWord = Words[position];

			Settings.RemoveWordFromHistory(Settings.WordsHistory, removedWord);

			Words.RemoveAt(position);

			if (Words.Count == 0)
			{
				AllWordsRemoved?.Invoke(this, EventArgs.Empty);
			}
			this.NotifyDataSetChanged();
		}
	}
}
