/*
 * Declares user-facing messages: plain text, no-connection and timeout notices, an awaitable alert
 * yielding a bool, confirmation alerts with an optional destructive flag, and showing or tracking
 * exceptions and Error values. It also defines MessageDuration with Short and Long.
 */
using System;
using System.Threading.Tasks;
using NorraZo.Core.Models;

namespace NorraZo.Core.Interfaces.Services
{
	public interface IMessageService
	{
		void ShowMessage(string message);

		void ShowNoConnection();

		void ShowTimeOut();

		Task<bool> ShowAlertAsync(string message, string confirmTitle);

		void ShowConfirmationAlert(string title, string confirmButtonText, Action confirmation);

        void ShowConfirmationAlert(string title, string confirmButtonText, Action confirmation, bool isDestructive);

		void ShowException(Exception ex);

		void ShowAndTrackError(Exception exception);

		void ShowAndTrackError(Error error);

		void Dispose();
	}

    public enum MessageDuration{
        Short, Long
    }
}
