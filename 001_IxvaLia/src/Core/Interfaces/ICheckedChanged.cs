/*
 * Callback contract that reports the selection state now held by the item at a given position.
 */
namespace IxvaLia.Core.Interfaces
{
    public interface ICheckedChanged
    {
        void CheckedChange(int position, bool isSelected);
    }
}
