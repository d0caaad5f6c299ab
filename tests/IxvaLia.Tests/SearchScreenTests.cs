/*
 * Checks the search screen end to end: typing, the three search modes, the reverse direction,
 * keyboard assist, the offline banner and the home menu. Each test runs one command script on a
 * fresh app and reads either the raw output or the printed screens. The local Screens helper drops
 * the piece printed before the first screen, so s[0] is the first "screen" command's output.
 */
using Xunit;

namespace IxvaLia.Tests
{
    public class SearchScreenTests
    {
        [Fact]
        public void StartShowsTheSearchScreenAndTypingListsWords()
        {
            // The app's first screen is printed before anything is typed, and then again after the
            // search.
            var output = Device.Run("screen", "type search अग्नि", "wait", "screen");

            Assert.Contains("== WordsSearchActivity", output);
            Assert.Contains("search: EditText \"अग्नि\"", output);
            Assert.Contains("txtWord: TextView \"अग्नि\"", output);
            Assert.Contains("txtWord: TextView \"अग्निहोत्र\"", output);
        }

        // The printed screens, one per "screen" command, in order.
        static string[] Screens(string output) => Device.Screens(output)[1..];

        [Fact]
        public void StrictAndNonStrictListMatchesAndTappingOneOpensItsArticle()
        {
            // ग्नि finds nothing in strict mode (s[0]) but three words in non-strict mode (s[1]),
            // and tapping row 2 opens जाठराग्नि. "type search" with no text clears the box and the
            // list (s[3]), and non-strict mode stays on for the अ search that follows.
            var s = Screens(Device.Run("type search ग्नि", "wait", "screen", "tap togglebuttons_search_mode 1", "wait",
                "scroll rcl_search_results", "wait", "screen", "tap rcl_search_results 2", "wait", "screen", "back", "wait",
                "type search", "wait", "screen",
                "type search अ", "wait", "screen", "scroll rcl_search_results", "wait", "scroll rcl_search_results", "wait", "screen"));

            Assert.Contains("Button (selected) \"Strict\"", s[0]);
            Assert.Contains("txtWord: TextView \"No words found\"", s[0]);
            Assert.Contains("Button (selected) \"Non-strict\"", s[1]);
            // All 3 of totalElements are loaded, so scrolling to the end loads nothing more.
            Assert.Contains("rcl_search_results: RecyclerView 3 items", s[1]);
            Assert.Contains("txtWord: TextView \"जाठराग्नि\"", s[1]);
            Assert.StartsWith("WordArticlesActivity", s[2]);
            Assert.Contains("\"जाठराग्नि  ◦  IxvaLia\"", s[2]);
            Assert.Contains("rcl_search_results: RecyclerView 0 items", s[3]);
            // Non-strict, 35 words hold अ: a page of 30, scrolling to the end loads page 2, scrolling again loads nothing
            Assert.Contains("rcl_search_results: RecyclerView 30 items", s[4]);
            Assert.Contains("rcl_search_results: RecyclerView 35 items", s[5]);
            // Row 34 is the last of the 35 rows, so the second page came after the first 30.
            Assert.Contains("34.   txtWord: TextView \"अहि\"", s[5]);
        }

        [Fact]
        public void BaseFormsListTheOriginFormsAndTappingOneOpensTheBaseWord()
        {
            // Mode button 2 is base forms. The row shows the root with its √ sign and the form's
            // name, and tapping it opens the root नी rather than the typed form नयति.
            var s = Screens(Device.Run("tap togglebuttons_search_mode 2", "type search नयति", "wait", "screen",
                "tap rcl_search_results 0", "wait", "screen"));

            Assert.Contains("Button (selected) \"Base forms\"", s[0]);
            Assert.Contains("txtWord: TextView \"√नी - Present Active Third Sing.\"", s[0]);
            Assert.StartsWith("WordArticlesActivity", s[1]);
            Assert.Contains("\"नी  ◦  IxvaLia\"", s[1]);
        }

