using System;
using IxvaLia.Core;
using IxvaLia.Core.Pages;
using Plugin.Connectivity;
using Xunit;
using Enigma = IxvaLia.Core.Services.Enigma;
using static IxvaLia.Core.Pages.BasePage;
using static IxvaLia.Tests.CorePagesFixture;

namespace IxvaLia.Tests
{
    // The core pages when the server answers an error or cannot be reached.
    [Collection("CorePages")]
    public class CorePagesErrorTests
    {
        /// <summary>
        /// Body of the failing server's 500 responses; its message field is the text the pages are
        /// expected to show.
        /// </summary>
        const string ServerError = "{\"message\":\"Database is down\",\"path\":\"/api\"}";
        readonly CorePagesFixture app;

        public CorePagesErrorTests(CorePagesFixture app)
        {
            this.app = app;
            app.Reset();
        }

        /// <summary>
        /// Waits until a search page has any status and no load is running; it is used after a mode
        /// or direction change starts a new search.
        /// </summary>
        static void Wait(WordsSearchPage page) => Until(() => page.WordsLoadStatus != null && !page.IsLoading);

        [Fact]
        public void AnUnknownWordReachesTheArticlesAndTablesAsTheServersMessage()
        {
            var articles = Open(new WordArticlesPage(-1, "कमल", null));
            Assert.Equal(LoadStatus.Fail, articles.LoadArticlesStatus);
            Assert.True(app.Said("No word कमल found"));

            var declension = new DeclensionPage("क्षम", SanGenderLatin.Masculine);
            declension.GetDeclensions();
            Until(() => declension.DeclensionLoadStatus != null && !declension.IsLoading);
            Assert.Equal(LoadStatus.Fail, declension.DeclensionLoadStatus);
            Assert.True(app.Said("No word क्षम found"));

            Assert.Equal(LoadStatus.Fail, Conjugate("स्था", 1).ConjugationLoadStatus);
            Assert.True(app.Said("No word स्था found"));
        }

        [Fact]
        public void AServerErrorReachesEverySearchAsItsMessage()
        {
            // Pointing IXVALIA_API at the failing server lasts only until the next Reset restores
            // the fixture's address; disposing the listener at the end stops it.
            using var server = Failing(500, ServerError, out var address);
            Environment.SetEnvironmentVariable("IXVALIA_API", address);
            var page = new WordsSearchPage();
            Type(page, "अग्नि");
            Assert.Equal(LoadStatus.Fail, page.WordsLoadStatus);
            Assert.True(app.Said("Database is down"));

            // Without Forget, the identical message would be held back as a repeat, and Said would
            // still find the old entry.
            app.Forget();
            // Changing the mode alone starts a new search for the same text, which is why the test
            // only waits.
            page.SelectedMode = SearchMode.BaseForms;
            Wait(page);
            Assert.Equal(LoadStatus.Fail, page.WordsLoadStatus);
            Assert.True(app.Said("Database is down"));

            app.Forget();
            page.SelectedDirection = TranslationDirection.EngDeva;
            Wait(page);
            Assert.Equal(LoadStatus.Fail, page.WordsLoadStatus);
            Assert.True(app.Said("Database is down"));
        }

        [Fact]
        public void AServerErrorReachesTheArticlesAsItsMessage()
        {
            using var server = Failing(500, ServerError, out var address);
            Environment.SetEnvironmentVariable("IXVALIA_API", address);
            var page = Open(new WordArticlesPage(1, "अग्नि", null));
            Assert.Equal(LoadStatus.Fail, page.LoadArticlesStatus);
            Assert.Equal(LoadStatus.Fail, page.LoadOriginFormsStatus);
            // Exactly one toast is expected, even though both the articles and the origin forms
            // fail.
            Assert.Equal(new[] { "Database is down" }, app.Messages);
        }

        [Fact]
        public void OfflineTheSearchFailsAndRunsAgainWhenTheConnectionIsBack()
        {
            CrossConnectivity.Current.IsConnected = false;
            var page = new WordsSearchPage();
            page.SearchRequest = "अग्नि";
            // Offline, the failure is set before SearchRequest returns, so no wait is needed here.
            Assert.Equal(LoadStatus.Fail, page.WordsLoadStatus);

            // Nothing is called after reconnecting: the page runs the search again by itself, and
            // the test waits for it to finish.
            CrossConnectivity.Current.IsConnected = true;
            Until(() => page.WordsLoadStatus == LoadStatus.Finished && !page.IsLoading);
            Assert.Equal(new[] { "अग्नि", "अग्निहोत्र" }, Names(page));
        }

