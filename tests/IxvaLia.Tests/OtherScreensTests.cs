/*
 * Drives the app through scripted command runs and checks the printed history, My dictionary,
 * practice, settings and about screens. Each test passes a command list to Device.Run or
 * Device.RunWith and usually splits the output with Device.Screens. It then indexes the pieces in
 * the order their "screen" commands appear, so adding or removing a "screen" command shifts every
 * later index. Each piece also holds whatever was printed after that screen up to the next one, so
 * toasts raised by later taps land in it. Tests that need stored favourites write a settings file
 * through WithFavourites before the run.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace IxvaLia.Tests
{
    /// <summary>History, My dictionary, Practice, Settings and About, reached from the search screen's home menu.</summary>
    public class OtherScreensTests
    {
        // The device's output cut at each printed screen ("== <activity>"); [0] is what came before the first.

        [Fact]
        public void HistoryListsNewestFirstOpensRemovesAndClearsInTwoTaps()
        {
            // The history is filled by opening अग्निहोत्र first and then अग्नि, so अग्नि is the
            // newest entry. Rows are then used by index: row 0 gets the book icon, row 1 is
            // reopened, and row 0 is deleted.
            var screens = Device.Screens(Device.Run(
                "type search अग्नि", "wait",
                "tap rcl_search_results 1", "wait", "back", "wait", // अग्निहोत्र, then अग्नि
                "tap rcl_search_results 0", "wait", "back", "wait",
                "tap imgBtn1", "wait", "tap btnHistory", "wait", "screen",
                "tap rclItems 0 img_book", "wait",
                "tap rclItems 1", "wait", "screen", "back", "wait", // opened again: अग्निहोत्र moves to the top
                "tap rclItems 0 img_delete", "wait", "screen",
                "tap btnClear", "screen", "tap btnClear", "screen"));

            Assert.StartsWith("HistoryPage", screens[1]);
            Assert.Contains("rclItems: RecyclerView 2 items", screens[1]);
            // The quoted form "\"अग्नि\"" cannot match inside "अग्निहोत्र" because of its closing
            // quote, so the smaller IndexOf marks the row printed first, the newest one.
            Assert.True(screens[1].IndexOf("\"अग्नि\"") < screens[1].IndexOf("\"अग्निहोत्र\""));
            // The toast comes from tapping the book icon after this screen was printed, and before
            // the next "screen" command, so it falls into screens[1].
            Assert.Contains("toast: My dictionary available only in Pro version", screens[1]);
            Assert.Contains("txtToolbarTitle: TextView \"अग्निहोत्र  ◦  IxvaLia\"", screens[2]);
            // Reopening row 1 moved अग्निहोत्र to row 0, so deleting row 0 removes it and leaves
            // only अग्नि.
            Assert.Contains("rclItems: RecyclerView 1 items", screens[3]);
            Assert.Contains("search_word_text: TextView \"अग्नि\"", screens[3]);
            // The first tap on Clear only turns the button into a confirmation and the list stays.
            // The second tap, checked in screens[5], empties it.
            Assert.Contains("btnClear: Button \"Confirm clear list\"", screens[4]);
            Assert.Contains("lblEmpty: TextView \"No recent words\"", screens[5]);
            // An empty history prints the label in place of the list, so the list's id does not
            // appear at all.
            Assert.DoesNotContain("rclItems", screens[5]);
        }

        [Fact]
        public void HistoryEmptiedThenAWordOpenedFromALinkIsListedOnReturn()
        {
            // History is emptied with two taps, and then a word is opened from a link while
            // History is still underneath. The check is that History shows देव on return rather
            // than keeping its empty state.
            var screens = Device.Screens(Device.Run(
                "type search अग्नि", "wait", "tap rcl_search_results 0", "wait", "back", "wait",
                "tap imgBtn1", "wait", "tap btnHistory", "wait",
                "tap btnClear", "tap btnClear", "wait",
                "open https://dictionary.example/articles?word=देव", "wait", "back", "wait", "screen"));

            // Only one "screen" command runs, so the whole check sits in screens[1].
            Assert.StartsWith("HistoryPage", screens[1]);
            Assert.Contains("rclItems: RecyclerView 1 items", screens[1]);
            Assert.Contains("search_word_text: TextView \"देव\"", screens[1]);
            Assert.DoesNotContain("lblEmpty", screens[1]);
        }

        [Theory]
        [InlineData("btnCollections")]
        [InlineData("btnPractice")]
        public void MyDictionaryAndPracticeOnlyShowTheProMessage(string button)
        {
            // The output is searched as one string, with no splitting, so the toast and the menu
            // header can be found anywhere in it.
            var output = Device.Run("tap imgBtn1", "wait", "tap " + button, "wait", "screen");

            Assert.Contains("toast: Available only in Pro version", output);
            // "== dialog" is the header printed for the menu, so the menu is the screen still
            // printed after the tap.
            Assert.Contains("== dialog", output); // the menu stays; no screen opens
        }

        // A settings file that already holds these favourites ("id|word;" each), as the app writes them.
        static string WithFavourites(string words)
        {
            // The returned path is what Device.RunWith is given below, so the app reads the
            // favourites from this file.
            var settings = Device.NewSettings();
            // The words are joined into the JSON text without escaping, so they must not contain
            // quotes or backslashes. Each entry ends in ';', the last one included.
            File.WriteAllText(settings, "{\"FavoriteWordsHidden\":\"" + words + "\"}");
            return settings;
        }

        [Fact]
        public void MyDictionaryStartedDirectlyReordersRemovesOpensPracticesAndClears()
        {
            // Drag 0→2 turns [अग्नि, देव, नदी, फल, वन, अश्व] into [देव, नदी, अग्नि, फल, वन, अश्व].
            // Deleting row 1 then removes नदी, and tapping row 0 opens देव. Menu1Icon opens
            // practice, two taps on Clear empty the list, and the page is started once more.
            var screens = Device.Screens(Device.RunWith(WithFavourites("1|अग्नि;4|देव;6|नदी;7|फल;8|वन;42|अश्व;"),
                "start MyDictPage", "wait", "screen",
                "drag rclItems 0 2", "wait", "screen",
                "tap rclItems 1 img_delete", "wait", "screen",
                "tap rclItems 0", "wait", "screen", "back", "wait",
                "tap Menu1Icon", "wait", "screen", "back", "wait",
                "tap btnClear", "tap btnClear", "wait", "screen",
                "back", "wait", "start MyDictPage", "wait", "screen"));

            Assert.StartsWith("MyDictPage", screens[1]);
            Assert.Contains("rclItems: RecyclerView 6 items", screens[1]);
            // The "0.   " and "2.   " prefixes are the printed row indexes, so these lines pin the
            // order after the drag.
            Assert.Contains("0.   search_word_text: TextView \"देव\"", screens[2]);
            Assert.Contains("2.   search_word_text: TextView \"अग्नि\"", screens[2]);
            Assert.Contains("rclItems: RecyclerView 5 items", screens[3]);
            Assert.DoesNotContain("नदी", screens[3]);
            Assert.Contains("txtToolbarTitle: TextView \"देव  ◦  IxvaLia\"", screens[4]);
            Assert.StartsWith("PracticeWordsPage", screens[5]);
            Assert.Contains("lblEmpty: TextView \"No words in My dictionary\"", screens[6]);
            Assert.Contains("lblEmpty: TextView \"No words in My dictionary\"", screens[7]); // leaving did not write the list back
        }

        [Fact]
        public void PracticeAsksFiveQuestionsFromFavouritesAndScoresThemOrSaysThereAreTooFew()
        {
            var words = new[] { "अग्नि", "देव", "फल", "वन", "अश्व" }; // each has a short translation in the default dictionaries
            // Exactly five favourites are given, the smallest number the page accepts as shown by
            // the tooFew run below. Five answer taps answer the five questions and bring back the
            // score and the Start button.
            var screens = Device.Screens(Device.RunWith(WithFavourites("1|अग्नि;4|देव;7|फल;8|वन;42|अश्व;"),
                "start PracticeWordsPage", "wait", "tap btnStartQuiz", "wait", "screen",
                "tap btnFirstAnswer", "wait", "tap btnSecondAnswer", "wait", "tap btnThirdAnswer", "wait",
                "tap btnFourthAnswer", "wait", "tap btnFirstAnswer", "wait", "screen"));
            // With two favourites the page shows its message instead of a quiz.
            var tooFew = Device.RunWith(WithFavourites("1|अग्नि;4|देव;"), "start PracticeWordsPage", "wait", "screen");

            // Without RegexOptions.Singleline, '.' stops at a line break, so each capture stays
            // within one printed line. The answer pattern matches every button whose id ends in
            // "Answer".
            var question = Regex.Match(screens[1], "txtQuestion: TextView \"(.+)\"").Groups[1].Value;
            var answers = Regex.Matches(screens[1], "Answer: AnswerButton \"(.+)\"").Select(m => m.Groups[1].Value).ToList();
            Assert.Contains(question, words);
            // The test never learns which answer is right, so 111 only checks that the score lies
            // in 0–5.
            Assert.Equal(4, answers.Distinct().Count());
            Assert.Matches("notEnoughFavorites: TextView \"Your score: [0-5] / 5\"", screens[2]);
            Assert.Contains("btnStartQuiz: AnswerButton \"Start\"", screens[2]);
            Assert.Contains("notEnoughFavorites: TextView \"Add at least 5 words to My dictionary to practise\"", tooFew);
            Assert.DoesNotContain("btnStartQuiz", tooFew);
        }

        [Fact]
        public void DictionariesOnOffOrderAndSelectAllReachSearchAndArticles()
        {
            // Unticking row 0 removes Monier, the only source of देवी. Dragging row 6 to row 0
            // lifts Wilson to the top and pushes Monier to row 1. Select-all is ticked once to
            // turn everything on (screens[5] and [6]), then ticked again to clear all before
            // leaving, which raises the toast checked in screens[6].
            var screens = Device.Screens(Device.Run(
                "type search देव", "wait", "screen",
                "tap imgBtn1", "wait", "tap btnSettings", "wait",
                "tap settings_recyclerOrigins 0 chb_origin", // Monier off: देवी is only in Monier
                "drag settings_recyclerOrigins 6 0", "wait", "screen", // Wilson to the top; Monier's row keeps its mark
                "back", "wait", "screen",
                "tap rcl_search_results 0", "wait", "screen", "back", "wait",
                "tap imgBtn1", "wait", "tap btnSettings", "wait", "check settings_checkBoxAll", "screen", "back", "wait", "screen",
                "tap imgBtn1", "wait", "tap btnSettings", "wait", "check settings_checkBoxAll", "back", "wait"));

            Assert.Contains("txtWord: TextView \"देवी\"", screens[1]);
            // After the drag, Monier sits in row 1 and is still unticked, so each row keeps its
            // own mark when it moves.
            Assert.Contains("0.   chb_origin: CheckBox \"Wilson\" [x]", screens[2]);
            Assert.Contains("1.   chb_origin: CheckBox \"Monier\" [ ]", screens[2]);
            Assert.Contains("rcl_search_results: RecyclerView 1 items", screens[3]); // searched again on leaving Settings
            Assert.DoesNotContain("देवी", screens[3]);
            Assert.Contains("textView1: TextView \"Wilson", screens[4]);
            Assert.DoesNotContain("heavenly", screens[4]); // Monier's article
            Assert.Contains("0.   chb_origin: CheckBox \"Wilson\" [x]", screens[5]);
            Assert.Contains("1.   chb_origin: CheckBox \"Monier\" [x]", screens[5]);
            Assert.Contains("6.   chb_origin: CheckBox \"Stchoupak\" [x]", screens[5]);
            Assert.Contains("settings_checkBoxAll: CheckBox \"All dictionaries\" [x]", screens[5]);
            // With every dictionary on again, the search on return lists देवी once more.
            Assert.Contains("txtWord: TextView \"देवी\"", screens[6]);
            Assert.Contains("toast: You need to select at least one dictionary in the settings", screens[6]); // after all were cleared
        }

        [Fact]
        public void ScriptsModesAndOptionsChangeWhatTheAppDoesAndProControlsStayLocked()
        {
            // One settings file is shared by both runs, so the second run starts with what the
            // first one stored.
            var settings = Device.NewSettings();
            // Every settings change is made before the first "screen" command, so all their toasts
            // collect in screens[0]. The later pieces are: the search in the preferred Latin
            // script [1], the bare vowel sign [2], the article [3] and the grammar table [4].
            var screens = Device.Screens(Device.RunWith(settings,
                "type search देव", "wait",
                "tap imgBtn1", "wait", "tap btnSettings", "wait",
                "check settings_radioButtonPrefScriptLatin",
                "check settings_radioButtonGrammarScriptDevanagari",
                "check settings_rdbSeachModeBaseForms",
                "check settings_checkBoxBaseForms",       // origin forms off
                "check settings_checkKeyboardAssist",     // off
                "check settings_chkBoxStoreHistory",      // off
                "seek settings_fontSize 8",
                "tap settings_imgOriginFormsInfo", "tap settings_imgDictInfoTip",
                "check settings_themeDark", "check settings_checkBoxDictInfo",
                "back", "wait", "screen",
                "type search ि", "wait", "screen", "type search देव", "wait",
                "tap rcl_search_results 0", "wait", "screen",
                "tap btn1", "wait", "tap btnMasculineGenderConjugation", "wait", "screen"));
            // The restarted run shows that base-form search was kept as the default mode [1], that
            // the menu offers no history [2], and what the settings screen holds [3].
            var restarted = Device.Screens(Device.RunWith(settings,
                "type search अग्निना", "wait", "screen",
                "tap imgBtn1", "wait", "screen", "tap btnSettings", "wait", "screen"));

            // Seek position 8 gives a font size of 18, and the SeekBar later prints as 8/11.
            Assert.Contains("toast: Font size 18", screens[0]);
            Assert.Contains("toast: Shows or hides origin forms of the word at the top of word articles page", screens[0]);
            Assert.Contains("toast: Allows to hide verb forms in the beginning of word article in some dictionaries", screens[0]);
            Assert.Contains("toast: Available only in Pro version", screens[0]); // dark theme
            // With the preferred script set to Latin, the result row shows देव as "deva".
            Assert.Contains("txtWord: TextView \"deva\"", screens[1]);
            Assert.Contains("search: EditText \"ि\"", screens[2]); // no keyboard assist: the vowel sign stays
            Assert.Contains("txtToolbarTitle: TextView \"deva  ◦  IxvaLia\"", screens[3]);
            Assert.Contains("A god, a deity", screens[3]);
            Assert.Contains("size: 20sp", screens[3]); // font size 18, articles drawn 2 larger
            // With origin forms switched off, the article carries no origin-forms line.
            Assert.DoesNotContain("txtOriginForms", screens[3]);
            Assert.Contains("txtMockSing: TextView \"विभक्ति\"", screens[4]); // table labels in the grammar script,
            Assert.Contains("sing: TextView \"devaḥ\"", screens[4]);           // its forms in the preferred one
            Assert.Contains("txtWord: TextView \"agni - m, Instrumental Sing.\"", restarted[1]); // base forms by default
            Assert.DoesNotContain("btnHistory", restarted[2]); // no history kept, none offered
            Assert.Contains("settings_radioButtonPrefScriptLatin: RadioButton \"Latin\" [x]", restarted[3]);
            Assert.Contains("settings_radioButtonGrammarScriptDevanagari: RadioButton \"Devanagari\" [x]", restarted[3]);
            Assert.Contains("settings_checkKeyboardAssist: CheckBox \"Keyboard assist\" [ ]", restarted[3]);
            Assert.Contains("settings_fontSize: SeekBar 8/11", restarted[3]);
            // Dark was checked during the first run but is Pro-only, so it is not selected after
            // the restart. The dictionary-info box that was also checked is printed as disabled.
            Assert.Contains("settings_themeDark: RadioButton \"Dark\" [ ]", restarted[3]);
            Assert.Contains("settings_checkBoxDictInfo: CheckBox (disabled)", restarted[3]);
            // The non-strict mode option is not printed on the settings screen at all.
            Assert.DoesNotContain("settings_rdbSeachModeNonStrict", restarted[3]);
        }

        [Fact]
        public void AboutShowsYearsAndVersionAndSendsMailAndOpensTheWebPage()
        {
            // Tapping the mail icon and the web link prints each resulting intent into the output,
            // where the checks below find them.
            var output = Device.Run("tap imgBtn1", "wait", "tap btnAbout", "wait", "screen", "tap icnMail", "wait", "tap txtSanClubWeb", "wait");

            Assert.Contains("titleYears: TextView \"2018-2024 Ukraine\"", output);
            Assert.Contains("txtAppVersion: TextView \"AppVersion: 1.0.0.0\"", output); // the manifest's versionName
            // A SEND intent of type message/rfc822 carries both recipients joined by a comma, plus
            // a fixed subject.
            Assert.Contains("intent android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=feedback@mail.example,support@mail.example android.intent.extra.SUBJECT=IxvaLia Feedback", output);
            Assert.Contains("intent android.intent.action.VIEW https://www.facebook.com/example.club", output);
        }
    }
}
