/*
 * Lets rows of a RecyclerView be swiped left only, never dragged, and draws buttons in the space a
 * row uncovers as it slides. The subclass fills each view holder's button list through
 * InstantiateButton, which is called once, on that holder's first leftward draw. The list is then
 * cached and drawn again on every later frame.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace IxvaLia.Droid.Helpers
{
    /// <summary>
    /// Swiping a row to the left uncovers the buttons that InstantiateButton gives for it, each
    /// buttonWidth wide, drawn under the row.
    /// </summary>
    public abstract class SwipeCallback : ItemTouchHelper.Callback
    {
        readonly int buttonWidth;
        readonly Dictionary<RecyclerView.ViewHolder, List<DictionaryButton>> buttons = new Dictionary<RecyclerView.ViewHolder, List<DictionaryButton>>();

        protected SwipeCallback(Context context, RecyclerView recyclerView, int buttonWidth)
        {
            this.buttonWidth = buttonWidth;
            new ItemTouchHelper(this).AttachToRecyclerView(recyclerView);
        }

        public abstract void InstantiateButton(RecyclerView.ViewHolder viewHolder, List<DictionaryButton> buttons);

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(0, ItemTouchHelper.Left);

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target) => false;

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction) { }

        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // Rightward and zero offsets draw nothing, so no buttons are made until a swipe to the
            // left begins.
            if (dX >= 0)
                return;
            if (!buttons.TryGetValue(viewHolder, out var list))
            {
                list = buttons[viewHolder] = new List<DictionaryButton>();
                InstantiateButton(viewHolder, list);
            }
            float right = viewHolder.ItemView.Right;
            foreach (var button in list)
            {
                // Buttons are laid from the row's right edge leftwards, each as tall as the row,
                // and the first in the list sits rightmost. With Right 1080 and buttonWidth 200,
                // the first button spans 880 to 1080 and the second 680 to 880.
                var rect = new RectF { Left = right - buttonWidth, Top = viewHolder.ItemView.Top, Right = right, Bottom = viewHolder.ItemView.Top + viewHolder.ItemView.Height };
                button.OnDraw(c, rect, viewHolder.AdapterPosition);
                right -= buttonWidth;
            }
        }
    }
}
