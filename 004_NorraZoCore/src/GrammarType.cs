/*
 * Names grammatical categories: three genders, adjective, indeclinable and pronoun.
 */
namespace NorraZo.Core
{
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
