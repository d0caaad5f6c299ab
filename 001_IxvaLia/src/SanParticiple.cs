/*
 * Ten participle kinds numbered 0 to 9 in declaration order.
 */
namespace IxvaLia
{
    public enum SanParticiple
    {
        शतृ,
        शानच्,
        शानच्_कर्मणि,
        क्तवतु,
        क्त,
        लुडादेश_पर,
        लुडादेश_आत्म,
        तव्य___यत्___अनीयर्,
        लिडादेश_पर,
        लिडादेश_आत्म
    }
}
