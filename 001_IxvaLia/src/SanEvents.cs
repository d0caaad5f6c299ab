namespace IxvaLia
{
    /// <summary>
    /// Analytics event names; the enum name may be sent as the event key.
    /// </summary>
    public enum SanEvents
    {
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
        DeepLinkOpened
    }
}
