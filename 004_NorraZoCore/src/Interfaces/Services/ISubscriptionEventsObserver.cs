/*
 * Callback contract for subscription store results, with one success and one failure method each
 * for product requests, purchases and restores; every failure method carries an Error.
 */
using System.Collections.Generic;
using NorraZo.Core.Models;

namespace NorraZo.Core.Interfaces.Services
{
	public interface ISubscriptionEventsObserver
    {
        void OnRequestProductsCompleted(List<SubscriptionPriceOption> priceOptions);

		void OnRequestProductsFailed(Error error);

		void OnProductPurchased(SubscriptionPurchase purchase);

		void OnProductPurchaseFailed(Error error);

		void OnProductsRestored(SubscriptionPurchase purchase);

		void OnProductsRestoreFailed(Error error);
	}
}
