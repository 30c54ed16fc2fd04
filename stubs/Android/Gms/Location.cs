// Stand-in for Google Play Services (Android.Gms.Location): the fused location provider of the device, which
// knows a last location only when the device is given one.
using System;
using Android.Gms.Common.Apis;

namespace Android.Gms.Location
{
    public partial interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    public partial interface IFusedLocationProviderApi
    {
        Android.Locations.Location GetLastLocation(IGoogleApiClient client);
    }

    public static partial class LocationServices
    {
        public static readonly Api API = new Api("LocationServices.API");

        public static IFusedLocationProviderApi FusedLocationApi { get; } = new FusedLocationProviderApi();

        // The device's last known location: null until the device sets one.
        public static Android.Locations.Location LastLocation { get; set; }

        sealed class FusedLocationProviderApi : IFusedLocationProviderApi
        {
            public Android.Locations.Location GetLastLocation(IGoogleApiClient client) { return LastLocation; }
        }
    }
}
