/*
 * Shows search results in a list where a row can be in a swiped state. In that state the word
 * content is shifted right, showing a dictionary icon and a divider. Swipes holds one flag per
 * word in the same order and is filled with false at construction, so every row starts unswiped.
 * In a swiped row, touches in the shifted strip are consumed so that they do not reach the list.
 * The dictionary icon toggles the word in the stored favorites and swaps its own image to match.
 */
using System;
using System.Collections.ObjectModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Templates
{
	public class WordsSearchListAdapter : BaseAdapter
	{
		private Context context;
		private LayoutInflater layoutInflater;
		private int dispWidth;
		/// <summary>
		/// This is the width in pixels of the strip that the content shifts by when its row is
		/// swiped.
		/// </summary>
		private int unTouchArea;
		private int dividerHeight;

		public ObservableCollection<WordPreview> Words { get; set; }
		public ObservableCollection<bool> Swipes;

		public WordsSearchListAdapter(Context context,
			ObservableCollection<WordPreview> words, int unTouchArea)
		{
			DisplayMetrics metrics = context.Resources.DisplayMetrics;
			dispWidth = metrics.WidthPixels;
			this.unTouchArea = unTouchArea;
			this.context = context;
			layoutInflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
			Words = words;
			Swipes = new ObservableCollection<bool>();

			//generate a list of swipe states
			foreach (var _ in words)
			{
				Swipes.Add(false);
			}

			int[] attrs = new int[] { 16843655 };
			TypedArray ta = context.Theme.ObtainStyledAttributes(16973829, attrs);
			// The value is already in pixels, as the layout parameters take it.
			dividerHeight = ta.GetDimensionPixelOffset(0, -1);
			ta.Recycle();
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

		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = layoutInflater.Inflate(Resource.Layout.row_search_word_item, null);
			view.Touch += (s, e) =>
			{
				if (e.Event.Action == MotionEventActions.Down ||
				e.Event.Action == MotionEventActions.Up)
				{
					// Only Down and Up within the shifted strip of a swiped row are consumed.
					// Every other touch, and every touch on an unswiped row, passes on.
					if (e.Event.GetX() < unTouchArea && Swipes[position])
					{
						e.Handled = true;
						return;
					}
					else
					{
						e.Handled = false;
						return;
					}
				}
				e.Handled = false;
			};
			var word = Words[position];

			TextView txtWord = view.FindViewById<TextView>(Resource.Id.search_word_text);
			FrameLayout content = view.FindViewById<FrameLayout>(Resource.Id.search_word_content);
			View divider = view.FindViewById<View>(Resource.Id.divider);
			ImageView imgDict = view.FindViewById<ImageView>(Resource.Id.img_book);
			// The divider is 1 px wide and takes its height from the theme. It is centered
			// vertically and sits to the right of the dictionary icon.
			RelativeLayout.LayoutParams dividerParams =
				new RelativeLayout.LayoutParams(1, dividerHeight);
			dividerParams.AddRule(LayoutRules.CenterVertical, 1);
			dividerParams.AddRule(LayoutRules.RightOf, Resource.Id.img_book);
			divider.LayoutParameters = dividerParams;

			if (Settings.IsInFavorites(Words[position].Name))
			{
				imgDict.SetImageResource(Resource.Drawable.ic_user_english);
			}

			imgDict.Click += (s, e) =>
			{
				// Membership is checked again on each tap, so the icon follows the stored
				// favorites and not its last image.
				if (Settings.IsInFavorites(Words[position].Name))
				{
					Settings.RemoveWordFromFavorites(Settings.FavoriteWords, word.Name);
					imgDict.SetImageResource(Resource.Drawable.ic_dict_add);
				}
				else
				{
					// The word's Id is stored along with its name.
					Settings.AddWordToFavorites(Settings.FavoriteWords, word.Name, word.Id);
					imgDict.SetImageResource(Resource.Drawable.ic_user_english);
					EventAnalyst.TrackEvent(SanEvents.AddToMLD);
				}
			};

			// Unswiped rows keep the layout's default icon and divider visibility and have no
			// content offset.
			if (Swipes[position])
			{
				imgDict.Visibility = ViewStates.Visible;
				divider.Visibility = ViewStates.Visible;
				content.TranslationX = unTouchArea;
			}

			// Devanagari shows the stored name; any other script shows its transcription.
			string text = Settings.PreferableScript == SanskritScript.Devanagari ? word.Name : TextServices.ToTranscription(word.Name);
			txtWord.Text = text;

			return view;
		}
	}
}
