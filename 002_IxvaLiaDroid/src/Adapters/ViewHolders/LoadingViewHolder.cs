/*
 * A footer row for paged lists that shows either a progress indicator or a reload button, as
 * chosen by SetLoading, and reports reload taps through a static event.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using IxvaLia.Droid.Platform;
using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace IxvaLia.Droid.Adapters.ViewHolders
{
    public class LoadingViewHolder : BaseViewHolder
    {
        Button btnReload;
        ProgressBar loadingIndicator;
        Action<int> clickAction;
        /// <summary>
        /// Because this event is static, one subscription hears reload taps from every
        /// LoadingViewHolder; the sender is the holder whose button was tapped.
        /// </summary>
        public static event EventHandler RetryClick;
        public LoadingViewHolder(View itemView, Action<int> clickAction) : base(itemView, clickAction)
        {
            this.clickAction = clickAction;
            btnReload = itemView.FindViewById<Button>(Resource.Id.btnReload);
            loadingIndicator = itemView.FindViewById<ProgressBar>(Resource.Id.loadingIndicator);
            btnReload.Click += OnReloadClick;

            // When the device reports an OS major version below 5, the indicator's indeterminate
            // drawable is replaced with the app's progress_bar drawable.
            if (DeviceInfo.Version.Major < 5)
                loadingIndicator.IndeterminateDrawable = ContextCompat.GetDrawable(itemView.Context, Resource.Drawable.progress_bar);
        }

        void OnReloadClick(object sender, EventArgs e)
        {
            RetryClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// While loading, only the indicator is visible. After loading, the reload button appears
        /// only when isLoadedSuccess is false, and neither control shows after a success.
        /// </summary>
        public void SetLoading(bool isLoading, bool isLoadedSuccess)
        {
            if (isLoading)
            {
                loadingIndicator.Visible();
                btnReload.Invisible();
            }
            else
            {
                loadingIndicator.Invisible();
                if (!isLoadedSuccess)
                    btnReload.Visible();
                else
                    btnReload.Invisible();
            }
        }
    }
}
