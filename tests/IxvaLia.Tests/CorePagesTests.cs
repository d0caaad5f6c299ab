/*
 * Exercises the shared page models (word search, articles, declensions, conjugations, export,
 * history, My Dictionary, settings, practice and about) without any UI, against the dictionary
 * server the fixture provides. Each test builds a page and drives it with helpers imported
 * statically from CorePagesFixture (Type, Names, Open, Conjugate, Until, Failing). It then asserts
 * on the page's properties, on Settings, and on the messages the fixture records through Said and
 * Messages. Background loads are awaited either by polling a condition with Until or by checking a
 * load status the helpers return with. The constructor calls Reset on the shared fixture before
 * every test, and the class sits in the CorePages collection, so its tests run one after another
 * with the other classes that use that fixture.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Pages;
using IxvaLia.Core.Services;
using NorraZo.Core.Models;
using Xunit;
using static IxvaLia.Core.Pages.BasePage;
using static IxvaLia.Tests.CorePagesFixture;

namespace IxvaLia.Tests
{
    // The core pages' jobs against the dictionary server stand-in, driven as 002's activities drive them.
    [Collection("CorePages")]
    public class CorePagesTests
    {
        /// <summary>
        /// The collection's shared fixture; tests reach its server address (Api), its message log
        /// (Said, Messages, Forget) and Reset through it.
        /// </summary>
        readonly CorePagesFixture app;

        public CorePagesTests(CorePagesFixture app)
        {
            this.app = app;
            // xUnit builds a new instance for every test, so Reset runs before each one;
            // assertions such as the first history entry being this test's word, or
            // ArticlesViewCount being 1, depend on it.
            app.Reset();
        }

        [Fact]
        public void SearchStrictFindsWordsStartingSoAndATrailingSpaceEndsTheWord()
        {
            var page = new WordsSearchPage();
            Type(page, "अग्नि");
            Assert.Equal(LoadStatus.Finished, page.WordsLoadStatus);
            Assert.Equal(new[] { "अग्नि", "अग्निहोत्र" }, Names(page));
            // Two trailing spaces close the word, so only the exact headword is left and
            // अग्निहोत्र, which merely starts with it, drops out.
            Type(page, "अग्नि  ");
            Assert.Equal(new[] { "अग्नि" }, Names(page));
            Type(page, "क्षम");
            // A strict search with no match leaves one placeholder entry named "No words found"
            // rather than an empty list.
            Assert.Equal(new[] { "No words found" }, Names(page));
            // 35 words start with अ: a full page of 30, then load-more asks for page 2 (30 / 30) and nothing further
            Type(page, "अ");
            Assert.Equal((30, 35), (page.WordsSet.WordsList.Count, page.WordsSet.TotalElements));
            // The last argument true asks for the next page with the same request, mode and
            // direction instead of starting a new search.
            page.Search(page.SearchRequest, page.SelectedMode, page.SelectedDirection, true);
            Until(() => page.WordsSet.WordsList.Count == 35 && !page.IsLoading);
            // Distinct ids prove page 2 appended the five remaining words without repeating any
            // from page 1.
            Assert.Equal(35, page.WordsSet.WordsList.Select(i => i.Id).Distinct().Count());
            // Now 30 + 5 = 35 equals TotalElements, so this load-more has nothing left to fetch.
            page.Search(page.SearchRequest, page.SelectedMode, page.SelectedDirection, true);
            Assert.Equal(LoadStatus.Finished, page.WordsLoadStatus); // a request would have reset it
        }

        [Fact]
        public void SearchNonStrictFindsWordsContainingTheRequestAndLoadsMoreOnlyWhileSomeAreMissing()
        {
            var page = new WordsSearchPage();
            page.SelectedMode = SearchMode.NonStrict;
            // NonStrict matches the request anywhere inside a word: ग्नि sits in the middle of all
            // three results.
            Type(page, "ग्नि");
            Assert.Equal(new[] { "अग्नि", "अग्निहोत्र", "जाठराग्नि" }, Names(page));
            Assert.Equal(3, page.WordsSet.TotalElements);
            // the data has fewer words than a page (30): the next page is not asked for
            page.Search(page.SearchRequest, page.SelectedMode, page.SelectedDirection, true);
            // Until waits for any load to end, so the count below is read after a possible request
            // rather than before it.
            Until(() => !page.IsLoading);
            Assert.Equal(3, page.WordsSet.WordsList.Count);
        }

        [Fact]
        public void EnglishSearchFindsWordsByTheirTranslationsFromThreeLetters()
        {
            var page = new WordsSearchPage();
            page.SelectedDirection = TranslationDirection.EngDeva;
            // In the EngDeva direction the request is matched against the translations, so "fire"
            // finds the Devanagari words whose articles contain it.
            Type(page, "fire");
            Assert.Equal(new[] { "अग्नि", "अग्निहोत्र", "जाठराग्नि" }, Names(page));
            // A two-letter English request gives an empty list with status Finished, and no
            // placeholder entry.
            Type(page, "go");
            Assert.Equal(LoadStatus.Finished, page.WordsLoadStatus);
            Assert.Empty(page.WordsSet.WordsList);
        }

        [Fact]
        public void BaseFormsModeListsTheOriginsOfAForm()
        {
            var page = new WordsSearchPage();
            page.SelectedMode = SearchMode.BaseForms;
            // The dual देवौ can be nominative, accusative or vocative, so three origins of देव are
            // listed in that order.
            Type(page, "देवौ");
            Assert.Equal(LoadStatus.Finished, page.WordsLoadStatus);
            Assert.Equal(new[] { "देव - m, Nominative Dual", "देव - m, Accusative Dual", "देव - m, Vocative Dual" },
                page.GrammarSet.Grammar.Select(i => i.FormattedGrammar));
            Type(page, "नयति");
            // A verb form is traced back to its root, marked with √, followed by tense, voice,
            // person and number.
            Assert.Contains(page.GrammarSet.Grammar, i => i.FormattedGrammar == "√नी - Present Active Third Sing.");
            Type(page, "क्षम");
            // With no origin found, the grammar list holds exactly one placeholder entry.
            Assert.Equal("No origin forms found", page.GrammarSet.Grammar.Single().FormattedGrammar);
        }

        [Fact]
        public void AnEmptyRequestClearsTheList()
        {
            var page = new WordsSearchPage();
            Type(page, "देव");
            Assert.Equal(new[] { "देव", "देवी" }, Names(page));
            // A request of only spaces counts as empty: the earlier results are cleared and the
            // status is Finished, with no placeholder left behind.
            Type(page, "   ");
            Assert.Equal(LoadStatus.Finished, page.WordsLoadStatus);
            Assert.Empty(page.WordsSet.WordsList);
        }

        [Fact]
        public void ArticlesByIdAreOrderedByDictionaryAndStoredInHistory()
        {
            // Id 4 with the name देव and no highlight text; the title joins the word and the app
            // name with " ◦ ".
            var page = Open(new WordArticlesPage(4, "देव", null));
            Assert.Equal(LoadStatus.Finished, page.LoadArticlesStatus);
            Assert.Equal("देव  ◦  IxvaLia", page.Title);
            // Translations arrive ordered by dictionary, and both Wilson entries come last and
            // side by side.
            Assert.Equal(new[] { "Monier", "Macdonell", "spokensanskrit", "Wilson", "Wilson" }, page.Translations.Select(i => i.Origin));
            Assert.Contains("god, deity", page.AttributedTranslations.Text);
            Assert.Equal("देवी", page.FeminineForm);
            // History entries are [id, name] pairs, with the newest first.
            Assert.Equal(new[] { "4", "देव" }, Settings.WordsHistory.First());
            // One opened article counts one view, starting from the reset state.
            Assert.Equal(1, Settings.ArticlesViewCount);
        }

        [Fact]
        public void ArticlesByNameBringEveryHomonymWithTheSearchedWordHighlighted()
        {
            // Id -1 makes the page look the word up by name, so all six homonym articles of अज
            // load; "goat" is the text to highlight.
            var page = Open(new WordArticlesPage(-1, "अज", "goat"));
            Assert.Equal(6, page.Translations.Count);
            Assert.Contains("unborn", page.AttributedTranslations.Text);
            // The highlight is a PaintedBackground span whose substring is exactly the searched
            // word.
            Assert.Contains(page.AttributedTranslations.Attributes, i => i.Type == AttributedPart.ColorizableParts.PaintedBackground
                && page.AttributedTranslations.Text.Substring(i.StartInd, i.Length) == "goat");
            // Opened by name, the history entry stores an empty id.
            Assert.Equal(new[] { "", "अज" }, Settings.WordsHistory.First());
        }

        [Fact]
        public void RandomWordLoadsSomeWordWithItsArticles()
        {
            // The bool constructor asks the server for a random word instead of a given one.
            var page = Open(new WordArticlesPage(true));
            Assert.Equal(LoadStatus.Finished, page.LoadArticlesStatus);
            Assert.False(string.IsNullOrEmpty(page.WordName));
            // Every translation belongs to the single word that was picked.
            Assert.All(page.Translations, i => Assert.Equal(page.WordName, i.Name));
            Assert.Equal(page.WordName, Settings.WordsHistory.First()[1]);

            // the feminine form is taken from the random word's own name
            var deva = new HttpClient().GetStringAsync(app.Api + "api/words/4/translations?origin=Monier").Result;
            // Failing, from the fixture, serves that body with status 200 at a new address; the
            // using declaration disposes it when the test ends.
            using var server = Failing(200, deva, out var address);
            // Pointing IXVALIA_API at that server makes the next random word देव, whose feminine
            // form must then be देवी.
            Environment.SetEnvironmentVariable("IXVALIA_API", address);
            page = Open(new WordArticlesPage(true));
            Assert.Equal(("देव", "देवी"), (page.WordName, page.FeminineForm));
        }

        [Fact]
        public void OriginFormsOfTheWordComeWithItsArticles()
        {
            // For the feminine नदी, the single origin form is the nominative singular of the noun
            // itself, and the formatted text ends with a newline.
            var page = Open(new WordArticlesPage(6, "नदी", null));
            Assert.Equal(LoadStatus.Finished, page.LoadOriginFormsStatus);
            Assert.Equal(new[] { "f, Nominative Sing. of noun नदी\n" }, page.OriginForms.Select(i => i.FormattedGrammar));
        }

        [Fact]
        public void VerbClassesOfTheWordAreListed()
        {
            var page = Open(new WordArticlesPage(13, "मन्", null));
            Assert.Equal(LoadStatus.Finished, page.LoadVerbGroupsStatus);
            // मन् has forms in two classes, 4 and 8.
            Assert.Equal(new[] { 4, 8 }, page.VerbGroups);
            // For a noun, VerbGroups stays null rather than becoming an empty list.
            Assert.Null(Open(new WordArticlesPage(6, "नदी", null)).VerbGroups);
        }

        [Fact]
        public void ATapOnAnAbbreviationShowsItsMeaning()
        {
            var page = Open(new WordArticlesPage(1, "अग्नि", null));
            var text = page.AttributedTranslations.Text;
            // Picks the Tooltip span whose text, once trimmed, is the abbreviation "MBh.".
            var tooltip = page.AttributedTranslations.Attributes.First(i => i.Type == AttributedPart.ColorizableParts.Tooltip
                && text.Substring(i.StartInd, i.Length).Trim() == "MBh.");
            // Forget drops earlier messages, so Said sees only what the tap produces.
            app.Forget();
            // Any index inside the span hits it, here one past its start; on failure the joined
            // Messages show what was said instead.
            page.OnWordClick(tooltip.StartInd + 1);
            Assert.True(app.Said("Mahābhārata"), string.Join(" | ", app.Messages));
        }

        [Fact]
        public void ATapOnACrossReferenceOpensThatWord()
        {
            var page = Open(new WordArticlesPage(15, "जाठराग्नि", null));
            string redirected = null;
            // RedirectWordAction is replaced so the target word is captured rather than opened.
            page.RedirectWordAction = word => redirected = word;
            var reference = page.AttributedTranslations.Attributes.Single(i => i.Type == AttributedPart.ColorizableParts.RedirectWord);
            // A tap on the span's first index is enough to follow the reference.
            page.OnWordClick(reference.StartInd);
            Assert.Equal("अग्नि", redirected);
        }

        [Fact]
        public void DeclensionTablesOfNounsPronounsAndAFeminineFormedLocally()
        {
            var page = new DeclensionPage("देव", SanGenderLatin.Masculine);
            page.GetDeclensions();
            // GetDeclensions returns before the table is loaded, so the test waits until
            // DeclensionLoadStatus is set.
            Until(() => page.DeclensionLoadStatus != null);
            Assert.Equal("देव  ◦  M  ◦  IxvaLia", page.Title);
            // Nine rows, with index 1 holding the nominative; the columns are singular, dual and
            // plural.
            Assert.Equal(9, page.Declensions.Count);
            Assert.Equal(new[] { "Nominative", "देवः", "देवौ", "देवाः" }, new[] { page.Declensions[1].Case, page.Declensions[1].Singular, page.Declensions[1].Dual, page.Declensions[1].Plural });

            var pronoun = new DeclensionPage("अहम्", SanGenderLatin.Masculine);
            pronoun.GetDeclensions();
            Until(() => pronoun.DeclensionLoadStatus != null);
            // A pronoun form is shown under its stem मद्, and the title carries A in place of the
            // gender letter.
            Assert.Equal("मद्  ◦  A  ◦  IxvaLia", pronoun.Title);
            Assert.Equal("अहम्", pronoun.Declensions[1].Singular);

            var feminine = new DeclensionPage("देवी", SanGenderLatin.Feminine);
            feminine.GetDeclensions();
            Until(() => feminine.DeclensionLoadStatus != null);
            Assert.Equal(LoadStatus.Finished, feminine.DeclensionLoadStatus);
            // The ?. lets a null Declensions list fail the assertion instead of throwing.
            Assert.True(feminine.Declensions?.Count > 1);
            // This message marks a table that the app built itself.
            Assert.True(app.Said("Formed by IxvaLia"));

            // n becomes ṇ after r also across a vowel sign, or a virama, and the allowed consonants
            foreach (var (word, genitive) in new[] { ("प्रिया", "प्रियाणाम्"), ("अर्का", "अर्काणाम्") })
                Assert.Equal(genitive, new Panini().GetDeclensions(word, SanGenderLatin.Feminine).DeclDevaList[5].Plural);
        }

        [Fact]
        public void ConjugationTablesOfAClassAndOfTheCausative()
        {
            // Conjugate, from the fixture, loads root नी in class 1 and returns the page.
            var page = Conjugate("नी", 1);
            Assert.Equal(LoadStatus.Finished, page.ConjugationLoadStatus);
            Assert.Equal("नी  ◦  cl.1  ◦  IxvaLia", page.Title);
            // Class 1 gives 11 tense rows, while the causative below gives 5.
            Assert.Equal(11, page.Conjugations.ConjugationsList.Count);
            Assert.Equal("नयति", page.Conjugations.ConjugationsList.First(i => i.Tense == SanTenseLatin.Present).Active.ThirdPerson.Singular);
            Assert.Equal(3, page.Conjugations.Indeclinables.Count);
            Assert.NotEmpty(page.Conjugations.Participles);

            // Switching to the causative reloads the tables, so the wait needs both a set status
            // and loading finished.
            page.OnConjugationButtonClick(SanConjugationTypeLatin.Causative);
            Until(() => page.ConjugationLoadStatus != null && !page.IsLoading);
            Assert.Equal(5, page.Conjugations.ConjugationsList.Count);
            Assert.Equal("नाययति", page.Conjugations.ConjugationsList.First(i => i.Tense == SanTenseLatin.Present).Active.ThirdPerson.Singular);
            Assert.Contains(page.Conjugations.Indeclinables, i => i.Type == SanVerbIndeclinable.लिट्);
        }

        [Fact]
        public void TheConjugationShareTextSkipsAParticipleWithoutForms()
        {
            var participles = new ObservableCollection<ConjugationParticiple>
            {
                new ConjugationParticiple { ParticipleType = SanParticipleLatin.Present_Middle_Participle },
                new ConjugationParticiple { ParticipleType = SanParticipleLatin.Present_Active_Participle,
                    Forms = new ObservableCollection<ConjugationParticipleForm> { new ConjugationParticipleForm { MasculineNeuter = "नयत्", Feminine = "नयन्ती" } } },
            };
            // The middle participle has no Forms and adds nothing; the active one prints its
            // title, a newline, then the masculine/neuter and feminine forms joined by " | ".
            Assert.Equal("Present Active Participle\nनयत् | नयन्ती", LinkService.GetConjugationDescription(new SimpleConjugations { Participles = participles }));
        }

        [Fact]
        public void AClassTheVerbLacksListsTheClassesItHas()
        {
            // नी has no class 2: Conjugations stays null with status Finished, and a message names
            // the classes the verb does have.
            var page = Conjugate("नी", 2);
            Assert.Equal(LoadStatus.Finished, page.ConjugationLoadStatus);
            Assert.Null(page.Conjugations);
            Assert.True(app.Said("Conjugations available for class 1"));
        }

        [Fact]
        public void VerbFormsExportListsTensesParticiplesAndIndeclinables()
        {
            var conjugations = Conjugate("नी", 1).Conjugations;
            var page = new VerbFormsExportPage(conjugations);
            Assert.Equal("Export नी  ◦  cl.1  ◦  IxvaLia", page.Title);
            // 13 = the 11 tense rows of class 1, plus a Participles entry and an Indeclinables
            // entry at indexes 11 and 12.
            Assert.Equal(13, page.SelectableFormsList.Count);
            Assert.Equal(new[] { "Participles", "Indeclinables" }, page.SelectableFormsList.Skip(11).Select(i => i.Name));
            // The active voice of the first tense starts out selected.
            Assert.True(((SelectableConjugationTense)page.SelectableFormsList[0]).Active.IsSelected);
            // With the default selection, GetSelectedConjugations returns the very object the page
            // was built with.
            Assert.Same(conjugations, page.GetSelectedConjugations());
        }

        [Fact]
        public void HistoryListsRecentWordsTogglesMyDictionaryRemovesAndClears()
        {
            Settings.WordsHistory.AddWordToHistory("4", "देव");
            Settings.WordsHistory.AddWordToHistory("1", "अग्नि");
            Settings.FavoriteWords.AddWordToFavorites("देव");
            var page = new HistoryPage();
            page.LoadWordsHistory();
            // Added देव first and अग्नि second, the latest comes first.
            Assert.Equal(new[] { "अग्नि", "देव" }, page.WordsList.Select(i => i.Name));
            // InFavorites reflects My Dictionary, where only देव was added.
            Assert.Equal(new[] { false, true }, page.WordsList.Select(i => i.InFavorites));

            var agni = page.WordsList[0];
            agni.InFavorites = true;
            // The flag is set on the item first; ChangeInFavorites then applies it to My
            // Dictionary and confirms with a message.
            page.ChangeInFavorites(agni);
            Assert.True("अग्नि".IsInFavorites());
            Assert.True(app.Said("Added to My Dictionary"));

            page.WordsList.Remove(agni);
            // The view list and the stored history are updated separately: the item leaves
            // WordsList above, and RemoveWord takes it out of Settings.
            page.RemoveWord(agni);
            // History entries are [id, name], so i[1] is the name.
            Assert.Equal(new[] { "देव" }, Settings.WordsHistory.Select(i => i[1]));
            page.ClearHistory();
            Assert.Empty(Settings.WordsHistory);
        }

        [Fact]
        public void MyDictionaryKeepsTheUsersOrderRemovesAndClears()
        {
            foreach (var (id, word) in new[] { ("4", "देव"), ("1", "अग्नि"), ("6", "नदी") })
                Settings.FavoriteWords.AddWordToFavorites(word, id);
            var page = new MyDictionaryPage();
            page.LoadMyDictionary();
            // The words come back in the reverse of the order they were added.
            Assert.Equal(new[] { "नदी", "अग्नि", "देव" }, page.WordsList.Select(i => i.Name));

            page.WordsList.Move(2, 0);
            // Moving देव from the end to the top changes only the list; OnPageWillClose writes
            // that order to Settings.
            page.OnPageWillClose();
            // Stored entries are [id, word] pairs, now in the order the list shows.
            Assert.Equal(new[] { "4|देव", "6|नदी", "1|अग्नि" }, Settings.FavoriteWords.Select(i => string.Join("|", i)));

            var deva = page.WordsList[0];
            page.WordsList.Remove(deva);
            page.RemoveWord(deva);
            Assert.False("देव".IsInFavorites());
            page.ClearWords();
            Assert.Empty(Settings.FavoriteWords);
        }

        [Fact]
        public void SettingsSwitchDictionariesThemeScriptAndOrder()
        {
            var page = new SettingsPage();
            // Seven dictionaries in the default order, with Apte at index 2.
            Assert.Equal(new[] { "Monier", "Macdonell", "Apte", "Spoken Sanskrit", "Kochergina", "Stchoupak", "Wilson" }, page.DictOriginsList.Select(i => i.Title));
            bool? allSelected = null;
            page.AllDictionariesChanged += (s, all) => allSelected = all;
            // Unchecking one dictionary reports false through AllDictionariesChanged.
            page.CheckedChange(2, false);
            Assert.False(Settings.IsApte);
            Assert.False(allSelected);
            // The parameter lists only the still-checked dictionaries by their server codes, each
            // followed by a comma, so Apte is absent.
            Assert.Equal("Monier,MacDonell2,spokensanskrit,kocherhina,Stchoupak,Wilson,", new WordsService().GetOriginParameter());

            page.Theme = SanTheme.Dark;
            // Setting Theme leaves exactly one entry of ThemesList active.
            Assert.Equal(SanTheme.Dark, page.ThemesList.Single(i => i.IsActive).Theme);
            page.PreferableScript = SanskritScript.Latin;

            int dictionariesChanged = 0, scriptChanged = 0;
            // Named local handlers let the test unsubscribe; DictionariesChanged and ScriptChanged
            // are static, so handlers left attached would outlive this page.
            void OnDictionaries(object s, System.EventArgs e) => dictionariesChanged++;
            void OnScript(object s, System.EventArgs e) => scriptChanged++;
            SettingsPage.DictionariesChanged += OnDictionaries;
            SettingsPage.ScriptChanged += OnScript;
            // Moves Wilson from index 6 to the top.
            page.DictOriginsList.Move(6, 0);
            // OnPageClose saves the order and raises each static event once for the changes made
            // above.
            page.OnPageClose();
            SettingsPage.DictionariesChanged -= OnDictionaries;
            SettingsPage.ScriptChanged -= OnScript;
            // The stored order keeps all seven codes, Apte included although unchecked, with no
            // trailing comma.
            Assert.Equal("Wilson,Monier,Macdonell,Apte,spokensanskrit,kocherhina,Stchoupak", Settings.DictionariesOrder);
            Assert.Equal((1, 1), (dictionariesChanged, scriptChanged));
            // With Latin preferred, a new page's title shows the transliteration.
            Assert.Equal("agni  ◦  IxvaLia", new WordArticlesPage(1, "अग्नि", null).Title);
        }

        [Fact]
        public void PracticeAsksFiveQuestionsFromMyDictionaryAndCountsRightAnswers()
        {
            foreach (var (id, word) in new[] { ("1", "अग्नि"), ("2", "अज"), ("4", "देव"), ("7", "फल"), ("8", "वन") })
                Settings.FavoriteWords.AddWordToFavorites(word, id);
            var page = new WordsPracticePage();
            // A null message means there are enough words to play.
            Assert.Null(page.LackOfWordsInDictMessage);
            page.LoadQuestions(WordsPracticePage.SanGames.WordQuiz);
            Until(() => page.QuestionLoadStatus != null && !page.IsLoading);
            Assert.Equal(LoadStatus.Finished, page.QuestionLoadStatus);
            Assert.Equal(5, page.ActiveQuestions.Count);
            // Each question offers four answers.
            Assert.All(page.ActiveQuestions, i => Assert.Equal(4, i.Answers.Count));

            // GetRightAnswerInd gives the correct index, so this first tap counts as right.
            Assert.True(page.SelectAnswer(page.GetRightAnswerInd()));
            Assert.False(page.SelectAnswer(page.GetRightAnswerInd())); // a second tap in the pause is not counted
            Assert.Equal(1, page.CorrectQuestions);
            // After the pause the game moves on to Round 1, still InGame.
            Until(() => page.Round == 1);
            Assert.Equal(WordsPracticePage.GameStatus.InGame, page.QuizStatus);

            Settings.ClearFavoriteWords(Settings.FavoriteWords);
            // With My Dictionary emptied, a newly built page reports the shortage straight away.
            Assert.Equal("Add at least 5 words to your dictionary to start practice.", new WordsPracticePage().LackOfWordsInDictMessage);
        }

        [Fact]
        public void AboutNamesTheAppInTheMailSubject()
        {
            var page = new AboutPage();
            Assert.Equal("IxvaLia Feedback", page.MailSubject);
            // Feedback mail goes to two recipients.
            Assert.Equal(2, page.Addresants.Length);
        }
    }
}
