/*
 * Units for a subscription period length: day, week, month or year.
 */
namespace NorraZo.Core.Models
{
	public enum SubscriptionPeriodUnits
	{
        Day,
        Week,
        Month,
        Year
    }
}
