/*
 * Opens declension and conjugation tables through dictionary links on the device and checks what
 * each screen dump shows. Noun links carry a word and a gender, and verb links carry a word and a
 * class. The tests cover server tables, the local fallback, tense pages and their indicators,
 * tappable participles, the script setting with the sort menu, a missing class, sharing and the
 * offline overlay.
 */
using System.IO;
using Xunit;

namespace IxvaLia.Tests
{
    /// <summary>The declension and conjugation screen (002 ConjugationPage), opened by links on the device stand-in.</summary>
    public class ConjugationScreenTests
    {
        const string Link = "open https://dictionary.example/";

        [Fact]
        public void NounsShowTheServerTableForEachGenderAndFallBackToPanini()
        {
            var output = Device.Run(Link + "declensions?word=देव&gender=m", "wait", "screen",
                Link + "declensions?word=नदी&gender=f", "wait", "screen",
                Link + "declensions?word=फल&gender=n", "wait", "screen",
                Link + "declensions?word=देव&gender=f", "wait", "screen");

            Assert.Contains("\"देव  ◦  m  ◦  IxvaLia\"", output);
            Assert.Contains("listview_declension_activity: ListView 9 items", output);
            // Vocative sits at index 8, the last of the nine list items.
            Assert.Contains("8.   txtMockSing: TextView \"Vocative\"", output);
            Assert.Contains("sing: TextView \"देवेन\"", output);
            Assert.Contains("plural: TextView \"नदीनाम्\"", output);
            Assert.Contains("plural: TextView \"फलानि\"", output);
            // देव has no feminine table on the server: its feminine form देवा is declined locally, with the notice.
            var feminine = output.Substring(output.LastIndexOf("toast:"));
            Assert.StartsWith("toast: Formed by IxvaLia", feminine);
            Assert.Contains("\"देवा  ◦  f  ◦  IxvaLia\"", feminine);
            Assert.Contains("sing: TextView \"देवया\"", feminine);
        }

        [Fact]
        public void VerbsShowTensesVoicePagesAndParticiplesThatOpenTheirArticle()
        {
            var output = Device.Run(Link + "conjugations?word=नी&group=1", "wait",
                "scroll rootLinearLayout 1 scrlViewMain", "screen", "span textviewList 1", "wait", "screen");

            Assert.Contains("\"नी  ◦  cl.1  ◦  IxvaLia\"", output);
            Assert.Contains("title: TextView \"Present\"", output);
            Assert.Contains("textViewVoice: TextView \"Passive\"", output);
            Assert.Contains("textViewActiveSingular: TextView \"नयति\"", output);
            // The swipe on the first tense moved its indicator to the third page; the next tense is still on the first.
            Assert.Contains("dot_off\n              ImageView background @drawable/indicator_dot_off\n              ImageView background @drawable/indicator_dot_white\n", output.Replace("\r", ""));
            Assert.Contains("dot_white\n              ImageView background @drawable/indicator_dot_off\n              ImageView background @drawable/indicator_dot_off\n", output.Replace("\r", ""));
            Assert.Contains("participleFormTitle: TextView \"Present Active Participle\"", output);
            Assert.Contains("participleFormTitle: TextView \"Infinitive\"", output);
            // span textviewList 1 taps a participle form, and a WordArticlesActivity dump titled
            // नयन्ती shows that the tap opened its article.
            Assert.Contains("== WordArticlesActivity", output);
            Assert.Contains("\"नयन्ती  ◦  IxvaLia\"", output);
        }

        [Fact]
        public void SortPicksAnotherConjugationTypeWithLabelsInTheChosenScript()
        {
            var settings = Device.NewSettings();
            // Only WordsGrammarScript is written, and it switches the tense, voice and number
            // labels to Devanagari, as asserted below.
            File.WriteAllText(settings, "{\"WordsGrammarScript\":\"Devanagari\"}");
            var output = Device.RunWith(settings, Link + "conjugations?word=नी&group=1", "wait", "screen",
                "tap Menu1Icon", "screen", "tap item_conjugation_2", "wait", "screen");

            Assert.Contains("title: TextView \"लट्\"", output);
            Assert.Contains("textViewVoice: TextView \"परस्मैपदे\"", output);
            Assert.Contains("textViewNumberSingular: TextView \"एकवचनम्\"", output);
            // The current type, Normal, is shown disabled in the menu, and item 2 switches to the
            // causative.
            Assert.Contains("item_conjugation_1: Button (disabled) \"Normal\"", output);
            // Only the last ConjugationPage dump, taken after the choice, must hold the new form
            // and lack the normal नयति.
            var causative = output.Substring(output.LastIndexOf("== ConjugationPage"));
            Assert.Contains("textViewActiveSingular: TextView \"नाययति\"", causative);
            Assert.DoesNotContain("\"नयति\"", causative);
        }

        [Fact]
        public void AMissingClassListsTheClassesAndTheLinkButtonShares()
        {
            var output = Device.Run(Link + "conjugations?word=नी&group=4", "wait", "screen", "back",
                Link + "declensions?word=देव&gender=m", "wait", "tap Menu2Icon", "wait");

            // Asking for class 4 of नी gives a toast naming the class that is available and an
            // empty result.
            Assert.Contains("toast: Conjugations available for class 1", output);
            Assert.Contains("no_results: TextView \"No results\"", output);
            Assert.Contains("chooser \"Share\": intent android.intent.action.SEND type=text/plain android.intent.extra.SUBJECT=Share android.intent.extra.TEXT=https://links.example/", output);
        }

        [Fact]
        public void OfflineShowsTheOverlayAndReloadLoadsAgain()
        {
            var output = Device.Run("offline", Link + "conjugations?word=नी&group=1", "wait", "screen",
                "online", "tap ReloadButton", "wait", "screen");

            // The output is split at the last ConjugationPage header: before it lies the offline
            // screen, and from it on the screen after Reload.
            var offline = output.Substring(0, output.LastIndexOf("== ConjugationPage"));
            Assert.Contains("ReloadButton: Button \"Reload\"", offline);
            Assert.DoesNotContain("नयति", offline);
            var reloaded = output.Substring(output.LastIndexOf("== ConjugationPage"));
            Assert.DoesNotContain("noConnectionView", reloaded);
            Assert.Contains("textViewActiveSingular: TextView \"नयति\"", reloaded);
        }
    }
}
