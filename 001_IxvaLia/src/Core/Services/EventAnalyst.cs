/*
 * Turns each SanEvents value into an analytics event name plus a parameter dictionary, then passes
 * both to the private name-based TrackEvent overload. Most cases read a Settings or VersionManager
 * value at the moment of the call, so an event reports the state as it is when tracked; tracking
 * before a setting is saved reports the old value. Caller-supplied parameters are merged in
 * through AddValues, and GetSearchMode supplies the label for the default search mode event.
 */
using System;
using System.Collections.Generic;

namespace IxvaLia.Core.Services
{
    public static class EventAnalyst
    {
        /// <summary>
        /// Values with no case fall to default and are dropped without tracking. For cases that
        /// build their own dictionary, a caller key equal to the built-in key (for example
        /// "Status") overwrites it, because AddValues assigns by key. For cases without one, the
        /// caller's dictionary is passed through unchanged and may be null.
        /// </summary>
        public static void TrackEvent(SanEvents ev, Dictionary<string, string> parameters = null)
        {
            switch (ev)
            {
                case SanEvents.ThemeChanged:
                    TrackEvent("Theme changed", new Dictionary<string, string> { { "Theme", Settings.Theme.ToString() } }.AddValues(parameters));
                    break;

                case SanEvents.DefaultSearchMode:
                    string searchMode = GetSearchMode();
                    TrackEvent("Default search mode", new Dictionary<string, string> { { "Mode", searchMode } }.AddValues(parameters));
                    break;

                case SanEvents.AnotherWordTriggered:
                    TrackEvent("Another word", parameters);
                    break;

                case SanEvents.ScriptChanged:
                    TrackEvent("Script changed", new Dictionary<string, string> { { "TextScript", Settings.PreferableScript.ToString() } }.AddValues(parameters));
                    break;

                // Shares the "Script changed" name with ScriptChanged; the two events are told
                // apart only by the parameter key, TextScript versus GrammarScript.
                case SanEvents.GrammarScriptChanged:
                    TrackEvent("Script changed", new Dictionary<string, string> { { "GrammarScript", Settings.GrammarScript.ToString() } }.AddValues(parameters));
                    break;

                case SanEvents.ShowingBaseForms:
                    TrackEvent("Showing base forms", new Dictionary<string, string> { { "Status", Settings.ShowBaseForms ? "Shown" : "Hidden" } }.AddValues(parameters));
                    break;

                case SanEvents.StoringHistory:
                    TrackEvent("Storing history", new Dictionary<string, string> { { "Status", Settings.StoreHistory ? "Stored" : "Not stored" } }.AddValues(parameters));
                    break;

                case SanEvents.ShowingDictInfo:
                    TrackEvent("Showing original dict info", new Dictionary<string, string> { { "Status", Settings.ShowDictInfo ? "Shown" : "Hidden" } }.AddValues(parameters));
                    break;

                // A fresh WordsService is created just to read the current dictionary selection;
                // when all dictionaries are selected the value is "All", otherwise whatever
                // GetOriginParameter returns.
                case SanEvents.SelectedDictionaries:
                    WordsService service = new WordsService();
                    TrackEvent("Dictionaries", new Dictionary<string, string> { { "Dictionaries", service.IsAllDictionaries ? "All" : service.GetOriginParameter() } }.AddValues(parameters));
                    break;

                case SanEvents.UsingKeyAssist:
                    TrackEvent("Using key assist", new Dictionary<string, string> { { "Status", Settings.KeyboardAssist ? "Used" : "Not used" } }.AddValues(parameters));
                    break;

                // Both quiz variants report one event name, and the Variant parameter is derived
                // from which of the two enum values arrived.
                case SanEvents.PlayingWordQuiz:
                case SanEvents.PlayingWordQuizReversed:
                    TrackEvent("Playing word quiz", new Dictionary<string, string> { { "Variant", ev == SanEvents.PlayingWordQuiz ? "Standart" : "Reversed" } }.AddValues(parameters));
                    break;

                case SanEvents.ShownAboutPage:
                    TrackEvent("Shown about page", parameters);
                    break;

                case SanEvents.ShownHistoryPage:
                    TrackEvent("Shown history page", parameters);
                    break;

                case SanEvents.ShownMyDictPage:
                    TrackEvent("Shown my dictionary page", parameters);
                    break;

                case SanEvents.AddedToOwnDict:
                    TrackEvent("Added word to personal dictionary", parameters);
                    break;

                case SanEvents.FBLinkClicked:
                    TrackEvent("Open facebook link", parameters);
                    break;

                case SanEvents.OpenDeclensions:
                    TrackEvent("Open declensions", parameters);
                    break;

                case SanEvents.OpenConjugations:
                    TrackEvent("Open conjugations", parameters);
                    break;

                case SanEvents.BaseFormsSearch:
                    TrackEvent("Base forms search", parameters);
                    break;

                case SanEvents.ReverseSearch:
                    TrackEvent("Reverse search", parameters);
                    break;

                case SanEvents.FinishedWordQuiz:
                    TrackEvent("Finished word quiz", parameters);
                    break;

                case SanEvents.StoreVersionType:
                    TrackEvent("Version Type", new Dictionary<string, string> { { "Version", VersionManager.VersionType.ToString() } }.AddValues(parameters));
                    break;

                case SanEvents.DeepLinkShared:
                    TrackEvent("Deep link share", new Dictionary<string, string> { { "App", VersionManager.OS.ToString() } }.AddValues(parameters));
                    break;

                case SanEvents.DeepLinkOpened:
                    TrackEvent("Deep link open", new Dictionary<string, string> { { "App", VersionManager.OS.ToString() } }.AddValues(parameters));
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Every case of the public overload ends here with the final event name and merged
        /// parameters.
        /// </summary>
        static void TrackEvent(string eventName, Dictionary<string, string> parameters)
        {

        }

        /// <summary>
        /// Picks the label for Settings.SearchMode. The Strict and NonStrict labels differ between
        /// the Standart version type and any other version type, while BaseForms maps to "Origin
        /// Forms" in both. A mode matched by neither switch leaves searchMode at its initial value.
        /// </summary>
        static string GetSearchMode()
        {
            string searchMode = "";
            if (VersionManager.VersionType == SanVersionType.Standart)
            {
                switch (Settings.SearchMode)
                {
                    case SearchMode.Strict:
                        searchMode = "Words Search";
                        break;
                    case SearchMode.NonStrict:
                        searchMode = "??";
                        break;
                    case SearchMode.BaseForms:
                        searchMode = "Origin Forms";
                        break;
                }
            }
            else
            {
                switch (Settings.SearchMode)
                {
                    case SearchMode.Strict:
                        searchMode = "Whole Word";
                        break;
                    case SearchMode.NonStrict:
                        searchMode = "Part Of Word";
                        break;
                    case SearchMode.BaseForms:
                        searchMode = "Origin Forms";
                        break;
                }
            }
            return searchMode;
        }

        /// <summary>
        /// Copies every pair from fromDictionary into toDictionary through the indexer, so a key
        /// present in both ends up with the source's value and no duplicate-key exception is
        /// thrown. A null source leaves the target untouched. The target is changed in place and
        /// returned, which lets callers apply this directly to a new dictionary initializer:
        /// {Theme: A}.AddValues({Theme: B, Page: P}) yields {Theme: B, Page: P}.
        /// </summary>
        static Dictionary<TKey, TValue> AddValues<TKey, TValue>(this Dictionary<TKey, TValue> toDictionary, Dictionary<TKey, TValue> fromDictionary)
        {
            if (fromDictionary != null)
            {
                foreach (var pair in fromDictionary)
                {
                    toDictionary[pair.Key] = pair.Value;
                }
            }

            return toDictionary;
        }
    }
}
