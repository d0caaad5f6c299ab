/*
 * Callback that receives the position of a clicked list item.
 */
using Android.Views;

namespace IxvaLia.Droid.Helpers
{
    public interface IOnRecyclerItemListener
    {
        void OnRecyclerItemClick(int position);
    }
}
