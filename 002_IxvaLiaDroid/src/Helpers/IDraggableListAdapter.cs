/*
 * Adapter contract for drag reordering: it swaps items at two positions and exposes a settable
 * mMobileCellPosition.
 */
using AndroidX.RecyclerView.Widget;
using System.Linq;

namespace IxvaLia.Droid.Helpers
{
    public interface IDraggableListAdapter
    {
        int mMobileCellPosition { get; set; }

        void SwapItems(int from, int to);
    }
}
