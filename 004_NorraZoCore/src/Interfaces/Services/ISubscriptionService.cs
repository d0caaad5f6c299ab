/*
 * Declares the subscription workflow: initialize, register an events observer, request product
 * data by string identifiers, purchase or restore, and run synchronization. Purchases can be
 * stored, removed, listed, added to a database asynchronously, and other active ones invalidated.
 * Status flags, a SubscriptionStatusChanged event and a settable AddingPurchaseFinishCallback
 * expose progress and results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NorraZo.Core.Models;

namespace NorraZo.Core.Interfaces.Services
{
	public interface ISubscriptionService
	{
		event EventHandler SubscriptionStatusChanged;

		bool IsSubscriptionActive { get; }
		bool IsSubscriptionStatusValidated { get; }
		bool IsAddingToDb { get; }

		Action AddingPurchaseFinishCallback { get; set; }

		void Initialize();

		void SetEventsObserver(ISubscriptionEventsObserver observer);

		void RequestProductData(IEnumerable<string> products);

		void RestorePurchasedProducts();

		void PurchaseProduct(SubscriptionPriceOption product);

        void RunSynchronization();

		SubscriptionPurchase GetCurrentSubscription();

		List<SubscriptionPurchase> GetNotAddedSubscriptions();

		bool StoreSubscriptionPurchase(SubscriptionPurchase purchase, bool isRestored, bool isUpdatingLocalPurchase);

		void RemovePurchase(SubscriptionPurchase purchase);

		List<SubscriptionPurchase> GetUserActivePurchases();

		void InvalidateOtherActiveSubscriptions(SubscriptionPurchase purchase);

		Task<bool> AddPurchaseToDb(SubscriptionPurchase purchase);

		Task<bool> CheckActiveSubscription();
	}
}
