/*
 * Callback that reports the position of an item that has been removed.
 */
namespace IxvaLia.Droid.Helpers
{
    public interface IOnRemoveItem
    {
        void OnItemRemoved(int position);
    }
}
