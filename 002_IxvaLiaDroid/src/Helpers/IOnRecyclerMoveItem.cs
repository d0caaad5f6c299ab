/*
 * Two parameterless callbacks: one runs when an item becomes selected, the other when that
 * selection is cleared.
 */
namespace IxvaLia.Droid.Helpers
{
    public interface IOnRecyclerMoveItem
    {
        void OnItemSelected();
        void OnItemClear();
    }
}
