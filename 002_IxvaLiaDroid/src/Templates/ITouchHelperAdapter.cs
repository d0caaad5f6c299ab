/*
 * Adapter contract for touch gestures: moving an item from one position to another, and dismissing
 * the item at a position.
 */
namespace IxvaLia.Droid.Templates
{
    public interface ITouchHelperAdapter
    {
        void OnItemMove(int startPosition, int endPosition);
        void OnItemDismiss(int position);
    }
}
