/*
 * Turns messages, alerts, exceptions and error models into calls on one injected
 * IMessageExtension, which does the actual display. Fixed texts are used for the no-connection and
 * timeout cases. Exceptions that the network-failure check flags are shown as the no-connection
 * text. Dispose passes disposal on to the extension.
 */
using System;
using System.Threading.Tasks;
using NorraZo.Core.Extensions;
using NorraZo.Core.Interfaces.Models;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Models;

namespace NorraZo.Core.Services
{
    public class MessageService : IMessageService
    {
        private const string noConnectionMessage = "No Connection.";
        private const string timeoutMessage = "Server request time out";

        /// <summary>
        /// Set once in the constructor and used by every display method, so a null extension makes
        /// them throw; only Dispose checks for null first.
        /// </summary>
        private IMessageExtension extension;

        public MessageService(IMessageExtension messageExtension)
        {
            extension = messageExtension;
        }

        public void ShowMessage(string message)
        {
            extension.ShowMessage(message);
        }

        public void ShowNoConnection()
        {
            ShowMessage(noConnectionMessage);
        }

        public void ShowTimeOut()
        {
            ShowMessage(timeoutMessage);
        }
        public void ShowAlert(ICoreAlert alert)
        {
            extension.ShowAlert(alert);
        }

        /// <summary>
        /// Completes with true once the user confirms.
        /// </summary>
        public Task<bool> ShowAlertAsync(string message, string confirmTitle)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The returned task completes only when the extension invokes this callback;
            // TrySetResult makes any later invocation a no-op instead of throwing.
            extension.ShowConfirmationAlert(message, confirmTitle, () => tcs.TrySetResult(true));
            return tcs.Task;
        }

        public void ShowException(Exception ex)
        {
            ShowMessage(ex.Message);
        }

        /// <summary>
        /// When IsNetworkFailureException reports a network failure, the fixed no-connection text
        /// is shown in place of the exception's own message.
        /// </summary>
        public void ShowAndTrackError(Exception exception)
        {
            if (exception.IsNetworkFailureException())
            {
                ShowNoConnection();
                return;
            }
            ShowMessage(exception.Message);
        }

        public void ShowAndTrackError(Error error)
        {
            // A null error, or one whose message is null, empty or whitespace, shows nothing.
            if (!String.IsNullOrWhiteSpace(error?.Message))
            {
                this.ShowMessage(error.Message);
            }
        }
        public void Dispose()
        {
            if (extension != null)
            {
                extension.Dispose();
            }
        }
        public void ShowConfirmationAlert(string title, string confirmButtonText, Action confirmation)
        {
            ShowConfirmationAlert(title, confirmButtonText, confirmation, false);
        }

        public void ShowConfirmationAlert(string title, string confirmButtonText, Action confirmation, bool isDestructive)
        {
            extension.ShowConfirmationAlert(title, confirmButtonText, confirmation);
        }
    }
}
