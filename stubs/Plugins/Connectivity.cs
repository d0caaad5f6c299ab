// Stands in for Xam.Plugin.Connectivity (Plugin.Connectivity): a connection state the host switches off and on.
using System;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityImplementation
    {
        /// <summary>
        /// Starts connected and changes only when set; the plugin's IsConnected is read-only and
        /// follows the device's network.
        /// </summary>
        bool isConnected = true;

        /// <summary>Setting a new value raises ConnectivityChanged.</summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (isConnected == value)
                    return;
                isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Abstractions.ConnectivityImplementation Current { get; } = new Abstractions.ConnectivityImplementation();
    }
}
