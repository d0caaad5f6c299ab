/*
 * Analytics event names: 26 distinct members numbered 0 to 25 by position, followed by aliases
 * that reuse those values.
 */
namespace IxvaLia
{
    public enum SanEvents
    {
        /// <summary>
        /// Inserting a member before the alias block shifts every later number and the aliases that
        /// point at them.
        /// </summary>
        ThemeChanged,
        ScriptChanged,
        GrammarScriptChanged,
        DefaultSearchMode,
        StoringHistory,
        SelectedDictionaries,
        AnotherWordTriggered,
        ShowingBaseForms,
        UsingKeyAssist,
        ShownAboutPage,
        ShownHistoryPage,
        ShownMyDictPage,
        FBLinkClicked,
        ShowingDictInfo,
        AddedToOwnDict,
        OpenDeclensions,
        OpenConjugations,
        ReverseSearch,
        BaseFormsSearch,
        PlayingWordQuiz,
        PlayingWordQuizReversed,
        FinishedWordQuiz,
        StoreVersionType,
        DeepLinkShared,
        DeepLinkOpened,
        SettingChanged,   // no counterpart above, so EventAnalyst drops it
        /// <summary>
        /// An alias is the same value as its target: AddToMLD, Added_Word_To_Favorites and
        /// AddedToOwnDict are all 14. A switch therefore cannot list them as separate cases, and
        /// ToString may return any of the three names.
        /// </summary>
        ThemeChange = ThemeChanged, KeyboardAssist = UsingKeyAssist, DictionaryInfo = ShowingDictInfo,
        FirstLaunch = StoreVersionType,   // both are tracked on first launch
        Page_Open_History = ShownHistoryPage, Page_Open_My_Dict = ShownMyDictPage, SwitchPagePageShown = ShownAboutPage,
        AddToMLD = AddedToOwnDict, Added_Word_To_Favorites = AddedToOwnDict, Aboutus_FBLink_Clicked = FBLinkClicked,
        RandomWord = AnotherWordTriggered, RandomWordsView = AnotherWordTriggered, BaseFormSearch = BaseFormsSearch,
        DeclensionsLoadComplete = OpenDeclensions, DynamicLinkFormed = DeepLinkShared, DeepLink = DeepLinkOpened,
        practice_color = PlayingWordQuiz, practice_color_reversed = PlayingWordQuizReversed, practice_color_end = FinishedWordQuiz
    }
}
