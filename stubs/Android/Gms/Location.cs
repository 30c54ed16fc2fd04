// Stand-in for Google Play Services (Android.Gms.Location): the fused location provider of the device, which
// knows a last location only when the device is given one, and the geofencing event an intent carries.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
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

    public partial interface IGeofence
    {
        string RequestId { get; }
    }

    public static partial class Geofence
    {
        public const int GeofenceTransitionEnter = 1;
    }

    // What a geofencing intent carries: an error code (-1 for none), the transition (-1 for none) and the ids of
    // the geofences it concerns (comma-separated).
    public partial class GeofencingEvent : Java.Lang.Object
    {
        internal const string ExtraErrorCode = "gms_error_code";
        internal const string ExtraTransition = "com.google.android.location.intent.extra.transition";
        internal const string ExtraGeofenceList = "com.google.android.location.intent.extra.geofence_list";

        public static GeofencingEvent FromIntent(Intent intent)
        {
            var ids = intent.GetStringExtra(ExtraGeofenceList);
            return new GeofencingEvent
            {
                ErrorCode = intent.GetIntExtra(ExtraErrorCode, -1),
                GeofenceTransition = intent.GetIntExtra(ExtraTransition, -1),
                TriggeringGeofences = string.IsNullOrEmpty(ids) ? new List<IGeofence>()
                    : ids.Split(',').Select(id => (IGeofence)new TriggeringGeofence(id)).ToList()
            };
        }

        public int ErrorCode { get; private set; }
        public bool HasError { get { return ErrorCode != -1; } }
        public int GeofenceTransition { get; private set; }
        public IList<IGeofence> TriggeringGeofences { get; private set; }

        sealed class TriggeringGeofence : Java.Lang.Object, IGeofence
        {
            public TriggeringGeofence(string requestId) { RequestId = requestId; }
            public string RequestId { get; private set; }
        }
    }
}
