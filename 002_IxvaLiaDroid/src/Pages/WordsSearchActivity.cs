/*
 * Runs the dictionary word search screen. It inserts a search panel with a search-mode toggle into
 * the layout, passes the text the user types to the WordsSearchPage as SearchRequest, and shows
 * the page's results in a RecyclerView through a word-list adapter or an origin-forms adapter.
 * Page events (results loaded, loading state, connectivity changes) are routed through
 * RunOnUiThread before they touch views. Translation direction, search mode, manual keyboard
 * hiding and an open menu are written in OnSaveInstanceState and read back in OnCreate. With
 * keyboard assist on, Devanagari input is rewritten in place as it is typed, and taps move the
 * caret forward past certain listed characters.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Plugin.Connectivity.Abstractions;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Pages;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Adapters;
using IxvaLia.Droid.Adapters.ViewHolders;
using IxvaLia.Droid.Controls;
using IxvaLia.Droid.Platform;
using IxvaLia.Droid.Services;

namespace IxvaLia.Droid.Pages
{
    /// <summary>
    /// SingleTask reuses an existing instance instead of stacking a new one, and Exported=false
    /// keeps other apps from starting this activity.
    /// </summary>
    [Activity(Label = "IxvaLia", LaunchMode = LaunchMode.SingleTask, Exported= false)]
    public class WordsSearchActivity : BaseActivity<WordsSearchPage>, View.IOnTouchListener
    {
        RecyclerView rclWords;
        EditText searchField;
        ToggleButton tglBtnMode;
        Button btnClear;
        FrameLayout noConnectionView;
        TextView noConnectionTextView;
        /// <summary>
        /// Banner height in pixels. Zero means it has not been measured yet, and
        /// SetNoConnectionVisible does nothing until it is positive.
        /// </summary>
        int networkStatusHeight = 0;
        /// <summary>
        /// Tracks whether the banner is open, so repeated connectivity events only animate when the
        /// state actually changes.
        /// </summary>
        bool isNetworkStatusVisible = false;
        /// <summary>
        /// Set when the user drags the results list (OnTouch) and cleared by ShowKeyboard. While it
        /// is true, OnResume does not reopen the keyboard. It is saved across recreation.
        /// </summary>
        bool isKeyboardHiddenManually;
        /// <summary>
        /// Last menu dialog created by ShowMenuDialog. It stays null until then and is checked for
        /// IsShown on resume and when saving state.
        /// </summary>
        HomeMenu menu = null;

        public WordsSearchActivity() : base()
        {
            ViewResourceId = Resource.Layout.words_search_activity;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must run before SetSearchMode, because tglBtnMode is only assigned once the panel
            // has been inflated and added.
            SetSearchPanel();
            Designer.SetSearchfieldStyle(searchField);

            // The first-launch event is tracked once, and the flag is then cleared so later
            // launches skip it.
            if (Settings.FirstLaunch)
            {
                EventAnalyst.TrackEvent(SanEvents.FirstLaunch);

                Settings.FirstLaunch = false;
            }

            // Direction and mode are restored before SetSearchMode reads Page.SelectedMode to
            // choose the selected toggle button.
            GetSavedSearchParameters(savedInstanceState);

            SetSearchMode();

            rclWords.SetOnTouchListener(this);

            // The extra defaults to true when absent, so a fresh start sends the warm-up request.
            // WakeUpServer sets it to false once the request finishes, so a later recreation with
            // the same intent skips it.
            if (Intent.GetBooleanExtra("isStart", true))
            {
                WakeUpServer();
            }

            // The banner height is a fixed 25 dp converted to pixels. The banner starts hidden and
            // the visibility flag is reset to match.
            if (networkStatusHeight == 0)
            {
                networkStatusHeight = Designer.DpToPixels(this, 25);
                FindViewById<FrameLayout>(Resource.Id.no_connection_frame).Gone();
                isNetworkStatusVisible = false;
            }

            // Starting offline shows the banner at once, without animation.
            if(!BaseNetworkService.IsConnected)
            {
                SetNoConnectionVisible(true, false);
            }

            if (savedInstanceState != null)
            {
                isKeyboardHiddenManually = savedInstanceState.GetBoolean("isKeyboardHiddenManually", false);

                // Reopens the home menu if it was showing when state was saved. OnResume checks
                // menu.IsShown and then keeps the keyboard closed.
                var isMenuShown = savedInstanceState.GetBoolean("isMenuShown", false);
                if(isMenuShown)
                {
                    ShowMenuDialog();
                }
            }
        }

        /// <summary>
        /// Only runs when there is both a saved bundle and a page. Each key is optional. Values
        /// were written with ToString in OnSaveInstanceState, so Enum.Parse reads back the same
        /// member names.
        /// </summary>
        private void GetSavedSearchParameters(Bundle savedInstanceState)
        {
            if(savedInstanceState != null && Page != null)
            {
                if(savedInstanceState.ContainsKey("SelectedDirection"))
                {
                    Page.SelectedDirection = (TranslationDirection)Enum.Parse(typeof(TranslationDirection), savedInstanceState.GetString("SelectedDirection"));
                }

                if (savedInstanceState.ContainsKey("SelectedMode"))
                {
                    Page.SelectedMode = (SearchMode)Enum.Parse(typeof(SearchMode), savedInstanceState.GetString("SelectedMode"));
                }
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Closes the keyboard whenever the screen leaves the foreground, which keeps it from
            // hanging over other activities.
            HideKeyboard(searchField);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // "needShowKeyboard" defaults to true. OnThemeChanged sets it to false before
            // Recreate, so the recreated screen skips this one automatic show. The keyboard is
            // also left closed while the home menu is visible or after the user hid it by
            // scrolling.
            if(Intent.GetBooleanExtra("needShowKeyboard", true) && !isKeyboardHiddenManually)
            {
                if(menu == null || !menu.IsShown)
                {
                    ShowKeyboard(searchField);
                }
            }
            // The extra is removed after it is read, so the suppression applies to a single resume
            // only.
            Intent.RemoveExtra("needShowKeyboard");
        }

        private void SetSearchMode()
        {
            // Toggle buttons are numbered from 1 and SearchMode values are offset by one, so mode
            // value 0 selects button 1. The handlers below map left, center and right to Strict,
            // NonStrict and BaseForms.
            tglBtnMode.SetSelectedButton((int)Page.SelectedMode + 1);

            tglBtnMode.LeftButtonClick += (s, e) => OnChangeMode(SearchMode.Strict);

            // The center handler is only attached when the toggle has three buttons. With two
            // buttons, only Strict and BaseForms can be chosen.
            if(tglBtnMode.ButtonNumber == 3)
            {
                tglBtnMode.CenterButtonClick += (s, e) => OnChangeMode(SearchMode.NonStrict);
            }

            tglBtnMode.RightButtonClick += (s, e) => OnChangeMode(SearchMode.BaseForms);

            // In EngDeva direction, the second action-bar icon is switched and the mode toggle is
            // collapsed to zero height. If the toggle has not been measured yet (height 0),
            // collapsing is deferred to HideToggleButton on its first height change.
            if (Page?.SelectedDirection == TranslationDirection.EngDeva)
            {
                var secondItem = ActionBar?.Menu?.SecondItem;
                if (secondItem != null)
                {
                    secondItem.Icon = Designer.Theme.EngDevaIcon;
                }

                if (tglBtnMode.Height == 0)
                {
                    tglBtnMode.HeightChanged += HideToggleButton;
                }
                else
                {
                    tglBtnMode.LayoutParameters.Height = 0;
                }
            }
        }

        /// <summary>
        /// One-shot handler: it collapses the toggle and then unsubscribes, so later height changes
        /// are not forced back to zero.
        /// </summary>
        void HideToggleButton(object sender, EventArgs e)
        {
            tglBtnMode.LayoutParameters.Height = 0;
            tglBtnMode.HeightChanged -= HideToggleButton;
        }

        protected override void OnSetPage(WordsSearchPage page)
        {
            // A missing page is replaced with a fresh WordsSearchPage, so later code can use Page
            // without null checks.
            if(page == null)
            {
                page = new WordsSearchPage();
            }

            base.OnSetPage(page);

            // If the page already has a load status, results are bound and the loading indicator
            // is synced right away instead of waiting for the next WordsLoaded event.
            if (page.WordsLoadStatus != null)
            {
                OnWordsLoaded();
                SetLoading(page.IsLoading);
            }
        }

        protected override void FindAllViews()
        {
            base.FindAllViews();
            searchField = FindViewById<EditText>(Resource.Id.search);
            rclWords = FindViewById<RecyclerView>(Resource.Id.rcl_search_results);
            noConnectionView = FindViewById<FrameLayout>(Resource.Id.no_connection_frame);
            noConnectionTextView = FindViewById<TextView>(Resource.Id.no_connection_text);
        }

        /// <summary>
        /// Each subscription here has a matching removal in UnsetAllEvents. RetryClick is reached
        /// through the LoadingViewHolder type, so without that removal it would keep this activity
        /// reachable.
        /// </summary>
        protected override void SetAllEvents()
        {
            base.SetAllEvents();

            Page.WordsLoaded += OnWordsLoaded;
            Page.IsLoadingChanged += OnLoadingChanged;

            Page.ConnectionStatusChanged += OnConnectionStatusChanged;

            searchField.TextChanged += OnTextChanged;
            searchField.Touch += SearchField_Touch;

            Settings.SettingsChanged += OnOldSettingsChanged;
            Settings.ThemeChanged += OnThemeChanged;

            LoadingViewHolder.RetryClick += OnRetrySearch;
        }

        protected override void UnsetAllEvents()
        {
            base.UnsetAllEvents();

            Page.WordsLoaded -= OnWordsLoaded;
            Page.IsLoadingChanged -= OnLoadingChanged;

            Page.ConnectionStatusChanged -= OnConnectionStatusChanged;

            searchField.TextChanged -= OnTextChanged;
            searchField.Touch -= SearchField_Touch;

            Settings.SettingsChanged -= OnOldSettingsChanged;
            Settings.ThemeChanged -= OnThemeChanged;

            LoadingViewHolder.RetryClick -= OnRetrySearch;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Written on every save so a recreated screen does not reopen a keyboard the user
            // dismissed by scrolling.
            outState.PutBoolean("isKeyboardHiddenManually", isKeyboardHiddenManually);

            if(menu != null && menu.IsShown)
            {
                outState.PutBoolean("isMenuShown", true);
            }

            if (Page != null)
            {
                outState.PutString("SelectedDirection", Page.SelectedDirection.ToString());
                outState.PutString("SelectedMode", Page.SelectedMode.ToString());
            }
        }

        /// <summary>
        /// Connectivity events can arrive off the UI thread. The banner update is posted to the UI
        /// thread, and the overload taking only the event args does the work.
        /// </summary>
        void OnConnectionStatusChanged(object sender, ConnectivityChangedEventArgs args)
        {
            RunOnUiThread(() => OnConnectionStatusChanged(args));
        }

        void OnLoadingChanged(object sender, bool isLoading)
        {
            RunOnUiThread(() => SetLoading(isLoading));
        }

        void OnWordsLoaded(object sender, bool e)
        {
            RunOnUiThread(() => OnWordsLoaded());
        }

        /// <summary>
        /// Retry from a failed-load row calls the page's parameterless Search.
        /// </summary>
        void OnRetrySearch(object sender, EventArgs e)
        {
            Page.Search();
        }

        /// <summary>
        /// Re-runs the current query with its mode and direction, passing false as the last
        /// argument (the LoadMore handler passes true). Nothing is sent for an empty query.
        /// </summary>
        private void OnOldSettingsChanged()
        {
            if (!string.IsNullOrEmpty(Page.SearchRequest))
            {
                Page.Search(Page.SearchRequest, Page.SelectedMode, Page.SelectedDirection, false);
            }
        }

        /// <summary>
        /// Handlers are removed before Recreate, so this instance stops reacting to events during
        /// the rebuild. The extra keeps the rebuilt screen from opening the keyboard on its first
        /// resume.
        /// </summary>
        private void OnThemeChanged()
        {
            UnsetAllEvents();

            Intent.PutExtra("needShowKeyboard", false);
            Recreate();
        }

        /// <summary>
        /// Same re-query as OnOldSettingsChanged, but with the standard EventHandler signature.
        /// </summary>
        private void OnSettingsChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Page.SearchRequest))
            {
                Page.Search(Page.SearchRequest, Page.SelectedMode, Page.SelectedDirection, false);
            }
        }

        /// <summary>
        /// Sends an empty-query request for 30 entries from offset 0 on a background task and
        /// discards the result. Only after it completes is "isStart" set to false, on the UI
        /// thread.
        /// </summary>
        private void WakeUpServer()
        {
            try
            {
                Task.Run(async () =>
                {
                    await new WordsService().GetWordsList("", "Monier", 0, 30, "exact", default);
                    RunOnUiThread(() => Intent.PutExtra("isStart", false));
                });
            }
            catch { }
        }

        /// <summary>
        /// Layout-change handler that measures the banner. Once it has a positive height, that
        /// height is stored, the banner is hidden, the handler unsubscribes, and the current
        /// connectivity is applied without animation.
        /// </summary>
        private void GetNetworkStatusViewHeight(object s, View.LayoutChangeEventArgs e)
        {
            if ((s as FrameLayout).Height > 0)
            {
                var noConnectionView = s as FrameLayout;
                networkStatusHeight = noConnectionView.Height;
                noConnectionView.Visibility = ViewStates.Gone;
                isNetworkStatusVisible = false;
                noConnectionView.LayoutChange -= GetNetworkStatusViewHeight;

                SetNoConnectionVisible(!BaseNetworkService.IsConnected, false);
            }
        }

        void OnChangeMode(SearchMode mode)
        {
            // Only stores the mode on the page. Any new search or adapter change follows from the
            // page's events.
            Page.SelectedMode = mode;
        }

        void ClearSearch()
        {
            searchField.Text = "";
        }

        /// <summary>
        /// A tap is ignored, apart from a message, when the list is empty or the position is past
        /// its end. The article screen always gets "name" and gets "id" only when one exists. The
        /// typed text is passed as "searchedWord" only in EngDeva direction.
        /// </summary>
        private void OnWordClick(int position)
        {
            if (Page.WordsSet?.WordsList?.Count > 0 && position < Page.WordsSet.WordsList.Count)
            {
                Intent intent = new Intent(this, typeof(WordArticlesActivity));
                WordPreview wordPreview = Page.WordsSet
                                                          .WordsList[position];
                if(!string.IsNullOrEmpty(wordPreview.Id))
                {
                    intent.PutExtra("id", wordPreview.Id);
                }

                intent.PutExtra("name", wordPreview.Name);

                if(Page.SelectedDirection == TranslationDirection.EngDeva)
                {
                    intent.PutExtra("searchedWord", searchField.Text);
                }

                StartActivity(intent);
            }
            else
            {
                MessageService.ShowMessage("Wrong position " + position.ToString());
            }
        }

        /// <summary>
        /// Same bounds check as OnWordClick. A null entry, or one whose BaseWord is "-2", opens
        /// nothing.
        /// </summary>
        private void OnOriginFormClick(int position)
        {
            if (Page.GrammarSet?.Grammar?.Count > 0 && position < Page.GrammarSet.Grammar.Count)
            {
                SimpleGrammar originForm = Page.GrammarSet.Grammar[position];
                if (originForm != null && originForm.BaseWord != "-2")
                {
                    Intent intent = new Intent(this, typeof(WordArticlesActivity));
                    intent.PutExtra("name", originForm.BaseWord);

                    StartActivity(intent);
                }
            }
            else
            {
                MessageService.ShowMessage("Wrong position " + position.ToString());
            }
        }

        private void OnConnectionStatusChanged(ConnectivityChangedEventArgs e)
        {
            // Comparing with true means a null IsConnected counts as offline and shows the banner.
            if(e.IsConnected == true)
            {
                SetNoConnectionVisible(false);
            }
            else
            {
                SetNoConnectionVisible(true);
            }
        }

        /// <summary>
        /// Both directions animate height with a ValueAnimator fed to HeightReducerAnimation.
        /// Non-animated calls use the same path with duration 0. Calls that would not change the
        /// state, or that come before the height is known, do nothing.
        /// </summary>
        private void SetNoConnectionVisible(bool isVisible, bool isAnimated = true)
        {
            if (networkStatusHeight > 0)
            {
                if (isVisible && !isNetworkStatusVisible)
                {
                    noConnectionTextView.Text = "Connection is unreachable";
                    noConnectionView.SetBackgroundColor(Designer.Theme.NoConnectionBlackColor);
                    noConnectionView.Visible();
                    // Show: the red "unreachable" banner becomes visible and grows from 0 to
                    // networkStatusHeight, taking 450 ms when animated.
                    ValueAnimator animator = ValueAnimator.OfInt(0, networkStatusHeight);
                    animator.AddUpdateListener(new HeightReducerAnimation(noConnectionView));
                    if (isAnimated)
                    {
                        animator.SetDuration(450);
                    }
                    else
                    {
                        animator.SetDuration(0);
                    }

                    animator.Start();
                    isNetworkStatusVisible = true;
                }
                else if (!isVisible && isNetworkStatusVisible)
                {
                    noConnectionTextView.Text = "Connection was established";
                    noConnectionView.SetBackgroundColor(Designer.Theme.ConnectionReachedGreenColor);
                    // Hide: the banner turns green with the "established" text, waits 400 ms,
                    // shrinks to 0 and is set to Gone at the end. When animated, the whole
                    // sequence takes 400 + 450 = 850 ms.
                    ValueAnimator animator = ValueAnimator.OfInt(networkStatusHeight, 0);
                    animator.AddUpdateListener(new HeightReducerAnimation(noConnectionView));
                    animator.StartDelay = 400;
                    if (isAnimated)
                    {
                        animator.SetDuration(450);
                    }
                    else
                    {
                        animator.SetDuration(0);
                    }

                    animator.AnimationEnd += (s, ev) => noConnectionView.Gone();
                    animator.Start();
                    // The flag is flipped as soon as the animation starts, not when it ends.
                    isNetworkStatusVisible = false;
                }
            }
        }

        /// <summary>
        /// Binds the page's current results. The layout manager is created once, on first use.
        /// </summary>
        private void OnWordsLoaded()
        {
            var adapter = rclWords.GetAdapter();
            var layoutManager = rclWords.GetLayoutManager();
            if (layoutManager == null)
            {
                layoutManager = new LinearLayoutManager(this);
                rclWords.SetLayoutManager(layoutManager);
            }

            // DevaEng direction with BaseForms mode shows origin forms from GrammarSet. Every
            // other combination shows the word list from WordsSet.
            if(Page.SelectedDirection == TranslationDirection.DevaEng
                       && Page.SelectedMode == SearchMode.BaseForms)
            {
                var grammarAdapter = adapter as OriginFormsAdapter;
                // A new adapter is only created and swapped in when the attached one has a
                // different type and the page has data. Otherwise the attached adapter is
                // refreshed in place. SwapAdapter with true removes and recycles the views of the
                // old adapter.
                if (grammarAdapter == null)
                {
                    if (Page.GrammarSet?.Grammar != null)
                    {
                        grammarAdapter = new OriginFormsAdapter(Page.GrammarSet.Grammar, rclWords, OnOriginFormClick);
                        rclWords.SwapAdapter(grammarAdapter, true);
                    }
                }
                else
                {
                    grammarAdapter.NotifyDataSetChanged();
                }
            }
            else
            {
                var wordsAdapter = adapter as WordsSearchAdapter;
                if (wordsAdapter == null)
                {
                    if (Page.WordsSet?.WordsList != null)
                    {
                        wordsAdapter = new WordsSearchAdapter(Page.WordsSet.WordsList, rclWords, OnWordClick);
                        wordsAdapter.TotalCount = Page.WordsSet.TotalElements;
                        rclWords.SwapAdapter(wordsAdapter, true);
                        // LoadMore is hooked once, when the adapter is created. It requests the
                        // next batch for the same query, mode and direction, with true as the last
                        // argument.
                        wordsAdapter.LoadMore += (s, e) => Page.Search(Page.SearchRequest, Page.SelectedMode, Page.SelectedDirection, true);
                    }
                }
                else
                {
                    // TotalCount is refreshed from TotalElements before the rebind.
                    wordsAdapter.TotalCount = Page.WordsSet.TotalElements;
                    wordsAdapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// The first item opens the home menu and the second switches translation direction. The
        /// second icon starts as the DevaEng icon, and SetSearchMode may replace it when EngDeva is
        /// restored.
        /// </summary>
        protected override void CreateMenu()
        {
            SanMenu menu = new SanMenu()
            {
                FirstItem = new Core.Models.MenuItem() { Icon = Resource.Drawable.ic_menu_main },
                SecondItem = new Core.Models.MenuItem() { Icon = Designer.Theme.DevaEngIcon }
            };

            menu.FirstItem.MenuItemClicked += (s, e) => OpenMainMenu();
            menu.SecondItem.MenuItemClicked += (s, e) => ChangeTransDirection();

            CreateContextMenu(menu);
        }

        /// <summary>
        /// Flips between DevaEng and EngDeva and updates the icon to match. The mode toggle is only
        /// shown for DevaEng. Open messages are dismissed first.
        /// </summary>
        void ChangeTransDirection()
        {
            MessageService.Dispose();

            if (Page.SelectedDirection == TranslationDirection.DevaEng)
            {
                ActionBar.Menu.SecondItem.Icon = Designer.Theme.EngDevaIcon;
                Page.SelectedDirection = TranslationDirection.EngDeva;
                tglBtnMode.Hide();
            }
            else
            {
                ActionBar.Menu.SecondItem.Icon = Designer.Theme.DevaEngIcon;
                Page.SelectedDirection = TranslationDirection.DevaEng;
                tglBtnMode.Show();
            }
        }

        void OpenMainMenu()
        {
            HideKeyboard(searchField);
            MessageService.Dispose();

            // The keyboard is closed before the dialog opens, and OnDialogDismissed reopens it.
            ShowMenuDialog();
        }

        void ShowMenuDialog()
        {
            // A new HomeMenu is created on each call. Its Dismissed event reopens the keyboard.
            menu = new HomeMenu(this);
            menu.Dismissed -= OnDialogDismissed;
            menu.Dismissed += OnDialogDismissed;
            menu.Show();
        }

        void OnDialogDismissed(object sender, EventArgs e)
        {
            ShowKeyboard(searchField);
        }

        /// <summary>
        /// Only one adapter is attached at a time. Whichever type it is receives the loading flag
        /// and whether the last load finished, which decides between a spinner and a retry row.
        /// </summary>
        void SetLoading(bool isLoading)
        {
            var adapter = rclWords.GetAdapter();
            
            var wordsAdapter = adapter as WordsSearchAdapter;
            if(wordsAdapter != null)
            {
                // The second flag is isLoadedSuccess: false after a failed load, so the reload
                // button shows.
                wordsAdapter.SetLoading(isLoading, Page.WordsLoadStatus == BasePage.LoadStatus.Finished);
                return;
            }

            var grammarAdapter = adapter as OriginFormsAdapter;
            if (grammarAdapter != null)
            {
                grammarAdapter.SetLoading(isLoading, Page.WordsLoadStatus == BasePage.LoadStatus.Finished);
            }
        }

        internal void ShowKeyboard(EditText textField)
        {
            // Showing the keyboard clears the manual-hide flag. The soft input is only requested
            // when the field actually takes focus.
            isKeyboardHiddenManually = false;

            if (textField.RequestFocus())
            {
                var imm = Application.GetSystemService(InputMethodService) as InputMethodManager;
                imm.ShowSoftInput(textField, ShowFlags.Forced);
                imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            }
        }

        internal void HideKeyboard(EditText textField)
        {
            var imm = Application.GetSystemService(InputMethodService) as InputMethodManager;
            imm.HideSoftInputFromWindow(textField.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// The panel layout depends on VersionType. Margins are derived from screen density, for
        /// example density 3.0 gives 30 px on the sides and 24 px on top. The panel is inserted as
        /// the third child of content_grid.
        /// </summary>
        private void SetSearchPanel()
        {
            LayoutInflater layoutInflater = LayoutInflater;
            View panel = null;

            // Create panel considering different app types.
            if (VersionManager.VersionType == SanVersionType.San)
            {
                panel = layoutInflater.Inflate(Resource.Layout.words_search_panel_try_sanskrit, null);
            }
            else
            {
                panel = layoutInflater.Inflate(Resource.Layout.words_search_panel, null);
            }

            //Setting panel to activity
            LinearLayout contentGrid = FindViewById<LinearLayout>(Resource.Id.content_grid);
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(
                                                        LinearLayout.LayoutParams.MatchParent,
                                                        LinearLayout.LayoutParams.WrapContent);
            float pixelDensity = Resources.DisplayMetrics.Density;
            int marginValue = (int)(pixelDensity * 10);
            int marginVerticalValue = (int)(pixelDensity * 8);
            layoutParams.SetMargins(marginValue, marginVerticalValue, marginValue, 0);
            panel.LayoutParameters = layoutParams;
            contentGrid.AddView(panel, 2);

            // The toggle lives in the inflated panel, so it can only be found after AddView.
            tglBtnMode = FindViewById<ToggleButton>(Resource.Id.togglebuttons_search_mode);
        }

        /// <summary>
        /// Rewrites the text around the caret after each edit and then stores the result as
        /// Page.SearchRequest. The handler unsubscribes itself while it assigns Text, which would
        /// otherwise call it again. An exception is reported and still reaches the resubscribe
        /// line. Rewriting only happens when there is no selection and keyboard assist is on.
        /// </summary>
        private void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            int position;

            searchField.TextChanged -= OnTextChanged;
            try
            {
                if (!searchField.HasSelection)
                {
                    if (Settings.KeyboardAssist)
                    {
                        var limit = searchField.Text.Length;
                        if (limit > 0 && searchField.SelectionStart > 0)
                        {
                            // Inspects the character just before the caret, which is normally the
                            // one just typed.
                            position = searchField.SelectionStart - 1;
                            var symbol = searchField.Text[position];
                            var curText = searchField.Text;
                            // Characters in this list are dropped outright and the caret stays
                            // where the removed character was.
                            if (symbol.Equals('ॅ')
                                || symbol.Equals('ॉ')
                                || symbol.Equals('ॆ')
                                || symbol.Equals('ॊ')
                                || symbol.Equals('़')
                                || symbol.Equals('॓')
                                || symbol.Equals('॔'))
                            {
                                searchField.Text = searchField.Text.Remove(position, 1);
                                searchField.SetSelection(position);
                            }
                            else if (position == 0 || (limit > 1 && searchField.SelectionStart > 1 && searchField.Text[searchField.SelectionStart - 2].Equals(' ')))
                            {
                                if (symbol.Equals('्')
                                    || symbol.Equals('ा')
                                    || symbol.Equals('ि')
                                    || symbol.Equals('ी')
                                    || symbol.Equals('ु')
                                    || symbol.Equals('ू')
                                    || symbol.Equals('े')
                                    || symbol.Equals('ै')
                                    || symbol.Equals('ो')
                                    || symbol.Equals('ौ')
                                    || symbol.Equals('ृ')
                                    || symbol.Equals('ॄ')
                                    || symbol.Equals('ॢ')
                                    || symbol.Equals('ॣ')
                                    || symbol.Equals('ः')
                                    || symbol.Equals('ं')
                                    || symbol.Equals('ँ'))
                                {
                                    if (Settings.KeyboardAssist)
                                    {
                                        // Most signs are replaced by the single character shown
                                        // and the caret goes after it. For the last three cases
                                        // the sign is removed and position is decremented, so
                                        // SetSelection(position + 1) puts the caret where the
                                        // removed sign was.
                                        switch (symbol)
                                        {
                                            case '्':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "अ");
                                                break;
                                            case 'ा':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "आ");
                                                break;
                                            case 'ि':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "इ");
                                                break;
                                            case 'ी':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ई");
                                                break;
                                            case 'ु':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "उ");
                                                break;
                                            case 'ू':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ऊ");
                                                break;
                                            case 'े':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ए");
                                                break;
                                            case 'ै':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ऐ");
                                                break;
                                            case 'ो':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ओ");
                                                break;
                                            case 'ौ':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "औ");
                                                break;
                                            case 'ृ':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ऋ");
                                                break;
                                            case 'ॄ':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ॠ");
                                                break;
                                            case 'ॢ':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ऌ");
                                                break;
                                            case 'ॣ':
                                                searchField.Text = curText.Remove(position, 1).Insert(position, "ॡ");
                                                break;
                                            case 'ँ':
                                            case 'ं':
                                            case 'ः':
                                                searchField.Text = curText.Remove(position, 1);
                                                position--;
                                                break;
                                        }

                                        searchField.SetSelection(position + 1);
                                    }
                                    else
                                    {
                                        searchField.Text = curText.Remove(position, 1);
                                        searchField.SetSelection(position);
                                    }
                                }
                            }
                            else if ((limit > 1
                                && TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position]))
                                && TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position - 1])))
                                || (limit > 1 && searchField.Text[position - 1].Equals('ं') && TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position])))
                                || (limit > 1 && searchField.Text[position - 1].Equals('ः') && TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position])))
                                || (limit > 1
                                && TextService.devaVowels.Any(i => searchField.Text[position - 1].Equals(i))
                                && TextService.devaDiacritics.Any(i => i.Equals(searchField.Text[position]))))
                            {
                                searchField.Text = curText.Remove(position, 1);
                                searchField.SetSelection(position);
                            }
                        }

                        // Assigning Text resets the caret, so the position is captured first and
                        // restored after the reassignment.
                        var selectionStart = searchField.SelectionStart;
                        searchField.Text = searchField.Text;
                        searchField.SetSelection(selectionStart);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageService.ShowAndTrackError(ex);
            }

            searchField.TextChanged += OnTextChanged;

            Page.SearchRequest = searchField.Text;
        }

        /// <summary>
        /// Touches at or right of the field's right compound padding are consumed. On release
        /// there, the field is cleared. Every release reopens the keyboard and then moves the caret
        /// forward past certain characters.
        /// </summary>
        private void SearchField_Touch(object sender, View.TouchEventArgs e)
        {
            int touchPosition;
            var action = e.Event.Action;
            var x = e.Event.RawX;
            if (action == MotionEventActions.Down)
            {
                if (x >= searchField.Right - searchField.CompoundPaddingRight)
                {
                    System.Console.WriteLine("!!!Touch Down");
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else if (action == MotionEventActions.Up)
            {
                if (x >= searchField.Right - searchField.CompoundPaddingRight)
                {
                    System.Console.WriteLine("backspace");
                    System.Console.WriteLine("!!!Touch Up");
                    ClearSearch();
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }

                ShowKeyboard(searchField);

                var xTxtBox = e.Event.GetX();
                var yTxtBox = e.Event.GetY();

                touchPosition = ((sender as EditText).GetOffsetForPosition(xTxtBox, yTxtBox));
                var length = searchField.Text.Length;
                System.Console.WriteLine("Start of touch. Position = " + touchPosition.ToString());

                try
                {
                    while (true)
                    {
                        if (!searchField.HasSelection
                            && !string.IsNullOrWhiteSpace(searchField.Text)
                            && touchPosition < length)
                        {
                            if (searchField.Text[touchPosition] == '\u093E'
                                || searchField.Text[touchPosition] == '\u093F'
                                || searchField.Text[touchPosition] == '\u0940'
                                || searchField.Text[touchPosition] == '\u0941'
                                || searchField.Text[touchPosition] == '\u0942'
                                || searchField.Text[touchPosition] == '\u0947'
                                || searchField.Text[touchPosition] == '\u0948'
                                || searchField.Text[touchPosition] == '\u094B'
                                || searchField.Text[touchPosition] == '\u094C'
                                || searchField.Text[touchPosition] == '\u0903')
                            {
                                System.Console.WriteLine("Next char diacritic. Adding 1");
                                touchPosition++;
                            }
                            else if (searchField.Text[touchPosition] == '\u094D')
                            {
                                if (touchPosition + 2 <= length)
                                {
                                    touchPosition += 2;
                                    System.Console.WriteLine("Next char viram. Adding 2");
                                }
                                else
                                {
                                    touchPosition++;
                                    System.Console.WriteLine("Next char viram. Adding 1");
                                }
                            }
                            else if (touchPosition > 0 && searchField.Text[touchPosition - 1].Equals('्'))
                            {
                                System.Console.WriteLine("Previous char is viram. Adding 1");
                                touchPosition++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                            break;
                    }
                    // The caret is set through Post so it takes effect after the EditText has
                    // handled the touch itself. An offset beyond the text length is not applied.
                    if (touchPosition <= searchField.Text.Length)
                    {
                        searchField.Post(new System.Action(() => { searchField.SetSelection(touchPosition); }));
                        System.Console.WriteLine("Touch set at " + touchPosition.ToString());
                    }
                    else
                    {
                        System.Console.WriteLine("Touch position not applied.");
                    }

                }
                catch (Exception ex)
                {
                    MessageService.Dispose();
                    ExceptionManager.HandleException(ex);
                }
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Drag events on the results list close the keyboard and mark it as hidden by the user.
        /// Returning false lets the RecyclerView still handle the scroll.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Move)
            {
                HideKeyboard(searchField);
                isKeyboardHiddenManually = true;
            }
            return false;
        }
    }
}
