/*
 * Holds one shared, settable BasePage reference in static state.
 */
using IxvaLia.Core.Pages;

namespace IxvaLia.Droid.Helpers
{
    public static class CorePageHolder
    {
        public static BasePage Page { get; set; }
    }
}
