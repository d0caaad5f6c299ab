/*
 * Declares sharing text, a Uri with completion and cancel callbacks, or a file, plus three URL
 * properties.
 */
using System;
namespace NorraZo.Core.Interfaces.Services
{
	public interface IShareService
	{
		string AppStorePageUrl { get; }
		string RedeemCodeUrl { get; }
		string ManageSubscriptionUrl { get; }

		void ShareText(string text, Action completeAction, Action cancelled);

		void ShareUrl(Uri uri, Action completeAction, Action cancelled);

		void ShareDocument(string file);
	}
}
