/*
 * Drives dictionary word search for a page. Setting SearchRequest, SelectedMode or
 * SelectedDirection calls Search, which either queries the local database or picks one of three
 * network loaders by direction and mode. Results go into the shared WordsSet or GrammarSet.
 * WordsLoadStatus, IsLoading and the WordsLoaded event, whose bool is true for a load-more page,
 * tell listeners when results are ready. Load-more derives the next page from how many words are
 * held against TotalElements. Each network loader drops a reply whose request, mode or direction
 * no longer matches the current selection, so a late reply cannot overwrite newer results.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CultureInfo = System.Globalization.CultureInfo;
using Newtonsoft.Json;
using IxvaLia.Core.Extensions;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using ConnectivityChangedEventArgs = Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs;
using NorraZo.Core.Models;
using IxvaLia.LocalDB.Services;

namespace IxvaLia.Core.Pages
{
    public class WordsSearchPage : BasePage
    {
        DBService dbManager;

        /// <summary>
        /// Page size is 30 for DevaEng and 21 for EngDeva, in both network and local search.
        /// </summary>
        const int pageHighVolume = 30;
        const int pageLowVolume = 21;

        /// <summary>
        /// Remembered so that the parameterless Search repeats the same kind of load, fresh or
        /// load-more, when it retries.
        /// </summary>
        bool lastRequestIsExtraRange;

        /// <summary>
        /// Sentinel that GetWordsPage returns when every page is already held, which makes Search
        /// return without loading.
        /// </summary>
        const int allPagesLoaded = -1;

        public event EventHandler<bool> WordsLoaded;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectionStatusChanged;

        private WordsService service;

        /// <summary>
        /// Serialized with the page state and compared in the SearchRequest setter, so setting the
        /// same text again starts no new search.
        /// </summary>
        [JsonProperty]
        private string lastRequest;

        [JsonProperty]
        public LoadStatus? WordsLoadStatus { get; private set; }

        /// <summary>
        /// On every connectivity change the handler forwards the event, then reruns the current
        /// search if the last load ended in Fail, for example after going offline.
        /// </summary>
        public WordsSearchPage()
        {
            this.service = new WordsService();
            BaseNetworkService.ConnectionStatusChanged += (s, e) =>
            {
                ConnectionStatusChanged?.Invoke(s, e);
                if (WordsLoadStatus == LoadStatus.Fail)
                {
                    Search();
                }
            };

            // Writing the backing field rather than SelectedMode avoids the setter's Search call
            // during construction.
            selectedMode = Settings.SearchMode;

            // FirstLaunch is cleared right away, so this block runs once and sets the dictionary
            // flags from the device culture.
            if (Settings.FirstLaunch)
            {
                EventAnalyst.TrackEvent(SanEvents.StoreVersionType);

                Settings.FirstLaunch = false;
                ActivateNotEnglishDictionaries();
                Logger.Info("FirstLaunch");
            }
            // The database service is opened with the stored version, and the version it reports
            // is written back to settings.
            if (VersionManager.UseLocalDB)
            {
                this.dbManager = new DBService(Settings.LocalDBVersion);
                Settings.LocalDBVersion = dbManager.DBVersion;
            }
            SetSettings();
        }
        /// <summary>
        /// Appends each missing name to the comma-separated DictionariesOrder, so "A,B" becomes
        /// "A,B,Stchoupak,Wilson". Contains matches substrings, so a name that appears anywhere in
        /// the string counts as present, and repeated calls add nothing twice.
        /// </summary>
        private void SetSettings()
        {
            if (!Settings.DictionariesOrder.Contains("Stchoupak"))
            {
                Settings.DictionariesOrder += ",Stchoupak";
            }
            if (!Settings.DictionariesOrder.Contains("Wilson"))
            {
                Settings.DictionariesOrder += ",Wilson";
            }
            if (VersionManager.UseLocalDB && !Settings.DictionariesOrder.Contains("MacdonellUkr"))
            {
                Settings.DictionariesOrder += ",MacdonellUkr";
            }
        }

        [JsonProperty]
        public WordsSet WordsSet { get; private set; }
        [JsonProperty]
        public SimpleGrammarSet GrammarSet { get; private set; }

        string searchRequest;
        /// <summary>
        /// The setter drops leading spaces and, when the text ends in two spaces, trims trailing
        /// whitespace and keeps a single space. For example, "  agni   " becomes "agni ". Since
        /// "agni " differs from "agni", adding a space still starts a new search. Null clears the
        /// field without searching and leaves lastRequest unchanged.
        /// </summary>
        public string SearchRequest
        {
            get => searchRequest;
            set
            {
                if (value != null)
                {
                    searchRequest = value.TrimStart();
                    if (searchRequest.EndsWith("  "))
                    {
                        searchRequest = searchRequest.TrimEnd() + " ";
                    }

                    if (!searchRequest.Equals(lastRequest))
                    {
                        Search(searchRequest, SelectedMode, SelectedDirection, extraRange: false);
                    }

                    lastRequest = searchRequest;
                }
                else
                {
                    searchRequest = null;
                }
            }
        }

        SearchMode selectedMode;
        /// <summary>
        /// Every assignment searches, even with the same value, and with a null SearchRequest that
        /// search just clears the results.
        /// </summary>
        public SearchMode SelectedMode
        {
            get => selectedMode;
            set
            {
                selectedMode = value;
                Search(SearchRequest, selectedMode, SelectedDirection, extraRange: false);

                if (value == SearchMode.BaseForms)
                {
                    EventAnalyst.TrackEvent(SanEvents.BaseFormsSearch);
                }
            }
        }

        TranslationDirection selectedDirection;
        /// <summary>
        /// Like SelectedMode, every assignment reruns the search with the new direction.
        /// </summary>
        public TranslationDirection SelectedDirection
        {
            get => selectedDirection;
            set
            {
                selectedDirection = value;
                Search(SearchRequest, SelectedMode, selectedDirection, extraRange: false);

                if (value == TranslationDirection.EngDeva)
                {
                    EventAnalyst.TrackEvent(SanEvents.ReverseSearch);
                }
            }
        }

        /// <summary>
        /// Async void: the network loaders start their work with Task.Factory.StartNew on an async
        /// lambda, so each await here finishes once the loader's task has started, not when its
        /// reply arrives. The results arrive only through WordsLoaded and WordsLoadStatus.
        /// </summary>
        public async void Search(string request, SearchMode mode, TranslationDirection direction, bool extraRange)
        {
            if (VersionManager.UseLocalDB && dbManager != null)
            {
                LocalDBSearch(request, mode, direction, extraRange);
                return;
            }

            // A load-more for the exact current selection is ignored while a load is running,
            // which keeps the same page from being requested twice.
            if (extraRange && request == searchRequest && mode == SelectedMode && direction == SelectedDirection
                && IsLoading)
            {
                return;
            }

            Logger.Info("Search" +
                    string.Format(" {0}, mode: {1}, direction {2}, isLoadMore: {3}", request, mode, direction, extraRange));

            lastRequestIsExtraRange = extraRange;

            // A blank request empties both lists and reports Finished without contacting the
            // service.
            if (string.IsNullOrWhiteSpace(request))
            {
                WordsSet?.WordsList?.Clear();
                GrammarSet?.Grammar?.Clear();

                WordsLoadStatus = LoadStatus.Finished;
                IsLoading = false;
                WordsLoaded?.Invoke(this, extraRange);

                return;
            }

            int volume = (direction == TranslationDirection.DevaEng) ? pageHighVolume : pageLowVolume;
            // For example, with DevaEng holding 60 of 95 words, page is 60 / 30 = 2. Holding 95 of
            // 95 gives allPagesLoaded, and the method returns without raising any event.
            int page = extraRange ? GetWordsPage(volume) : 0;

            if (page == allPagesLoaded)
            {
                return;
            }

            // Both sets are created together when either is missing, so later code can add to
            // WordsSet.WordsList and GrammarSet.Grammar without null checks.
            if (WordsSet?.WordsList == null || GrammarSet?.Grammar == null)
            {
                WordsSet = new WordsSet { WordsList = new ObservableCollection<WordPreview>() };
                WordsLoaded?.Invoke(this, extraRange);

                GrammarSet = new SimpleGrammarSet { Grammar = new ObservableCollection<SimpleGrammar>() };
            }

            // A fresh search empties the lists and notifies listeners at once, so old results
            // disappear before the reply arrives.
            if (!extraRange)
            {
                WordsSet?.WordsList?.Clear();
                GrammarSet?.Grammar?.Clear();

                WordsLoaded?.Invoke(this, extraRange);
            }

            // Offline ends in Fail, which lets the constructor's connectivity handler retry once
            // the connection returns.
            if (!service.IsConnected)
            {
                Logger.Warn("No connection");
                WordsLoadStatus = LoadStatus.Fail;
                IsLoading = false;

                return;
            }

            string selectedDics = service.GetOriginParameter();
            // Dictionaries are required for every search except DevaEng base forms, and this case
            // ends in Finished with a single "-2" placeholder entry.
            if ((direction == TranslationDirection.EngDeva || mode != SearchMode.BaseForms)
                && string.IsNullOrEmpty(selectedDics))
            {
                if (MessageService.IsAppropriateToRepeat)
                {
                    MessageService.ShowMessage(this, "You need to select at least one dictionary in the settings");
                }

                WordsSet?.WordsList?.Clear();
                GrammarSet?.Grammar?.Clear();
                WordsLoadStatus = LoadStatus.Finished;

                // WordsSet is never null here because it was created above if missing.
                WordsSet.TotalElements = 0;
                WordsSet.WordsList.Add(new WordPreview
                {
                    Id = "-2",
                    Name = "No words found"
                });

                IsLoading = false;
                return;
            }

            // Null marks a load in progress, which the loaders replace with Finished or Fail.
            WordsLoadStatus = null;

            if (direction == TranslationDirection.DevaEng)
            {
                if (mode == SearchMode.Strict || mode == SearchMode.NonStrict)
                {
                    await GetWords(request, mode, extraRange, page, volume, tokenSource);
                }
                else
                {
                    await GetOriginForms(request, tokenSource);
                }
            }
            else
            {
                // Translation search needs more than 2 characters. A shorter request ends in
                // Finished, and for a fresh search the list is left as cleared above.
                if (request.Length > 2)
                {
                    await GetWordsContainTranslation(request, mode, extraRange, page, volume, tokenSource);
                }
                else
                {
                    WordsLoadStatus = LoadStatus.Finished;
                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Runs synchronously against the local database, with no connectivity or dictionary check,
        /// and always ends in Finished. Results are appended, so a load-more adds to the rows
        /// already held.
        /// </summary>
        private void LocalDBSearch(string request, SearchMode mode, TranslationDirection direction, bool extraRange)
        {
            Logger.Info("LocalDBSearch");

            if (!extraRange)
            {
                WordsSet?.WordsList?.Clear();
                GrammarSet?.Grammar?.Clear();
            }
            if (WordsSet == null)
            {
                WordsSet = new WordsSet { WordsList = new ObservableCollection<WordPreview>() };
            }
            int volume = (direction == TranslationDirection.DevaEng) ? pageHighVolume : pageLowVolume;
            int page = extraRange ? GetWordsPage(volume) : 0;
            if (page == allPagesLoaded)
                return;

            // EngDeva is passed to the database as a reverse lookup.
            bool reverse = direction == TranslationDirection.EngDeva;
            var words = dbManager.GetWords(request, reverse, false, volume, page);
            foreach (var word in words)
            {
                WordsSet.WordsList.Add(new WordPreview
                {
                    Id = word.Id.ToString(),
                    Name = word.Name
                });
            }
            // A full page suggests more rows may exist, so the total is set one above the loaded
            // count to keep load-more enabled; a short page makes the total equal the count, and
            // GetWordsPage then returns allPagesLoaded.
            if (words.Count() == volume)
            {
                //hack to active load more
                WordsSet.TotalElements = WordsSet.WordsList.Count() + 1;
            }
            else
            {
                WordsSet.TotalElements = WordsSet.WordsList.Count();
            }

            WordsSet.Request = request;
            WordsLoadStatus = LoadStatus.Finished;
            WordsLoaded?.Invoke(this, extraRange);
        }

        /// <summary>
        /// Reruns the current selection with the last extra-range flag, and is the retry used by
        /// the connectivity handler.
        /// </summary>
        public void Search()
        {
            Search(SearchRequest, SelectedMode, SelectedDirection, lastRequestIsExtraRange);
        }

        /// <summary>
        /// The loader waits 200 ms, then requests a page with match type "starts" for Strict and
        /// "contains" for other modes. The passed tokenSource is reassigned only as a local
        /// parameter.
        /// </summary>
        Task GetWords(string request, SearchMode mode, bool extraRange, int page, int pageVolume, ObservableTokenSource tokenSource)
        {
            Logger.Info("GetWords");
            return Task.Factory.StartNew(async () =>
            {
                ObservableTokenSource activeToken = null;
                try
                {
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);
                    activeToken = tokenSource;
                    IsLoading = true;
                    await Task.Delay(200);

                    string searchModes = (mode == SearchMode.Strict) ? "starts" : "contains";
                    var resp = await service.GetWordsList(request, service.GetOriginParameter(), page, pageVolume, searchModes, activeToken.Token);
                    // With no data the loader clears IsLoading but leaves WordsLoadStatus as set
                    // by Search, and this check comes before the error check.
                    if (resp.Data == null)
                    {
                        IsLoading = false;
                        return;
                    }

                    // A reply for a different request, mode or direction is dropped without
                    // touching IsLoading or the status, which stay as the newer search sets them.
                    if (resp.Data.Request.Equals(SearchRequest) && mode == SelectedMode
                        && SelectedDirection == TranslationDirection.DevaEng)
                    {
                        if (resp.Error != null)
                        {
                            WordsLoadStatus = LoadStatus.Fail;

                            MessageService.ShowAndTrackError(resp.Error, this);
                        }
                        else
                        {
                            WordsLoadStatus = LoadStatus.Finished;
                            if (!extraRange)
                            {
                                // A fresh search replaces the list, and load-more appends to it.
                                WordsSet.WordsList.Clear();
                            }
                            AddWordsToSet(resp.Data, WordsSet);

                            WordsLoaded?.Invoke(this, extraRange);
                        }
                        IsLoading = false;
                    }
                }
                catch (OperationCanceledException)
                {
                    // A manual cancel shows nothing and leaves IsLoading and the status untouched.
                    // Any other cancellation is treated as a timeout and ends in Fail.
                    if (!activeToken.WasManuallyCancelled)
                    {
                        MessageService.ShowTimeOut(this);

                        WordsLoadStatus = LoadStatus.Fail;
                        IsLoading = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageService.ShowAndTrackError(ex, this);

                    WordsLoadStatus = LoadStatus.Fail;
                    IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Mirrors GetWords for EngDeva translation search. Without a null-data check, a reply with
        /// no data raises an exception here, which the general handler reports as Fail.
        /// </summary>
        Task GetWordsContainTranslation(string request, SearchMode mode, bool extraRange, int page, int pageVolume, ObservableTokenSource tokenSource)
        {
            Logger.Info("GetWordsContainTranslation");
            return Task.Factory.StartNew(async () =>
            {
                ObservableTokenSource activeToken = null;
                try
                {
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);
                    activeToken = tokenSource;
                    IsLoading = true;
                    await Task.Delay(200);

                    var resp = await service.GetWordsForTranslation(request, false, true, page, pageVolume, service.GetOriginParameter(), activeToken.Token);

                    if (resp.Data.Request.Equals(SearchRequest) && mode == SelectedMode
                        && SelectedDirection == TranslationDirection.EngDeva)
                    {
                        if (resp.Error != null)
                        {
                            WordsLoadStatus = LoadStatus.Fail;

                            MessageService.ShowAndTrackError(resp.Error, this);
                        }
                        else
                        {                        
                            WordsLoadStatus = LoadStatus.Finished;

                            if (!extraRange)
                            {
                                WordsSet.WordsList.Clear();
                            }
                            AddWordsToSet(resp.Data, WordsSet);

                            WordsLoaded?.Invoke(this, extraRange);
                        }
                        IsLoading = false;
                    }
                }
                catch (OperationCanceledException)
                {
                    if (!activeToken.WasManuallyCancelled)
                    {
                        MessageService.ShowTimeOut(this);

                        WordsLoadStatus = LoadStatus.Fail;
                        IsLoading = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageService.ShowAndTrackError(ex, this);

                    WordsLoadStatus = LoadStatus.Fail;
                    IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Loads base forms for the request. The results always replace the grammar list, so
        /// WordsLoaded is raised with false.
        /// </summary>
        Task GetOriginForms(string request, ObservableTokenSource tokenSource)
        {
            Logger.Info("GetOriginForms");
            return Task.Factory.StartNew(async () =>
            {
                ObservableTokenSource activeToken = null;
                try
                {
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);
                    activeToken = tokenSource;
                    IsLoading = true;
                    await Task.Delay(200);

                    var resp = await service.GetGrammar(request, activeToken.Token);
                    if (resp.Data.Request.Equals(SearchRequest) && SelectedMode == SearchMode.BaseForms
                        && SelectedDirection == TranslationDirection.DevaEng)
                    {
                        if (resp.Error != null)
                        {
                            WordsLoadStatus = LoadStatus.Fail;

                            MessageService.ShowAndTrackError(resp.Error, this);
                        }
                        else
                        {
                            WordsLoadStatus = LoadStatus.Finished;

                            GrammarSet.Grammar.Clear();
                            AddGrammarToSet(resp.Data, GrammarSet);

                            WordsLoaded?.Invoke(this, false);
                        }
                        IsLoading = false;
                    }
                }
                catch (OperationCanceledException)
                {
                    if (!activeToken.WasManuallyCancelled)
                    {
                        MessageService.ShowTimeOut(this);

                        WordsLoadStatus = LoadStatus.Fail;
                        IsLoading = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageService.ShowAndTrackError(ex, this);

                    WordsLoadStatus = LoadStatus.Fail;
                    IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Replaces the grammar list with the formatted base forms. When none are found, it adds
        /// one entry whose BaseWord is "-2", standing for no results.
        /// </summary>
        void AddGrammarToSet(FullWordsSet result, SimpleGrammarSet grammarSet)
        {
            Logger.Info("AddGrammarToSet");

            grammarSet.Word = result.Request;
            grammarSet.Grammar.Clear();

            var formattedBaseForms = TextService.GetFormattedBaseForms(result.Request, result, true);

            foreach (var baseForm in formattedBaseForms)
            {
                grammarSet.Grammar.Add(baseForm);
            }
            if (grammarSet.Grammar.Count == 0)
            {
                grammarSet.Grammar.Add(new SimpleGrammar
                {
                    BaseWord = "-2",
                    FormattedGrammar = "No origin forms found"
                });
            }
        }

        /// <summary>
        /// Appends the fetched words and takes Request and TotalElements from the reply. The "-2"
        /// placeholder is added only when the total is 0 and the list is empty, so a load-more page
        /// that adds nothing keeps the words already shown.
        /// </summary>
        void AddWordsToSet(WordsSet fromSet, WordsSet toSet)
        {
            Logger.Info("AddWordsToSet");

            foreach (var word in fromSet.WordsList)
            {
                toSet.WordsList.Add(word);
            }
            toSet.Request = fromSet.Request;
            toSet.TotalElements = fromSet.TotalElements;

            if (toSet.TotalElements == 0 && toSet.WordsList.Count == 0)
            {
                toSet.WordsList.Add(new WordPreview
                {
                    Id = "-2",
                    Name = "No words found"
                });
            }
        }

        /// <summary>
        /// Returns 0 when no list exists yet, the index of the next page while fewer words are held
        /// than TotalElements, and allPagesLoaded otherwise. For example, 42 held of 50 with volume
        /// 21 gives page 2.
        /// </summary>
        private int GetWordsPage(int pVolume)
        {
            Logger.Info("GetWordsPage");
            int calcPage = 0;
            if (WordsSet?.WordsList != null)
            {
                if (WordsSet.WordsList.Count < WordsSet.TotalElements)
                {
                    calcPage = WordsSet.WordsList.Count / pVolume;
                }
                else
                {
                    calcPage = allPagesLoaded;
                }
            }
            return calcPage;
        }

        /// <summary>
        /// Russian or Ukrainian cultures turn on the first dictionary flag and French turns on the
        /// second, and every other language sets both to false.
        /// </summary>
        private void ActivateNotEnglishDictionaries()
        {
            Logger.Info("ActivateNotEnglishDictionaries");
            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            Settings.IsKocherhina = language == "ru" || language == "uk";
            Settings.IsStchoupak = language == "fr";
        }

        /// <summary>
        /// Only the first character is checked. A leading Devanagari dependent vowel sign from the
        /// list is replaced by its full vowel from TextService, and the caret stays put because the
        /// length does not change. A leading virama is removed and the caret moves back one, so 3
        /// becomes 2, but a caret at 0 stays 0.
        /// </summary>
        public int ApplyKeyboardAssist(ref string text, int caretPosition)
        {
            int newCaretPosition = caretPosition;
            if (TextService.StartsWithAny(text, "\u093E", "\u093F", "\u0940", "\u0941", "\u0942",
                "\u0947", "\u0948", "\u094B", "\u094C", "\u0943", "\u0944", "\u0962", "\u0963"))
            {
                char fullVowel = TextService.GetFullVowel(text[0]);
                text = text.Remove(0, 1).Insert(0, fullVowel.ToString());
            }
            else if (text.StartsWith('\u094D'.ToString())) //virama
            {
                text = text.Remove(0, 1);
                if (caretPosition > 0)
                {
                    newCaretPosition = caretPosition - 1;
                }
            }
            return newCaretPosition;
        }
    }
}
