/*
 * Hex color strings grouped by word category and UI element, exposed as compile-time constants.
 */
namespace IxvaLia.Core.Extensions
{
    /// <summary>
    /// Being const, these values are copied into each calling assembly at build time, so editing
    /// one requires rebuilding those assemblies.
    /// </summary>
    public class SanColors
    {
        public const string tooltipLight = "#c49837";

        public const string loadLight = "#018c39";

        public const string verbColorLight = "#8397a6";

        public const string masculineLight = "#ff4500";

        public const string neuterLight = "#36c946";

        public const string feminineLight = "#1e90ff";

        public const string adjectiveLight = "#f28722";

        public const string baseFormLinkLight = "#406985";

        public const string dictOriginLight = "#1d8488";

        public const string indeclinableLight = "#9370db";

        public const string pronounLight = "#63b4c2";

        public const string searchedBackLight = "#80CBC4";

        public const string sambodhanaLight = "#383838";

        public const string declensionUnevenLight = "#dbe2e7";

        public const string conjugationTypeBoth = "#00695C";
    }
}
