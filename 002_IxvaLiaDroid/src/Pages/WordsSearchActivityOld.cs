/*
 * Runs a dictionary search screen. Text typed into the search field can be corrected by a
 * keyboard-assist routine, is debounced, and is sent on a pool thread to a words or grammar
 * service; the results are bound to a RecyclerView. Every path that starts a search goes through
 * StartSearchTask, which cancels the one shared CancellationTokenSource before creating a new one,
 * so only the newest search survives. Search and the Get*Async helpers report results, loading
 * state and connection problems back through RunOnUiThread. Direction, mode, list contents and
 * dialog visibility are saved to the Bundle, with the lists as JSON, and restored after
 * recreation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Animation;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Net;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using AndroidX.RecyclerView.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Services;
using IxvaLia.Droid.Templates;
using NorraZo.Core.Models;
using NorraZo.Core.Services;
using MessageService = IxvaLia.Core.Services.MessageService;

namespace IxvaLia.Droid.Pages
{
	[Activity(MainLauncher = false)]
	public class WordsSearchActivityOld : BaseActivityOld, IOnRecyclerItemListener, View.IOnTouchListener
    {
        /// <summary>
        /// Stays in step with the Strict and NonStrict buttons.
        /// </summary>
        bool strictSearch = true;
	    /// <summary>
	    /// True only in the DevaEng direction. It selects the shorter debounce delay and lets the
	    /// chosen mode decide which search runs; when false, Search always asks for a non-strict
	    /// word list.
	    /// </summary>
	    bool instantSearch = true;
        /// <summary>
        /// Chooses between the word-list searches and the base-forms search. It is saved as its
        /// enum name and parsed back on restore.
        /// </summary>
        SearchMode mode;
	    TranslationDirection direction;
        /// <summary>
        /// Horizontal slide, in pixels, for a long-pressed list row: one sixth of the screen width,
        /// so a 1080 px screen gives 180.
        /// </summary>
        int listUnTouchArea;
        /// <summary>
        /// Measured height of the network status bar. It stays 0 until GetNetworkStatusViewHeight
        /// sees a laid-out height and is the end point of the banner animations.
        /// </summary>
        int networkStatusHeight;
        /// <summary>
        /// Text of the last handled change. A search starts only when the field differs from it or
        /// is empty.
        /// </summary>
        string previousRequest = "";
        /// <summary>
        /// One-shot analytics flags. ShowEntryOnPage sets them after the first tracked event, and
        /// GetWordsAsync or GetBaseFormsAsync clear them when a new search runs.
        /// </summary>
        bool trackedReverse;
        bool trackedBaseForms;
        bool isLoading;

        /// <summary>
        /// Shared by every search and page load. Each new request cancels the current source and
        /// replaces it, so a load-more request also cancels a pending debounce.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Last search started by StartSearchTask. Nothing here awaits it, so cancellation goes
        /// only through the token.
        /// </summary>
        Task searchTask;

        // UI elements.
        RecyclerView rclWords;
	    EditText searchField;
	    ImageButton btnSearch;
	    ToggleButton tglBtnMode;
	    RecyclerView.Adapter recyclerAdapter;

	    LinearLayoutManager layoutManager;
	    ObservableCollection<WordPreview> words;
	    ObservableCollection<WordPreview> Words
	    {
		    // Created on first read so callers never see null, even before any results arrive or
		    // after a restore.
		    get { return words ?? (words = new ObservableCollection<WordPreview>()); }
		    set => words = value;
	    }
	    /// <summary>
	    /// Scroll position saved from layoutManager in OnPause and written into the Bundle, so the
	    /// list can go back to the same place.
	    /// </summary>
	    IParcelable state;
	    InfiniteScrollListener infiniteListener;
	    RecyclerInfiniteScrollListener scrollListener;
	    ObservableCollection<SimpleGrammar> baseForms;
	    ObservableCollection<SimpleGrammar> BaseForms
	    {
		    get { return baseForms ?? (baseForms = new ObservableCollection<SimpleGrammar>()); }
		    set => baseForms = value;
	    }

	    WordsService wordsService;

	    WordsService WordsService
	    {
		    get { return wordsService ?? (wordsService = new WordsService()); }
		    set => wordsService = value;
	    }

        /// <summary>
        /// Besides storing the flag, the setter recolours the bar under the search field. It posts
        /// the change with RunOnUiThread because Search and GetMoreWords set it from pool threads.
        /// </summary>
        bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;

                RunOnUiThread(() =>
                {
                    if (isLoading)
                        barUnderSearch.SetBackgroundColor(Designer.Theme.LoadLineColor);
                    else
                        barUnderSearch.SetBackgroundColor(Color.ParseColor(noloadColorString));
                });

            }
	    }

		/// <summary>
		/// Total number of matches the paging logic compares against. OnLoadMore asks for more only
		/// while Words.Count is below it.
		/// </summary>
		public int TotalElements { get; private set; }

	    Button btnClear;
	    Toast toast;
	    Dialog dialog;
	    AlertDialog launchDialog;
        View barUnderSearch;
        const string loadColorString = "#018c39";
        const string noloadColorString = "#b7b7b7";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            // The theme must be applied before SetContentView so the inflated views pick it up.
            Designer.SetTheme(this);
			SetContentView(Resource.Layout.activityWordsSearch);
			CreateActionBar(this);
			CreateContextMenu(GetMenu());

            int screenWidth = Resources.DisplayMetrics.WidthPixels;
            // Integer division: a 1080 px wide screen gives 180.
            listUnTouchArea = screenWidth / 6;

            // Must run before FindAllViews, because the search field, search button and toggle
            // live in the panel inflated and inserted here.
            SetSearchPanel();

            FindAllViews();
            rclWords.SetOnTouchListener(this);

            if (Settings.Theme == SanTheme.Dark)
            {
                // The dark theme swaps the button background, and the padding is then set again at
                // 10 dp, since a new background drawable can replace the view's padding.
                btnSearch.SetBackgroundResource(Designer.Theme.ButtonBackground);


                float density = Resources.DisplayMetrics.Density;
                int padding = (int)(10 * density);

                btnSearch.SetPadding(padding, padding, padding, padding);

            }
            Designer.SetSearchfieldStyle(searchField);

            // Takes the mode from settings only on a fresh start. When the Bundle holds a mode,
            // OnRestoreInstanceState selects the button instead.
            if (savedInstanceState == null || !savedInstanceState.ContainsKey("searchMode"))
			{
				mode = Settings.SearchMode;

				var index = (int)mode;

				// The Gratis version has no non-strict search, so the stored setting goes back to
				// Strict and the toggle keeps its first button.
				if (VersionManager.VersionType == SanVersionType.Gratis && mode == SearchMode.NonStrict)
				{
					Settings.SearchMode = SearchMode.Strict;
					index = 0;
				}

				// Toggle buttons are numbered from 1, so mode index 1 selects button 2. Index 0
				// leaves the default first button alone.
				if (index > 0)
					tglBtnMode.SetSelectedButton(index + 1);
			}

		    // Handlers are attached after the initial toggle selection above, so that selection
		    // does not trigger a search.
		    SetEvents();

			// On recreation the direction comes from the Bundle in OnRestoreInstanceState, so the
			// default is applied only on a fresh start.
			if (savedInstanceState == null)
			{
				direction = TranslationDirection.DevaEng;
			    SetSearchButton();
			}

			// WakeUpServer clears this extra once its request finishes, so later recreations of
			// the activity skip the warm-up call.
			if(Intent.GetBooleanExtra("isStart", true))
			    WakeUpServer();

		    // The flag is cleared before the dialog is shown, so the dialog and the analytics
		    // event happen once per install.
		    if (Settings.FirstLaunch)
		    {
		        EventAnalyst.TrackEvent(SanEvents.FirstLaunch);
		        Settings.FirstLaunch = false;
                ShowFirstLaunchMenu();
		    }
        }

        /// <summary>
        /// Inflates the wider or extra-wide search panel according to the version type. It inserts
        /// the panel at index 1 of the search-box root, with 10 dp side margins and an 8 dp top
        /// margin.
        /// </summary>
        void SetSearchPanel()
        {
            View searchPanelLayout = null;

            if (VersionManager.VersionType == SanVersionType.Pro)
                searchPanelLayout = this.LayoutInflater.Inflate(Resource.Layout.panelSearchBoxExtraWide, null);
            else
                searchPanelLayout = this.LayoutInflater.Inflate(Resource.Layout.panelSearchBoxWide, null);

            var root = FindViewById<LinearLayout>(Resource.Id.llSearchboxRoot);
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            float density = Resources.DisplayMetrics.Density;
            int padding = (int)(density * 10);
            int paddingMargin = (int)(density * 8);
            layoutParams.SetMargins(padding, paddingMargin, padding, 0);
            searchPanelLayout.LayoutParameters = layoutParams;
            // Index 1 places the panel after the root's first child rather than at the end.
            root.AddView(searchPanelLayout, 1);

        }

        void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            // The banner is updated only when its state disagrees with the connection. Connected
            // with the "no connection" banner shown gives true ^ false = true. Offline with no
            // banner gives false ^ true = true. The two matching cases give false and are ignored.
            if (ConnectionService.IsConnected ^ !this.ShownNoConnection)
                SetConnectionStatusMessage(true);
        }

        /// <summary>
        /// Colours and labels the status bar, then animates its height between 0 and
        /// networkStatusHeight. With animated false the duration is 0, which applies the final
        /// state at once, as GetNetworkStatusViewHeight needs.
        /// </summary>
        void SetConnectionStatusMessage(bool animated)
        {
            var layout = FindViewById<FrameLayout>(Resource.Id.flStatusBar);
            var message = FindViewById<TextView>(Resource.Id.txtStatusMessage);

            if (ConnectionService.IsConnected)
            {
                layout.SetBackgroundColor(Color.ParseColor("#55bb00"));
                message.Text = "Network is available";
                ShownNoConnection = false;

                // The green "available" state stays visible for 600 ms before it collapses over
                // 350 ms.
                layout.PostDelayed(() =>
                {
                    ValueAnimator valueAnimator = ValueAnimator.OfInt(new[] { networkStatusHeight, 0 });
                    valueAnimator.AddUpdateListener(new HeightReducerAnimation(layout));
                    if (animated)
                        valueAnimator.SetDuration(350);
                    else
                        valueAnimator.SetDuration(0);
                    valueAnimator.AnimationEnd += (s, ev) =>
                    {
                        layout.Visibility = ViewStates.Gone;

                        // A query left without results while the network was down (no adapter and
                        // nothing loading) is retried once the banner has gone.
                        if (!string.IsNullOrWhiteSpace(searchField.Text) && rclWords.GetAdapter() == null &&
                            !IsLoading)
                            StartSearchTask();
                    };
                    valueAnimator.Start();
                }, 600);
            }
            else
            {
                layout.SetBackgroundColor(Color.ParseColor("#ff4444"));
                message.Text = "Network is unreachable";
                // Going offline ends any loading indicator, since the running request cannot
                // finish normally.
                IsLoading = false;
                ShownNoConnection = true;

                ValueAnimator valueAnimator = ValueAnimator.OfInt(new[] { 0, networkStatusHeight});
                valueAnimator.AddUpdateListener(new HeightReducerAnimation(layout));
                if (animated)
                    valueAnimator.SetDuration(250);
                else
                    valueAnimator.SetDuration(0);
                // The bar is made visible when the animation starts, so it can grow from height 0.
                valueAnimator.AnimationStart += (s, ev) =>
                {
                    layout.Visibility = ViewStates.Visible;
                };
                valueAnimator.Start();
            }
        }

        SanMenu GetMenu()
        {
            SanMenu menu = new SanMenu
            {
                FirstItem = new MenuItem { Icon = Resource.Drawable.iconMenu },
                SecondItem = new MenuItem { Icon = Designer.Theme.DevaEngIcon }
            };

            // The first action-bar item opens the main menu. The second item switches the
            // translation direction and shows its current icon.
            menu.FirstItem.MenuItemClicked += OpenMainMenu;
            menu.SecondItem.MenuItemClicked += ChangeTransDirection;
            return menu;
        }

	    /// <summary>
	    /// Switches between DevaEng and EngDeva. It swaps the icon, shows or hides the mode toggle,
	    /// and sets instantSearch to match. The pending search is cancelled, the list is cleared,
	    /// and the current text is searched again in the new direction.
	    /// </summary>
	    void ChangeTransDirection(object sender, EventArgs e)
		{
			HideToast();

			if (direction == TranslationDirection.DevaEng)
			{
                ActionBar.Menu.SecondItem.Icon = Designer.Theme.EngDevaIcon;
				direction = TranslationDirection.EngDeva;
                // The reverse direction has no strict or base-forms modes, so the toggle is hidden
                // and searches use the longer debounce.
                tglBtnMode.Hide();
				instantSearch = false;
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Cancel();

                if (!string.IsNullOrWhiteSpace(searchField.Text))
                    StartSearchTask();
			    // In this branch the search is started before the list is cleared. Any exception
			    // from the clear is only written to debug output.
			    try
			    {
			        ClearWordsList();
			    }
			    catch (Exception ex)
			    {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
			    }
			}
			else
			{
                ActionBar.Menu.SecondItem.Icon = Designer.Theme.DevaEngIcon;
				direction = TranslationDirection.DevaEng;

				tglBtnMode.Show();
			    instantSearch = true;
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Cancel();
				// Here the list is cleared first and the search started afterwards.
				ClearWordsList();
			    if (!string.IsNullOrWhiteSpace(searchField.Text))
			        StartSearchTask();
			}

			SetSearchButton();
        }

	    void OpenMainMenu(object sender, EventArgs e)
		{
			HideToast();
			HideKeyboard(searchField);
			ShowMenuDialog();
		}

	    /// <summary>
	    /// Persists everything OnRestoreInstanceState reads back. Lists are written as JSON strings
	    /// only when they have items, and the old keys are removed otherwise, so an empty list is
	    /// not restored.
	    /// </summary>
	    protected override void OnSaveInstanceState(Bundle outState)
	    {
			base.OnSaveInstanceState(outState);

			// The direction is stored as its integer value, and restore maps 0 to DevaEng and
			// anything else to EngDeva.
			int d = (int)direction;
            outState?.PutInt("direction", d);

            if (!(Words is null) && Words.Count > 0)
            {
	            string serializedWords = JsonConvert.SerializeObject(Words);
	            outState?.PutString("words", serializedWords);
            }
            else
                outState?.Remove("words");

            if (!(BaseForms is null) && BaseForms.Count > 0)
            {
	            var serializedBaseForms = JsonConvert.SerializeObject(BaseForms);
	            outState?.PutString("baseForms", serializedBaseForms);
            }
            else
                outState?.Remove("baseForms");

	        outState?.PutString("searchMode", mode.ToString());
	        // Stores the scroll state captured in OnPause, which runs before this method.
	        outState?.PutParcelable("listState", state);

			// The keys are written only while a dialog is open; restore checks only whether the
			// key exists.
			if (dialog != null && dialog.IsShowing)
				outState?.PutBoolean("isMenuShown", true);

	        if (launchDialog != null && launchDialog.IsShowing)
		        outState?.PutBoolean("isLaunchMenuShown", true);

            outState?.PutBoolean("shownNoConnection", ShownNoConnection);
            // If a search was running, restore starts it again.
            outState?.PutBoolean("wasLoading", IsLoading);
            outState?.PutInt("totalWords", TotalElements);
        }

	    /// <summary>
	    /// Restores state in this order: direction, mode toggle, scroll state, dialogs, search
	    /// text, total count, list contents, banner flag, and finally the interrupted search.
	    /// </summary>
	    protected override void OnRestoreInstanceState(Bundle savedInstanceState)
	    {
            if (savedInstanceState.ContainsKey("direction"))
			{
                int index = savedInstanceState.GetInt("direction");
				direction = index == 0 ? TranslationDirection.DevaEng : TranslationDirection.EngDeva;
                if (direction == TranslationDirection.EngDeva)
                {
                    instantSearch = false;
                    ActionBar.Menu.SecondItem.Icon = Designer.Theme.EngDevaIcon;
                    // A toggle that has not been laid out yet has height 0. The collapse then
                    // waits for HeightChanged, because a height set now would be overwritten by
                    // layout.
                    if (tglBtnMode.Height == 0)
                    {
                        tglBtnMode.HeightChanged += HideToggleButton;
                    }
                    else
                    {
                        tglBtnMode.LayoutParameters.Height = 0;
                    }
                }
                SetSearchButton();
			}

			if (savedInstanceState.ContainsKey("searchMode"))
			{
                // A value that fails to parse leaves mode at the enum's default.
                Enum.TryParse(savedInstanceState.GetString("searchMode"), out mode);
                var index = (int) mode;
				// The click handlers stay detached while the selection is set, so a click event
				// raised by SetSelectedButton does not clear the list or start a search. They are
				// reattached right after.
				tglBtnMode.LeftButtonClick -= StrictSearchButton_Click;

				if (tglBtnMode.ButtonNumber == 3) tglBtnMode.CenterButtonClick -= NonStrictSearchButton_Click;
				tglBtnMode.RightButtonClick -= BaseFormsButton_Click;
				tglBtnMode.SetSelectedButton(index + 1);

                tglBtnMode.LeftButtonClick += StrictSearchButton_Click;

                if (tglBtnMode.ButtonNumber == 3) tglBtnMode.CenterButtonClick += NonStrictSearchButton_Click;

                tglBtnMode.RightButtonClick += BaseFormsButton_Click;
			}
			if (savedInstanceState.ContainsKey("listState"))
			{
                var tempState = savedInstanceState.GetParcelable("listState");

                // Only a LinearLayoutManager saved state is accepted, because
                // layoutManager.OnRestoreInstanceState expects that type.
                if (tempState != null && tempState is LinearLayoutManager.SavedState)
                    state = tempState;
			}
			if (savedInstanceState.ContainsKey("isMenuShown"))
			{
				ShowMenuDialog();
			}
            if (savedInstanceState.ContainsKey("isLaunchMenuShown"))
            {
                ShowFirstLaunchMenu();
            }
            // The base call restores the EditText's text, which would fire TextChanged and start a
            // search. The handler is detached around it for that reason.
            searchField.TextChanged -= SearchField_TextChanged;
			base.OnRestoreInstanceState(savedInstanceState);
            searchField.TextChanged += SearchField_TextChanged;

            TotalElements = savedInstanceState.GetInt("totalWords", 0);

	        // Words take precedence. Base forms are restored only when no word list was saved, and
	        // at most one adapter is set.
	        if (savedInstanceState.ContainsKey("words"))
	        {
				var words = JsonConvert.DeserializeObject<ObservableCollection<WordPreview>>(savedInstanceState.GetString("words"));
		        if (words != null && words.Count > 0)
		        {
			        Words = words;
					SetRecyclerAdapter(Words, null);
                }
			}
			else if (savedInstanceState.ContainsKey("baseForms"))
	        {
				var bForms = JsonConvert.DeserializeObject<ObservableCollection<SimpleGrammar>>(savedInstanceState.GetString("baseForms"));
		        if (bForms != null && bForms.Count > 0)
		        {
			        BaseForms = bForms;
			        SetRecyclerAdapter(null, BaseForms);
		        }
	        }

	        // layoutManager exists only when SetRecyclerAdapter ran above, so the scroll position
	        // is restored only when a list was rebuilt.
	        if (!(state is null))
                if (!(layoutManager is null))
                    layoutManager.OnRestoreInstanceState(state);
            if (savedInstanceState.ContainsKey("shownNoConnection"))
                ShownNoConnection = savedInstanceState.GetBoolean("shownNoConnection", false);

            // A search that was in progress when the activity was destroyed is started again with
            // the restored text.
            if (savedInstanceState.ContainsKey("wasLoading") && savedInstanceState.GetBoolean("wasLoading"))
                StartSearchTask();
        }

		protected override void OnStop()
		{
			base.OnStop();
		}

		/// <summary>
		/// Events are detached so static services and settings keep no reference to this destroyed
		/// activity. The cancel stops any pending search callbacks.
		/// </summary>
		protected override void OnDestroy()
		{
			UnsetEvents();
		    if(cancellationTokenSource != null)
                cancellationTokenSource.Cancel();
			base.OnDestroy();
		}

		/// <summary>
		/// Builds the main menu dialog, or reuses the one already showing, and shows it. Every
		/// entry that opens another page first removes the cancel handler, so OnDialogDismissed
		/// does not reopen the keyboard over the new page.
		/// </summary>
		void ShowMenuDialog()
        {
			if (dialog == null || !dialog.IsShowing)
			{
				dialog = new Dialog(this);

				dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

                View dialogLayout = LayoutInflater.Inflate(Resource.Layout.dialogMainMenu, null);

				var btnWotd = dialogLayout.FindViewById<Button>(Resource.Id.btnWotd);
				var btnHistory = dialogLayout.FindViewById<Button>(Resource.Id.btnHistory);
				var btnMyDict = dialogLayout.FindViewById<Button>(Resource.Id.btnMyDict);
				var btnPractice = dialogLayout.FindViewById<Button>(Resource.Id.btnPractice);
				var btnRandom = dialogLayout.FindViewById<Button>(Resource.Id.btnRandomWord);
				var btnSettings = dialogLayout.FindViewById<Button>(Resource.Id.btnSettings);
				var btnBuyFull = dialogLayout.FindViewById<Button>(Resource.Id.btnBuyFull);
				var btnAbout = dialogLayout.FindViewById<Button>(Resource.Id.btnAbout);

                // All menu buttons get one width: 1.5 times the measured text width of the
                // practice button's label. A 120 px wide label gives 180 px buttons.
                Rect bounds = new Rect();
			    Paint textPaint = btnPractice.Paint;
			    var text = btnPractice.Text;
			    textPaint.GetTextBounds(text, 0, text.Length, bounds);
                int textWidth = (int)(bounds.Width() * 1.5);

                btnWotd.SetWidth((textWidth));
                btnHistory.SetWidth(textWidth);
                btnMyDict.SetWidth(textWidth);
                btnPractice.SetWidth(textWidth);
                btnRandom.SetWidth(textWidth);
                btnSettings.SetWidth(textWidth);
                btnBuyFull.SetWidth(textWidth);
                btnAbout.SetWidth(textWidth);


			    btnWotd.Click += delegate
			    {
			        ShowToast("Wait for it ;)");
			    };

                // When history storage is off, the history button is hidden rather than disabled.
                if (Settings.StoreHistory)
                {
                    btnHistory.Click += delegate {

                        HideToast();
                        StartActivity(typeof(HistoryPage));
                        dialog.CancelEvent -= OnDialogDismissed;
                        dialog.Hide();
                        dialog.Dismiss();
                    };
                }
                else
                {
                    btnHistory.Visibility = ViewStates.Gone;
                }

                // Only the Pro version opens the personal dictionary and practice pages and hides
                // their badges. Otherwise those buttons only show a toast.
                if (VersionManager.VersionType == SanVersionType.Pro)
				{
				    dialogLayout.FindViewById<ImageView>(Resource.Id.imWotdBadge).Visibility = ViewStates.Gone;
                    btnMyDict.Click += delegate {
                        HideToast();
                        StartActivity(typeof(MyDictPage));
                        dialog.CancelEvent -= OnDialogDismissed;
                        dialog.Hide();
                        dialog.Dismiss();
					};
					dialogLayout.FindViewById<ImageView>(Resource.Id.imPracticeBadge).Visibility = ViewStates.Gone;
                    btnPractice.Click += delegate {
						HideToast();
				        StartActivity(typeof(PracticeWordsPage));
				        dialog.CancelEvent -= OnDialogDismissed;
				        dialog.Hide();
                        dialog.Dismiss();
				    };
                }
				else
				{
					btnMyDict.Click += delegate {
						ShowToast("Available only in Pro version");
					};
                    btnPractice.Click += delegate
					{
						ShowToast("Available only in Pro version");
					};
                }

                // The random word entry leaves the dialog open, unlike the other entries that
                // navigate.
                btnRandom.Click += delegate {
                    HideToast();
			        Intent nextWord = new Intent(this, typeof(WordArticlesActivity));
			        nextWord.PutExtra("random", true);
			        StartActivity(nextWord);
			        EventAnalyst.TrackEvent(SanEvents.RandomWord);

                };
				btnSettings.Click += delegate {
					HideToast();
					StartActivity(typeof(SettingsActivity));
					dialog.CancelEvent -= OnDialogDismissed;
					dialog.Hide();
                    dialog.Dismiss();
				};

				if (VersionManager.VersionType == SanVersionType.Gratis)
				{
                    btnBuyFull.Click += delegate
					{
						HideToast();
						try
						{
							// If no app handles the store URI, ActivityNotFoundException falls
							// back to opening the web page.
							StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=dramenex.IxvaLiaPro")));
						}
						catch (ActivityNotFoundException)
						{
							StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=dramenex.IxvaLiaPro")));
						}
						dialog.CancelEvent -= OnDialogDismissed;

						dialog.Hide();
                        dialog.Dismiss();
					};
				}
				else
				{
                    btnBuyFull.Visibility = ViewStates.Gone;
				}

				btnAbout.Click += delegate {
					HideToast();
					StartActivity(typeof(AboutActivity));
					dialog.CancelEvent -= OnDialogDismissed;

					dialog.Hide();
                    dialog.Dismiss();
				};
                dialog.SetContentView(dialogLayout);
			}

			// Removing the handler before adding it keeps a reused dialog at one subscription.
			dialog.CancelEvent -= OnDialogDismissed;
			dialog.CancelEvent += OnDialogDismissed;
			dialog.Show();
		}

        /// <summary>
        /// One-shot handler. It collapses the toggle once it has a real height, then unsubscribes
        /// itself.
        /// </summary>
        void HideToggleButton(object sender, EventArgs e)
        {
            tglBtnMode.LayoutParameters.Height = 0;
            tglBtnMode.HeightChanged -= HideToggleButton;
        }

	    protected override void OnResume()
	    {
			base.OnResume();
			// The extra defaults to true and is removed after use, so only the resume right after
			// ThemeChanged skips the keyboard.
			if (Intent.GetBooleanExtra("needShowKeyboard", true))
			{
				if (dialog == null || !dialog.IsShowing)
				{
					ShowKeyboard(searchField);
				}
			}
			Intent.RemoveExtra("needShowKeyboard");

			// The status bar height is measured once, at its first layout with a positive height.
			if (networkStatusHeight == 0)
			{
				FindViewById<FrameLayout>(Resource.Id.flStatusBar).LayoutChange += GetNetworkStatusViewHeight;
			}
			AppEventsLogger.ActivateApp(Application);
        }

	    /// <summary>
	    /// Sends an empty-query word-list request in the background before the user searches. The
	    /// catch covers only the setup; the request itself runs inside Task.Run.
	    /// </summary>
	    void WakeUpServer()
        {
            try
            {
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Cancel();

                cancellationTokenSource = new CancellationTokenSource();
                var wordsService = new WordsService();

                Task.Run(async () =>
                {
                    await wordsService.GetWordsList("", "Monier", 0, 30, "exact", cancellationTokenSource.Token);
                    // Clearing isStart on the intent stops OnCreate from repeating the call when
                    // the activity is recreated.
                    RunOnUiThread(() => Intent.PutExtra("isStart", false));
                });
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// LayoutChange handler. The first layout with a positive height records
        /// networkStatusHeight, hides the bar, unsubscribes, and applies the current connection
        /// state without animation.
        /// </summary>
        void GetNetworkStatusViewHeight(object s, View.LayoutChangeEventArgs e)
		{
			if ((s as FrameLayout).Height > 0)
			{
				var view = s as FrameLayout;
				networkStatusHeight = view.Height;

				view.Visibility = ViewStates.Gone;
				view.LayoutChange -= GetNetworkStatusViewHeight;

                SetConnectionStatusMessage(false);
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
            HideToast();
			HideKeyboard(searchField);
			// The scroll position is captured here so OnSaveInstanceState and a later restore can
			// use it.
			if (layoutManager != null)
			    state = layoutManager.OnSaveInstanceState();
		}

		/// <summary>
		/// Long-press toggles a row between its normal place and a slide of listUnTouchArea + 1
		/// pixels that reveals the dictionary icon and divider. The adapter's Swipes array keeps
		/// the state by position. It is skipped for base-forms results in the DevaEng direction.
		/// </summary>
		void List_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			if (mode == SearchMode.BaseForms && direction != TranslationDirection.EngDeva) return;

		    var textView = e.View.FindViewById<TextView>(Resource.Id.main);
		    var listLayout = e.View.FindViewById<FrameLayout>(Resource.Id.flListItem);
		    var imgDict = e.View.FindViewById<ImageView>(Resource.Id.imDict);
            View viewDivider = e.View.FindViewById<View>(Resource.Id.viewDivider);
		    var list = (sender as ListView).Adapter as WordsSearchListAdapter;

			// TranslationX 0 means the row is not slid yet. The icon appears only after the 300 ms
			// slide ends, and hides at once when sliding back.
			if (listLayout.TranslationX == 0)
			{
				listLayout.Animate().TranslationX(listUnTouchArea + 1).SetDuration(300).WithEndAction(new Java.Lang.Runnable(() =>
				{
					imgDict.Visibility = ViewStates.Visible;
                    viewDivider.Visibility = ViewStates.Visible;
                })).Start();
				list.Swipes[e.Position] = true;
			}
			else
			{
				imgDict.Visibility = ViewStates.Gone;
                viewDivider.Visibility = ViewStates.Gone;
                listLayout.Animate().TranslationX(0).SetDuration(300).Start();
				list.Swipes[e.Position] = false;
			}
		}

        /// <summary>
        /// Clears both result collections and detaches the adapter. Other code takes a null adapter
        /// to mean "no results shown".
        /// </summary>
        void ClearWordsList()
        {
            infiniteListener = null;
            Words.Clear();
            BaseForms.Clear();
            rclWords.SetAdapter(null);
        }

        void FindAllViews()
		{
            rclWords = FindViewById<RecyclerView>(Resource.Id.recycleList);
			searchField = FindViewById<EditText>(Resource.Id.etSearchQuery);
			btnSearch = FindViewById<ImageButton>(Resource.Id.btnSearch);
			tglBtnMode = FindViewById<ToggleButton>(Resource.Id.tglBtnMode);
		}

        /// <summary>
        /// Must run after FindAllViews. UnsetEvents detaches only part of these; the toggle
        /// handlers are not included.
        /// </summary>
        void SetEvents()
		{
		    searchField.TextChanged += SearchField_TextChanged;
			Settings.SettingsChanged += SettingsChanged;
            Settings.ThemeChanged += ThemeChanged;
			searchField.Touch += SearchField_Touch;
			btnSearch.Click += BtnSearch_Click;

			tglBtnMode.LeftButtonClick += StrictSearchButton_Click;
			// The centre handler exists only on the three-button toggle, which has a non-strict
			// option.
			if (tglBtnMode.ButtonNumber == 3)
				tglBtnMode.CenterButtonClick += NonStrictSearchButton_Click;
			tglBtnMode.RightButtonClick += BaseFormsButton_Click;

            ConnectionService.ConnectionStatusChanged += OnConnectionStatusChanged;
		}

	    /// <summary>
	    /// The base-forms search always starts, with no dictionary-setting check.
	    /// </summary>
	    void BaseFormsButton_Click(object sender, EventArgs e)
	    {
	        mode = SearchMode.BaseForms;
			ClearWordsList();

            StartSearchTask();
	    }

	    void NonStrictSearchButton_Click(object sender, EventArgs e)
	    {
	        mode = SearchMode.NonStrict;
            if (strictSearch)
                strictSearch = false;
	        ClearWordsList();

	        // A word search starts only when at least one dictionary is enabled; otherwise the
	        // list is just cleared.
	        if (Settings.IsAnyDictionary)
	            StartSearchTask();
	    }

	    void StrictSearchButton_Click(object sender, EventArgs e)
	    {
	        mode = SearchMode.Strict;
	        if (strictSearch == false)
	            strictSearch = true;
	        ClearWordsList();

	        if (Settings.IsAnyDictionary)
	            StartSearchTask();
	    }

	    /// <summary>
	    /// Animates the button down to 95% and back, 100 ms each way, with the pressed background
	    /// during the return. The search starts only when the second animation ends, so it runs
	    /// about 200 ms after the tap.
	    /// </summary>
	    void BtnSearch_Click(object sender, System.EventArgs e)
	    {
	        ImageButton button = sender as ImageButton;

	        float density = Resources.DisplayMetrics.Density;
	        int padding = (int)(10 * density);

            button.Animate().ScaleX(0.95f).ScaleY(0.95f).SetDuration(100).WithEndAction(new Java.Lang.Runnable(() => {
                button.SetBackgroundResource(Designer.Theme.ButtonBackgroundPressed);
                button.SetPadding(padding, padding, padding, padding);

                button.Animate().ScaleX(1).ScaleY(1).SetDuration(100).WithEndAction(new Java.Lang.Runnable(() => {
                    button.SetBackgroundResource(Designer.Theme.ButtonBackground);
                    button.SetPadding(padding, padding, padding, padding);
                    StartSearchTask();
                })).Start();
            })).Start();


	    }

		/// <summary>
		/// A touch on the right compound padding, the clear icon area, is consumed. Its release
		/// empties the list and the text. Any other release shows the keyboard and moves the caret
		/// past the listed combining characters, so it never lands inside a character cluster.
		/// </summary>
		void SearchField_Touch(object sender, View.TouchEventArgs e)
		{
			int touchPosition;

			if (e.Event.Action == MotionEventActions.Down)
			{
				// Down in the clear area is consumed so the field does not also start its own
				// selection handling.
				if (e.Event.RawX >= (searchField.Right - searchField.CompoundPaddingRight))
				{
					System.Console.WriteLine("!!!Touch Down");
					e.Handled = true;
				}
				else
				{
					e.Handled = false;
				}
			}
			else if (e.Event.Action == MotionEventActions.Up)
			{
				if (e.Event.RawX >= (searchField.Right - searchField.CompoundPaddingRight))
				{
                    System.Console.WriteLine("backspace");
                    System.Console.WriteLine("!!!Touch Up");
					ClearWordsList();
					searchField.Text = "";
					e.Handled = true;
                }
                else
				{
					e.Handled = false;
				}

				ShowKeyboard(searchField);

				var touchX = e.Event.GetX(); // where first click starts
				var touchY = e.Event.GetY();
				// Character offset under the finger. The loop below may move it forward.
				touchPosition = (sender as EditText).GetOffsetForPosition(touchX, touchY);
			    int length = (searchField.Text.Length);

				System.Console.WriteLine("Start of touch. Position = " + touchPosition);
				try
				{
					while (true)
					{
						// The loop advances while a rule matches, stopping at the end of the text
						// or while a selection exists. Each step looks at the character at the
						// current position, or at the one before it.
						if (!searchField.HasSelection && !string.IsNullOrWhiteSpace(searchField.Text) && touchPosition < length)
						{
							if (searchField.Text[touchPosition] == 2366 || searchField.Text[touchPosition] == 2367 ||
								searchField.Text[touchPosition] == 2368 || searchField.Text[touchPosition] == 2369 ||
								searchField.Text[touchPosition] == 2370 || searchField.Text[touchPosition] == 2375 ||
								searchField.Text[touchPosition] == 2376 || searchField.Text[touchPosition] == 2379 ||
								searchField.Text[touchPosition] == 2380 || searchField.Text[touchPosition] == 2307)
							{
								System.Console.WriteLine("Next char diacritic. Adding 1");
								touchPosition++;
							}
							else if (searchField.Text[touchPosition] == 2381)
							{
							    // Code 2381 skips two positions when that stays within the text,
							    // otherwise one. With length 5, position 3 goes to 5 and position
							    // 4 goes to 5.
							    if (touchPosition + 2 <= length)
								{
									touchPosition += 2;
									System.Console.WriteLine("Next char viram. Adding 2");
								}
								else
								{
									touchPosition ++;
									System.Console.WriteLine("Next char viram. Adding 1");
								}
							}
							else if (touchPosition > 0 && searchField.Text[touchPosition - 1].Equals('्'))
							{
								System.Console.WriteLine("Previous char is viram. Adding 1");
								touchPosition++;
							}
							else
								break;
						}
						else
							break;
					}

					if (touchPosition <= searchField.Text.Length)
					{
						// Posted so it runs after the EditText's own touch handling, which would
						// otherwise place the caret itself.
						searchField.Post((() => searchField.SetSelection(touchPosition)));
						System.Console.WriteLine("Touch set at " + touchPosition);
					}
					else
						System.Console.WriteLine("Touch position not applied.");
				}
				catch (Exception ex)
				{
					HideToast();
					ExceptionManager.HandleException(ex);
				}
			}
			else
			{
				e.Handled = false;
			}
		}

        /// <summary>
        /// Mirrors SetEvents except for the toggle handlers, which belong to the toggle view
        /// itself.
        /// </summary>
        void UnsetEvents()
		{
            searchField.TextChanged -= SearchField_TextChanged;
			Settings.SettingsChanged -= SettingsChanged;
            Settings.ThemeChanged -= ThemeChanged;
			searchField.Touch -= SearchField_Touch;
			btnSearch.Click -= BtnSearch_Click;
            ConnectionService.ConnectionStatusChanged -= OnConnectionStatusChanged;
        }

        /// <summary>
        /// Any settings change reruns the current search so results reflect the new settings.
        /// </summary>
        void SettingsChanged()
        {
            StartSearchTask();
            EventAnalyst.TrackEvent(SanEvents.SettingChanged);
        }

        /// <summary>
        /// Handlers are detached before Recreate so the old instance stops reacting. The extra
        /// stops the new instance from showing the keyboard on its first resume.
        /// </summary>
        void ThemeChanged()
        {
            this.UnsetEvents();
            this.Recreate();
            this.Intent.PutExtra("needShowKeyboard", false);
            this.StartSearchTask();
        }

        /// <summary>
        /// Single entry point for searching. It cancels the current token first. An empty field, or
        /// an EngDeva query of 2 characters or fewer ("ab" is skipped, "abc" searches), just clears
        /// the list. Otherwise Search runs on a new task with a fresh token.
        /// </summary>
        async void StartSearchTask()
        {
            if (cancellationTokenSource != null)
                cancellationTokenSource.Cancel();
            if (string.IsNullOrWhiteSpace(searchField.Text))
            {
                ClearWordsList();
                IsLoading = false;
                return;
            }
            else if (direction == TranslationDirection.EngDeva && searchField.Text.Length <= 2)
            {
                ClearWordsList();
                IsLoading = false;
                return;
            }
            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;

            // The text, mode and instantSearch are captured now, so later edits do not change this
            // request; they start their own.
            searchTask = new Task(() => Search(searchField.Text, mode, instantSearch, token));
            searchTask.Start();

        }

		/// <summary>
		/// Keyboard assist corrects the character just typed, at SelectionStart - 1, then a search
		/// starts if the text changed. The handler unsubscribes while it edits, because setting
		/// Text would call it again.
		/// </summary>
		void SearchField_TextChanged(object sender, TextChangedEventArgs e)
		{
			int position;
			searchField.TextChanged -= SearchField_TextChanged;
			try
			{
				if (!searchField.HasSelection)
					if (Settings.KeyboardAssist)
					{
						int textLength = searchField.Text.Length;
						if (textLength > 0 && searchField.SelectionStart > 0)
						{
							position = searchField.SelectionStart - 1;
							char newChar = searchField.Text[position];

							var tempString = searchField.Text;
							// These marks are deleted wherever they are typed, and the caret stays
							// where they were.
							if (newChar.Equals('ॅ') || newChar.Equals('ॉ') || newChar.Equals('ॆ') || newChar.Equals('ॊ') || newChar.Equals('़') || newChar.Equals('॓') || newChar.Equals('॔'))
							{
								searchField.Text = searchField.Text.Remove(position, 1);
								searchField.SetSelection(position);
							}
							else if (position == 0 ||
										(textLength > 1 && searchField.SelectionStart > 1 && searchField.Text[searchField.SelectionStart - 2].Equals(' ')))
							{
								if (newChar.Equals('्') || newChar.Equals('ा') || newChar.Equals('ि') || newChar.Equals('ी')
									|| newChar.Equals('ु') || newChar.Equals('ू') || newChar.Equals('े') || newChar.Equals('ै') ||
									newChar.Equals('ो') || newChar.Equals('ौ') || newChar.Equals('ृ') || newChar.Equals('ॄ') ||
									newChar.Equals('ॢ') || newChar.Equals('ॣ') || newChar.Equals('ः') || newChar.Equals('ं')
									|| newChar.Equals('ँ'))
								{
									if (Settings.KeyboardAssist)
									{
										// Each listed sign typed at the start of the text or after
										// a space is replaced with the character paired with it in
										// its case, and the caret goes after it.
										switch (newChar)
										{
											case '्':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "अ");
												break;
											case 'ा':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "आ");
												break;
											case 'ि':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "इ");
												break;
											case 'ी':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ई");
												break;
											case 'ु':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "उ");
												break;
											case 'ू':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ऊ");
												break;
											case 'े':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ए");
												break;
											case 'ै':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ऐ");
												break;
											case 'ो':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ओ");
												break;
											case 'ौ':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "औ");
												break;
											case 'ृ':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ऋ");
												break;
											case 'ॄ':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ॠ");
												break;
											case 'ॢ':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ऌ");
												break;
											case 'ॣ':
												searchField.Text = tempString
													.Remove(position, 1).Insert(position, "ॡ");
												break;
											// These three marks are just removed. position is
											// lowered so that SetSelection(position + 1) puts the
											// caret back at the removed character's index.
											case 'ः':
											case 'ं':
											case 'ँ':
												searchField.Text = tempString
													.Remove(position, 1);
												position--;
												break;
										}

										searchField.SetSelection(position + 1);
									}
									else
									{
										searchField.Text = tempString.Remove(position, 1);
										searchField.SetSelection(position);
									}
								}
							}
							else if (textLength > 1 && TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position])) &&
							         TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position - 1])) ||
							         (textLength > 1 && searchField.Text[position - 1].Equals('ं') &&
							          TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position]))) ||
							         (textLength > 1 && searchField.Text[position - 1].Equals('ः') &&
							          TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position]))) ||
							         (textLength > 1 && TextService.devaVowels.Any(i => searchField.Text[position - 1].Equals(i)) &&
							          TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position]))))
							{
								searchField.Text = tempString.Remove(position, 1);
								searchField.SetSelection(position);
							}
						}

						// Assigns the text back to itself and restores the caret captured just
						// before, so the caret keeps its place.
						var selectionStart = searchField.SelectionStart;
						searchField.Text = searchField.Text;
						searchField.SetSelection(selectionStart);
					}
			}
            catch (Exception ex)
            {
                HideToast();
                ExceptionManager.HandleException(ex);
            }

            searchField.TextChanged += SearchField_TextChanged;

            // An unchanged non-empty text, such as one raised by a rewrite above, does not search
            // again. An empty text always goes through so the list is cleared.
            if (!searchField.Text.Equals(previousRequest) || string.IsNullOrEmpty(searchField.Text))
                StartSearchTask();

            previousRequest = searchField.Text;
        }

		/// <summary>
		/// Opens the article page for an entry. The id is passed only when present, since base
		/// forms have none. In EngDeva the searched text is also passed. Each search type sends its
		/// analytics event once, until a new search clears its flag.
		/// </summary>
		async void ShowEntryOnPage(string id, string name, string transcription)
		{
			HideToast();

			var nextWord = new Intent(this, typeof(WordArticlesActivity));

			if (!string.IsNullOrEmpty(id))
				nextWord.PutExtra("id", id);
			nextWord.PutExtra("name", name);

			if (direction == TranslationDirection.EngDeva)
			{
				nextWord.PutExtra("searchedWord", searchField.Text);
				if (!trackedReverse)
				{
				    trackedReverse = true;
                    EventAnalyst.TrackEvent(SanEvents.ReverseSearch);
				}
			}
			else if (direction == TranslationDirection.DevaEng && mode == SearchMode.BaseForms && !trackedBaseForms && !trackedBaseForms)
			{
			    trackedBaseForms = true;
                EventAnalyst.TrackEvent(SanEvents.BaseFormSearch);
			}

            StartActivity(nextWord);
		}

		/// <summary>
		/// Cancelling the menu returns focus and the keyboard to the search field.
		/// </summary>
		void OnDialogDismissed(object sender, EventArgs e)
		{
			HideToast();
			ShowKeyboard(searchField);
		}

        /// <summary>
        /// Runs off the UI thread. It marks loading, stops early when offline, and waits 350 ms
        /// (instant) or 850 ms as a debounce. A newer StartSearchTask cancels the token during the
        /// wait, ending this call through OperationCanceledException. Then it asks for the word
        /// list or the base forms.
        /// </summary>
        async void Search(string searchRequest, SearchMode mode, bool instantSearch, CancellationToken cancellationToken)
        {
            string TAG = this.Resources.GetString(Resource.String.tag_RunTime);
            WordsSet wordsSet = null;
            try
            {
                if (string.IsNullOrWhiteSpace(searchRequest))
                {
                    RunOnUiThread(() =>
                    {
                        ClearWordsList();
                    });
                }
                IsLoading = true;

                // With no connection the list is cleared and the banner is shown once, rather than
                // waiting for the request to fail.
                if (!ConnectionService.IsConnected)
                {
                    RunOnUiThread(() =>
                    {
                        if (!ShownNoConnection)
                            SetConnectionStatusMessage(true);
                        ClearWordsList();
                        IsLoading = false;

                    });
                    return;
                }
                Log.Info(TAG, "!Search starts for " + searchRequest);
                await Task.Delay(instantSearch ? 350 : 850, cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    Log.Info(TAG, "!Search cancelled for " + searchRequest);
                    return;
                }
                Log.Info(TAG, "!Search continues for " + searchRequest);

                // Without instant search (EngDeva) the mode is ignored and a non-strict word list
                // is requested.
                if (!instantSearch)
                    wordsSet = await GetWordsAsync(searchRequest, false, 0, cancellationToken);
                else
                    switch (mode)
                    {
                        case SearchMode.Strict:
                            wordsSet = await GetWordsAsync(searchRequest, true, 0, cancellationToken);
                            break;
                        case SearchMode.NonStrict:
                            wordsSet = await GetWordsAsync(searchRequest, false, 0, cancellationToken);
                            break;
                        case SearchMode.BaseForms:
                            await GetBaseFormsAsync(searchRequest, cancellationToken);
                            break;
                    }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (SocketException)
            {
                return;
            }
            if (wordsSet != null)
                Log.Info(TAG, "!Search finished for " + searchRequest);
        }

        /// <summary>
        /// Rebuilds the list from scratch: a new layout manager, and the old scroll listener and
        /// adapter removed. Words get the word adapter plus an infinite-scroll listener. Base forms
        /// get the grammar adapter with no paging. With both null, no adapter is set.
        /// </summary>
        void SetRecyclerAdapter(ObservableCollection<WordPreview> words, ObservableCollection<SimpleGrammar> grammarList)
        {
            recyclerAdapter = null;
            layoutManager = new LinearLayoutManager(this);
            var listener = new RecyclerInfiniteScrollListener(layoutManager);
            listener.LoadMore += OnLoadMore;

            rclWords.SetLayoutManager(null);
            rclWords.RemoveOnScrollListener(scrollListener);
            rclWords.SetAdapter(null);

            if (words != null)
            {
                recyclerAdapter = new WordSearchRecyclerAdapter(words, this);
                scrollListener = listener;
                // Only word results page, so only this branch keeps the listener where the next
                // call can remove it.
                rclWords.AddOnScrollListener(listener);
            }
            else if (grammarList != null)
            {
                recyclerAdapter = new BaseFormsRecyclerAdapter(grammarList, this);
            }

            rclWords.SetLayoutManager(layoutManager);
            rclWords.SetAdapter(recyclerAdapter);
        }

        /// <summary>
        /// Loads the next page while fewer items are shown than TotalElements. The page is the
        /// shown count divided by the page size, 30 for DevaEng and 21 for EngDeva, so 60 shown
        /// words request page 2.
        /// </summary>
        void OnLoadMore(object sender, EventArgs e)
        {
            int currentLength = Words.Count;
            if (currentLength < TotalElements)
            {
                int page = direction == TranslationDirection.DevaEng ? currentLength / 30 : currentLength / 21;
                GetMoreWords(page);
            }
        }

        /// <summary>
        /// Appends one page to Words. It is skipped while any load is running, and it cancels and
        /// replaces the shared token, which also stops a pending search. Every failure only resets
        /// IsLoading.
        /// </summary>
        public async void GetMoreWords(int page)
        {
            if (IsLoading) return;

                await Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        if (!new WordsService().IsConnected) return;
                        IsLoading = true;

                        if (cancellationTokenSource != null)
                            cancellationTokenSource.Cancel();

                        cancellationTokenSource = new CancellationTokenSource();
                        var token = cancellationTokenSource.Token;
                        // Paging keeps strictness only for instant search in Strict mode, so the
                        // next pages match the first one.
                        bool isStrict = instantSearch && this.mode == SearchMode.Strict;
                        var result = await GetWordsAsync(searchField.Text, isStrict, page, token);
                        IsLoading = false;
                        if (result != null)
							RunOnUiThread(() =>
                            {
                                // The collection is changed on the UI thread because the adapter
                                // reads it there.
                                foreach (var item in result.WordsList)
                                    Words.Add(item);
                                recyclerAdapter.NotifyDataSetChanged();
                            });
                    }
                    catch (OperationCanceledException)
                    {
                        IsLoading = false;
                    }
                    catch (Exception)
                    {
                        IsLoading = false;
                    }
                });

        }

        /// <summary>
        /// Requests words for text and page. It returns null when the service has no origin
        /// parameter, after clearing the list. Cancellation is rethrown so Search can end quietly.
        /// Java network errors show the offline banner, HttpRequestException shows a message, and
        /// anything else shows a toast with the exception text.
        /// </summary>
        internal async Task<WordsSet> GetWordsAsync(string text, bool isStrict, int page, CancellationToken cancellationToken)
        {
            try
            {
                if (String.IsNullOrEmpty(this.WordsService.GetOriginParameter()))
                {
                    RunOnUiThread(() =>
                    {
                        ClearWordsList();
                        IsLoading = false;
                    });
                    return null;
                }

                // Clearing the flag lets the next opened EngDeva entry send the reverse-search
                // event again.
                if (this.direction == TranslationDirection.EngDeva)
                    this.trackedReverse = false;

                return null;
            }
            catch (OperationCanceledException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                if (ex is Java.Net.ConnectException || ex is Java.Net.SocketException || ex is Java.Net.UnknownHostException)
                {
                    RunOnUiThread(() =>
                    {
                        IsLoading = false;
                        if (!ShownNoConnection)
                            SetConnectionStatusMessage(true);
                    });
                    return null;
                }
                else if (ex is System.Net.Http.HttpRequestException)
                {
                    RunOnUiThread(() =>
                    {
                        IsLoading = false;
                    });
                    MessageService.ShowMessage("Failed to connect");
                    return null;
                }
				RunOnUiThread(() =>
				{
				    IsLoading = false;
					HideToast();
					toast = Toast.MakeText(this, ex.Message, ToastLength.Long);
					toast.Show();
					ExceptionManager.HandleException(ex);
				});

				return null;

            }
        }

        /// <summary>
        /// Called from the pool thread, so UI work goes through RunOnUiThread.
        /// </summary>
        async Task GetBaseFormsAsync(string searchRequest, CancellationToken cancellationToken)
        {
            try
            {
                if(!ConnectionService.IsConnected)
                {
                    RunOnUiThread(() =>
                    {
                        ClearWordsList();
                        IsLoading = false;
                        if (!ShownNoConnection)
                            SetConnectionStatusMessage(true);
                    });
                    return;
                }
                // An error in the response is only reported; whatever data came back is still
                // used.
                IResponse<FullWordsSet> result = await WordsService.GetGrammar(searchRequest, cancellationToken);
                var grammarList = result.Data;

                Log.Info(Resources.GetString(Resource.String.tag_RunTime), "!Search finished for " + searchRequest);

                if (result.Error != null)
                {
                    ExceptionManager.HandleException(new Exception(result.Error.Message + " in path " + result.Error.Path));
                }

                // An empty result detaches the adapter but leaves the collections as they are.
                if (grammarList == null || grammarList.Count == 0)
                {
                    RunOnUiThread(() =>
                    {
                        rclWords.SetAdapter(null);
                        IsLoading = false;
                    });
                    return;
                }


                RunOnUiThread(() =>
                {
                    // Results are applied only if the field text, mode and direction still match
                    // this request. A reply that arrives after the user moved on is dropped.
                    if (searchRequest.Equals(searchField.Text) && mode == SearchMode.BaseForms && direction == TranslationDirection.DevaEng)
                    {
                        var isLatin = IsLatinRequest(searchRequest);
                        BaseForms = GetFormattedBaseForms(isLatin, grammarList);

                        Words.Clear();
                        SetRecyclerAdapter(null, BaseForms);
                    }
                    else
                        Console.WriteLine("Base forms do not touch list adapter");
                });
                RunOnUiThread(() =>
                {
                    IsLoading = false;
                });
                // Lets ShowEntryOnPage send the base-forms event again for this new result set.
                this.trackedBaseForms = false;
            }
			catch (UnknownHostException)
			{
				RunOnUiThread(() =>
				{
					IsLoading = false;
					if (!ShownNoConnection)
						SetConnectionStatusMessage(true);
				});
			}
			catch (ConnectException)
			{
				RunOnUiThread(() =>
				{
					IsLoading = false;
					if (!ShownNoConnection)
						SetConnectionStatusMessage(true);
				});
			}
			catch (SocketException)
			{}
			catch (OperationCanceledException)
            {}
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
					HideToast();
					ExceptionManager.HandleException(ex);
                	IsLoading = false;
                });
            }
		}

        /// <summary>
        /// A request counts as Latin unless its first character is in TextService.devaChars. An
        /// empty or null request counts as Latin.
        /// </summary>
        bool IsLatinRequest(string request)
        {
			var latin = true;
			if (!string.IsNullOrEmpty(request) && TextService.devaChars.Any(i => i.Equals(request[0])))
			{
				latin = false;
			}
			return latin;
        }

		/// <summary>
		/// Flattens each word's grammar entries into one list. Entries are deduplicated with
		/// GrammarComparer, base words are cut down to Devanagari only, and each entry is labelled
		/// with its base word. For a Latin request a heading entry with the word's name comes
		/// before that word's forms, but only when the word has forms.
		/// </summary>
		ObservableCollection<SimpleGrammar> GetFormattedBaseForms(bool isLatin, ObservableCollection<Word> wordList)
		{
			ObservableCollection<SimpleGrammar> formattedBaseForms = new ObservableCollection<SimpleGrammar>();
			foreach (Word word in wordList)
			{
				var grammarList = TextService.GetFormattedBaseForms(word.GrammarList.Distinct(new GrammarComparer()).Select(i =>
				{
					i.BaseWord = TextService.TakeOnlyDevanagari(i.BaseWord);
					return i;
				}), true);
				if (grammarList.Count > 0)
				{
                    var isDevanagari = Settings.PreferableScript == SanskritScript.Devanagari;
					// Names and base words are shown in Devanagari or as transcription, following
					// the preferred script setting.
					var wordName = isDevanagari ? word.Name : TextServices.ToTranscription(word.Name);

					if (isLatin) formattedBaseForms.Add(new SimpleGrammar { BaseWord = wordName });

					foreach (var item in grammarList)
					{
						var transBaseWord = isDevanagari ? item.BaseWord : TextServices.ToTranscription(item.BaseWord);
						// Verb, participle and indeclinable entries get a "√" prefix: base word X
						// with grammar Y becomes "√X - Y"; other entries become "X - Y".
						if (item.Parts.Contains("verb") || item.Parts.Contains("participle") || item.Parts.Contains("indeclinable"))
						{
							item.FormattedGrammar = "√" + transBaseWord + " - " + item.FormattedGrammar;
						}
						else
						{
							item.FormattedGrammar = transBaseWord + " - " + item.FormattedGrammar;
						}
						formattedBaseForms.Add(item);
					}
				}
			}
			return formattedBaseForms;
        }

        /// <summary>
        /// The keyboard is requested only if the field actually takes focus. It is shown forced and
        /// then toggled.
        /// </summary>
        internal void ShowKeyboard(EditText textField)
        {
            if (textField.RequestFocus())
            {
                InputMethodManager imm = (InputMethodManager)Application.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(textField, ShowFlags.Forced);
                imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            }
        }

        internal void HideKeyboard(EditText textField)
        {
            InputMethodManager imm = (InputMethodManager)Application.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(textField.WindowToken, 0);
        }

        void SetSearchButton()
        {
            btnSearch.Visibility = this.direction == TranslationDirection.DevaEng ? ViewStates.Gone : ViewStates.Gone;
        }

        /// <summary>
        /// Non-cancellable first-launch prompt. "Yes" switches the preferred script to Latin and
        /// turns off three dictionary flags. Both buttons null the field so OnSaveInstanceState no
        /// longer records the dialog as showing.
        /// </summary>
        void ShowFirstLaunchMenu()
        {
            launchDialog = new AlertDialog.Builder(this)
                .SetTitle("Switch to simple mode?")
                .SetPositiveButton("Yes", (s, e) => { 
                Settings.PreferableScript = SanskritScript.Latin;
                    Settings.IsMcDonell = false;
                Settings.IsApte = false;
                Settings.IsMonier = false;
                    launchDialog.Cancel();
                    launchDialog.Dismiss();
                    launchDialog = null;
                })
                .SetNegativeButton("No", (s, e) => { launchDialog.Cancel();
                    launchDialog.Dismiss();
                    launchDialog = null;})
                .SetCancelable(false)
                .Create();
            launchDialog.Show();
                
        }

        /// <summary>
        /// The current adapter type decides whether the position indexes Words or BaseForms.
        /// Out-of-range positions are ignored. A base form opens by its base word without an id.
        /// </summary>
        public void OnRecyclerItemClick(int position)
        {
            var adapter = rclWords.GetAdapter();
            if (adapter is WordSearchRecyclerAdapter)
            {
                if (position < Words.Count)
                {
                    WordPreview item = Words[position];
                    ShowEntryOnPage(item.Id, item.Name, null);
                }
            }
            else if (adapter is BaseFormsRecyclerAdapter)
            {
                if (position < BaseForms.Count)
                {
                    var item = this.BaseForms[position];
                    ShowEntryOnPage(null, item.BaseWord, null);

                }
            }
        }

		public bool OnTouch(View v, MotionEvent e)
		{
			// Hide keyboard when user scrolling
			if (e.Action == MotionEventActions.Move)
				HideKeyboard(searchField);
			// Returning false leaves the event to the RecyclerView, so scrolling still works.
			return false;
		}
	}
}
