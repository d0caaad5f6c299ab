/*
 * Builds a title-less dialog from menuTemplate that serves as the app's main menu, where each
 * button starts a page activity and most then close the menu. Which buttons appear and what they
 * do depends on Settings.StoreHistory and the VersionManager version type. The constructor builds
 * and shows the dialog at once, while Show attaches the cancel handler, which raises Dismissed
 * when the user cancels instead of navigating.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Text;
using Java.Lang;
using IxvaLia.Core;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Pages;
using IxvaLia.Droid.Platform;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace IxvaLia.Droid.Controls
{
    public class HomeMenu
    {
        Dialog dialog;
        Context context;
        Activity activity;

        public event EventHandler Dismissed;
        /// <summary>
        /// True only while a dialog exists and is currently on screen.
        /// </summary>
        public bool IsShown => dialog != null && dialog.IsShowing;

        public HomeMenu(Context context)
        {
            this.context = context;
            activity = context as Activity;

            // Building the dialog also shows it, so creating a HomeMenu displays the menu
            // immediately.
            CreateMenuDialog();
        }

        void CreateMenuDialog()
        {
            // The dialog is rebuilt and rewired only when none exists or the current one is not
            // showing; otherwise it is just shown again.
            if (dialog == null || !dialog.IsShowing)
            {
                dialog = new Dialog(context);
                dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

                var inflator = LayoutInflater.From(context);
                var view = inflator.Inflate(Resource.Layout.menuTemplate, null);
                var btnAlpha = view.FindViewById<Button>(Resource.Id.btnAlphabet);
                var btnHistory = view.FindViewById<Button>(Resource.Id.btnHistory);
                var btnCollections = view.FindViewById<Button>(Resource.Id.btnCollections);
                var btnPractice = view.FindViewById<Button>(Resource.Id.btnPractice);
                var btnRandom = view.FindViewById<Button>(Resource.Id.btnRandom);
                var btnSettings = view.FindViewById<Button>(Resource.Id.btnSettings);
                var btnRate = view.FindViewById<Button>(Resource.Id.btnRate);
                var btnAbout = view.FindViewById<Button>(Resource.Id.btnAbout);

                //Menu text alignment on single line
                var bounds = new Rect();
                var textPaint = btnPractice.Paint;
                var text = btnPractice.Text;
                textPaint.GetTextBounds(text, 0, text.Length,  bounds);
                // Every button takes 1.5 times the measured text width of the Practice label, so
                // the labels line up in a single column. For example, a label 200 px wide gives
                // buttons 300 px wide.
                var desiredWidth = (int)(bounds.Width() * 1.5);

                btnAlpha.SetWidth(desiredWidth);
                btnHistory.SetWidth(desiredWidth);
                btnCollections.SetWidth(desiredWidth);
                btnPractice.SetWidth(desiredWidth);
                btnRandom.SetWidth(desiredWidth);
                btnSettings.SetWidth(desiredWidth);
                btnRate.SetWidth(desiredWidth);
                btnAbout.SetWidth(desiredWidth);

                // With history storage off, the History button is removed rather than left without
                // a handler.
                if (Settings.StoreHistory)
                    btnHistory.Click += (s, e) =>
                    {
                        MessageService.Dispose();

                        activity.StartActivity(typeof(HistoryPage));

                        // Navigation handlers detach OnDialogDismissed before closing, so leaving
                        // through a menu item does not raise Dismissed.
                        dialog.CancelEvent -= OnDialogDismissed;
                        HideAndDismiss();
                    };
                else
                    btnHistory.Visibility = ViewStates.Gone;

                // Only the Pro version type unlocks Collections and Practice and hides their lock
                // icons; other types keep the icons and answer taps with a message instead of
                // navigating.
                if (VersionManager.VersionType == SanVersionType.Pro)
                {
                    view.FindViewById<ImageView>(Resource.Id.imgLockCollections).Visibility = ViewStates.Gone;
                    btnCollections.Click += (s, e) =>
                    {
                        MessageService.Dispose();

                        activity.StartActivity(typeof(MyDictPage));

                        dialog.CancelEvent -= OnDialogDismissed;
                        HideAndDismiss();
                    };
                    
                    view.FindViewById<ImageView>(Resource.Id.imgLockPractice).Visibility = ViewStates.Gone;
                    btnPractice.Click += (s, e) =>
                    {
                        MessageService.Dispose();

                        activity.StartActivity(typeof(PracticeWordsPage));

                        dialog.CancelEvent -= OnDialogDismissed;
                        HideAndDismiss();
                    };
                }
                else
                {
                    btnCollections.Click += (s, e) => 
                        MessageService.ShowMessage("Available only in Pro version");
                    
                    btnPractice.Click += (s, e) =>
                        MessageService.ShowMessage("Available only in Pro version");
                }

                // Unlike the other navigation buttons, Random opens the article activity with the
                // random extra and records an analytics event, but it does not call
                // HideAndDismiss.
                btnRandom.Click += (s, e) =>
                {
                    MessageService.Dispose();

                    Intent intent = new Intent(activity, typeof(WordArticlesActivity));
                    intent.PutExtra("random", true);
                    activity.StartActivity(intent);
                    
                    EventAnalyst.TrackEvent(SanEvents.RandomWordsView);
                };

                btnSettings.Click += (s, e) =>
                {
                    MessageService.Dispose();

                    activity.StartActivity(typeof(SettingsActivity));

                    dialog.CancelEvent -= OnDialogDismissed;
                    HideAndDismiss();
                };

                // The rate button is wired only for the Free version type and hidden otherwise.
                if (VersionManager.VersionType == SanVersionType.Free)
                    btnRate.Click += (s, e) =>
                    {
                        MessageService.Dispose();

                        try
                        {
                            // The store app link is tried first; if no activity can handle it, the
                            // same listing is opened as a web page.
                            activity.StartActivity(new Intent(Intent.ActionView,
                                Android.Net.Uri.Parse("market://details?id=dramenex.IxvaLiaPro")));
                        }
                        catch (ActivityNotFoundException)
                        {
                            activity.StartActivity(new Intent(Intent.ActionView,
                                Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=dramenex.IxvaLiaPro")));
                        }

                        dialog.CancelEvent -= OnDialogDismissed;
                        HideAndDismiss();
                    };
                else
                    btnRate.Visibility = ViewStates.Gone;
                    
                btnAbout.Click += (s, e) =>
                {
                    MessageService.Dispose();

                    activity.StartActivity(typeof(AboutActivity));

                    dialog.CancelEvent -= OnDialogDismissed;
                    HideAndDismiss();
                };

                dialog.SetContentView(view);
            }
            
            // This runs on every call, so both a freshly built dialog and an existing one are
            // shown.
            dialog.Show();
        }

        internal void Show()
        {
            if (dialog != null)
            {
                // Removing the handler before adding it keeps exactly one subscription, however
                // often Show is called.
                dialog.CancelEvent -= OnDialogDismissed;
                dialog.CancelEvent += OnDialogDismissed;
                dialog.Show();
            }
        }

        void OnDialogDismissed(object sender, EventArgs e)
        {
            // The handler removes itself, so each cancel raises Dismissed once until Show attaches
            // it again.
            dialog.CancelEvent -= OnDialogDismissed;
            
            MessageService.Dispose();

            Dismissed?.Invoke(this, EventArgs.Empty);
        }

        void HideAndDismiss()
        {
            // The navigation handlers close the menu through here, hiding the dialog before
            // dismissing it.
            dialog.Hide();
            dialog.Dismiss();
        }
    }
}
