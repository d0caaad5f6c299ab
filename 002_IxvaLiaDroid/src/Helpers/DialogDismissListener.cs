/*
 * Only the cancel callback is handled, so DialogDismissed is raised when the dialog is cancelled
 * and someone has subscribed.
 */
using System;
using Android.Content;

namespace IxvaLia.Droid.Helpers
{
    public class DialogDismissListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        public event EventHandler DialogDismissed;

        public void OnCancel(IDialogInterface dialog)
        {
            DialogDismissed?.Invoke(this, EventArgs.Empty);
        }
    }
}
