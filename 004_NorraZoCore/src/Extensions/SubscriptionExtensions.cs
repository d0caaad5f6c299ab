/*
 * Decides whether a purchase currently grants a subscription by computing ten boolean checks
 * against the purchase, its ValidationResult and the UTC clock, logging each flag and returning
 * true only when all of them hold. It is called as a plain static method because the purchase
 * parameter has no this modifier, and it keeps no state between calls.
 */
using System;
using NorraZo.Core.Models;
using NorraZo.Core.Interfaces.Services;

namespace NorraZo.Core.Extensions
{
    public static class SubscriptionExtensions
	{
        public static bool CheckSubscriptionValid(SubscriptionPurchase targetPurchase, int daysForGracePeriod, ILogger logger = null)
        {
            // A null purchase returns false and nothing is logged, so below this point
            // checkPurchaseNotNull is always true.
            if (targetPurchase == null)
            {
                return false;
            }
            bool checkPurchaseNotNull = targetPurchase != null;
            bool checkValidationResNotNull = targetPurchase?.ValidationResult != null;

            bool checkNotRemovedOrRefunded = checkPurchaseNotNull && !targetPurchase.IsRemoved && !targetPurchase.IsRefunded;
            // Only a Platform exactly equal to "Android" needs acknowledgement; any other string,
            // null included, passes.
            bool checkNotAndroidOrAcknowledged = checkPurchaseNotNull && (targetPurchase.Platform != "Android" || targetPurchase.IsAcknowledged);

            // A null start time fails, and the start must lie strictly before now.
            bool checkStartTimeInPast = checkPurchaseNotNull && (targetPurchase.ValidationResult?.StartTimeUtc != null && targetPurchase.ValidationResult.StartTimeUtc < DateTime.UtcNow);

            // Passes if expiration is still ahead, or if IsInGracePeriod is set and expiration
            // plus daysForGracePeriod is ahead. For example, a purchase that expired two days ago
            // passes with 3 grace days and fails with 1. A null expiration fails both branches.
            bool checkExpirationInFutureOrGracePeriod = checkPurchaseNotNull && checkValidationResNotNull &&
                                                        ((targetPurchase.ValidationResult.ExpirationTimeUtc > DateTime.UtcNow) ||
                                                         (targetPurchase.IsInGracePeriod && targetPurchase.ValidationResult.ExpirationTimeUtc != null &&
                                                         targetPurchase.ValidationResult.ExpirationTimeUtc.Value.AddDays(daysForGracePeriod) > DateTime.UtcNow));

            bool checkValidInValidationRes = checkPurchaseNotNull && checkValidationResNotNull && targetPurchase.ValidationResult.IsSubscriptionValid;

            bool checkNotUpgraded = checkPurchaseNotNull && !targetPurchase.IsUpgraded;

            // Each check reads DateTime.UtcNow separately, so the checks can compare against
            // slightly different instants.
            bool checkServerValidationInPast = checkPurchaseNotNull && checkValidationResNotNull && 
                                               (targetPurchase.ValidationResult.LastValidationTimeUtc < DateTime.UtcNow);

            bool checkIsNotInvalidatedLocally = checkPurchaseNotNull && checkValidationResNotNull &&
                                                !targetPurchase.ValidationResult.IsInvalidatedLocally;

            // All flags are computed before logging, so the log shows every failing check and not
            // only the first.
            logger?.Info($"Validation result for: {targetPurchase?.OrderId}\n" +
                               $"PurchaseNotNull: {checkPurchaseNotNull}\n" +
                               $"validationResNotNull: {checkValidationResNotNull}\n" +
                               $"notRemovedOrRefunded: {checkNotRemovedOrRefunded}\n" +
                               $"notAndroidOrAcknowledged: {checkNotAndroidOrAcknowledged}\n" +
                               $"startTimeInPast: {checkStartTimeInPast}\n" +
                               $"expirationInFutureOrGracePeriod: {checkExpirationInFutureOrGracePeriod}\n" +
                               $"validInValidationRes: {checkValidInValidationRes}\n" +
                               $"notUpgraded: {checkNotUpgraded}\n" +
                               $"serverValidationInPast: {checkServerValidationInPast}\n" +
                               $"isNotInvalidatedLocally: {checkIsNotInvalidatedLocally}");

            return checkPurchaseNotNull && checkValidationResNotNull && checkNotRemovedOrRefunded &&
                   checkNotAndroidOrAcknowledged && checkStartTimeInPast && checkExpirationInFutureOrGracePeriod &&
                   checkValidInValidationRes && checkNotUpgraded && checkServerValidationInPast && checkIsNotInvalidatedLocally;
        }
    }
}
