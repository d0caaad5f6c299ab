/*
 * Keeps the app's preferences in the Xam.Plugins.Settings store, each under its property name,
 * with defaults supplied on read. Enum preferences are stored as their names and parsed back with
 * Enum.Parse, while the theme is stored as an integer. Search history and favorites each live in
 * one string of "id|word;" entries, newest first, which the getters split into arrays. The
 * extension methods take such an array but read and write the stored string, and the remove and
 * reorder methods first check that the array matches the stored list. ThemeChanged fires when the
 * theme value changes; SettingsChanged fires only when FireSettingsChanged is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace IxvaLia.Core
{
    // A helper class to get and set settings, wraps the Xam.Plugins.Settings plugin
    public static class Settings
    {
        /// <summary>
        /// Returns the plugin's current store on every access rather than caching it.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public delegate void SettingsHandler();

        public static event SettingsHandler SettingsChanged;
        public static event SettingsHandler ThemeChanged;

        /// <summary>
        /// No setter here raises SettingsChanged, so code that changes preferences must call this
        /// to notify listeners.
        /// </summary>
        public static void FireSettingsChanged()
        {
            SettingsChanged?.Invoke();
        }

        public static void FireThemeChanged()
        {
            ThemeChanged?.Invoke();
        }

        public static bool IsMonier
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsMonier), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsMonier), value);
            }
        }

        public static bool IsMcDonell
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsMcDonell), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsMcDonell), value);
            }
        }

        public static bool IsApte
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsApte), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsApte), value);
            }
        }

        public static bool IsKocherhina
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsKocherhina), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsKocherhina), value);
            }
        }

        public static bool IsSpokenSanskrit
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsSpokenSanskrit), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsSpokenSanskrit), value);
            }
        }

        public static bool IsStchoupak
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsStchoupak), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsStchoupak), value);
            }
        }

        public static bool IsWilson
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsWilson), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsWilson), value);
            }
        }

        /// <summary>
        /// Off by default, unlike the dictionary toggles above, and IsAnyDictionary counts it only
        /// when the local database is in use.
        /// </summary>
        public static bool IsMacdonellUkr
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsMacdonellUkr), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsMacdonellUkr), value);
            }
        }

        /// <summary>
        /// True when at least one dictionary is on. &amp;&amp; binds tighter than ||, so the
        /// Ukrainian dictionary counts only with the local database; the unlisted and test toggles
        /// are not considered.
        /// </summary>
        public static bool IsAnyDictionary
        {
            get
            {
                return IsMonier || IsMcDonell || IsApte || IsKocherhina || IsSpokenSanskrit || IsStchoupak || IsWilson
                    || Services.VersionManager.UseLocalDB && IsMacdonellUkr;
            }
        }


        /// <summary>
        /// Unlisted and test toggles default to off; GetOriginParameter adds "unlisted," for the
        /// first and switches to the test list for the second.
        /// </summary>
        public static bool IsUnlistedDictionaries
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsUnlistedDictionaries), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsUnlistedDictionaries), value);
            }
        }

        public static bool IsTestDictionaries
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(IsTestDictionaries), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(IsTestDictionaries), value);
            }
        }

        public static int LocalDBVersion
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(LocalDBVersion), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(LocalDBVersion), value);
            }
        }

        public static string DictionariesOrder
        {
            get
            {
                // The default order is a comma-separated list of dictionary names; the setter
                // stores whatever string it is given.
                return AppSettings.GetValueOrDefault(nameof(DictionariesOrder), "Monier,Macdonell,Apte,spokensanskrit,kocherhina,Stchoupak,Wilson");
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(DictionariesOrder), value);
            }
        }

        public static bool StoreHistory
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(StoreHistory), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(StoreHistory), value);
            }
        }

        /// <summary>
        /// Raw history text: entries of the form id|word; with the newest first, e.g.
        /// "12|deva;|agni;", where the second word has no id.
        /// </summary>
        static string WordsHistoryHidden
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(WordsHistoryHidden), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WordsHistoryHidden), value);
            }
        }

        public static string[][] WordsHistory
        {
            get
            {
                // Split drops the empty piece after the trailing ';', and each entry splits on '|'
                // into id and word.
                return WordsHistoryHidden.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select((i) => i.Split(new char[] { '|' })).ToArray();
            }
        }

        /// <summary>
        /// Reads and writes the stored history rather than the receiver array. When more than 250
        /// entries are stored the oldest is trimmed, a word already present moves to the front, and
        /// an id of "-1" is stored as empty.
        /// </summary>
        public static void AddWordToHistory(this string[][] history, string id, string word)
        {
            var wordsHistory = WordsHistory;
            if (wordsHistory.Length > 250)
            {
                // The oldest entry is the last one, and its length is id plus word plus the '|'
                // and ';': "12|deva;" gives 2 + 4 + 2 = 8 characters cut from the end.
                var symbolsToDelete = wordsHistory.Last().First().Length + wordsHistory.Last().Last().Length + 2;
                WordsHistoryHidden = WordsHistoryHidden.Remove(WordsHistoryHidden.Length - symbolsToDelete, symbolsToDelete);
            }
            if (id == "-1")
            {
                id = "";
            }
            var newWord = id + "|" + word + ";";

            // If the word is already stored, its old entry is removed. When that entry had a
            // non-empty id and differs from the new one, the old entry keeps its id and moves to
            // the front instead.
            if (wordsHistory.Any(i => i.Last().Equals(word)))
            {
                var foundWord = wordsHistory.First(i => i.Last().Equals(word));
                var oldWord = foundWord[0] + "|" + foundWord[1] + ";";
                WordsHistoryHidden = WordsHistoryHidden.Replace(oldWord, "");
                if (!oldWord.Equals(newWord) && !foundWord[0].Equals("")) //dictionary changed
                {
                    newWord = oldWord;
                }
            }

            // Newlines are stripped from the entry before prepending, so each entry stays on one
            // line.
            WordsHistoryHidden = newWord.Replace("\n", "") + WordsHistoryHidden;
        }

        /// <summary>
        /// Looks the word up in the stored history, not in the receiver, and returns its entry
        /// rebuilt as "id|word;", or null if the word is absent.
        /// </summary>
        public static string GetWordFromHistory(this string[][] history, string word)
        {
            string wordItem = null;
            if (WordsHistory.Any(i => i[1].Equals(word)))
            {
                var foundWord = WordsHistory.First(i => i[1].Equals(word));
                wordItem = foundWord[0] + "|" + foundWord[1] + ";";
            }
            return wordItem;
        }

        public static void RemoveWordFromHistory(this string[][] history, string word)
        {
            // Proceeds only when the caller's array has the same length and first word as the
            // stored history, so a stale snapshot is ignored. The word must then be present, since
            // First throws otherwise.
            if (history == null || history.Length == 0 || history.Length != WordsHistory.Length || history.First().Last() != WordsHistory.First().Last())
            {
                return;
            }

            var wordFromHistory = WordsHistory.First(i => i.Last().Equals(word));
            // String.Replace removes every occurrence of the rebuilt entry text.
            WordsHistoryHidden = WordsHistoryHidden.Replace(wordFromHistory[0] + "|" + wordFromHistory[1] + ";", "");
        }

        public static void ClearWordsHistory(this string[][] history)
        {
            WordsHistoryHidden = "";
        }

        static string FavoriteWordsHidden
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(FavoriteWordsHidden), string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FavoriteWordsHidden), value);
            }
        }

        public static string[][] FavoriteWords
        {
            get
            {
                var words = FavoriteWordsHidden.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select((i) => i.Split(new char[] { '|' })).ToArray();
                return words;
            }
        }

        /// <summary>
        /// Prefers the word's history entry so its stored id is kept, and otherwise builds one from
        /// the given id. Any existing favorite for the word is removed first, then the entry goes
        /// to the front.
        /// </summary>
        public static void AddWordToFavorites(this string[][] favoriteWords, string word, string id = "")
        {
            var wordFromHistory = WordsHistory.GetWordFromHistory(word);
            string wordItem = "";
            if (wordFromHistory != null) //just if exists
            {
                wordItem = wordFromHistory;
            }
            else
            {
                wordItem = id + "|" + word + ";";

            }
            if (FavoriteWords.Any(i => i[1].Equals(word)))
            {
                FavoriteWords.RemoveWordFromFavorites(word);
            }

            FavoriteWordsHidden = wordItem + FavoriteWordsHidden;
        }

        /// <summary>
        /// Searches the array it is given rather than the stored favorites, returning the id and
        /// word pair or null.
        /// </summary>
        public static string[] GetFavoriteWord(this string[][] favoriteWords, string word)
        {
            string[] wordItem = null;
            if (favoriteWords.Any(i => i[1].Equals(word)))
            {
                wordItem = favoriteWords.First(i => i[1].Equals(word));
            }
            return wordItem;
        }


        /// <summary>
        /// Moves the favorite called name to endPosition; startPosition takes part only in the
        /// range check. With a, b, c and endPosition 2, removing a leaves b, c, and inserting at 2
        /// gives b, c, a. endPosition can be at most the shortened count, so Insert stays in range.
        /// </summary>
        public static void ChangeFavoriteWordPosition(this string[][] favoriteWords, int startPosition, int endPosition, string name, string id = "")
        {
            // Ignores a stale array, in the same way RemoveWordFromHistory does.
            if (favoriteWords == null || favoriteWords.Length == 0 || favoriteWords.Length != FavoriteWords.Length || favoriteWords.First().Last() != FavoriteWords.First().Last())
            {
                return;
            }
            if (startPosition >= 0 && endPosition < favoriteWords.Length)
            {
                var foundWord = FavoriteWords.GetFavoriteWord(name);
                FavoriteWords.RemoveWordFromFavorites(name);
                var words = FavoriteWords.ToList();
                words.Insert(endPosition, foundWord);

                // The final ';' restores the terminator that Join leaves off, so the stored text
                // keeps the id|word; form.
                FavoriteWordsHidden = string.Join(";", words.Select(i => string.Join("|", i))) + ";";
            }
        }

        /// <summary>
        /// Extension on the word itself; it matches the word part of each stored favorite exactly.
        /// </summary>
        public static bool IsInFavorites(this string word)
        {
            return FavoriteWords.Any(i => i[1].Equals(word));
        }

        public static void RemoveWordFromFavorites(this string[][] favoriteWords, string word)
        {
            if (favoriteWords == null || favoriteWords.Length == 0 || favoriteWords.Length != FavoriteWords.Length || favoriteWords.First().Last() != FavoriteWords.First().Last())
            {
                return;
            }
            // The word must be among the favorites, otherwise First throws.
            var wordFromHistory = FavoriteWords.First(i => i[1].Equals(word));
            FavoriteWordsHidden = FavoriteWordsHidden.Replace(wordFromHistory[0] + "|" + wordFromHistory[1] + ";", "");
        }

        public static void ClearFavoriteWords(this string[][] favoriteWords)
        {
            FavoriteWordsHidden = "";
        }

        /// <summary>
        /// Replaces all favorites with the given raw text, but only if it contains both separators;
        /// any other text is ignored, and a null argument throws.
        /// </summary>
        public static void ReplaceFavorite(string wordArray)
        {
            if (wordArray.Contains("|") && wordArray.Contains(";"))
            {
                FavoriteWordsHidden = wordArray;
            }
        }

        //Click Behaivour
        //0 - on Popup; 1 - On Page;
        static string EntryBehavior
        {
            get
            {
                // Stored as the enum name, for example "OnPage", which is also the default.
                // Behavior parses it back, and a value that is not a member name makes Enum.Parse
                // throw.
                return AppSettings.GetValueOrDefault(nameof(EntryBehavior), Settings.DictionaryEntryBehavior.OnPage.ToString());
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(EntryBehavior), value);
            }
        }

        public static DictionaryEntryBehavior Behavior
        {
            get
            {
                return (DictionaryEntryBehavior)Enum.Parse(typeof(DictionaryEntryBehavior), EntryBehavior);
            }
            set
            {
                EntryBehavior = value.ToString();
            }
        }

        public enum DictionaryEntryBehavior
        {
            OnPopup,
            OnPage
        }

        static string SearchModeHidden
        {
            get
            {
                // Uses the same name-string storage as EntryBehavior and defaults to Strict.
                return AppSettings.GetValueOrDefault(nameof(SearchModeHidden), SearchMode.Strict.ToString());
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SearchModeHidden), value);
            }
        }

        public static SearchMode SearchMode
        {
            get
            {
                return (SearchMode)Enum.Parse(typeof(SearchMode), SearchModeHidden);
            }
            set
            {
                SearchModeHidden = value.ToString();
            }
        }

        static string Script
        {
            get
            {
                // The preferred script defaults to Devanagari; GrammarScript below keeps its own
                // key and defaults to Latin.
                return AppSettings.GetValueOrDefault(nameof(Script), SanskritScript.Devanagari.ToString());
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(Script), value);
            }
        }

        public static SanskritScript PreferableScript
        {
            get
            {
                return (SanskritScript)Enum.Parse(typeof(SanskritScript), Script);
            }
            set
            {
                Script = value.ToString();
            }
        }

        public static bool ShowBaseForms
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(ShowBaseForms), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ShowBaseForms), value);
            }
        }

        public static bool ShowDictInfo
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(ShowDictInfo), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ShowDictInfo), value);
            }
        }

        public static bool KeyboardAssist
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(KeyboardAssist), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(KeyboardAssist), value);
            }
        }

        static string WordsGrammarScript
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(WordsGrammarScript), SanskritScript.Latin.ToString());
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(WordsGrammarScript), value);
            }
        }

        public static SanskritScript GrammarScript
        {
            get
            {
                return (SanskritScript)Enum.Parse(typeof(SanskritScript), WordsGrammarScript);
            }
            set
            {
                WordsGrammarScript = value.ToString();
            }
        }

        public static int FontSize
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(FontSize), 14);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FontSize), value);
            }
        }

        public static bool FirstLaunch
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(FirstLaunch), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FirstLaunch), value);
            }
        }

        public static int ArticlesViewCount
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(ArticlesViewCount), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ArticlesViewCount), value);
            }
        }

        static int ThemeHidden
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(ThemeHidden), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ThemeHidden), value);
            }
        }

        public static SanTheme Theme
        {
            get
            {
                // The stored default of 0 yields SanTheme's zero value.
                return (SanTheme)ThemeHidden;
            }
            set
            {
                // Stored integers are compared before and after the write, so ThemeChanged fires
                // only on a real change; setting the current theme again raises nothing.
                var oldTheme = ThemeHidden;
                ThemeHidden = (int)value;

                if (oldTheme != ThemeHidden)
                {
                    ThemeChanged?.Invoke();
                }
            }
        }

        public static bool SystemTheme
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(SystemTheme), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SystemTheme), value);
            }
        }
    }
}
