/*
 * Base for network services: it holds the API root, resolves the registered IRestService on each
 * access, and relays the connectivity plugin's change events through one static event. It also
 * turns the dictionary toggles in Settings into the origin parameter sent with requests.
 */
using System;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Services
{
    public class BaseNetworkService
    {
        protected const string API = "https://dictionary-api.example/";

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectionStatusChanged;

        public IRestService RestService => DependencyService.Resolve<IRestService>();

        /// <summary>
        /// Runs once, before the type is first used, so the plugin handler is attached a single
        /// time however many services are created.
        /// </summary>
        static BaseNetworkService()
        {
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        static void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            ConnectionStatusChanged?.Invoke(sender, e);
        }

        public static bool IsConnected => CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Joins the enabled dictionary names, each followed by a comma: with only Monier and Apte
        /// on, the result is "Monier,Apte,", and with none on it is empty. In test mode only
        /// IsTestDictionaries counts, giving "MacdonellUkr" with no comma, or an empty string.
        /// </summary>
        public string GetOriginParameter(bool onlyTestDictionaries = false)
        {
            var paramString = "";

            if (!onlyTestDictionaries)
            {
                paramString += Settings.IsMonier ? "Monier," : "";
                paramString += Settings.IsMcDonell ? "MacDonell2," : "";
                paramString += Settings.IsApte ? "Apte," : "";
                paramString += Settings.IsSpokenSanskrit ? "spokensanskrit," : "";
                paramString += Settings.IsKocherhina ? "kocherhina," : "";
                paramString += Settings.IsStchoupak ? "Stchoupak," : "";
                paramString += Settings.IsWilson ? "Wilson," : "";
                paramString += Settings.IsUnlistedDictionaries ? "unlisted," : "";
            }
            else
            {
                paramString += Settings.IsTestDictionaries ? "MacdonellUkr" : "";
            }

            return paramString;
        }
    }
}
