/*
 * Callback that receives the RecyclerView view holder that a drag should start from.
 */
using AndroidX.RecyclerView.Widget;

namespace IxvaLia.Droid.Helpers
{
    public interface IOnStartDragListener
    {
        void OnStartDrag(RecyclerView.ViewHolder viewHolder);
    }
}
