/*
 * Shows the user's favorite words as a list whose rows can be opened or removed, with an
 * ItemTouchHelper attached through DragCallback and a two-tap confirmation for clearing
 * everything. A menu item opens the practice page. The list is built once in OnCreate and kept in
 * Words, which OnPause writes back to Settings in its current order. The scroll position moves
 * from OnPause to OnResume in the state field and across recreation under the "listState" key.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Services;
using IxvaLia.Droid.Templates;
using static Android.Views.View;

namespace IxvaLia.Droid.Pages
{
    [Activity(Exported = false)]
    public class MyDictPage : BaseActivityOld, IOnRecyclerItemListener, IOnRemoveItem
    {
		private RecyclerView rclMyDict;
		private bool isClearingList = false;
		private ObservableCollection<IxvaLia.Core.Models.WordPreview> Words;
		private IParcelable state;
		private FavoriteWordsRecycleAdapter rclAdapter;
		private LinearLayoutManager layoutManager;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			IxvaLia.Droid.Services.Designer.SetTheme(this);
			SetContentView(Resource.Layout.activity_my_dict);
            // This is read before the list is built and applied in OnResume, once LoadWordsList
            // has created the layout manager.
            if (savedInstanceState != null)
            {
				state = savedInstanceState.GetParcelable("listState");
			}
			this.CreateActionBar(this);
			this.ActionBar.Title = "My dictionary";
			this.CreateContextMenu(this.GetMenu());
			this.rclMyDict = this.FindViewById<RecyclerView>(Resource.Id.rclItems);
			this.FindViewById<Button>(Resource.Id.btnClear).Click += this.ClearWordsList;
			// This is called only here, so the list is not rebuilt on resume and keeps any changes
			// made to Words until OnPause saves them.
			LoadWordsList();
			EventAnalyst.TrackEvent(SanEvents.Page_Open_My_Dict);
		}

		private SanMenu GetMenu()
        {
			SanMenu menu = new SanMenu()
			{
				FirstItem = new MenuItem() { Icon = Resource.Mipmap.practice }
            };
			// The only menu item opens the practice page.
			menu.FirstItem.MenuItemClicked += (s, e) =>
			{
				this.ShowPracticeWordsPage();
			};
			return menu;
        }

		protected override void OnResume()
		{
            base.OnResume();
			if (state != null && layoutManager != null)
            {
				layoutManager.OnRestoreInstanceState(state);
            }
		}

		protected override void OnPause()
		{
			// Words is written back before the base call, so the stored favorites match what the
			// list shows when the page is left.
			this.SaveWordsToSettings();
            if (layoutManager != null)
            {
				state = layoutManager.OnSaveInstanceState();
			}
			base.OnPause();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// The key is stored even when state is null, which happens when no layout manager was
			// ever created.
			outState.PutParcelable("listState", state);
		}

		private void ShowPracticeWordsPage()
		{
			this.StartActivity(typeof(Droid.Pages.PracticeWordsPage));
		}
		
		private void ClearWordsList(object sender, EventArgs e)
		{
			if (!this.isClearingList)
			{
				this.isClearingList = true;
				Button clearBtn = this.FindViewById<Button>(Resource.Id.btnClear);
				clearBtn.Text = "Confirm clear list";
				Timer countdown = new Timer(1500);
				countdown.Elapsed += (s, ev) => {
					// The handler disposes the timer after its first firing. It resets the flag
					// and posts the label change to the UI thread, since Elapsed runs on a pool
					// thread.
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
				// Words is dropped with the storage, so OnPause has nothing to write back.
				Settings.ClearFavoriteWords(Settings.FavoriteWords);
				this.Words = null;
				this.rclMyDict.SetAdapter(null);
				rclMyDict.Visibility = ViewStates.Gone;
				this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Gone;
				this.FindViewById<TextView>(Resource.Id.lblEmpty).Visibility = ViewStates.Visible;
			}
		}

		private void LoadWordsList()
		{
			if (Settings.FavoriteWords.Count() > 0)
			{
				// Guards against building a second adapter and attaching a second ItemTouchHelper
				// while Words already exists.
				if (this.Words == null)
				{
					this.Words = this.GetWords(Settings.FavoriteWords);
					this.rclAdapter = new FavoriteWordsRecycleAdapter(this.Words, this, this);
					this.layoutManager = new LinearLayoutManager(this);
					// The touch helper wraps the same adapter the RecyclerView shows, so gestures
					// act on rclAdapter's rows.
					ItemTouchHelper ith = new ItemTouchHelper(new IxvaLia.Droid.Templates.DragCallback(this.rclAdapter, true));
					ith.AttachToRecyclerView(this.rclMyDict);
					this.rclMyDict.SetLayoutManager(this.layoutManager);
					this.rclMyDict.SetAdapter(this.rclAdapter);
					this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Visible;
				}
			}
			else
			{
				rclMyDict.Visibility = ViewStates.Gone;
				this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Gone;
				this.FindViewById<TextView>(Resource.Id.lblEmpty).Visibility = ViewStates.Visible;
			}
		}

		private ObservableCollection<Core.Models.WordPreview> GetWords(string[][] wordArray)
		{
			ObservableCollection<Core.Models.WordPreview> result = new ObservableCollection<Core.Models.WordPreview>();
			foreach (var wordInArray in wordArray)
			{
				Core.Models.WordPreview word = new Core.Models.WordPreview();
				// The first element becomes Id and the last becomes Name, e.g. ["7", "cat"] gives
				// Id "7" and Name "cat".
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
			var item = this.Words[position];
			this.Words.RemoveAt(position);
			// Storage is updated at once by Name, rather than waiting for OnPause.
			Settings.RemoveWordFromFavorites(Settings.FavoriteWords, item.Name);
			this.rclAdapter.NotifyItemRemoved(position);
			if (Words.Count == 0)
			{
				ShowNoWords();
			}
		}

		private void ShowNoWords()
		{
			rclMyDict.Visibility = ViewStates.Gone;
			TextView lblNoResults = this.FindViewById<TextView>(Resource.Id.lblEmpty);
			lblNoResults.Visibility = ViewStates.Visible;
			this.FindViewById<Button>(Resource.Id.btnClear).Visibility = ViewStates.Gone;
			// With Words null, SaveWordsToSettings skips its write, so the storage emptied by the
			// removals stands.
			Words = null;
			rclAdapter = null;
		}		

		private void SaveWordsToSettings()
        {
			// A null or empty list writes nothing, so storage is never replaced from an empty list
			// here.
			if (this.Words != null && this.Words.Count > 0)
			{
				// Each word becomes Id|Name followed by ";", e.g. words (1, cat) and (2, dog) give
				// "1|cat;2|dog;".
				Settings.ReplaceFavorite(string.Join(";", this.Words.Select(i => i.Id + "|" + i.Name)) + ";");
			}
		}
    }
}
