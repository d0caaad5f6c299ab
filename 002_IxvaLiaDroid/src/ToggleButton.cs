/*
 * Builds a LinearLayout of three buttons, labelled Strict, Non-strict and Base forms and numbered
 * 1 to 3 from the left. A click selects that button alone and then raises the left, center or
 * right event for its number. Hide collapses the row to zero height and Show restores it to wrap
 * its content; each raises HeightChanged.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace IxvaLia.Droid
{
    /// <summary>
    /// Segmented switch of two or three buttons, numbered from 1 left to right; only one is selected.
    /// </summary>
    public class ToggleButton : LinearLayout
    {
        readonly Button[] buttons;

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            buttons = new[] { new Button(context) { Text = "Strict" }, new Button(context) { Text = "Non-strict" }, new Button(context) { Text = "Base forms" } };
            for (int i = 0; i < buttons.Length; i++)
            {
                int number = i + 1;
                // number is a fresh copy on each pass, so each handler keeps its own 1, 2 or 3
                // rather than the loop's final i.
                buttons[i].Click += (s, e) => OnButtonClick(number);
                AddView(buttons[i]);
            }
        }

        public int ButtonNumber => buttons.Length;

        public event EventHandler LeftButtonClick;
        public event EventHandler CenterButtonClick;
        public event EventHandler RightButtonClick;
        public event EventHandler HeightChanged;

        public void SetSelectedButton(int number)
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].Selected = i + 1 == number;
        }

        void OnButtonClick(int number)
        {
            SetSelectedButton(number);
            (number == 1 ? LeftButtonClick : number == ButtonNumber ? RightButtonClick : CenterButtonClick)?.Invoke(this, EventArgs.Empty);
        }

        public void Hide() => SetHeight(0);

        public void Show() => SetHeight(ViewGroup.LayoutParams.WrapContent);

        void SetHeight(int height)
        {
            var layoutParams = LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
            layoutParams.Height = height;
            LayoutParameters = layoutParams;
            HeightChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
