/*
 * Holds static switches for version-dependent behaviour: Pro-only messages, test-feature and
 * local-database flags fixed to false, and a version type that depends only on the OS property set
 * from outside.
 */
namespace IxvaLia.Core.Services
{
    public class VersionManager
    {
        public static string OnlyInProMessage { get { return "Available only in Pro version"; } }
        public static string AddToDictOnlyInProMessage { get { return "My dictionary available only in Pro version"; } }

        const string versionType = "Standart";
        const string iOSversionType = "IOS";
        public static bool TestFeatures { get { return testFeatures; } }
        public static bool UseLocalDB { get { return useLocalDB; } }

        /// <summary>
        /// Android maps to Standart and any other OS maps to iOS. Android is the enum's first
        /// member, so an OS that was never set reads as Standart.
        /// </summary>
        public static SanVersionType VersionType
        {
            get
            {
                if (OS == OSType.Android) return SanVersionType.Standart;
                else return SanVersionType.iOS;
            }
        }

        const bool testFeatures = false;
        const bool useLocalDB = false;
        public static OSType OS { get; set; }

        public enum OSType
        {
            Android,
            iOS,
        }
    }
}
