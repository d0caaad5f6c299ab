/*
 * Shows short or long Android toasts on the main thread and cancels the previous toast first, so
 * at most one is on screen. When a page is given, the toast appears only if the current activity's
 * Page property is that page, is null, or cannot be read. Every toast uses the application
 * context.
 */
using System;
using Android.Content;
using Android.Widget;
using Plugin.CurrentActivity;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Pages;
using IxvaLia.Core.Services;
using Xamarin.Essentials;
using static IxvaLia.Core.Services.MessageService;

namespace IxvaLia.Droid.Platform
{
    public class MessageExtension : IMessageExtension
    {
        Context context;
        /// <summary>
        /// The toast last shown, cancelled by Dispose before the next one.
        /// </summary>
        Toast toast;

        #region IMessageExtension implementation

        public void Dispose()
        {
            // Toasts are touched only on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                toast?.Cancel();
                toast = null;
            });
        }

        public void ShowMessage(string message)
        {
            ShowMessage(null, message);
        }

        public void ShowMessage(BasePage context, string message)
        {
            ShowMessage(context, message, MessageDuration.Long);
        }

        public void ShowMessage(BasePage pageContext, string message, MessageDuration duration)
        {
            // Set lazily to the application context and reused on later calls; the page argument
            // is never used as a Context.
            if (context == null)
            {
                context = Android.App.Application.Context;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Already on the main thread here, so Dispose runs at once and cancels the
                // previous toast before the new one is created.
                Dispose();

                try
                {
                    if (pageContext != null)
                    {
                        var CurrentActivity = CrossCurrentActivity.Current.Activity;
                        // Reads a Page property by reflection. If the activity has none, GetValue
                        // is called on null and throws, the catch below logs it, and the toast is
                        // still shown.
                        var pageCurrentActivity = CurrentActivity.GetType().GetProperty("Page").GetValue(CurrentActivity);

                        // This return leaves only the lambda, skipping the toast meant for another
                        // page.
                        if (pageCurrentActivity != null && pageCurrentActivity != pageContext)
                            return;
                    }
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Any duration other than Short maps to Long.
                var toastDuration = duration == MessageDuration.Short ? ToastLength.Short : ToastLength.Long;

                toast = Toast.MakeText(context, message, toastDuration);
                toast.Show();
            });
        }

        #endregion
    }
}
