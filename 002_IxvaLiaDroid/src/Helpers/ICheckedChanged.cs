/*
 * Callback that reports whether the item at a given position is now selected or unselected.
 */
namespace IxvaLia.Droid.Helpers
{
    public interface ICheckedChanged
    {
        void CheckedChange(int position, bool isSelected);
    }
}
