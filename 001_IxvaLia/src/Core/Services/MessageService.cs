/*
 * Shows transient messages through a platform message extension while holding back repeats: the
 * last shown text and time are kept in static state, and the same text is shown again only after
 * three seconds unless the caller forces it. Error helpers send network failures to a fixed
 * no-connection text, and other exceptions both to the screen and to the exception service.
 */
using System;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Pages;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;
using NorraZo.Core.Extensions;
using IMessageExtension = IxvaLia.Core.Interfaces.IMessageExtension;

namespace IxvaLia.Core.Services
{
	public class MessageService
	{
		public class Message
		{
			public Message(DateTime time, string text)
			{
				Time = time;
				Text = text;
			}

			public DateTime Time { get; set; }
			public string Text { get; set; }
		}


		private static readonly TimeSpan timeBetweenMessages = new TimeSpan(0, 0, 3);
		private static readonly IExceptionService exceptionManager = DependencyService.Resolve<IExceptionService>();
		private static readonly ILogger Logger = DependencyService.Resolve<ILogger>().GetCurrentClassLogger();
		private const string noConnectionMessage = "No Connection";
		private const string timeoutMessage = "Server request time out";
		private static IMessageExtension extension;
		private static Message LastMessage { get; set; }

		public static bool IsLastMessageNoConnection
		{
			// True only when the most recent message shown was the no-connection text.
			get { return (LastMessage != null) && LastMessage.Text.Equals(noConnectionMessage); }
		}
		public static bool IsAppropriateToRepeat
		{
			get {
				if (LastMessage == null || LastMessage.Time.Add(timeBetweenMessages) <= DateTime.Now)
				{
					return true;
				}
				return false;
			}
		}

		public enum MessageDuration
		{
			Short = 0,
			Long = 1,
		}

		public static void ShowMessage(string message)
		{
			ShowMessage(null, message, false);
		}

		public static void ShowMessage(string message, bool forceRepeat)
		{
			ShowMessage(null, message, forceRepeat);
		}

		public static void ShowMessage(BasePage context, string message)
		{
			ShowMessage(context, message, MessageDuration.Short, false);
		}

		public static void ShowMessage(BasePage context, string message, bool forceRepeat)
		{
			ShowMessage(context, message, MessageDuration.Short, forceRepeat);
		}

		public static void ShowMessage(BasePage context, string message, MessageDuration duration, bool forceRepeat)
		{
			// The extension is resolved on first use and kept for every later call.
			if (extension == null)
			{
				extension = DependencyService.Resolve<IMessageExtension>();
			}

			// Shows when forced, when the text differs from the last one, or when three seconds
			// have passed; e.g. the same text at 0 s and 2 s shows once, then again at 3 s.
			if (forceRepeat || (((LastMessage?.Text != message) || IsAppropriateToRepeat)))
			{
				LastMessage = new Message(DateTime.Now, message);
				extension.ShowMessage(context, message, duration);
			}
		}

		internal static void ShowNoConnection()
		{
			ShowMessage(null, noConnectionMessage, false);
		}

		internal static void ShowNoConnection(BasePage context)
		{
			ShowMessage(context, noConnectionMessage, false);
		}

		internal static void ShowTimeOut()
		{
			ShowMessage(null, timeoutMessage, false);
		}

		internal static void ShowTimeOut(BasePage context)
		{
			ShowMessage(context, timeoutMessage, false);
		}

		public static void ShowAndTrackError(System.Exception exception, BasePage context = null)
		{
			// Network failures only show the no-connection text and are not passed to the
			// exception service.
			if (ExceptionsService.IsNetworkFailureException(exception))
			{
				ShowNoConnection(context);
			}
			else
			{
				ShowMessage(context, exception.Message);
				exceptionManager.HandleException(exception, null);
			}
		}
		/// <summary>
		/// Error models are shown and written to the log instead of the exception service, with the
		/// page appended when one is given.
		/// </summary>
		public static void ShowAndTrackError(NorraZo.Core.Models.Error error, BasePage context = null)
		{
			ShowMessage(context, error.Message);
			Logger.Error(error + " " + context?.ToString());
		}

		public static void Dispose()
		{
			if (extension != null)
				extension.Dispose();
		}
	}
}
