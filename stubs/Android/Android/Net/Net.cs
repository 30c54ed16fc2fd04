// Stand-in for Android (Android.Net and Android.Net.Wifi): URIs, and the device's network as the app asks about it
// (online over Wi-Fi unless the device is told otherwise through ActivityThread.IsOnline / IsOnWifi).
using System;
using System.Text.RegularExpressions;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            var m = Regex.Match(text, @"^([A-Za-z][A-Za-z0-9+.\-]*):(.*)$", RegexOptions.Singleline);
            if (!m.Success) return;
            // The scheme is lowercased here, while Android's Uri keeps it as written and
            // lowercases it only through NormalizeScheme.
            Scheme = m.Groups[1].Value.ToLowerInvariant();
            string rest = m.Groups[2].Value;
            if (rest.StartsWith("//"))
            {
                var h = Regex.Match(rest, @"^//([^/?#]*)");
                string authority = h.Groups[1].Value;
                int at = authority.LastIndexOf('@');
                string hostPort = at >= 0 ? authority.Substring(at + 1) : authority;
                int colon = hostPort.LastIndexOf(':');
                Host = (colon >= 0 ? hostPort.Substring(0, colon) : hostPort).ToLowerInvariant();
            }
        }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        /// <summary>
        /// The path goes in unencoded, so a space stays a space; Android percent-encodes the path,
        /// giving %20.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) { return new Uri("file://" + file.AbsolutePath); }

        public string Scheme { get; private set; }
        public string Host { get; private set; }

        public override string ToString() { return _text; }
        public override bool Equals(object obj) { var u = obj as Uri; return u != null && u._text == _text; }
        public override int GetHashCode() { return _text.GetHashCode(); }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }

        // The network in use (null when the device is offline).
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                if (!Android.App.ActivityThread.IsOnline) return null;
                return new NetworkInfo(true, Android.App.ActivityThread.IsOnWifi ? ConnectivityType.Wifi : ConnectivityType.Mobile);
            }
        }

        public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
        {
            bool wifi = Android.App.ActivityThread.IsOnWifi;
            bool connected = Android.App.ActivityThread.IsOnline && (networkType == ConnectivityType.Wifi) == wifi;
            return new NetworkInfo(connected, networkType);
        }
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected, ConnectivityType type) { IsConnected = connected; Type = type; }

        public bool IsConnected { get; private set; }
        public ConnectivityType Type { get; private set; }
        public bool IsConnectedOrConnecting { get { return IsConnected; } }
    }

    // The device uses no proxy.
    public partial class Proxy : Java.Lang.Object
    {
        public static string GetHost(Android.Content.Context ctx) { return null; }
        public static int GetPort(Android.Content.Context ctx) { return -1; }
    }
}

namespace Android.Net.Wifi
{
    public partial class WifiManager : Java.Lang.Object
    {
        internal WifiManager() { }

        public bool IsWifiEnabled { get { return Android.App.ActivityThread.IsOnWifi; } }

        public WifiInfo ConnectionInfo { get { return new WifiInfo(); } }
    }

    public partial class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo() { }

        public string MacAddress { get { return Android.App.ActivityThread.MacAddress; } }
    }
}

namespace Android.Net.Http
{
    // Placeholder: the app imports this namespace but uses no type from it.
    public partial class SslError : Java.Lang.Object { }
}
