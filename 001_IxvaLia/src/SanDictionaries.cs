/*
 * Dictionary identifiers with Any as 0, plus GrammarType for word categories.
 */
namespace IxvaLia
{
    public enum SanDictionaries
    {
        Any = 0,
        Monier,
        Macdonell,
        Apte,
        Spoken,
        Kocherhina,
        Stchoupak,
        Wilson,
        MacdonellUkr,
        /// <summary>
        /// Aliases share their targets' values, so each equals its target, and ToString on such a
        /// value may return either name.
        /// </summary>
        MW = Monier, SpokenSanskrit = Spoken, Kochergina = Kocherhina, Sthoupak = Stchoupak,
        OBR = Stchoupak   // its abbreviations (nt., moy., dés., iic.) are Stchoupak's French ones
    }

    public enum GrammarType
    {
        Masculine,
        Feminine,
        Neuter,
        Adjective,
        Indeclinable,
        Pronoun
    }
}
