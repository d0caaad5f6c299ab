/*
 * Three gender enums in the same order, so a value keeps its meaning across them: 1 is
 * स्त्रीलिङ्ग, Feminine and f.
 */
namespace IxvaLia
{
    public enum SanGender
    {
        पुंलिङ्ग,
        स्त्रीलिङ्ग,
        नपुंसकलिङ्ग,
        Any
    }

    public enum SanGenderLatin
    {
        Masculine,
        Feminine,
        Neuter,
        Any
    }

    public enum SanGenderLatinShort
    {
        m,
        f,
        n,
        a
    }
}