        [Fact]
        public void OfflineTheArticlesSayNoConnectionAndLoadOnRetry()
        {
            CrossConnectivity.Current.IsConnected = false;
            var page = new WordArticlesPage(4, "देव", null);
            page.LoadFormsAndTranslations();
            // All three statuses must already be failed when the call returns.
            Assert.Equal(new LoadStatus?[] { LoadStatus.Fail, LoadStatus.Fail, LoadStatus.Fail },
                new[] { page.LoadArticlesStatus, page.LoadOriginFormsStatus, page.LoadVerbGroupsStatus });
            Assert.True(app.Said("No Connection"));

            CrossConnectivity.Current.IsConnected = true;
            page.LoadFormsAndTranslations();
            Until(() => page.LoadArticlesStatus == LoadStatus.Finished && page.LoadOriginFormsStatus == LoadStatus.Finished
                && page.LoadVerbGroupsStatus == LoadStatus.Finished && !page.IsLoading);
            Assert.Contains("god, deity", page.AttributedTranslations.Text);
        }

        [Fact]
        public void OfflineTheTablesAndThePracticeSayNoConnection()
        {
            CrossConnectivity.Current.IsConnected = false;
            var declension = new DeclensionPage("देव", SanGenderLatin.Masculine);
            declension.GetDeclensions();
            Until(() => declension.DeclensionLoadStatus != null);
            Assert.Equal(LoadStatus.Fail, declension.DeclensionLoadStatus);
            Assert.Equal(LoadStatus.Fail, Conjugate("नी", 1).ConjugationLoadStatus);
            Assert.True(app.Said("No Connection"));

            foreach (var (id, word) in new[] { ("1", "अग्नि"), ("2", "अज"), ("4", "देव"), ("7", "फल"), ("8", "वन") })
                Settings.FavoriteWords.AddWordToFavorites(word, id);
            var practice = new WordsPracticePage();
            int loaded = 0;
            practice.QuestionsLoaded += (s, e) => loaded++;
            practice.LoadQuestions(WordsPracticePage.SanGames.WordQuiz);
            Until(() => practice.QuestionLoadStatus != null && !practice.IsLoading);
            Assert.Equal(LoadStatus.Fail, practice.QuestionLoadStatus);
            Assert.Null(practice.ActiveQuestions);
            // QuestionsLoaded is raised exactly once even when the load fails, and no questions
            // are kept.
            Assert.Equal(1, loaded);
        }

        [Fact]
        public void AnAppVersionOutsideTheKeysFourTwoDigitPartsIsAWrongVersion()
        {
            // A version of four parts with at most two digits each round-trips through
            // GenerateAccessCode and CheckCode.
            Assert.True(Enigma.CheckCode("1.4.2.0", Enigma.GenerateAccessCode("1.4.2.0")));
            foreach (var version in new[] { "1.4.2.345", "1.4.2.0.5" })
            {
                Assert.Equal("wrong version", Assert.Throws<ArgumentException>(() => Enigma.GenerateAccessCode(version)).Message);
                // CheckCode rejects these versions with ArgumentException whatever the code is,
                // here 512 letters a.
                Assert.Throws<ArgumentException>(() => Enigma.CheckCode(version, new string('a', 512)));
            }
        }

        [Fact]
        public void AnUnreachableServerSaysNoConnection()
        {
            // FreePort releases its port before returning, so nothing listens there and requests
            // fail as they would against an unreachable server.
            Environment.SetEnvironmentVariable("IXVALIA_API", $"http://127.0.0.1:{FreePort()}/");
            var page = new WordsSearchPage();
            Type(page, "अग्नि");
            Assert.Equal(LoadStatus.Fail, page.WordsLoadStatus);
            Assert.True(app.Said("No Connection"));

            var articles = Open(new WordArticlesPage(4, "देव", null));
            Assert.Equal(LoadStatus.Fail, articles.LoadArticlesStatus);
        }
    }
}
