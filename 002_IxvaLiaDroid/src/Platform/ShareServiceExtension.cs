/*
 * Opens the Android share chooser from the current activity for plain text or a URL. The chooser
 * is started for a result with request code 251. The completion action is kept in the static
 * CompleteAction until the next share replaces it.
 */
using System;
using Android.Content;
using Android.OS;
using Plugin.CurrentActivity;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Pages;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Platform
{
    public class ShareServiceExtension : IShareServiceExtension
    {
        /// <summary>
        /// Request code passed with the chooser, so the activity's result handling can recognise
        /// this share.
        /// </summary>
        public static int POP_TO_ROOT_ON_RESULT => 251;
        public static Action CompleteAction { get; private set; }
        protected readonly ILogger Logger = DependencyService.Resolve<ILogger>().GetCurrentClassLogger(true);

        #region IShareServiceExtension implementation

        public void ShareText(string text, Action completeAction, Action cancelled)
        {
            Logger.Info("ShareText");
            ShareData(text, completeAction);
        }

        public void ShareUrl(Uri uri, Action completeAction, Action cancelled)
        {
            Logger.Info("ShareUrl");
            // A URL is shared as its absolute string.
            ShareData(uri.AbsoluteUri, completeAction);
        }

        void ShareData(string data, Action completeAction)
        {
            Logger.Info("ShareData");
            // Static, so only the latest share's action is kept.
            CompleteAction = completeAction;

            var CurrentActivity = CrossCurrentActivity.Current.Activity;
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            // The subject and the chooser title are both the fixed text "Share".
            shareIntent.PutExtra(Intent.ExtraSubject, "Share");
            shareIntent.PutExtra(Intent.ExtraText, data);

            var chooserIntent = Intent.CreateChooser(shareIntent, "Share");
            CurrentActivity.StartActivityForResult(chooserIntent, POP_TO_ROOT_ON_RESULT);
        }

        #endregion
    }
}
