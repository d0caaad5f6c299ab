/*
 * Drives the word article screen end to end through Device.Run scripts of typing, taps, drags,
 * connectivity switches and opened links, then asserts on the text the device returns. Screens are
 * read through Device.Screens, or through After, which keeps the text from the last "==" header
 * that opens each screen dump. InOrder checks the order in which articles appear, so settings that
 * reorder dictionaries can be verified. The tests cover colours, empty states, retry after
 * failures, tappable spans, the declension chooser, sharing and history.
 */
using Xunit;

namespace IxvaLia.Tests
{
    public class ArticleScreenTests
    {
        /// <summary>
        /// Keeps the text from the last occurrence of marker to the end; with "==" that is the
        /// final screen dump and whatever follows it. A marker that never occurs makes Substring
        /// throw, which fails the test.
        /// </summary>
        static string After(string output, string marker) => output.Substring(output.LastIndexOf(marker));

        // What the device printed up to each `screen`, and that screen: part n starts with the n-th screen.

        static void InOrder(string text, params string[] parts)
        {
            // Each part is searched from where the previous one was found, not from its end, so
            // two identical parts can match the same text; the assertion message names the first
            // part that is out of order or absent.
            var at = 0;
            foreach (var part in parts)
            {
                at = text.IndexOf(part, at);
                Assert.True(at >= 0, "not found in order: " + part);
            }
        }

        [Fact]
        public void ArticlesShowColouredInTheSettingsOrderUnderTheOriginForms()
        {
            var output = Device.Run("type search देव", "wait", "tap rcl_search_results 0", "wait", "screen", "back",
                "tap imgBtn1", "wait", "tap btnSettings", "wait", "drag settings_recyclerOrigins 6 0",
                "tap settings_recyclerOrigins 5 chb_origin", "check settings_checkBoxBaseForms", "back", "wait",
                "type search अग्नि", "wait", "tap rcl_search_results 0", "wait", "screen");

            // Parts 1 and 2 are the two screen commands: the first shows देव with the default
            // settings, the second shows अग्नि after the settings were changed.
            var first = Device.Screens(output)[1];
            Assert.Contains("txtToolbarTitle: TextView \"देव  ◦  IxvaLia\"", first);
            InOrder(first, "txtOriginForms: TextView \"Origin forms:\n\nm, Vocative Sing. of noun देव\"", "textView1: TextView \"Monier\n\nmf(ई)n. heavenly",
                "Macdonell\n\nm. god", "Spoken Sanskrit\n\nm. god", "Wilson\n\nm. (-वः)");
            // The colour dump writes a newline as a backslash followed by n, so this string
            // escapes it, while the TextView lines above hold real newlines.
            Assert.Contains("colours: \"Monier\\n\\n\" #ff1d8488, \"mf\" #fff28722, \"n.\" #fff28722, \" m.\" #ffff4500, \" RV.\" #ffca8b3a", first);

            // Wilson dragged first, Kochergina switched on, origin forms off.
            var second = Device.Screens(output)[2];
            InOrder(second, "textView1: TextView \"Wilson\n\nm. (-ग्निः) 1. Fire.", "Monier", "Macdonell", "Apte", "Spoken Sanskrit", "Kochergina\n\nм. 1) огонь");
            Assert.Contains("\"Kochergina\\n\\n\" #ff1d8488, \"м.\" #ffff4500", second);
            Assert.DoesNotContain("Stchoupak", second);
            Assert.DoesNotContain("txtOriginForms", second);
        }

        [Fact]
        public void NoArticlesAndNoDictionariesShowTheirTexts()
        {
            var output = Device.Run("type search देवी", "wait", "tap rcl_search_results 0", "wait", "back",
                "tap imgBtn1", "wait", "tap btnSettings", "wait", "tap settings_recyclerOrigins 0 chb_origin", "back", "wait",
                "tap imgBtn1", "wait", "tap btnHistory", "wait", "tap rclItems 0", "wait", "screen", "back", "back",
                "tap imgBtn1", "wait", "tap btnSettings", "wait", "tap settings_recyclerOrigins 1 chb_origin", "tap settings_recyclerOrigins 2 chb_origin",
                "tap settings_recyclerOrigins 3 chb_origin", "tap settings_recyclerOrigins 6 chb_origin", "back", "wait",
                "tap imgBtn1", "wait", "tap btnHistory", "wait", "tap rclItems 0", "wait", "screen");

            // This assertion scans the whole output, so the message may come from either history
            // screen; only the no-dictionaries text is pinned to the last screen.
            Assert.Contains("textView1: TextView \"No articles to show\"", output);
            Assert.Contains("txtNoTranslations: TextView \"No dictionaries selected. You can select dictionaries in the settings.\"", After(output, "=="));
        }

        [Fact]
        public void AFailedLoadShowsRetryAndRetryLoads()
        {
            var output = Device.Run("type search देव", "wait", "offline", "tap rcl_search_results 0", "wait", "screen",
                "online", "tap btnRetry", "wait", "screen", "open https://dictionary.example/articles?word=अग्नी", "wait", "screen");

            // Part 0 holds what was printed before the first screen, which is where the No
            // Connection toast from the offline tap lands; parts 1 and 2 are the screens before
            // and after Retry.
            var screens = Device.Screens(output);
            Assert.Contains("toast: No Connection", screens[0]);
            Assert.Contains("btnRetry: Button \"Retry\"", screens[1]);
            Assert.Contains("textView1: TextView \"Monier\n\nmf(ई)n. heavenly", screens[2]);
            Assert.DoesNotContain("btnRetry", screens[2]);
            // A server error (no such word) fails the articles too.
            Assert.Contains("toast: No word अग्नी found", output);
            Assert.Contains("btnRetry: Button \"Retry\"", After(output, "=="));
        }

