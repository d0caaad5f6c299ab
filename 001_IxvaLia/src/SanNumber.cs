/*
 * Number enums start at 1, so the default value 0 matches no named member.
 */
namespace IxvaLia
{
    public enum SanNumber
    {
        एकवचनम् = 1,
        द्विवचनम् = 2,
        बहुवचनम् = 3
    }

    public enum SanNumberLatin
    {
        Singular = 1,
        Dual = 2,
        Plural = 3
    }
}
