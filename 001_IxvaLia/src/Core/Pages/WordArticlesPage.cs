/*
 * Loads and holds the dictionary articles, base forms and verb groups for one Sanskrit word,
 * either by id or name, or as a random word. LoadFormsAndTranslations is the entry point: it reads
 * from the local database synchronously, or starts background requests on WordsService, skipping
 * any part whose status is already Finished. Each request writes its own status and data and then
 * raises its event, so the view reacts to events rather than to the returned tasks. isFormsLoading
 * and isTranslationsLoading share the single IsLoading flag, while verb groups have their own flag
 * and change event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IxvaLia.Core.Extensions;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.LocalDB.Services;
using NorraZo.Core.Models;
using NorraZo.Core.Services;
using MessageService = IxvaLia.Core.Services.MessageService;

namespace IxvaLia.Core.Pages
{
    public class WordArticlesPage : BasePage
    {
        /// <summary>
        /// One service instance serves every request this page makes, except the origin lists built
        /// in GetLocalArticles.
        /// </summary>
        private WordsService service = new WordsService();

        /// <summary>
        /// This flag and isTranslationsLoading let each loader's finally block clear IsLoading only
        /// when the other loader is idle.
        /// </summary>
        private bool isFormsLoading;
        private bool isTranslationsLoading;
        private bool isVerbGroupsLoading;
        /// <summary>
        /// Replaced with a new DBService on every GetLocalArticles call.
        /// </summary>
        private DBService dbManager;

        /// <summary>
        /// Filled by GetConjugationGroups when the request succeeds; it is null until then.
        /// </summary>
        public int[] VerbGroups;

        public event EventHandler OriginFormsLoaded;
        public event EventHandler TranslationsLoaded;
        public event EventHandler VerbGroupsLoaded;
        public event EventHandler<bool> VerbGroupsLoadingChanged;

        public WordArticlesPage(int wordId, string wordName, string highlightedWord)
        {
            WordId = wordId;
            WordName = wordName;
            HighlightedWord = highlightedWord;
        }

        public WordArticlesPage()
        {
        }

        /// <summary>
        /// A true value makes the next load fetch a random word instead of WordId or WordName, and
        /// it is reported to analytics here.
        /// </summary>
        public WordArticlesPage(bool isRandomWord)
        {
            this.isRandomWord = isRandomWord;

            if (isRandomWord)
                EventAnalyst.TrackEvent(SanEvents.AnotherWordTriggered);
        }

        #region Properties

        public string WordName { get; set; }
        /// <summary>
        /// Serialized so that a restored page still knows whether it must fetch a random word;
        /// every successful load sets it to false.
        /// </summary>
        [JsonProperty] private bool isRandomWord;
        public string HighlightedWord { get; set; }

        /// <summary>
        /// With no WordName the title is just the app name; otherwise the name is shown in
        /// Devanagari or transcribed, depending on the preferred script, followed by "  ◦
        /// IxvaLia".
        /// </summary>
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(WordName))
                    return "IxvaLia";
                else
                    return (Settings.PreferableScript == SanskritScript.Devanagari ? WordName : WordName.ToTranscription()) + "  ◦  IxvaLia";
            }
        }

        /// <summary>
        /// -1 means no id is known, so loads send WordName instead.
        /// </summary>
        public int WordId { get; set; } = -1;
        /// <summary>
        /// Read from Settings once when the page is built, so a later change to ShowBaseForms does
        /// not affect an existing page.
        /// </summary>
        public bool NeedToLoadForms { get; } = Settings.ShowBaseForms;

        public bool IsVerbGroupsLoading
        {
            get => isVerbGroupsLoading;
            // Every assignment raises VerbGroupsLoadingChanged, even when the value does not
            // change.
            set
            {
                isVerbGroupsLoading = value;
                VerbGroupsLoadingChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Null means the load has not been tried yet. Newtonsoft can set these through the private
        /// setters, so after a round trip LoadFormsAndTranslations skips the parts already
        /// Finished.
        /// </summary>
        [JsonProperty] public LoadStatus? LoadOriginFormsStatus { get; private set; }
        [JsonProperty] public LoadStatus? LoadArticlesStatus { get; private set; }
        [JsonProperty] public LoadStatus? LoadVerbGroupsStatus { get; private set; }

        [JsonProperty]
        public ObservableCollection<Word> Translations { get; private set; }

        [JsonProperty]
        public ObservableCollection<SimpleGrammar> OriginForms { get; private set; }

        [JsonProperty]
        public AttributedArticle AttributedTranslations { get; private set; }

        [JsonProperty]
        public string FeminineForm { get; private set; }

        /// <summary>
        /// A new instance is built on each read, so no two callers share one attribute list.
        /// </summary>
        public AttributedArticle NoArticlesFoundString => new AttributedArticle
        {
            Text = "No articles to show",
            Attributes = new ObservableCollection<AttributedPart>
            {
                new AttributedPart(AttributedPart.ColorizableParts.Italic, 0, 19)
            }
        };

        public string NoDictionariesSelectedString => "No dictionaries selected. You can select dictionaries in the settings.";

        /// <summary>
        /// Receives the clicked word from OnWordClick, always converted to Devanagari first.
        /// </summary>
        public Action<string> RedirectWordAction { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// With no connection, all three statuses are set to Fail but only OriginFormsLoaded is
        /// raised. The by-name path sends WordId as text when it is set, for example 42 becomes
        /// "42", and sends WordName when the id is -1.
        /// </summary>
        public async void LoadFormsAndTranslations()
        {
            // The local database path bypasses the connection check and the status checks, and it
            // loads articles only.
            if (VersionManager.UseLocalDB && Settings.IsMacdonellUkr)
            {

                GetLocalArticles();
                return;
            }

            if (!service.IsConnected)
            {
                LoadOriginFormsStatus = LoadStatus.Fail;
                LoadArticlesStatus = LoadStatus.Fail;
                LoadVerbGroupsStatus = LoadStatus.Fail;
                MessageService.ShowNoConnection(this);
                OriginFormsLoaded?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (isRandomWord)
            {
                if (LoadArticlesStatus != LoadStatus.Finished)
                    GetRandomWord();
            }
            else
            {
                var wordParameter = WordId != -1 ? WordId.ToString() : WordName;

                // With a known name and forms enabled, the three requests start side by side, and
                // each one is skipped once it has finished.
                if (NeedToLoadForms && !string.IsNullOrEmpty(WordName))
                {
                    if (LoadOriginFormsStatus != LoadStatus.Finished)
                        GetOriginForms(WordName);
                    if (LoadArticlesStatus != LoadStatus.Finished)
                        GetTranslations(wordParameter, false);
                    if (LoadVerbGroupsStatus != LoadStatus.Finished)
                        GetConjugationGroups(WordName);
                }
                else
                {
                    // Without a name, the forms request is delegated to GetTranslations, which
                    // starts it only after the articles arrive.
                    if (LoadArticlesStatus != LoadStatus.Finished || NeedToLoadForms && LoadOriginFormsStatus != LoadStatus.Finished)
                        GetTranslations(wordParameter, NeedToLoadForms);
                }
            }
        }

        /// <summary>
        /// Runs synchronously and sets no loading flags. Origins come from the comma-separated
        /// origin parameter with empty entries dropped, so "a,,b" gives ["a","b"].
        /// </summary>
        private void GetLocalArticles()
        {
            var wordParameter = WordId != -1 ? WordId.ToString() : WordName;

            dbManager = new DBService(Settings.LocalDBVersion);
            var result = isRandomWord
                ? dbManager.GetRandomWordArticles(new WordsService().GetOriginParameter(true).Split(new[] { ',' },
                    StringSplitOptions.RemoveEmptyEntries))
                : dbManager.GetArticles(wordParameter, new WordsService().GetOriginParameter(true).Split(new[] { ',' },
                    StringSplitOptions.RemoveEmptyEntries));

            var articles = new ObservableCollection<Word>();
            foreach (var extendedArticle in result)
            {
                // Maps each database row onto the same Word shape that the web service returns, so
                // both sources share the sorting and formatting steps below.
                articles.Add(new Word
                {
                    Id = extendedArticle.Id.ToString(),
                    Name = extendedArticle.DevaWord,
                    ArticleWord = extendedArticle.ArticleWord,
                    Translation = extendedArticle.Translation,
                    Origin = extendedArticle.Origin,
                    Language = extendedArticle.Language,
                    Grammar = extendedArticle.NounGrammar,
                    Hom = extendedArticle.Hom,
                    Parts = extendedArticle.Parts
                });
            }
            Translations = articles;
            // Unlike the online path, this call passes true as the extra sorting argument and does
            // not compute FeminineForm.
            var translations = TextService.ApplyCorrections(
                WordsService.GetSorteredWord(Translations, Settings.DictionariesOrder, true));
            AttributedTranslations = TextService.GetAttributedTranslations(translations, HighlightedWord);

            // When the database returns articles, the name of the first one replaces the name
            // passed in, and that name is what history records.
            // isRandomWord is cleared as well, so a later call loads this word again, not another one.
            if (articles.Count() > 0)
            {
                WordName = articles[0].Name;
                isRandomWord = false;
            }

            // History is skipped when WordName is still empty, which happens when no article came
            // back and no name was passed in.
            if (Settings.StoreHistory && !string.IsNullOrEmpty(WordName))
            {
                Settings.AddWordToHistory(Settings.WordsHistory, WordId.ToString(), WordName);
            }
            LoadArticlesStatus = LoadStatus.Finished;
            TranslationsLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the StartNew task. Because StartNew is given an async lambda, that task finishes
        /// at the lambda's first await, so completion is signalled through TranslationsLoaded.
        /// </summary>
        private Task GetTranslations(string word, bool needToLoadForms)
        {
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    isTranslationsLoading = true;
                    IsLoading = true;
                    var origin = service.GetOriginParameter(false);
                    // Replaces the token source shared with GetRandomWord with one that times out
                    // after defaultTimeout.
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);
                    var result = await service.GetWordArticles(word, origin, tokenSource.Token);

                    // A null result ends the load without setting a status or raising
                    // TranslationsLoaded; the finally block still clears the loading flags.
                    if (result == null)
                        return;

                    if (result.Error != null)
                    {
                        LoadArticlesStatus = LoadStatus.Fail;
                        MessageService.ShowAndTrackError(result.Error, this);
                        TranslationsLoaded?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        Translations = result.Data;
                        // An empty list is a successful load that shows the fixed "No articles to
                        // show" text.
                        if (Translations.Count > 0)
                        {
                            var translations = TextService.ApplyCorrections(WordsService.GetSorteredWord(Translations, Settings.DictionariesOrder));
                            AttributedTranslations = TextService.GetAttributedTranslations(translations, HighlightedWord);

                            FeminineForm = GetSpecialFeminineForm(AttributedTranslations.Text, WordName);
                        }
                        else
                            AttributedTranslations = NoArticlesFoundString;
                        LoadArticlesStatus = LoadStatus.Finished;
                        if (Settings.StoreHistory)
                        {
                            Settings.AddWordToHistory(Settings.WordsHistory, WordId.ToString(), WordName);
                        }
                        // Cleared so that a later LoadFormsAndTranslations does not fetch another
                        // random word for this page.
                        isRandomWord = false;
                        TranslationsLoaded?.Invoke(this, EventArgs.Empty);

                        // The forms are requested only now, when LoadFormsAndTranslations had no
                        // name to start them with.
                        if (needToLoadForms)
                            GetOriginForms(WordName);

                        // Verb groups are requested when they are neither loading, finished, nor
                        // started yet. A Fail status is retried here.
                        if (!IsVerbGroupsLoading && (LoadVerbGroupsStatus == null || LoadVerbGroupsStatus == LoadStatus.Fail))
                            GetConjugationGroups(WordName);

                        AskForReview();
                    }
                }
                catch (OperationCanceledException)
                {
                    LoadArticlesStatus = LoadStatus.Fail;
                    MessageService.ShowTimeOut();
                    TranslationsLoaded?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    LoadArticlesStatus = LoadStatus.Fail;
                    MessageService.ShowAndTrackError(ex, this);
                    TranslationsLoaded?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    isTranslationsLoading = false;
                    if (!isFormsLoading)
                        IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Counts every successful article view and asks for a review on the 10th view and on every
        /// multiple of 200. For example, 10, 200 and 400 prompt, but 11 and 210 do not.
        /// </summary>
        private void AskForReview()
        {
            Settings.ArticlesViewCount++;
            var rest = Settings.ArticlesViewCount % 200;
            if (Settings.ArticlesViewCount == 10 || rest == 0)
                DependencyService.Resolve<IReviewManager>()?.AskForReview();
        }

        /// <summary>
        /// Unlike GetTranslations, this takes the word name from the first returned article that
        /// has a name, and it raises TranslationsLoaded in finally on every outcome. This includes
        /// the early return after a service error, which leaves LoadArticlesStatus unchanged.
        /// </summary>
        private Task GetRandomWord()
        {
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    isTranslationsLoading = true;
                    IsLoading = true;
                    var origin = service.GetOriginParameter(false);
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);

                    var result = await service.GetAnotherWord(origin, tokenSource.Token);
                    if (result?.Error != null)
                    {
                        MessageService.ShowAndTrackError(result.Error, this);
                        return;
                    }

                    // A null or empty list is treated as a failure, with a generic retry message.
                    if (result.Data?.Count > 0)
                    {
                        Translations = result.Data;
                        var translations = TextService.ApplyCorrections(
                            WordsService.GetSorteredWord(Translations, Settings.DictionariesOrder));
                        AttributedTranslations = TextService.GetAttributedTranslations(translations, HighlightedWord);

                        Word firstWordWithName = Translations.FirstOrDefault(i => !string.IsNullOrEmpty(i.Name));
                        WordName = firstWordWithName.Name;

                        FeminineForm = GetSpecialFeminineForm(AttributedTranslations.Text, WordName);

                        isRandomWord = false;
                        LoadArticlesStatus = LoadStatus.Finished;
                        if (Settings.StoreHistory)
                        {
                            Settings.AddWordToHistory(Settings.WordsHistory, WordId.ToString(), WordName);
                        }

                        // Forms follow the NeedToLoadForms setting, but verb groups are always
                        // requested once the random word is known.
                        if (NeedToLoadForms)
                        {
                            GetOriginForms(WordName);
                        }
                        GetConjugationGroups(WordName);
                    }
                    else
                    {
                        LoadArticlesStatus = LoadStatus.Fail;
                        MessageService.ShowMessage("Failed to load, try again");
                    }
                }
                catch (OperationCanceledException)
                {
                    LoadArticlesStatus = LoadStatus.Fail;
                    MessageService.ShowTimeOut();
                }
                catch (Exception ex)
                {
                    LoadArticlesStatus = LoadStatus.Fail;
                    MessageService.ShowAndTrackError(ex, this);
                }
                finally
                {
                    isTranslationsLoading = false;
                    if (!isFormsLoading)
                        IsLoading = false;

                    TranslationsLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Returns the word with "ी" appended only when the article text contains "f(ई" and
        /// TextService reports that the word ends on a short a. Otherwise it returns null, which is
        /// also the result for empty article text.
        /// </summary>
        private string GetSpecialFeminineForm(string articles, string word)
        {
            if (!string.IsNullOrEmpty(articles) && articles.Contains("f(ई") && TextService.IsEndsOnShortA(word))
            {
                return word + "ी";
            }
            return null;
        }

        /// <summary>
        /// Uses its own ObservableTokenSource rather than the shared tokenSource, so a timeout here
        /// does not touch the article request. OriginFormsLoaded is raised on every outcome.
        /// </summary>
        private Task GetOriginForms(string word)
        {
            return Task.Factory.StartNew(async () =>
            {
                ObservableTokenSource activeToken = null;
                try
                {
                    activeToken = new ObservableTokenSource();
                    activeToken.CancelAfter(defaultTimeout);
                    IsLoading = true;
                    isFormsLoading = true;
                    var result = await service.GetGrammar(word, activeToken.Token);

                    if (result.Error != null)
                    {
                        LoadOriginFormsStatus = LoadStatus.Fail;
                        MessageService.ShowAndTrackError(result.Error, this);
                    }
                    else
                    {
                        OriginForms = TextService.GetFormattedBaseForms(result.Data);
                        LoadOriginFormsStatus = LoadStatus.Finished;
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancellation flagged as manual leaves LoadOriginFormsStatus as it was and
                    // shows nothing, so the next LoadFormsAndTranslations will try the forms
                    // again.
                    if (!activeToken.WasManuallyCancelled)
                    {
                        LoadOriginFormsStatus = LoadStatus.Fail;
                        MessageService.ShowTimeOut(this);
                    }
                }
                catch (Exception ex)
                {
                    LoadOriginFormsStatus = LoadStatus.Fail;
                    MessageService.ShowAndTrackError(ex, this);
                }
                finally
                {
                    isFormsLoading = false;
                    if (!isTranslationsLoading)
                        IsLoading = false;

                    OriginFormsLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// charIndex is a position in AttributedTranslations.Text. A part matches when StartInd
        /// &lt;= charIndex &lt;= EndInd, both ends included, so a part from 5 to 9 catches a click
        /// at 9.
        /// </summary>
        public void OnWordClick(int charIndex)
        {
            if (AttributedTranslations?.Attributes?.Count > 0)
            {
                IEnumerable<AttributedPart> parts = AttributedTranslations.Attributes.Where(i => i.Type == AttributedPart.ColorizableParts.Tooltip);
                IEnumerable<AttributedPart> wordsToRedirect = AttributedTranslations.Attributes.Where(i => i.Type == AttributedPart.ColorizableParts.RedirectWord);

                // Tooltips are checked first, so where a tooltip and a redirect overlap, the
                // tooltip wins and no redirect happens.
                if (parts.Any(i => charIndex >= i.StartInd && charIndex <= i.EndInd))
                {
                    AttributedPart clickedTooltip = parts.First(i => charIndex >= i.StartInd && charIndex <= i.EndInd);
                    // The tooltip text is looked up from the clicked span itself. An empty lookup
                    // shows nothing but still ends the method.
                    var message = TextService.GetTooltipText(AttributedTranslations.Text.Substring(clickedTooltip.StartInd, clickedTooltip.Length));

                    if (!string.IsNullOrEmpty(message))
                        MessageService.ShowMessage(this, message, true);
                    return;
                }

                if (wordsToRedirect.Any(i => charIndex >= i.StartInd && charIndex <= i.EndInd))
                {
                    AttributedPart clickedWord = wordsToRedirect.First(i => charIndex >= i.StartInd && charIndex <= i.EndInd);
                    var newWord = AttributedTranslations.Text.Substring(clickedWord.StartInd, clickedWord.Length);
                    if (!string.IsNullOrWhiteSpace(newWord))
                    {
                        // Text shown in Latin script is converted back to Devanagari so that
                        // RedirectWordAction always receives Devanagari.
                        if (Settings.PreferableScript == SanskritScript.Latin)
                            newWord = newWord.ToDevanagari();
                        RedirectWordAction?.Invoke(newWord);
                    }
                }
            }
        }

        /// <summary>
        /// Public, and runs on its own ObservableTokenSource. Service errors go to ExceptionManager
        /// without a user message, while thrown exceptions are shown. VerbGroupsLoaded is raised on
        /// every outcome.
        /// </summary>
        public Task GetConjugationGroups(string wordName)
        {
            return Task.Factory.StartNew(async () =>
            {
                ObservableTokenSource activeToken = null;
                try
                {
                    activeToken = new ObservableTokenSource();
                    activeToken.CancelAfter(defaultTimeout);
                    IsVerbGroupsLoading = true;
                    var result = await service.GetVerbGroups(wordName, activeToken.Token);

                    if (result.Error != null)
                    {
                        LoadVerbGroupsStatus = LoadStatus.Fail;
                        ExceptionManager.HandleException(result.Error.ToString());
                    }
                    else
                    {
                        VerbGroups = result.Data;
                        LoadVerbGroupsStatus = LoadStatus.Finished;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Unlike GetOriginForms, a manual cancellation still sets the status to Fail,
                    // only without the timeout message; GetTranslations then treats Fail as worth
                    // retrying.
                    if (!activeToken.WasManuallyCancelled)
                        MessageService.ShowTimeOut(this);
                    LoadVerbGroupsStatus = LoadStatus.Fail;
                }
                catch (Exception ex)
                {
                    MessageService.ShowAndTrackError(ex, this);
                    LoadVerbGroupsStatus = LoadStatus.Fail;
                }
                finally
                {
                    IsVerbGroupsLoading = false;
                    VerbGroupsLoaded?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// When the articles aren't Finished, the method returns without calling completion. In
        /// every other path completion is called once, either through ShareUrl or directly.
        /// </summary>
        public async void OnLinkClick(Action completion)
        {
            Logger.Info("OnLinkClick");
            if (LoadArticlesStatus == LoadStatus.Finished)
            {
                var title = LinkService.GetArticlesTitle(WordName);
                var description = LinkService.GetArticlesDescription(AttributedTranslations?.Text);
                // The shared link carries the word name and, when one is set, the highlighted word
                // as query parameters.
                var parameters = $"word={WordName}";
                if (!string.IsNullOrEmpty(HighlightedWord))
                    parameters += $"&highlight={HighlightedWord}";
                try
                {
                    var link = await LinkService.FormDynamicLink("articles", parameters, title, description);
                    if (link != null)
                    {
                        Logger.Info("Sharing url");
                        // The same completion is passed as both callbacks of ShareUrl.
                        ShareService.ShareUrl(link, completion, completion);
                    }
                    else
                    {
                        Logger.Info("Link=null");
                        completion?.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    MessageService.ShowAndTrackError(ex);
                    completion?.Invoke();
                }
            }
        }

        #endregion
    }
}
