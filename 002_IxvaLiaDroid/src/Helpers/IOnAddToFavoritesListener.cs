/*
 * Callback invoked with the position of the item whose add-to-favorites action was clicked.
 */
namespace IxvaLia.Droid.Helpers
{
    public interface IOnAddToFavoritesListener
    {
        void OnAddToFavoritesClick(int position);
    }
}
