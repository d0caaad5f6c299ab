/*
 * Declares showing a text message, a confirmation alert with a callback, or a core alert, plus
 * Dispose.
 */
using System;
using NorraZo.Core.Interfaces.Models;

namespace NorraZo.Core.Interfaces.Services
{
	public interface IMessageExtension
	{
		void ShowMessage(string message);

		void ShowConfirmationAlert(string title, string confirmButtonText, Action confirmation);

		void ShowAlert(ICoreAlert alert);

		void Dispose();
	}
}
