/*
 * Checks DBService, the local dictionary database. The tests cover placing and filling SanDB.db on
 * a fresh start, word search by prefix or inside translations, article lookup filtered by
 * dictionary, random-word articles and empty queries. FreshService points HOME at a new temporary
 * directory only while the constructor runs, then restores it, so each test's database file lands
 * under its own root.
 */
using System;
using System.IO;
using System.Linq;
using IxvaLia.LocalDB.Services;
using Xunit;

namespace IxvaLia.Tests
{
    // HOME is changed while a DBService is made, so these tests don't run beside others.
    [CollectionDefinition("LocalDB", DisableParallelization = true)]
    public class LocalDBCollection { }

    [Collection("LocalDB")]
    public class LocalDBTests
    {
        /// <summary>
        /// A new Guid per instance; xUnit builds one instance per test, so every test gets a
        /// directory of its own.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "ixvalia-localdb-" + Guid.NewGuid().ToString("N"));

        // DBService keeps SanDB.db in MyDocuments/../Library/Databases; on Linux MyDocuments is HOME/Documents (when it exists).
        DBService FreshService()
        {
            string home = Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(root, "home", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "home"));
            // The finally block restores HOME even when the constructor throws.
            try { return new DBService(0); }
            finally { Environment.SetEnvironmentVariable("HOME", home); }
        }

        [Fact]
        public void LocalDB_FreshStart_CopiesDbThenFindsWordAndItsArticles()
        {
            var db = FreshService();
            // GetFullPath resolves the ".." in the stored path before the prefix check.
            Assert.StartsWith(root, Path.GetFullPath(db.dbPath));
            Assert.True(new FileInfo(db.dbPath).Length > 0);

            var words = db.GetWords("व", false, false);
            Assert.Equal(new[] { "वर" }, words.Select(w => w.Name));
            // Words found in the local database carry id -1.
            Assert.Equal(-1, words[0].Id);
            // Sorted so the assertion does not depend on the order of results.
            Assert.Equal(new[] { "अग्नि", "अश्व" }, db.GetWords("अ", false, false).Select(w => w.Name).OrderBy(n => n));

            var articles = db.GetArticles(words[0].Name, new string[0]).OrderBy(a => a.Hom).ToList();
            // वर has two homonyms, Hom 0 and 1.
            Assert.Equal(new[] { 0, 1 }, articles.Select(a => a.Hom));
            Assert.All(articles, a => Assert.Equal(("वर", "वर", "MacdonellUkr", "ч."), (a.DevaWord, a.ArticleWord, a.Origin, a.NounGrammar)));
            Assert.Equal("ч. залицяльник, наречений", articles[1].Translation);
        }

        [Fact]
        public void LocalDB_SearchInArticle_MatchesInsideTranslations()
        {
            // The second argument true searches inside translations, so the word бог finds the
            // headwords whose articles contain it.
            var words = FreshService().GetWords("бог", true, false);
            Assert.Equal(new[] { "अग्नि", "देव" }, words.Select(w => w.Name).OrderBy(n => n));
        }

        [Fact]
        public void LocalDB_OriginFilter_KeepsOnlyListedDictionaries()
        {
            var db = FreshService();
            Assert.Equal(2, db.GetArticles("वर", new[] { "Monier", "MacdonellUkr" }).Count);
            // Monier alone finds nothing, since every वर article comes from MacdonellUkr.
            Assert.Empty(db.GetArticles("वर", new[] { "Monier" }));
        }

        [Fact]
        public void LocalDB_RandomWord_ReturnsAllArticlesOfOneHeadword()
        {
            var db = FreshService();
            var articles = db.GetRandomWordArticles(new[] { "MacdonellUkr" });
            Assert.NotEmpty(articles);
            string word = articles[0].ArticleWord;
            Assert.All(articles, a => Assert.Equal(word, a.ArticleWord));
            // GetArticles with null origins must give the same count, so the random set holds
            // every article of that headword.
            Assert.Equal(db.GetArticles(word, null).Count, articles.Count);
            // With an origin the data lacks, the result is empty rather than null.
            Assert.Empty(db.GetRandomWordArticles(new[] { "Monier" }));
        }

        [Fact]
        public void LocalDB_EmptyQuery_ReturnsNothing()
        {
            var db = FreshService();
            Assert.Empty(db.GetWords("", false, false));
            Assert.Empty(db.GetArticles("", null));
        }
    }
}
