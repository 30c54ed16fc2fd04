// Stand-in for the Connectivity plugin (Connectivity.Plugin, Connectivity.Plugin.Abstractions): the device's
// network state (connected unless the device says otherwise) and its change event.
using System;
using Connectivity.Plugin.Abstractions;

namespace Connectivity.Plugin.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public partial class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public partial interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Connectivity.Plugin
{
    public static partial class CrossConnectivity
    {
        static readonly ConnectivityImplementation _current = new ConnectivityImplementation();

        public static IConnectivity Current { get { return _current; } }

        // Device: the network goes up or down. Raises ConnectivityChanged when the state changes.
        public static void SetConnected(bool connected)
        {
            if (_current.IsConnected == connected)
                return;
            _current.IsConnected = connected;
            var handler = _current.Handler;
            if (handler != null)
                handler(_current, new ConnectivityChangedEventArgs { IsConnected = connected });
        }

        sealed class ConnectivityImplementation : IConnectivity
        {
            internal ConnectivityChangedEventHandler Handler;

            public bool IsConnected { get; internal set; } = true;

            public event ConnectivityChangedEventHandler ConnectivityChanged
            {
                add { Handler += value; }
                remove { Handler -= value; }
            }
        }
    }
}