        [Fact]
        public void TappingTooltipsCrossReferencesAndOriginForms()
        {
            var output = Device.Run("type search जाठराग्नि", "wait", "tap rcl_search_results 0", "wait", "screen",
                "span textView1 0", "span textView1 1", "wait", "back", "wait",
                "type search देव", "wait", "tap rcl_search_results 0", "wait", "span txtOriginForms 0", "wait", "back", "wait", "screen",
                "open https://dictionary.example/articles?word=अग्नी", "wait", "span txtOriginForms 0", "wait", "screen");

            // The screen dump lists each tappable span with its index, so span 0 is the L.
            // abbreviation and span 1 is the cross-reference to अग्नि, both tapped above.
            Assert.Contains("[0]  L.\n", output);
            Assert.Contains("[1] अग्नि\n", output);
            Assert.Contains("toast: Lexicographers\ntoast: Word references available in IxvaLia Pro", output);
            // देव's own origin form opens nothing, so back leaves the article screen.
            Assert.Contains("== WordsSearchActivity", output);
            // The last screen comes from tapping the first origin form on the failed अग्नी link,
            // which opens the article for अग्नि.
            Assert.Contains("txtToolbarTitle: TextView \"अग्नि  ◦  IxvaLia\"", After(output, "=="));
            Assert.Contains("textView1: TextView \"Monier\n\nm. fire", After(output, "=="));
        }

        [Fact]
        public void TheChooserOpensDeclensionsAndOnlyTheServersVerbClasses()
        {
            var output = Device.Run("type search देव", "wait", "tap rcl_search_results 0", "wait", "tap btn1", "wait", "screen",
                "tap btnFeminineGenderConjugation", "wait", "screen", "back", "wait", "tap btnNeuterGenderConjugation", "wait", "screen", "back", "wait", "back", "back", "wait",
                "type search मन्", "wait", "tap rcl_search_results 0", "wait", "tap btn1", "wait", "screen",
                "tap btnMasculineGenderConjugation", "wait", "screen", "back", "wait", "tap btnConjGroup8", "wait", "screen");

            var screens = Device.Screens(output);
            Assert.Contains("btnMasculineGenderConjugation: Button \"Masculine\"", screens[1]);
            Assert.DoesNotContain("btnConjGroup", screens[1]);
            // देव is marked "mf(ई)n.", so the feminine table is that of देवी.
            Assert.Contains("txtToolbarTitle: TextView \"देवी  ◦  f  ◦  IxvaLia\"", screens[2]);
            Assert.Contains("txtToolbarTitle: TextView \"देव  ◦  n  ◦  IxvaLia\"", screens[3]);
            // Classes 4 and 8 must be listed next to each other, and the count below rules out any
            // other class button: text with two occurrences splits into three pieces, so Length -
            // 1 equals 2.
            Assert.Contains("btnConjGroup4: Button \"4\"\n      btnConjGroup8: Button \"8\"\n", screens[4]);
            Assert.Equal(2, screens[4].Split("btnConjGroup").Length - 1);
            Assert.Contains("txtToolbarTitle: TextView \"मन्  ◦  m  ◦  IxvaLia\"", screens[5]);
            Assert.Contains("txtToolbarTitle: TextView \"मन्  ◦  cl.8  ◦  IxvaLia\"", screens[6]);
        }

        [Fact]
        public void TheLinkButtonSharesTheWordsLink()
        {
            var output = Device.Run("type search देव", "wait", "tap rcl_search_results 0", "wait", "tap imgBtn2", "wait", "tap imgBtn2", "wait");

            // Each of the two taps on imgBtn2 must open exactly one share chooser carrying the
            // link text.
            Assert.Equal(2, output.Split("chooser \"Share\": intent android.intent.action.SEND type=text/plain android.intent.extra.SUBJECT=Share android.intent.extra.TEXT=https://links.example/").Length - 1);
        }

        [Fact]
        public void OpenedAndRandomWordsGoToTheHistoryOnlyWhenStoreHistoryIsOn()
        {
            // Judging by the assertions, history storing starts on and each check flips it, so नदी
            // is opened while storing is off and देव after it is back on.
            var output = Device.Run("tap imgBtn1", "wait", "tap btnSettings", "wait", "check settings_chkBoxStoreHistory", "back", "wait",
                "type search नदी", "wait", "tap rcl_search_results 0", "wait", "back",
                "tap imgBtn1", "wait", "tap btnSettings", "wait", "check settings_chkBoxStoreHistory", "back", "wait",
                "type search देव", "wait", "tap rcl_search_results 0", "wait", "back",
                "tap imgBtn1", "wait", "tap btnRandom", "wait", "screen", "back", "wait", "tap btnHistory", "wait", "screen");

            // No screen was dumped for नदी or देव, so the first WordArticlesActivity dump belongs
            // to the random word.
            var random = output.Substring(output.IndexOf("== WordArticlesActivity"));
            // 27 is the length of the prefix txtToolbarTitle: TextView plus the opening quote, so
            // the substring starts at the title; splitting on the separator keeps the word, for
            // example देव  ◦  IxvaLia gives देव.
            var title = random.Substring(random.IndexOf("txtToolbarTitle: TextView \"") + 27).Split("  ◦  ")[0];
            Assert.Contains("textView1: TextView \"Monier\n\n", random);
            var history = After(output, "== HistoryPage");
            Assert.Contains("search_word_text: TextView \"देव\"", history);
            Assert.Contains("search_word_text: TextView \"" + title + "\"", history);
            // The random word may itself be नदी, in which case it rightly appears in the history.
            if (title != "नदी")
                Assert.DoesNotContain("नदी", history);
        }
    }
}
