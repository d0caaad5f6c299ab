/*
 * Requests an app review; an optional callback receives a boolean.
 */
using System;
namespace NorraZo.Core.Interfaces.Services
{
	public interface IAppReviewService
	{
		void AskForReview(Action<bool> setAppIsReviewedAction = null);
	}
}
