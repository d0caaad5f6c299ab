/*
 * Plain data holders for a subscription purchase: its order, platform and status flags, plus a
 * validation result. The validation result holds nullable start, expiration and last-validation
 * UTC times and two validity flags. SubscriptionPriceOption has no members.
 */
using System;

namespace NorraZo.Core.Models
{
    public class SubscriptionPurchase
    {
        public string OrderId { get; set; }
        public string Platform { get; set; }
        public bool IsRemoved { get; set; }
        public bool IsRefunded { get; set; }
        public bool IsAcknowledged { get; set; }
        public bool IsInGracePeriod { get; set; }
        public bool IsUpgraded { get; set; }
        public SubscriptionValidationResult ValidationResult { get; set; }
    }

    public class SubscriptionValidationResult
    {
        public DateTime? StartTimeUtc { get; set; }
        public DateTime? ExpirationTimeUtc { get; set; }
        public DateTime? LastValidationTimeUtc { get; set; }
        public bool IsSubscriptionValid { get; set; }
        public bool IsInvalidatedLocally { get; set; }
    }

    public class SubscriptionPriceOption
    {
    }
}
