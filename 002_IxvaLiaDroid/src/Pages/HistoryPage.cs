/*
 * Shows the stored word history as a list in which tapping a row opens that word's articles, a row
 * can be removed, and Pro builds can toggle the word in favorites. OnResume rebuilds the list from
 * Settings.WordsHistory on every resume. The scroll position saved by OnPause, or read from the
 * bundle in OnCreate, is therefore applied only after the new layout manager exists. The item
 * callbacks index Words with the adapter's positions, so the two must stay in step. Clearing the
 * history takes two taps within 1.5 seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Services;
using IxvaLia.Droid.Templates;
using static Android.Views.View;

namespace IxvaLia.Droid.Pages
{
	[Activity(Exported = false)]
    public class HistoryPage : BaseActivityOld, IOnRecyclerItemListener, IOnRemoveItem, IOnAddToFavoritesListener
    {
		/// <summary>
		/// Set by the first tap on the clear button and reset by a 1500 ms timer; while it is true,
		/// the next tap clears the history.
		/// </summary>
		private bool isClearingList = false;
		private ObservableCollection<IxvaLia.Core.Models.WordPreview> Words;
		private IxvaLia.Droid.Templates.WordsListAdapter adapter;
		/// <summary>
		/// Scroll position of the list, carried from OnPause to the next OnResume and across
		/// recreation under the "listState" key.
		/// </summary>
		private IParcelable state;
		private RecyclerView rclHistory;
		private TouchWithIconListener listener;
		private HistoryRecycleAdapter rclAdapter;
		private LinearLayoutManager layoutManager;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			IxvaLia.Droid.Services.Designer.SetTheme(this);
			SetContentView(Resource.Layout.activity_history);
			this.CreateActionBar(this);
			this.ActionBar.Title = "Recent words";
			this.rclHistory = this.FindViewById<RecyclerView>(Resource.Id.rclItems);
			this.listener = new TouchWithIconListener(0, 0);
			// Only a recreated activity has a saved position; a fresh start leaves state null, so
			// the list starts at the top.
			if (savedInstanceState != null)
            {
				state = savedInstanceState.GetParcelable("listState");
			}
			this.SetEvents();
		}

        protected override void OnStart()
        {
            base.OnStart();
			EventAnalyst.TrackEvent(SanEvents.Page_Open_History);
		}

        public override void OnBackPressed()
        {
            base.OnBackPressed();
			this.HideToast();
        }
        private void SetEvents()
		{
			this.FindViewById<Button>(Resource.Id.btnClear).Click += this.ClearWordsList;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// This call replaces the adapter and layout manager each time, so the restore below
			// must come after it and cannot be done in OnCreate.
			this.LoadWordsList();
			if (state != null)
			{
				try
				{
					if (layoutManager != null && state != null)
                    {
						layoutManager.OnRestoreInstanceState(state);
					}
				}
                catch (Exception e)
                {
					ExceptionManager.HandleException(e);
                }
			}
		}

		protected override void OnPause()
		{
            base.OnPause();
			if (layoutManager != null)
            {
				// Kept in the field so the next OnResume can restore it after the rebuild, and so
				// OnSaveInstanceState has a value to store.
				state = layoutManager.OnSaveInstanceState();
			}
		}

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
			if (state != null)
            {
				outState.PutParcelable("listState", state);
			}
        }

        private void ClearWordsList(object sender, EventArgs e)
		{
			if (!this.isClearingList)
			{
				this.isClearingList = true;
				Button clearBtn = this.FindViewById<Button>(Resource.Id.btnClear);
				clearBtn.Text = "Confirm clear list";
				Timer countdown = new Timer(1500);
				// The handler disposes the timer after its first firing, so it runs once. The
				// label change is posted to the UI thread because the Elapsed event is raised on a
				// pool thread.
				countdown.Elapsed += (s, ev) => {
					this.isClearingList = false;
                    this.RunOnUiThread(() =>
                    {
						clearBtn.Text = "Clear list";
                    });
					countdown.Dispose();
					countdown = null;
				};
				countdown.Start();
			}
            else
            {
				// This is the second tap within the window: the stored history is emptied and the
				// page switches to its empty view without rebuilding the list.
				Settings.ClearWordsHistory(Settings.WordsHistory);
				this.rclHistory.SetAdapter(null);
				rclHistory.Visibility = ViewStates.Gone;
				this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Gone;
				this.FindViewById<TextView>(Resource.Id.lblEmpty).Visibility = ViewStates.Visible;
			}
		}

		private void LoadWordsList()
		{
			// An empty history skips building an adapter and shows only the empty label.
			if (Settings.WordsHistory.Count() > 0)
			{
                this.Words = this.GetWords(Settings.WordsHistory);
				this.rclAdapter = new HistoryRecycleAdapter(this.Words, this, this, this);
				this.layoutManager = new LinearLayoutManager(this);
				this.rclHistory.SetLayoutManager(this.layoutManager);
				this.rclHistory.SetAdapter(this.rclAdapter);
				rclHistory.Visibility = ViewStates.Visible;
				this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Visible;
				this.FindViewById<TextView>(Resource.Id.lblEmpty).Visibility = ViewStates.Gone;
			}
            else
            {
				rclHistory.Visibility = ViewStates.Gone;
				this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Gone;
				this.FindViewById<TextView>(Resource.Id.lblEmpty).Visibility = ViewStates.Visible;
			}
		}

		private ObservableCollection<Core.Models.WordPreview> GetWords(string[][] wordArray)
        {
			ObservableCollection<Core.Models.WordPreview> result = new ObservableCollection<Core.Models.WordPreview>();
			// Each inner array gives Id from its first element and Name from its last, e.g. ["12",
			// "apple"] gives Id "12" and Name "apple". A one-element array sets both to the same
			// string, and an empty one makes First throw.
			foreach (var wordInArray in wordArray)
            {
				Core.Models.WordPreview word = new Core.Models.WordPreview();
				word.Id = wordInArray.First();
				word.Name = wordInArray.Last();
				result.Add(word);
			}
			return result;
        }

		public void OnRecyclerItemClick(int position)
		{
			var word = this.Words[position];
			Intent intent = new Intent(this, typeof(Droid.Pages.WordArticlesActivity));
			intent.PutExtra("id", word.Id);
			intent.PutExtra("name", word.Name);
			this.StartActivity(intent);
		}

		public void OnItemRemoved(int position)
		{
			// The item is read before removal so that its Name can delete the stored entry. The
			// adapter is then told the same position so its rows match Words.
			var item = this.Words[position];
			this.Words.RemoveAt(position);
			Settings.RemoveWordFromHistory(Settings.WordsHistory, item.Name);
			this.rclAdapter.NotifyItemRemoved(position);
			if (Words.Count == 0)
			{
				ShowNoWords();
			}
		}

		private void ShowNoWords()
		{
			rclHistory.Visibility = ViewStates.Gone;
			TextView lblNoResults = this.FindViewById<TextView>(Resource.Id.lblEmpty);
			lblNoResults.Visibility = ViewStates.Visible;
			this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Gone;
			// The next OnResume builds a fresh list and adapter from Settings if words exist
			// again.
			Words = null;
			rclAdapter = null;
		}

        public void OnAddToFavoritesClick(int position)
        {
			this.HideToast();
			// Non-Pro builds only show the upgrade message and change nothing.
			if (VersionManager.VersionType == SanVersionType.Pro)
			{
				// The icon is found in the row view laid out at position and swapped to show the
				// new favorite state.
				ImageView image = this.layoutManager.FindViewByPosition(position).FindViewById<ImageView>(Resource.Id.imgFavorite);
				string wordName = this.Words[position].Name;
				if (Settings.IsInFavorites(wordName))
				{
					image.SetImageResource(Resource.Mipmap.favorites);
					Settings.RemoveWordFromFavorites(Settings.FavoriteWords, wordName);
					this.ShowToast("Removed from My Dictionary");
				}
				else
				{
					image.SetImageResource(Resource.Mipmap.favorites_filled);
					this.ShowToast("Added to My Dictionary");
					Settings.AddWordToFavorites(Settings.FavoriteWords, wordName, "");
					EventAnalyst.TrackEvent(SanEvents.Added_Word_To_Favorites);
				}
			}
			else
			{
				this.ShowToast(VersionManager.AddToDictOnlyInProMessage);
			}
		}
	}
}
