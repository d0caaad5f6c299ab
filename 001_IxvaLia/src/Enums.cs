/*
 * Shared enumerations for translation direction, search mode, theme, script, Sanskrit grammatical
 * categories, app edition and shortcuts. Most grammatical categories come as a Devanagari-named
 * enum with a Latin-named twin whose members share the same integer values.
 */
namespace IxvaLia {
    public enum TranslationDirection {
        DevaEng,
        EngDeva
    }

    public enum SearchMode {
        Strict,
        NonStrict,
        BaseForms
    }

    public enum SanTheme {
        Light,
        Dark,
        Teal,
        Aqua,
        Purple
    }

    public enum SanskritScript {
        Devanagari,
        Latin,
        Combo
    }

    /// <summary>
    /// SanTenseLatin lists the same eleven tenses in the same positions, 0 through 10.
    /// </summary>
    public enum SanTense {
        लट्,
        लङ्,
        विधिलिङ्,
        लोट्,
        लृट्,
        लुट्,
        लिट्,
        लुङ्,
        आगमाभावयुक्तलुङ्,
        लृङ्,
        आशीर्लिङ्
    }
    
    public enum SanTenseLatin {
        Present,
        Imperfect,
        Optative,
        Imperative,
        Future,
        Periphrastic_Future,
        Perfect,
        Aorist,
        Injunctive,
        Conditional,
        Benedictive
    }

    public enum SanVoice {
        परस्मैपदे,
        आत्मनेपदे,
        कर्मणि
    }
    
    public enum SanVoiceLatin {
        Active,
        Middle,
        Passive
    }

    /// <summary>
    /// Values equal the person number, so प्रथम is 3 though it is declared first, and 0 names no
    /// member.
    /// </summary>
    public enum SanPerson {
        प्रथम = 3,
        मध्यम = 2,
        उत्तम = 1
    }
    
    public enum SanPersonLatin {
        Third = 3,
        Second = 2,
        First = 1
    }

    public enum SanParticipleLatin {
        Present_Active_Participle,
        Present_Middle_Participle,
        Present_Passive_Participle,
        Past_Active_Participle,
        Past_Passive_Participle,
        Future_Active_Participle,
        Future_Middle_Participle,
        Future_Passive_Participle,
        Perfect_Active_Participle,
        Perfect_Middle_Participle
    }

    /// <summary>
    /// Four members against three Latin ones: ल्यप् at 2 shares its value with
    /// Periphrastic_Perfect, and लिट् at 3 has no Latin match.
    /// </summary>
    public enum SanVerbIndeclinable {
        तुमुन्,
        क्त्वा,
        ल्यप्,
        लिट्
    }
    
    public enum SanVerbIndeclinableLatin {
        Infinitive,
        Absolutive,
        Periphrastic_Perfect
    }

    /// <summary>
    /// Starts at 1, so each case carries its number and 0 names no case.
    /// </summary>
    public enum Vibhakti {
        प्रथमा = 1,
        द्वितीया,
        तृतीया,
        चतुर्थी,
        पञ्चमी,
        षष्ठी,
        सप्तमी,
        सम्बोधनम्
    }
    
    public enum VibhaktiLatin {
        Nominative = 1,
        Accusative,
        Instrumental,
        Dative,
        Ablative,
        Genitive,
        Locative,
        Vocative
    }

    /// <summary>
    /// The aliases reuse base values, PRO 1 and Standart 0, so parsing "Ultimate" yields PRO, and
    /// ToString on 0 may return any of the names that share it.
    /// </summary>
    public enum SanVersionType {
        Standart,
        PRO,
        iOS,
        Children, San,   // other app variants; VersionManager returns neither
        Pro = PRO, Ultimate = PRO,
        Free = Standart, Gratis = Standart, FreeVersion = Standart, Lite = Standart
    }
    
    public enum SanShortcut {
        AnotherWord,
        History,
        Favorites,
        TranslateFromSanskrit,
        TranslateToSanskrit,
        SearchOriginForms,
        PlayQuiz
    }
}
