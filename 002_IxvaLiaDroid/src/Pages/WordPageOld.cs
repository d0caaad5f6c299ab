/*
 * Shows one word's dictionary article in an Android activity. Background tasks load the
 * translations, the base forms and the verb conjugation groups, and each result is rendered as
 * spannable text with clickable links. OnCreate copies saved values back into the Intent and
 * restores any rendered text from the bundle. OnStart starts the loads when needToLoad is set and
 * no offline notice is shown. Every load has its own CancellationTokenSource, which is cancelled
 * and replaced before each new start and cancelled again in OnDestroy. The shared
 * IsTranslationLoading and IsBaseFormsLoading flags let the inherited IsLoading clear only after
 * both loads finish, and tapping a base-form link swaps in a new Name and reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using NorraZo.Core.Services;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Models;
using IxvaLia.Droid.Services;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Size = Android.Util.Size;

namespace IxvaLia.Droid.Pages
{
    [Activity(Label = "Word")]
    public class WordPageOld : BaseActivityOld
    {
        /// <summary>
        /// The conjugation popup. It is kept in a field so that ShowConjugationMenu can dismiss an
        /// earlier one and OnSaveInstanceState can record whether it is showing.
        /// </summary>
        Dialog dialog;
        /// <summary>
        /// Shows the rendered translations; it is hidden and replaced by txtViewNoTranslations when
        /// nothing was found.
        /// </summary>
        TextView label;
        TextView txtBaseForms;
        TextView txtViewNoTranslations;
        ScrollView scrlView;
        /// <summary>
        /// The last rendered translation and base-form text. Both are saved as SpannableParcel and
        /// restored in OnCreate; null means nothing was rendered, and the bundle key is then
        /// removed.
        /// </summary>
        ISpannable formattedTranslations;
        ISpannable formattedBaseForms;

        public string Name { get; private set; }
        public string Id { get; private set; }

        /// <summary>
        /// Each loader sets its own flag together with IsLoading and clears IsLoading only when the
        /// other loader's flag is false, so the shared indicator stays on until both are done.
        /// </summary>
        bool IsBaseFormsLoading;
        bool IsTranslationLoading;
        /// <summary>
        /// Set when the word arrives without a name (random or id-only) or through a base-form
        /// link, so that SetTranslation adds the history entry once both Name and Id are known.
        /// </summary>
        bool needToStoreInHistory;
        /// <summary>
        /// Set when OnStart has no Name but base forms are enabled. LoadBaseForms queries by Name,
        /// so LoadTranslations runs it only after SetTranslation has filled Name from the results.
        /// </summary>
        bool needToLoadBaseForms;
        /// <summary>
        /// Stays true until a load completes. It is saved in the bundle so that a recreated
        /// activity shows the restored text instead of loading again.
        /// </summary>
        bool needToLoad = true;

        /// <summary>
        /// Conjugation group numbers parsed from the service strings; only values 1 to 10 map to
        /// dialog buttons.
        /// </summary>
        int[] verbGroups;
        bool verbGroupsLoaded;
        bool isVerbGroupsLoading;

        float fontSize;

        /// <summary>
        /// Position in the sorted list of search-highlight offsets. At -1 no match has been
        /// visited, so the first Down press moves to index 0 and Up does nothing.
        /// </summary>
        int lastMatch = -1;
        /// <summary>
        /// The search word passed to SetColoredArticle when articles are rendered; while it is
        /// non-null, the up/down match arrows are shown.
        /// </summary>
        string searchedWord;
        const string loadColorString = "#0bbc2b";
        const string noloadColorString = "#161616";

        /// <summary>
        /// There is one token source per kind of load, so restarting one kind cancels only its own
        /// earlier task.
        /// </summary>
        CancellationTokenSource translationTS;
        CancellationTokenSource baseFormsTS;
        CancellationTokenSource verbGrTS;

        /// <summary>
        /// Raised on the UI thread after verb groups load, so that an open conjugation dialog can
        /// reveal its group buttons.
        /// </summary>
        private event System.EventHandler VerbGroupsLoaded;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Saved values are written back into the Intent before anything reads it, so this
            // method and OnStart see the same name, id and search word as before recreation.
            if (savedInstanceState != null)
            {
                if (savedInstanceState.ContainsKey("name"))
                    Intent.PutExtra("name", savedInstanceState.GetString("name"));
                if (savedInstanceState.ContainsKey("id"))
                    Intent.PutExtra("id", savedInstanceState.GetString("id"));
                if (savedInstanceState.ContainsKey("searchedWord"))
                    Intent.PutExtra("searchedWord", savedInstanceState.GetString("searchedWord"));
            }

            Name = Intent.GetStringExtra("name");
            // The title uses the preferred script: Devanagari shows Name unchanged, and any other
            // setting shows its transcription.
            var toolbarTitle = Settings.PreferableScript == SanskritScript.Devanagari ? Name : NorraZo.Core.Services.TextServices.ToTranscription(Name);
            searchedWord = Intent.GetStringExtra("searchedWord");

            // The theme is applied before SetContentView so that the layout inflates with it.
            Designer.SetTheme(this);
            SetContentView(Resource.Layout.word_page_old);

            CreateActionBar(this);
			// The title is empty when the page was opened by id or as a random word; the app name
			// alone is shown until SetTranslation learns the name.
			if (!string.IsNullOrEmpty(toolbarTitle))
                ActionBar.Title = $"{toolbarTitle}  ◦  {Resources.GetString(Resource.String.app_name)}";
            else
                ActionBar.Title = Resources.GetString(Resource.String.app_name);
            
            CreateContextMenu(GetMenu());

            // FindAllViews must run before SetLoadLineStyle, because it assigns loadbar, which
            // that method resizes.
            FindAllViews();
            SetLoadLineStyle();
            SetEvents();

            txtBaseForms = FindViewById<TextView>(Resource.Id.txtViewWordGrammars);
                          
            fontSize = Settings.FontSize;
            label.SetTextSize(ComplexUnitType.Sp, fontSize);
            txtBaseForms.SetTextSize(ComplexUnitType.Sp, fontSize);

            // On recreation the saved rendered text is reused instead of reloading. Whether
            // OnStart loads again depends on the needToLoad value read below.
            if (savedInstanceState != null)
            {
                var translations = savedInstanceState.GetParcelable("translations");
                if (translations != null)
                {
                    // The parcel carries the text with its spans. SetClickableSpans removes any
                    // CustomClickableSpan in it and adds new ones whose click handlers point at
                    // this activity instance.
                    var text = (translations as SpannableParcel).FormattedText;
                    var clickableText = SetClickableSpans(text, ClickTextType.Translations);
                    label.SetText(clickableText, TextView.BufferType.Spannable);
                    label.MovementMethod = new LinkMovementMethod();
                    formattedTranslations = clickableText;
                    // lastMatch is restored only together with the translations, because it
                    // indexes highlights inside that text.
                    if (savedInstanceState.ContainsKey("lastMatch"))
                        lastMatch = savedInstanceState.GetInt("lastMatch", -1);
                    searchedWord = savedInstanceState.GetString("searchedWord");
                    if (!string.IsNullOrEmpty(searchedWord))
                        ShowSearchedWordArrows();
                }
                else if (!savedInstanceState.GetBoolean("needToLoad", true))
                {
                    label.Visibility = ViewStates.Gone;
                    txtViewNoTranslations.Visibility = ViewStates.Visible;
                }

                var baseForms = savedInstanceState.GetParcelable("baseForms");
                if (baseForms != null)
                {
                    var text = (baseForms as SpannableParcel).FormattedText;
                    var clickableText = SetClickableSpans(text, ClickTextType.BaseForms);
                    txtBaseForms.SetText(clickableText, TextView.BufferType.Spannable);
                    txtBaseForms.Visibility = ViewStates.Visible;
                    txtBaseForms.MovementMethod = new LinkMovementMethod();
                    formattedBaseForms = clickableText;
                }

                var scrollY = savedInstanceState.GetInt("scrollY", 0);
                // The scroll is queued on the view's message queue rather than run during
                // OnCreate, so it happens after this setup pass has placed the content.
                scrlView.Post(() => scrlView.ScrollTo(0, scrollY));

				// Read after the restore branches. When the saved state had finished loading,
				// OnStart skips its load block.
				needToLoad = savedInstanceState.GetBoolean("needToLoad", true);

                if (savedInstanceState.ContainsKey("verbGroupsLoaded"))
                    verbGroupsLoaded = savedInstanceState.GetBoolean("verbGroupsLoaded", false);

                if (savedInstanceState.ContainsKey("verbGroups"))
                    verbGroups = savedInstanceState.GetIntArray("verbGroups");

                // The key is present only when the dialog was showing at save time, so the dialog
                // is rebuilt here.
                if (savedInstanceState.ContainsKey("dialogShown"))
                {
                    ShowConjugationMenu();
                }

                // Puts the offline notice back when the restored state says it was shown.
                if (ShownNoConnection)
                    AddNoConnectionView();
            }
        }

        /// <summary>
        /// Builds a one-item menu whose item opens the conjugation dialog for the current Name.
        /// </summary>
        SanMenu GetMenu()
        {
            var menu = new SanMenu()
            {
                FirstItem = new MenuItem { Text = "-अ" },
            };

            menu.FirstItem.MenuItemClicked += (s, e) => ShowConjugationMenu();

            return menu;
        }

        private void SetEvents()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Id is read on every start. A missing value becomes "", so the IsNullOrEmpty checks
            // below treat it as absent.
            Id = Intent.GetStringExtra("id");
            var randomWord = Intent.GetBooleanExtra("random", false);

            if (string.IsNullOrEmpty(Id))
                Id = "";

            // Loading happens only while the word is not yet loaded and no offline notice is
            // showing; a retry from the notice goes through ReloadData instead.
            if (needToLoad && !ShownNoConnection)
            {
                // With a known name, history is written immediately. Without one, writing history
                // and loading base forms both wait until SetTranslation has taken the name from
                // the results.
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    if (Settings.StoreHistory)
                    {
                        Settings.AddWordToHistory(Settings.WordsHistory, Id, Name);
                    }
                }
                else
                {
                    needToStoreInHistory = true;
                    if (Settings.ShowBaseForms)
                    {
                        needToLoadBaseForms = true;
                    }
                }

                // Cancels any translation load that is still running before a new one replaces it.
                if (translationTS != null)
                    translationTS.Cancel();
                translationTS = new CancellationTokenSource();
                CancellationToken cancellationToken = translationTS.Token;

                // The id is the preferred lookup key; the name is used only when no id was passed.
                if (!string.IsNullOrEmpty(Id))
                    Task.Run(() => LoadTranslations(Id, cancellationToken, randomWord));
                else
                    Task.Run(() => LoadTranslations(Name, cancellationToken, randomWord));

                // Base forms need a name. When it is empty they are loaded later by
                // LoadTranslations through needToLoadBaseForms.
                if (Settings.ShowBaseForms && !string.IsNullOrEmpty(Name))
                {
                    if (baseFormsTS != null)
                        baseFormsTS.Cancel();
                    baseFormsTS = new CancellationTokenSource();
                    CancellationToken baseFormsToken = baseFormsTS.Token;

                    // The lambda captures the local token, so a later replacement of baseFormsTS
                    // does not change this task's token.
                    Task.Run(() => LoadBaseForms(baseFormsToken));
                }

                System.Console.WriteLine("OnStart finished in thread: " + Thread.CurrentThread.ManagedThreadId.ToString());
            }

            // Verb groups are handled apart from needToLoad. They load whenever they have not been
            // loaded yet, including after a recreation that restored translations but not groups.
            if (!verbGroupsLoaded && !string.IsNullOrWhiteSpace(Name) && !ShownNoConnection)
            {
                if (verbGrTS != null)
                    verbGrTS.Cancel();
                verbGrTS = new CancellationTokenSource();
                // The lambda captures the local copy, so a later replacement of verbGrTS does not
                // change this task's token.
                CancellationToken cancellationToken = verbGrTS.Token;

                Task.Run(() => LoadConjugationGroups(Name, cancellationToken));
            }
            // Logs an app event on every start, including restarts after recreation.
            AppEventsLogger.NewLogger(this).LogEvent("WordArticlesOpen");
        }

        /// <summary>
        /// Fetches the word's group numbers and parses each string with int.Parse; for example
        /// ["1","6"] becomes [1, 6], and a non-numeric entry throws into the general handler. When
        /// offline it shows the notice and returns without setting verbGroupsLoaded, so a later
        /// start or retry tries again. A cancelled request ends quietly.
        /// </summary>
        async Task LoadConjugationGroups(string name, CancellationToken cancellationToken)
        {
            try
            {
                isVerbGroupsLoading = true;
                var wordsService = new WordsService();
                // This early return still passes through the finally block, which clears
                // isVerbGroupsLoading.
                if (!wordsService.IsConnected)
                {
                    AddNoConnectionView();
                    return;
                }
                var groups = await wordsService.GetVerbGroupsOld(name, cancellationToken);
                if (groups != null)
                    verbGroups = groups.Select(i => int.Parse(i)).ToArray();
                else verbGroups = null;
                verbGroupsLoaded = true;
                // The event is raised on the UI thread because its handlers change the visibility
                // of dialog views.
                RunOnUiThread(() => VerbGroupsLoaded?.Invoke(this, EventArgs.Empty));
            }
            catch (OperationCanceledException) { }
            catch (Java.Net.UnknownHostException)
            {
                // Host lookup and connection failures show the offline notice, whose retry action
                // calls ReloadData; socket errors are ignored.
                AddNoConnectionView();
            }
            catch (Java.Net.ConnectException)
            {
                AddNoConnectionView();
            }
            catch (Java.Net.SocketException)
            {

            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, null);
            }
            finally
            {
                // Runs on every exit path, including cancellation and the early offline return.
                isVerbGroupsLoading = false;
            }
        }

        /// <summary>
        /// Retry action of the offline notice. It restarts all three loads and cancels their
        /// previous tasks first. Unlike OnStart it ignores needToLoad and verbGroupsLoaded and
        /// always reloads verb groups; the lookup key is Id when set, otherwise Name.
        /// </summary>
        private void ReloadData()
        {
            var randomWord = Intent.GetBooleanExtra("random", false);
            var idName = !string.IsNullOrEmpty(Id) ? Id : Name;

            if (Settings.ShowBaseForms && !string.IsNullOrEmpty(Name))
            {
                if (baseFormsTS != null)
                    baseFormsTS.Cancel();
                baseFormsTS = new CancellationTokenSource();
                CancellationToken baseFormsToken = baseFormsTS.Token;

                Task.Run(() => LoadBaseForms(baseFormsToken));
            }

            if (translationTS != null)
                translationTS.Cancel();
            translationTS = new CancellationTokenSource();
            CancellationToken translToken = translationTS.Token;
            Task.Run(() => LoadTranslations(idName, translToken, randomWord));

            if (verbGrTS != null)
                verbGrTS.Cancel();
            verbGrTS = new CancellationTokenSource();
            CancellationToken tokenVG = verbGrTS.Token;

            Task.Run(() => LoadConjugationGroups(Name, tokenVG));
        }

        /// <summary>
        /// Makes visible the dialog button for each group number from 1 to 10 and ignores other
        /// numbers; for example [1, 6] shows btn01 and btn06. The header text and the horizontal
        /// scroller appear only when the array is non-empty, and a null array leaves the view
        /// unchanged.
        /// </summary>
        private void HideUnusedConjugations(View view, int[] groups)
        {
            if (groups == null) return;
            var txt = view.FindViewById<TextView>(Resource.Id.txtViewGroups);
            var hscroll = view.FindViewById<HorizontalScrollView>(Resource.Id.hScrollViewGroups);
            if (groups.Length > 0)
            {
                txt.Visibility = ViewStates.Visible;
                hscroll.Visibility = ViewStates.Visible;
            }
            foreach (var item in groups)
            {
                Button btn = null;
                switch (item)
                {
                    case 1:
                        btn = view.FindViewById<Button>(Resource.Id.btn01);
                        break;
                    case 2:
                        btn = view.FindViewById<Button>(Resource.Id.btn02);
                        break;
                    case 3:
                        btn = view.FindViewById<Button>(Resource.Id.btn03);
                        break;
                    case 4:
                        btn = view.FindViewById<Button>(Resource.Id.btn04);
                        break;
                    case 5:
                        btn = view.FindViewById<Button>(Resource.Id.btn05);
                        break;
                    case 6:
                        btn = view.FindViewById<Button>(Resource.Id.btn06);
                        break;
                    case 7:
                        btn = view.FindViewById<Button>(Resource.Id.btn07);
                        break;
                    case 8:
                        btn = view.FindViewById<Button>(Resource.Id.btn08);
                        break;
                    case 9:
                        btn = view.FindViewById<Button>(Resource.Id.btn09);
                        break;
                    case 10:
                        btn = view.FindViewById<Button>(Resource.Id.btn10);
                        break;
                }
                if (btn != null)
                    btn.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Writes every value that OnCreate restores. Any exception is logged at debug level, so a
        /// failure part-way leaves a partly filled bundle.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                base.OnSaveInstanceState(outState);

                outState.PutString("name", Name);
                outState.PutString("id", Id);

                // When nothing is rendered the key is removed, so OnCreate gets null and falls
                // back to the needToLoad check.
                if (formattedTranslations != null)
                {
                    var parcel = new SpannableParcel(formattedTranslations);
                    outState.PutParcelable("translations", parcel);
                }
                else
                    outState.Remove("translations");

                if (formattedBaseForms != null)
                {
                    var parcel = new SpannableParcel(formattedBaseForms);
                    outState.PutParcelable("baseForms", parcel);
                }
                else
                    outState.Remove("baseForms");

                if (scrlView != null)
                {
                    var scrollY = scrlView.ScrollY;
                    outState.PutInt("scrollY", scrollY);
                }

                // Written only when true; OnCreate checks ContainsKey, so a missing key leaves the
                // field false.
                if (verbGroupsLoaded)
                    outState.PutBoolean("verbGroupsLoaded", verbGroupsLoaded);

                // Null or empty arrays are not stored, so a restored verbGroups is either absent
                // or non-empty.
                if (verbGroups != null && verbGroups.Length > 0)
                    outState.PutIntArray("verbGroups", verbGroups);

                // Only a dialog that is actually showing is recorded; OnCreate then rebuilds it
                // through ShowConjugationMenu.
                if (dialog != null && dialog.IsShowing)
                    outState.PutBoolean("dialogShown", true);

                outState.PutBoolean("shownNoConnection", ShownNoConnection);
				outState.PutBoolean("needToLoad", needToLoad);

                outState.PutInt("lastMatch", lastMatch);
                outState.PutString("searchedWord", searchedWord);
            }
            catch (Exception ex)
            {
                Log.WriteLine(LogPriority.Debug, "!SaveState exception: ", ex.Message);
            }
        }

        /// <summary>
        /// Hides any tooltip toast before leaving, so it does not stay on top of the previous
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            HideToast();
            base.OnBackPressed();
        }

        /// <summary>
        /// Only the light theme changes the load bar; it is given full width and the height the
        /// theme returns for this context.
        /// </summary>
        void SetLoadLineStyle()
        {
            if (Settings.Theme == SanTheme.Light)
            {
                var height = Designer.Theme.GetLoadLineHeight(this);
                loadbar.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, height);
            }
        }

        /// <summary>
        /// Looks up the views used by the rest of the page; the base-forms view is looked up
        /// separately in OnCreate.
        /// </summary>
        void FindAllViews()
        {
            loadbar = FindViewById<View>(Resource.Id.loadbar3);
            label = FindViewById<TextView>(Resource.Id.txtViewWord);
            txtViewNoTranslations = FindViewById<TextView>(Resource.Id.txtViewWordNoTranslations);
            scrlView = FindViewById<ScrollView>(Resource.Id.scrlViewWordPage);
        }
     
        /// <summary>
        /// Runs on a background task. It sets the flags, shows the offline notice when there is no
        /// connection, and shows the no-translations notice when the service returns an empty
        /// origin parameter. Otherwise it renders the words through SetTranslation, then loads base
        /// forms or verb groups that had to wait for the name. The finally block clears
        /// IsTranslationLoading on every path.
        /// </summary>
        async Task LoadTranslations(string nameOrId, CancellationToken cancellationToken, bool random = false)
        {
            try
            {
                System.Console.WriteLine("LoadTranslations started in thread: " + Thread.CurrentThread.ManagedThreadId.ToString());
                // IsLoading is set together with this loader's own flag; only the later check
                // against IsBaseFormsLoading may clear it.
                IsLoading = IsTranslationLoading = true;
                if (!BaseNetworkService.IsConnected)
                {
                    AddNoConnectionView();
                    IsTranslationLoading = false;
                    // IsLoading stays true while the base-forms load is still running.
                    if (!IsBaseFormsLoading)
                        IsLoading = false;
                    return;
                }
                // An empty origin parameter leaves nothing to query, so the notice is shown on the
                // UI thread and the load ends.
                if (string.IsNullOrEmpty((new WordsService()).GetOriginParameter(false)))
                {
                    RunOnUiThread(() =>
                    {
                        txtViewNoTranslations.Visibility = ViewStates.Visible;
                        label.Visibility = ViewStates.Gone;
                    });
                    IsTranslationLoading = false;
                    if (!IsBaseFormsLoading)
                        IsLoading = false;
                    return;
                }
                ObservableCollection<Word> words = null;
				words =	TextService.GetSimpleArticles(words); 
                
                SetTranslation(words);

                IsTranslationLoading = false;
                // Base forms wait until here when OnStart had no Name; SetTranslation may have
                // filled Name from the results by now.
                if (needToLoadBaseForms)
                {
                    if (baseFormsTS != null)
                        baseFormsTS.Cancel();
                    baseFormsTS = new CancellationTokenSource();
                    await LoadBaseForms(baseFormsTS.Token);
                }
                // Random words start without a name, so OnStart skipped verb groups. They load
                // here once SetTranslation has supplied Name.
                if(random && !string.IsNullOrWhiteSpace(Name))
                {
                    if (verbGrTS != null)
                        verbGrTS.Cancel();
                    verbGrTS = new CancellationTokenSource();
                    await LoadConjugationGroups(Name, verbGrTS.Token);
                }
                // Whichever loader finishes last clears needToLoad. If base forms are still
                // loading, LoadBaseForms clears it when it ends instead.
                if (!IsBaseFormsLoading)
                {
                    needToLoad = false;
                    IsLoading = false;
                }

                System.Console.WriteLine("LoadTranslations finished in thread: " + Thread.CurrentThread.ManagedThreadId.ToString());
            }
            catch (Java.Net.UnknownHostException)
            {
                AddNoConnectionView();
            }
            catch (OperationCanceledException) { }
            catch (Java.Net.ConnectException)
            {
                AddNoConnectionView();
            }
            catch (Java.Net.SocketException)
            {

            }
            catch (Exception e)
            {
                ExceptionManager.HandleException(e, null);
            }
            finally
            {
                // Clearing IsLoading here depends on the base-forms flag, so a failed translation
                // load does not hide the indicator of a running base-forms load.
                IsTranslationLoading = false;
                if (!IsBaseFormsLoading)
                    IsLoading = false;
            }
        }

        /// <summary>
        /// Queries grammar for the current Name and renders the first result's GrammarList through
        /// SetBaseForms. The connection check runs outside the try block. AddNoConnectionView
        /// resets both loading flags, so this early return needs no finally.
        /// </summary>
        async Task LoadBaseForms(CancellationToken cancellationToken)
        {
            IsLoading = IsBaseFormsLoading = true;

            var wordsService = new WordsService();
            if (!wordsService.IsConnected)
            {
                if (!IsTranslationLoading)
                    IsLoading = false;
                AddNoConnectionView();
                return;
            }

            try
            {
                var response = await wordsService.GetGrammar(Name, cancellationToken);
                var wordsSet = response.Data;

                if (response.Error != null)
                {
                    // A service error is reported, but processing continues with whatever Data
                    // came back.
                    ExceptionManager.HandleException(new Exception(response.Error.Message + " in path " + response.Error.Path), null);
                }

                // With no usable grammar the view is hidden and the method returns;
                // formattedBaseForms keeps its earlier value.
                if (wordsSet == null || wordsSet.Count == 0 || wordsSet.First().GrammarList == null)
                {
                    RunOnUiThread(() => txtBaseForms.Visibility = ViewStates.Gone);
                    return;
                }

                // Select is lazy: the reduction of each BaseWord to Devanagari happens while the
                // foreach below enumerates it, before SetBaseForms reads the words.
                var grammarList = wordsSet.First().GrammarList.Select(i =>
                {
                    i.BaseWord = TextService.TakeOnlyDevanagari(i.BaseWord);
                    return i;
                });

                var grammars = new ObservableCollection<Grammar>();
                foreach (var item in grammarList)
                {
                    grammars.Add(item);
                }

                SetBaseForms(grammars);

                // Clears needToLoad only when translations are not loading, matching the check in
                // LoadTranslations so that the last finisher clears it.
                if (!IsTranslationLoading)
                {
                    needToLoad = false;
                }
            }
            catch (Java.Net.ConnectException)
            {
                AddNoConnectionView();
            }

            catch (OperationCanceledException) { }
            catch (Java.Net.UnknownHostException)
            {
                AddNoConnectionView();
            }
            catch (Java.Net.SocketException)
            {

            }
            catch (Exception e)
            {
                ExceptionManager.HandleException(e, null);
            }
            finally
            {
                // IsLoading is cleared only when translations are idle as well.
                IsBaseFormsLoading = false;
                if (!IsTranslationLoading)
                    IsLoading = false;
            }
        }

        /// <summary>
        /// Builds a header followed by one line per form. Verb, participle and indeclinable parts
        /// read "&lt;grammar&gt; from √&lt;base&gt;", and others read "&lt;grammar&gt; of noun
        /// &lt;base&gt;". The text after the last space of each line becomes a CustomClickableSpan
        /// that opens that base form. For example "gen. sg. of noun X\n" gets a link starting at X.
        /// </summary>
        void SetBaseForms(ObservableCollection<Grammar> grammarList)
        {
            var forms = TextService.GetFormattedBaseForms(grammarList, true);
            if (forms == null || forms.Count == 0)
            {
                formattedBaseForms = null;
                RunOnUiThread(() => txtBaseForms.Visibility = ViewStates.Gone);
                return;
            }

            var formatedText = new SpannableStringBuilder(Resources.GetString(Resource.String.inDeclention) + "\n\n");
            // The color and size spans cover only the header text, not the two newlines after it.
            int headerLength = Resources.GetString(Resource.String.inDeclention).Length;
			formatedText.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, headerLength, 0);
			formatedText.SetSpan(new RelativeSizeSpan(1.1f), 0, headerLength, 0);
            foreach (var item in forms)
            {
                string fGrStr = "";
                // The base word is shown in the preferred script. StartBaseFormsTransTask converts
                // a transcribed link back to Devanagari before using it as the name.
                var tooltipText = Settings.PreferableScript == SanskritScript.Devanagari ? item.BaseWord : NorraZo.Core.Services.TextServices.ToTranscription(item.BaseWord);
                if (item.Parts.Contains("verb") || item.Parts.Contains("participle") || item.Parts.Contains("indeclinable"))
                {                    
                    fGrStr = item.FormattedGrammar + " from √" + tooltipText + "\n";
                }
                else
                {
                    fGrStr = item.FormattedGrammar + " of noun " + tooltipText + "\n";
                }
                var formattedGr = TextServiceAndroid.GetColoredBaseForm(fGrStr, false);

                int lastSpace = fGrStr.LastIndexOf(' ');
                // The span runs from just after the last space to the end of the line, so it
                // covers the base word together with its trailing newline.
                var clickableSpan = new CustomClickableSpan(Designer.Theme.BaseFormsLinkColor, fGrStr.Substring(lastSpace + 1));
                clickableSpan.Click += (s) => StartBaseFormsTransTask(s);
                formattedGr.SetSpan(clickableSpan, lastSpace + 1, fGrStr.Length, SpanTypes.ExclusiveExclusive);

                formatedText.Append(formattedGr);
            }
            // If the text adds no more than four characters to the header (the two newlines after
            // it plus two), the method returns without touching the view or formattedBaseForms.
            if (formatedText.Length() <=Resources.GetString(Resource.String.inDeclention).Length + 4) return;

            // Removes the newline that ends the last form's line.
            formatedText.Delete(formatedText.Length() - 1, formatedText.Length());

            // The view and formattedBaseForms are updated on the UI thread because this method is
            // called from background load tasks.
            RunOnUiThread(() =>
            {
                txtBaseForms.SetText(formatedText, TextView.BufferType.Spannable);
                txtBaseForms.Visibility = ViewStates.Visible;
                txtBaseForms.MovementMethod = new LinkMovementMethod();
                formattedBaseForms = formatedText;
            });
        }

        /// <summary>
        /// Click handler for base-form links. It is ignored while any load runs. It reads the
        /// clicked word from the TextView's current selection, and -1 bounds mean no selection. It
        /// strips spaces, newlines and √, then resets the page state for the new name and starts
        /// ShowBaseFormTranslation.
        /// </summary>
        private void StartBaseFormsTransTask(View s)
        {
            if (IsLoading)
                return;

            TextView txtView = s as TextView;

            var content = txtView.Text;
            if (txtView.SelectionStart == -1 || txtView.SelectionEnd == -1)
                return;

            var name = content.Substring(txtView.SelectionStart, txtView.SelectionEnd - txtView.SelectionStart).Replace(" ", "").Replace("\n", "").Replace("√", "");

            // Clicking the current word, in either script, does nothing once it is loaded; it
            // reloads only while needToLoad is still true.
            if (name.Equals(Name) || (Settings.PreferableScript == SanskritScript.Latin && name.Equals(NorraZo.Core.Services.TextServices.ToTranscription(Name))))
            {
                if (!needToLoad)
                    return;
            }
            if (Settings.PreferableScript == SanskritScript.Latin)
                name = NorraZo.Core.Services.TextServices.ToDevanagari(name);

            Name = name;
            // Id is cleared and the id and random extras are removed, so SetTranslation takes the
            // new word's id from the results and a recreation does not reopen the old word.
            Id = null;
            Intent.PutExtra("name", name);
            Intent.RemoveExtra("id");
            Intent.RemoveExtra("random");
            verbGroupsLoaded = false;
            needToLoad = true;

            // The old rendered text is dropped, so a save during the new load does not restore the
            // previous word.
            formattedTranslations = null;
            formattedBaseForms = null;

            if (translationTS != null)
                translationTS.Cancel();
            translationTS = new CancellationTokenSource();
            CancellationToken translToken = translationTS.Token;
            Task.Run(() => ShowBaseFormTranslation(name, translToken));
        }

        #region GrammarTip
        /// <summary>
        /// Turns the selected grammar text into a conjugation group number. A "cl." prefix or a "
        /// A.", " P." or " U." suffix keeps only the digits, so "cl. 10 P." gives 10. A " — "
        /// prefix reads a Roman numeral, so " — IV" gives 4. Only results from 1 to 10 open
        /// ConjugationPage, with the name and the group as a string.
        /// </summary>
        internal void OnVerbClassClicked(View sender)
        {
            HideToast();
            TextView txtView = sender as TextView;
            if (txtView.SelectionStart == -1 || txtView.SelectionEnd == -1)
                return;

            Dictionary<int, string> roman = new Dictionary<int, string>()
            {
                {10, "X"},
                {9, "IX" },
                {5, "V" },
                {4, "IV" },
                {1, "I" }
            };

            var selectedString = txtView.Text.Substring(txtView.SelectionStart, txtView.SelectionEnd - txtView.SelectionStart);
            var group = 0;

            if (selectedString.StartsWith("cl.") || selectedString.EndsWith(" A.") || selectedString.EndsWith(" P.") || selectedString.EndsWith(" U.")) 
            {
                // If no digits are found, TryParse fails and group stays 0, so nothing opens.
                int.TryParse(new string(selectedString.Where(i => char.IsDigit(i)).ToArray()), out group);
            }
			else if (selectedString.StartsWith(" — "))
			{
				var num = selectedString.Substring(3);
                group = RomanToNumber(num, roman);
		    }
            if (group > 0 && group <= 10)
            {
                var intent = new Android.Content.Intent(this, typeof(ConjugationPage));
                intent.PutExtra("name", Name);
                intent.PutExtra("group", group.ToString());
                StartActivity(intent);
            }
        }
		/// <summary>
		/// Recursive parse: each entry whose symbol starts the string contributes its value plus
		/// the parse of the rest, and the first match in the dictionary's enumeration order wins.
		/// For example "VI" gives 5 + 1 = 6. An empty remainder gives 0, and so does an unmatched
		/// one through FirstOrDefault, so in "VZ" the "Z" adds nothing and the result is 5.
		/// </summary>
		int RomanToNumber(string numbers, Dictionary<int, string> roman)
		{
			if (numbers.Length > 0)
			{
				return (from d in roman where numbers.StartsWith(d.Value) select d.Key + RomanToNumber(numbers.Substring(d.Value.Length), roman)).FirstOrDefault();
			}
			return 0;
		}
        #endregion

        /// <summary>
        /// Loads the article for a base form chosen by link. It clears the search arrows, fetches
        /// by name and origin, renders through SetTranslation, updates the title, then awaits base
        /// forms and verb groups in turn. IsLoading is set without the per-load flags and is
        /// cleared in finally on every path.
        /// </summary>
        async Task ShowBaseFormTranslation(string name, CancellationToken cancellationToken)
        {
            var wordsService = new WordsService();
            string origin = wordsService.GetOriginParameter(false);
            IsLoading = true;
            // The new word is added to history once SetTranslation learns its Id.
            needToStoreInHistory = true;
            try
            {
                // Search state is reset on the UI thread because it touches views. With
                // searchedWord null, the new article is rendered without search highlighting.
                RunOnUiThread(() =>
                {
                    Intent.RemoveExtra("searchedWord");
                    searchedWord = null;
                    FindViewById<LinearLayout>(Resource.Id.linLayWordManyResults).Visibility = ViewStates.Gone;
                });

                if (!BaseNetworkService.IsConnected)
                {
                    AddNoConnectionView();
                    IsTranslationLoading = false;
                    if (!IsBaseFormsLoading)
                        IsLoading = false;
                    return;
                }
                var result = await wordsService.GetWordOld(name, origin, cancellationToken);
                // A null result skips rendering and base forms, but verb groups still load for the
                // new Name.
                if (result != null)
                {
                    SetTranslation(TextService.GetSimpleArticles(result.Data));
                    var rightScriptName = Settings.PreferableScript == SanskritScript.Devanagari ? Name : NorraZo.Core.Services.TextServices.ToTranscription(Name);
                    RunOnUiThread(() => ActionBar.Title = $"{rightScriptName}  ◦  {Resources.GetString(Resource.String.app_name)}");

                    if (baseFormsTS != null)
                        baseFormsTS.Cancel();
                    baseFormsTS = new CancellationTokenSource();
                    await LoadBaseForms(baseFormsTS.Token);
                }
                if (!string.IsNullOrEmpty(Name))
                {
                    if (verbGrTS != null)
                        verbGrTS.Cancel();
                    verbGrTS = new CancellationTokenSource();
                    await LoadConjugationGroups(Name, verbGrTS.Token);
                }
                needToLoad = false;
            }
            catch (Java.Net.ConnectException)
            {
                AddNoConnectionView();
            }
            catch (OperationCanceledException) { }
            catch (Java.Net.UnknownHostException)
            {
            }
            catch (Java.Net.SocketException)
            {

            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, null);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Resets both per-load flags before showing the notice, and passes ReloadData as its retry
        /// action.
        /// </summary>
        public void AddNoConnectionView()
        {
            IsBaseFormsLoading = IsTranslationLoading = false;
            AddNoConnectionView(() => ReloadData());
        }

        /// <summary>
        /// Builds the gender-and-group dialog around one shared intent. Every button adds its
        /// extra, starts ConjugationPage and removes the extra again, so the next button does not
        /// carry over a stale gender or group.
        /// </summary>
        void ShowConjugationMenu()
        {
            HideToast();
            if (string.IsNullOrEmpty(Name))
                return;
            var intent = new Intent(this, typeof(ConjugationPage));
            intent.PutExtra("name", Name);

            // Any earlier dialog is dismissed first so that only one stays open.
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
            dialog = new Dialog(this);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            View dialogView = LayoutInflater.Inflate(Resource.Layout.popup_genders, null);
            View view = dialogView.FindViewById<Button>(Resource.Id.btnGenderMasc);
            view.Click += (s, e) =>
            {
                intent.PutExtra("gender", "m");
                StartActivity(intent);
                intent.RemoveExtra("gender");
            };
            view = dialogView.FindViewById<Button>(Resource.Id.btnGenderFemn);
            view.Click += (s, e) =>
            {
                intent.PutExtra("gender", "f");
                // When the translation text contains this marker and
                // TextService.IsEndsOnShortA(Name) holds, Name with one character appended is sent
                // instead. Name is put back after the launch.
                if (label.Text.Contains("f(ई") && TextService.IsEndsOnShortA(Name))
                {
                    var femnName = Name + "ी";
                    intent.PutExtra("name", femnName);
                }
                StartActivity(intent);
                intent.RemoveExtra("gender");
                intent.PutExtra("name", Name);
            };
            view = dialogView.FindViewById<Button>(Resource.Id.btnGenderNeutr);
            view.Click += (s, e) =>
            {
                intent.PutExtra("gender", "n");
                StartActivity(intent);
                intent.RemoveExtra("gender");
            };
            view = dialogView.FindViewById<Button>(Resource.Id.btn01);
            // Each group button sends its own label text as the group extra.
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn02);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn03);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn04);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn05);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn06);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn07);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn08);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn09);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
            view = dialogView.FindViewById<Button>(Resource.Id.btn10);
            view.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);

            // When groups are already loaded, their buttons are shown at once.
            if (verbGroupsLoaded && verbGroups != null && verbGroups.Length > 0)
                HideUnusedConjugations(dialogView, verbGroups);

            // Covers groups that arrive while the dialog is open; the event is raised on the UI
            // thread after the groups are parsed.
            VerbGroupsLoaded += (s, e) =>
            {
                if (verbGroups != null)
                    HideUnusedConjugations(dialogView, verbGroups);
            };
            dialog.SetContentView(dialogView);
            dialog.Show();
        }

		/// <summary>
		/// Sends the group and then removes it from the shared intent, so a later gender button
		/// launch does not include it.
		/// </summary>
		void OpenConjugationPage(Intent intent, string group)
		{
            HideToast();
			intent.PutExtra("group", group);
			StartActivity(intent);
			intent.RemoveExtra("group");
		}

        protected override void OnDestroy()
        {
            // The toast is hidden only when the activity is really finishing, not during a
            // recreation.
            if (IsFinishing)
            {
                HideToast();
            }
            // Cancelling the tokens makes pending requests end with OperationCanceledException,
            // which every loader catches without reporting.
            if (translationTS != null)
                translationTS.Cancel();
            if (baseFormsTS != null)
                baseFormsTS.Cancel();
            if (verbGrTS != null)
                verbGrTS.Cancel();

            base.OnDestroy();
        }

        /// <summary>
        /// Renders the article text. It first fills a missing Name or Id from the first result that
        /// has one and stores history if it was deferred. It then sorts the words by the dictionary
        /// order setting and appends one block per origin: a colored origin header, optional Roman
        /// homonym headers and meaning numbers, and then each grammar-and-translation line. Empty
        /// input only shows the no-translations notice.
        /// </summary>
        async void SetTranslation(ObservableCollection<Word> words)
        {
            if (words == null || words.Count == 0)
            {
                RunOnUiThread(() =>
                {
                    txtViewNoTranslations.Visibility = ViewStates.Visible;
                    label.Visibility = ViewStates.Gone;
                });
                return;
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                if (words.Any(i => !string.IsNullOrWhiteSpace(i.Name)))
                {
                    Name = words.First(i => !string.IsNullOrWhiteSpace(i.Name)).Name;
                    var rightScriptName = Settings.PreferableScript == SanskritScript.Devanagari ? Name : NorraZo.Core.Services.TextServices.ToTranscription(Name);
                    RunOnUiThread(() => ActionBar.Title = $"{rightScriptName}  ◦  {Resources.GetString(Resource.String.app_name)}");
                    Intent.PutExtra("name", Name);
                }
            }
            if (string.IsNullOrEmpty(Id))
            {
                if (words.Any(i => !string.IsNullOrEmpty(i.WordId)))
                {
                    var id = words.First(i => !string.IsNullOrEmpty(i.WordId)).WordId;
                    Intent.PutExtra("id", id);
                    // Once an id is known, the random extra is removed, so a recreation reloads
                    // this word by id rather than asking for another random word.
                    Intent.RemoveExtra("random");
                    Id = id;
                }
            }
            // History needs both a name and an id, so it is written here only after both may have
            // been filled in above.
            if (needToStoreInHistory && Settings.StoreHistory && !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrEmpty(Id))
            {
                Settings.AddWordToHistory(Settings.WordsHistory, Id, Name);
            }

            string origin = "";
            int homonim = 1;
            int nameNumber = 1;
            string prevConjugations = "";
            var formatedText = new SpannableStringBuilder();
			words = WordsService.GetSorteredWord(words, Settings.DictionariesOrder, false);
			string prevLsrGram = "";
            bool isCompound = false;
            bool isMacVerb = false;
            bool isMacWithPreverbs = false;

            try
            {
				foreach (var word in words)
				{
					// The compound header is added once, before the first compound word, and
					// resets numbering so the next same-origin entry starts again at 1.
					if (word.IsCompound && !isCompound)
					{
						isCompound = true;
						formatedText.Append("InCompound\n\n");
						nameNumber = 0;
					}

					// Picks the text by priority: SpokenGram, LsrWordGrammar, ApteGrammar with
					// ApteTranslation, ApteTranslation alone, Grammar with shortened gender
					// abbreviations, and finally the bare Translation.
					string translAndGram = "";
					if (!string.IsNullOrEmpty(word.SpokenGram))
					{
						translAndGram += $"{word.SpokenGram.Replace("indecl.", "ind.").Replace("m.n.", "m. n.")} {word.Translation}";
					}
					else if (!string.IsNullOrEmpty(word.LsrWordGrammar))
					{
						translAndGram += $"{word.LsrWordGrammar.Replace("m., n.", "m. n.")} {word.Translation}";
					}
					else if (!string.IsNullOrEmpty(word.ApteGrammar))
					{
						translAndGram += $"{word.ApteGrammar} {word.ApteTranslation}";
					}
                    else if (string.IsNullOrEmpty(word.ApteGrammar) && !string.IsNullOrEmpty(word.ApteTranslation))
                    {
						translAndGram += word.ApteTranslation;
                    }
					else if (!string.IsNullOrEmpty(word.Grammar))
					{
						translAndGram += $"{word.Grammar.Replace("ч.р.", "ч.").Replace("м.р.", "м.").Replace("ж.р.", "ж.").Replace("с.р.", "с.").Replace("ср.р.", "с.") } {word.Translation} ";
					}
					else
					{
						translAndGram += $"{word.Translation} ";
					}

					// The normalized LsrGrammar prefix is added only when it differs from the
					// previous word's, so a run of entries with the same grammar shows it once.
					if (!string.IsNullOrEmpty(word.LsrGrammar))
					{
						var normalizedLsrGram = TextService.NormalizeKocherhinaGrammar(word.LsrGrammar);
						if (!normalizedLsrGram.Equals(prevLsrGram))
						{
							translAndGram = $"{normalizedLsrGram} {translAndGram}";
						}
						prevLsrGram = normalizedLsrGram;
					}
					// The first word of each origin resets the counters and appends the header,
					// then an optional homonym I, the Parts line, the conjugations and a meaning
					// number before its article.
					if (!word.Origin.Equals(origin))
					{
						nameNumber = 1;
						homonim = 1;
						prevConjugations = "";
                        isMacVerb = false;
                        isMacWithPreverbs = false;
                        var txtOrigin = new SpannableString(word.Origin.Replace("kocherhina", "Kochergina").Replace("spokensanskrit", "Spoken Sanskrit").Replace("Sthoupak", "Stchoupak"));
						txtOrigin.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, txtOrigin.Length(), 0);
						txtOrigin.SetSpan(new RelativeSizeSpan(1.1f), 0, txtOrigin.Length(), 0);
						formatedText.Append(txtOrigin);

						// Every word with the current origin; this lazy query is counted several
						// times below.
						var wordWithCurrOrigin = (from i in words where i.Origin == word.Origin select i);

						if (wordWithCurrOrigin.Count() > 1)
						{
							if (wordWithCurrOrigin.GroupBy(i => i.Hom).Count() > 1)
							{
                                isMacVerb = false;
                                isMacWithPreverbs = false;
                                // The color span covers only the "I" at offsets 2 to 3, while the
                                // size span also covers the two newlines.
                                var txtHom = new SpannableString($"\n\nI");
								txtHom.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 2, 3, 0);
								txtHom.SetSpan(new RelativeSizeSpan(1.1f), 0, 3, 0);
								formatedText.Append(txtHom);
							}
						}

						if (!string.IsNullOrEmpty(word.Parts))
						{
							// Parts is shown only when it differs from the word's name after √ is
							// removed. The √ marks a verb, which enables the prefix label further
							// down.
							if (!word.Name.Equals(word.Parts.Replace("√", "")))
							{
								formatedText.Append($"\n\n{word.Parts.Replace("॑ं", "ं")}");
							}
                            if (word.Parts.Contains("√"))
                            {
                                isMacVerb = true;
                            }
                        }

						if (!string.IsNullOrEmpty(word.Conjugations))
						{
							if (!word.Conjugations.Equals(prevConjugations))
							{
								prevConjugations = word.Conjugations;
								formatedText.Append($"\n\n{prevConjugations}");
							}
						}
						// homonim is 1 here, so this counts words with Hom 0. A number is shown
						// only when there are at least two of them.
						if (wordWithCurrOrigin.Count(i => i.Hom + 1 == homonim) > 1)
						{
							var txtMnNumber = new SpannableString("\n\n" + nameNumber.ToString() + "   ");
							txtMnNumber.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, txtMnNumber.Length(), 0);
							txtMnNumber.SetSpan(new RelativeSizeSpan(1.1f), 0, txtMnNumber.Length(), 0);
							formatedText.Append(txtMnNumber);
						}
						else
						{
							formatedText.Append("\n\n");
						}
						var txtTranslAndGram = TextServiceAndroid.SetColoredArticle(TextServiceAndroid.Boldize(TextServiceAndroid.Italicize(new SpannableString(DictionaryArticlesService.BreakComplexArticle(DictionaryArticlesService.NormalizeStress(TextService.NormilizeDiacritic(translAndGram)), word.Origin)))), this, GetDictionaryParam(word.Origin), searchedWord);
						formatedText.Append(txtTranslAndGram);
						formatedText.Append("\n\n");
						origin = word.Origin;
					}
					else
					{
						// A new Hom value within the same origin starts a Roman numeral homonym
						// header and restarts meaning numbers at 1. The number itself is shown
						// only when that homonym has more than one entry.
						if (word.Hom + 1 != homonim)
						{
							homonim = word.Hom.Value + 1;
							var str = NorraZo.Core.Services.TextServices.ToRomanNumber(homonim);
							SpannableString txtHomonim = new SpannableString(str + "\n\n");
							txtHomonim.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, str.Length, 0);
							txtHomonim.SetSpan(new RelativeSizeSpan(1.1f), 0, str.Length, 0);
							formatedText.Append(txtHomonim);
							nameNumber = 1;
							if (!string.IsNullOrEmpty(word.Conjugations))
							{
								if (!word.Conjugations.Equals(prevConjugations))
								{
									prevConjugations = word.Conjugations;
									formatedText.Append($"{prevConjugations}\n\n");
								}
							}
							if (words.Where(i => i.Origin.Equals(origin) && i.Hom + 1 == homonim).Count() > 1)
							{
								var txtMnNumber2 = new SpannableString(nameNumber.ToString() + "   ");
								txtMnNumber2.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, txtMnNumber2.Length(), 0);
								txtMnNumber2.SetSpan(new RelativeSizeSpan(1.1f), 0, txtMnNumber2.Length(), 0);
								formatedText.Append(txtMnNumber2);
							}
						}
						else
						{
							// Same homonym: the next meaning number. For three Hom-0 entries of
							// one origin the numbers are 1, 2 and 3.
							nameNumber++;
							var txtMnNumber2 = new SpannableString(nameNumber.ToString() + "   ");
							txtMnNumber2.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, txtMnNumber2.Length(), 0);
							txtMnNumber2.SetSpan(new RelativeSizeSpan(1.1f), 0, txtMnNumber2.Length(), 0);
							formatedText.Append(txtMnNumber2);
						}
						var txtTranslAndGram2 = TextServiceAndroid.SetColoredArticle(TextServiceAndroid.Boldize(TextServiceAndroid.Italicize(new SpannableString(DictionaryArticlesService.BreakComplexArticle(DictionaryArticlesService.NormalizeStress(TextService.NormilizeDiacritic(translAndGram)), word.Origin)))), this, GetDictionaryParam(word.Origin), searchedWord);
						formatedText.Append(txtTranslAndGram2);
						formatedText.Append("\n\n");
						var txtFormated = formatedText.ToString();

						// For this origin with a √ Parts, once the text ends with an article that
						// finishes in a period, a "With prefixes:" label is added once. nameNumber
						// is set to 0, so the next entry is numbered 1.
						if (origin == "Macdonell" & isMacVerb)
						{
							if (txtFormated.EndsWith(".\n\n") || txtFormated.EndsWith(". \n\n"))
							{
								if (!isMacWithPreverbs)
								{
									SpannableString txtWithPreverbsLabel = new SpannableString("With prefixes:\n\n");
									txtWithPreverbsLabel.SetSpan(new ForegroundColorSpan(Designer.Theme.DictOriginColor), 0, txtWithPreverbsLabel.Length(), 0);
									txtWithPreverbsLabel.SetSpan(new RelativeSizeSpan(1.1f), 0, txtWithPreverbsLabel.Length(), 0);
									isMacWithPreverbs = true;
									formatedText.Append(txtWithPreverbsLabel);
									nameNumber = 0;
								}
							}

						}
					}
				}
				// Removes the final "\n\n" appended after the last article; at least one such pair
				// exists because the word list is not empty.
				formatedText.Delete(formatedText.Length() - 2, formatedText.Length());

				// formattedTranslations is set on the calling thread before the UI update, so a
				// state save sees the new text even before the view shows it.
				formattedTranslations = formatedText;
				RunOnUiThread(() =>
				{
					label.SetText(formatedText, TextView.BufferType.Spannable);
					label.MovementMethod = new LinkMovementMethod();
					// The arrows are set up after SetText because ShowSearchedWordArrows reads the
					// spans from label.TextFormatted.
					if (searchedWord != null)
						ShowSearchedWordArrows();
				});
			}
            catch (Exception ex)
            {
                ExceptionManager.HandleException(ex, null);
            }
        }

        /// <summary>
        /// Turns selection off, measures the view, then turns selection back on; a null view is
        /// skipped.
        /// </summary>
        private void SetTextViewSelectable(TextView txtView)
        {
            if (txtView != null)
            {
                txtView.SetTextIsSelectable(false);
                txtView.Measure(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                txtView.SetTextIsSelectable(true);
            }
        }

        /// <summary>
        /// Maps origin strings, in both spellings where two occur, to dictionary values; any other
        /// origin falls back to SanDictionaries.Monier.
        /// </summary>
        private SanDictionaries GetDictionaryParam(string origin)
        {
            switch (origin)
            {
                case "Monier":
                    return SanDictionaries.Monier;
                case "Macdonell":
                    return SanDictionaries.Macdonell;
                case "Apte":
                    return SanDictionaries.Apte;
                case "spokensanskrit":
                case "SpokenSanskrit":
                    return SanDictionaries.SpokenSanskrit;
                case "kocherhina":
                case "Kocherhina":
                    return SanDictionaries.Kocherhina;
                case "Sthoupak":
                case "Stchoupak":
                    return SanDictionaries.Sthoupak;
                default: return SanDictionaries.Monier;
            }
        }

        void ShowSearchedWordArrows()
        {
            View buttons = FindViewById<LinearLayout>(Resource.Id.linLayWordManyResults);
            buttons.Visibility = ViewStates.Visible;
            var btnUp = buttons.FindViewById<ImageButton>(Resource.Id.btnManyResultsUP);
            var btnDown = buttons.FindViewById<ImageButton>(Resource.Id.btnManyResultsDOWN);

            SpannableString str = (SpannableString)label.TextFormatted;
            Java.Lang.Object[] searchedMatches = str.GetSpans(0, str.Length(), Java.Lang.Class.FromType(typeof(BackgroundColorSpan)));

            ObservableCollection<int> indexesOfSearchedStrings = new ObservableCollection<int>();
            foreach (var item in searchedMatches)
            {
                indexesOfSearchedStrings.Add(str.GetSpanStart(item));
            }
            var sortedIndexes = indexesOfSearchedStrings.OrderBy(i => i).ToArray();

            // Each press shrinks the button to 0.9 over 30 ms and then restores it over 50 ms.
            btnDown.Click += (s, e) =>
            {
                (s as View).Animate().ScaleX(.9f).ScaleY(.9f).SetDuration(30)
                    .WithEndAction(new Java.Lang.Runnable(() => 
                    { 
                        (s as View).Animate().ScaleX(1).ScaleY(1).SetDuration(50).Start();
                    })).Start();
                // Down stops at the last match and Up stops at index 0, so lastMatch stays within
                // the sorted offsets.
                if (lastMatch < searchedMatches.Length - 1)
                {
                    lastMatch++;
                    var index = sortedIndexes.ElementAt(lastMatch);

                    var line = label.Layout.GetLineForOffset(index);
                    var scrollY = line * label.LineHeight;
                    scrlView.Post(() => scrlView.SmoothScrollTo(0, scrollY));
                }
            };
            btnUp.Click += (s, e) =>
            {
                (s as View).Animate().ScaleX(.9f).ScaleY(.9f).SetDuration(30)
                    .WithEndAction(new Java.Lang.Runnable(() =>
                    {
                        (s as View).Animate().ScaleX(1).ScaleY(1).SetDuration(50).Start();
                    })).Start();
                if (lastMatch > 0)
                {
                    lastMatch--;
                    var index = sortedIndexes.ElementAt(lastMatch);

                    var line = label.Layout.GetLineForOffset(index);
                    var scrollY = line * label.LineHeight;
                    scrlView.Post(() => scrlView.SmoothScrollTo(0, scrollY));
                }
            };
        }

        /// <summary>
        /// Shows a short toast with tooltip text for the selected part of the clicked TextView; -1
        /// selection bounds mean nothing was selected. Any earlier toast is hidden first, and the
        /// message text is recolored.
        /// </summary>
        public void ShowTip(View sender)
        {
            TextView txtView = sender as TextView;

            var content = txtView.Text;
            if (txtView.SelectionStart == -1 || txtView.SelectionEnd == -1)
                return;

            string tooltipText = TextService.GetTooltipText(content.Substring(txtView.SelectionStart, txtView.SelectionEnd - txtView.SelectionStart));

            HideToast();
            toast = Toast.MakeText(this, tooltipText, ToastLength.Short);
            ((TextView)toast.View.FindViewById(Android.Resource.Id.Message)).SetTextColor(Color.BurlyWood);
            toast.Show();
        }

        private SpannableString SetFormattedText(string text)
        {
            SpannableString txtConjugations = new SpannableString(text);

            SpannableString txtConjugationsFormatted = new SpannableString("");
            return txtConjugationsFormatted;
        }

        /// <summary>
        /// Maps the start of each occurrence of every value to its end. A search resumes after each
        /// match, so overlaps are skipped: "aaa" with "aa" gives only {0: 2}, and "abab" with "ab"
        /// gives {0: 2, 2: 4}. The first value to claim a start index keeps it, and an empty value
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<int, int> AllIndexesOf(string str, params string[] values)
        {
            Dictionary<int, int> indexes = new Dictionary<int, int>();
            foreach (string value in values)
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("the string to find may not be empty", "value");
                int index = 0;
                while (true)
                {
                    index = str.IndexOf(value, index);
                    if (index == -1)
                        break;
                    if (!indexes.Any(i => i.Key == index))
                        indexes.Add(index, index + value.Length);
                    index += value.Length;
                }
            }
            return indexes;
        }
        #region Links
        /// <summary>
        /// Chooses how SetClickableSpans rebuilds links for restored text.
        /// </summary>
        public enum ClickTextType
        {
            BaseForms,
            Translations
        }

        /// <summary>
        /// Rebuilds the links in restored text after removing any existing CustomClickableSpan. For
        /// base forms, every line after the header gets a link from its last space to its end; the
        /// last line is handled after the loop because SetBaseForms removed its trailing newline.
        /// Translation text is passed to TextServiceAndroid.SetClickableSpans with the default
        /// dictionary value.
        /// </summary>
        private ISpannable SetClickableSpans(ISpannable originText, ClickTextType type)
        {
            string loadStr = originText.ToString();

            if (type == ClickTextType.BaseForms)
            {
                foreach (var item in originText.GetSpans(0, originText.Length(), Java.Lang.Class.FromType(typeof(CustomClickableSpan))))
                {
                    originText.RemoveSpan(item);
                }
                // Skips the header and the blank line after it, so the header itself never becomes
                // a link.
                int indexOfCurrWordForm = loadStr.IndexOf("\n\n") + 2;
                int lineEnd = 0;
                int lastSpace = -1;
                string gramStr = null;

                while ((lineEnd = loadStr.IndexOf('\n', indexOfCurrWordForm)) != -1)
                {
                    lastSpace = loadStr.Remove(lineEnd).LastIndexOf(' ');
                    // Unlike in SetBaseForms, this span starts at the space, so " X" is linked.
                    // StartBaseFormsTransTask removes spaces, newlines and √ from the selection
                    // anyway.
                    gramStr = loadStr.Substring(lastSpace, lineEnd - lastSpace);
                    CustomClickableSpan forwardLink = new CustomClickableSpan(Designer.Theme.BaseFormsLinkColor, gramStr);
                    forwardLink.Click += (s) => StartBaseFormsTransTask(s);
                    originText.SetSpan(forwardLink, lastSpace, lastSpace + gramStr.Length, SpanTypes.ExclusiveExclusive);
                    indexOfCurrWordForm = lineEnd + 1;
                }
                lineEnd = loadStr.Length;
                // The last space in the whole text lies on the final line, which has no newline
                // after it.
                lastSpace = loadStr.LastIndexOf(' ');
                gramStr = loadStr.Substring(lastSpace, lineEnd - lastSpace);
                CustomClickableSpan lastWordLink = new CustomClickableSpan(Designer.Theme.BaseFormsLinkColor, gramStr);
                lastWordLink.Click += (s) => StartBaseFormsTransTask(s);
                originText.SetSpan(lastWordLink, lastSpace, lastSpace + gramStr.Length, SpanTypes.ExclusiveExclusive);
            }
            else
            {
                foreach (var item in originText.GetSpans(0, originText.Length(), Java.Lang.Class.FromType(typeof(CustomClickableSpan))))
                {
                    originText.RemoveSpan(item);
                }
                originText = TextServiceAndroid.SetClickableSpans(originText, this, default(SanDictionaries));
            }

            return originText;
        }
        #endregion
    }

}
