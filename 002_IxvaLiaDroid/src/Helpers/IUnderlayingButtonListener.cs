/*
 * Click callback for a button, passed the position of the item the button belongs to.
 */
namespace IxvaLia.Droid.Helpers
{
    public interface IUnderlayingButtonListener
    {
        void OnClick(int position);
    }
}