        [Fact]
        public void EnglishDirectionListsWordsWhoseTranslationsHoldTheWord()
        {
            // imgBtn2 switches direction, and its drawable name shows the current one. In the
            // English direction "fire" lists three words, the partial "fi" lists none, and
            // switching back brings back the mode toggles.
            var s = Screens(Device.Run("tap imgBtn2", "type search fire", "wait", "screen", "type search fi", "wait", "screen",
                "tap imgBtn2", "wait", "screen"));

            Assert.Contains("imgBtn2: ImageButton @drawable/btnengdea", s[0]);
            Assert.DoesNotContain("togglebuttons_search_mode", s[0]);
            Assert.Contains("rcl_search_results: RecyclerView 3 items", s[0]);
            Assert.Contains("txtWord: TextView \"जाठराग्नि\"", s[0]);
            Assert.Contains("rcl_search_results: RecyclerView 0 items", s[1]);
            Assert.Contains("imgBtn2: ImageButton @drawable/btndeaeng", s[2]);
            Assert.Contains("togglebuttons_search_mode", s[2]);
            Assert.Contains("txtWord: TextView \"No words found\"", s[2]);
        }

        [Fact]
        public void KeyboardAssistMendsVowelSignsUntilSwitchedOff()
        {
            // With assist on, a lone vowel sign becomes its full vowel (ि → इ), a sign after a
            // space becomes the full vowel (देव ा → देव आ), and the sign after अ is dropped.
            // Tapping Collections in the menu only raises the Pro toast. After assist is unchecked
            // in Settings, a lone sign is kept as typed.
            var output = Device.Run("type search ि", "screen", "type search देव ा", "screen", "type search अॅ", "screen",
                "tap imgBtn1", "tap btnCollections", "tap btnSettings", "wait", "check settings_checkKeyboardAssist", "back", "wait",
                "type search ा", "screen");
            var s = Screens(output);

            Assert.Contains("search: EditText \"इ\"", s[0]);
            Assert.Contains("search: EditText \"देव आ\"", s[1]);
            Assert.Contains("search: EditText \"अ\"", s[2]);
            Assert.Contains("toast: Available only in Pro version", output);
            Assert.Contains("search: EditText \"ा\"", s[3]);
        }

        [Fact]
        public void OfflineShowsTheBannerAndRetryRowAndOnlineLoadsAgain()
        {
            // While offline, the banner and a Retry row appear, and tapping Retry offline leaves
            // the Retry row in place. Going online reloads the results and removes the banner
            // frame.
            var s = Screens(Device.Run("offline", "type search देव", "wait", "screen", "tap rcl_search_results 0 btnReload", "wait", "screen",
                "online", "wait", "screen"));

            Assert.Contains("no_connection_text: TextView \"Connection is unreachable\"", s[0]);
            Assert.Contains("btnReload: Button \"Retry\"", s[0]);
            Assert.Contains("btnReload: Button \"Retry\"", s[1]);
            Assert.DoesNotContain("no_connection_frame", s[2]);
            Assert.Contains("txtWord: TextView \"देवी\"", s[2]);
        }

        [Fact]
        public void MenuButtonsOpenTheirScreensAndProOnesSaySo()
        {
            // Practice is Pro-only, so the menu dialog stays and is what s[0] prints. History,
            // Random, Settings and About each open their screen, and Rate prints a VIEW intent
            // instead of a screen.
            var output = Device.Run("tap imgBtn1", "tap btnPractice", "screen", "tap btnHistory", "wait", "screen", "back", "wait",
                "tap imgBtn1", "tap btnRandom", "wait", "screen", "back", "wait", "tap btnSettings", "wait", "screen", "back", "wait",
                "tap imgBtn1", "tap btnAbout", "wait", "screen", "back", "wait", "tap imgBtn1", "tap btnRate", "wait");
            var s = Screens(output);

            Assert.Contains("toast: Available only in Pro version", output);
            Assert.StartsWith("dialog", s[0]);
            Assert.StartsWith("HistoryPage", s[1]);
            Assert.StartsWith("WordArticlesActivity", s[2]);
            Assert.StartsWith("SettingsActivity", s[3]);
            Assert.StartsWith("AboutActivity", s[4]);
            Assert.Contains("intent android.intent.action.VIEW market://details?id=dramenex.IxvaLiaPro", output);
        }
    }
}
