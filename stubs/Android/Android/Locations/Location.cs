// Stand-in for Android (Android.Locations): a position fix, and the location providers of the device (both on
// unless ActivityThread.IsLocationEnabled is false).
namespace Android.Locations
{
    public partial class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

        public string Provider { get; private set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal LocationManager() { }

        public bool IsProviderEnabled(string provider)
        {
            return (provider == GpsProvider || provider == NetworkProvider) && Android.App.ActivityThread.IsLocationEnabled;
        }
    }
}
