/*
 * Reports network status on Android. IsConnected asks the system ConnectivityManager each time it
 * is read, and connectivity changes from the plugin are passed on through ConnectionStatusChanged.
 */
using System;
using Android.App;
using Android.Net;
using Android.Runtime;
using Plugin.Connectivity;

namespace IxvaLia.Droid.Services
{
    public static class ConnectionService
    {
        /// <summary>
        /// Runs once, on first use of the class, so subscribing to ConnectionStatusChanged is
        /// enough to start the relay.
        /// </summary>
        static ConnectionService()
        {
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        static void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            ConnectionStatusChanged?.Invoke(sender, e);
        }

        public static bool IsConnected
        {
            get
            {
                var connectivityManager = (Android.Net.ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                // A connection that is still connecting counts as connected; no active network
                // gives false.
                if ((activeConnection != null) && activeConnection.IsConnectedOrConnecting)
                {
                    return true;
                }

                return false;
            }
        }

        public static event EventHandler ConnectionStatusChanged;
    }
}
