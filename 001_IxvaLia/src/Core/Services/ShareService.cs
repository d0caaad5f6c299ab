/*
 * Forwards text and URL sharing to a platform share extension resolved once in the static
 * constructor, passing completion and cancellation callbacks through unchanged.
 */
using IxvaLia.Core.Interfaces;
using NorraZo.Core.Services;
using System;

namespace IxvaLia.Core.Services
{
	public static class ShareService
	{
		static IShareServiceExtension shareExtension;

		static ShareService()
		{
			shareExtension = DependencyService.Resolve<IShareServiceExtension>();
		}

		public static void ShareText(string text, Action completeAction, Action cancelled)
		{
			shareExtension.ShareText(text, completeAction, cancelled);
		}

		public static void ShareUrl(Uri uri, Action completeAction, Action cancelled)
		{
			shareExtension.ShareUrl(uri, completeAction, cancelled);
		}
	}
}
