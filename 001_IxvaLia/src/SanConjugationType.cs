/*
 * Two enums listing the same conjugation types in Devanagari and Latin names, matched by position,
 * so casting one to the other keeps the meaning.
 */
namespace IxvaLia
{
    public enum SanConjugationType
    {
        अप्रत्ययान्तधातु,
        णिच्,
        सन्,
        यङ्
    }

    public enum SanConjugationTypeLatin
    {
        Normal,
        Causative,   // causative
        Desiderative,   // Desiderative
        Intensive   // Intensive
    }
}
