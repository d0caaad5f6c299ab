/*
 * A menu of two items whose entries announce icon changes and clicks through events.
 */
using System;

namespace IxvaLia.Core.Models
{
    public class SanMenu
    {
        public MenuItem FirstItem { get; set; }

        public MenuItem SecondItem { get; set; }
    }

    public class MenuItem
    {
        public int Icon
        {
            get { return icon; }

            set
            {
                icon = value;
                // Raised on every assignment, even when the value is unchanged.
                IconChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Text { get; set; }

        /// <summary>
        /// Icon reads -1 until it is first set.
        /// </summary>
        private int icon = -1;
        /// <summary>
        /// Lets outside code raise MenuItemClicked, which only this class can invoke directly.
        /// </summary>
        public void FireMenuItemClicked()
        {
            MenuItemClicked?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler MenuItemClicked;

        public event EventHandler IconChanged;
    }
}
