// Stand-in for the Geofence plugin (Geofence.Plugin, Geofence.Plugin.Abstractions): keeps the regions the app
// monitors (the persistent ones also in the device's storage, as the phone keeps them after the app's process ends)
// and tells the app's listener of a transition when the device enters a zone, or, when the plugin has not been set
// up in this process, tells the app by its broadcast PACKAGE.ACTION_RECEIVE_GEOFENCE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Geofence.Plugin.Abstractions;

namespace Geofence.Plugin.Abstractions
{
    public enum GeofenceTransition { Entered, Exited, Stayed, Unknown }

    public partial class GeofenceCircularRegion
    {
        public GeofenceCircularRegion(string id, double centerLatitude, double centerLongitude, double radius,
            bool notifyOnEntry, bool notifyOnExit, bool notifyOnStay, bool showNotification, bool persistent)
        {
            Id = id;
            Latitude = centerLatitude;
            Longitude = centerLongitude;
            Radius = radius;
            NotifyOnEntry = notifyOnEntry;
            NotifyOnExit = notifyOnExit;
            NotifyOnStay = notifyOnStay;
            ShowNotification = showNotification;
            Persistent = persistent;
        }

        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Radius { get; set; }
        public bool NotifyOnEntry { get; set; }
        public bool NotifyOnExit { get; set; }
        public bool NotifyOnStay { get; set; }
        public bool ShowNotification { get; set; }
        public bool Persistent { get; set; }
    }

    public partial class GeofenceResult
    {
        public string RegionId { get; set; }
        public GeofenceTransition Transition { get; set; }
        public DateTime? LastEnteredTime { get; set; }
    }

    public partial interface IGeofenceListener
    {
        void OnMonitoringStarted(string region);
        void OnMonitoringStopped();
        void OnMonitoringStopped(string identifier);
        void OnError(string error);
        void OnRegionStateChanged(GeofenceResult result);
    }

    public partial interface IGeofence
    {
        IReadOnlyDictionary<string, GeofenceCircularRegion> Regions { get; }
        void StartMonitoring(IList<GeofenceCircularRegion> regions);
        void StopMonitoringAllRegions();
    }
}

namespace Geofence.Plugin
{
    public static partial class CrossGeofence
    {
        static readonly GeofenceImplementation _current = new GeofenceImplementation();

        public static bool IsInitialized { get; private set; }

        public static IGeofenceListener GeofenceListener { get; private set; }

        public static IGeofence Current { get { return _current; } }

        public static void Initialize<T>() where T : IGeofenceListener, new()
        {
            GeofenceListener = new T();
            IsInitialized = true;
        }

        // Device: the phone enters the zone of a monitored region. Tells the listener of an Entered transition
        // and returns true; false when no monitored region has that id. Set up in another process, only the
        // persistent regions are left, and the app hears of them by its broadcast.
        public static bool ReportEntered(string regionId)
        {
            if (GeofenceListener == null)
            {
                if (!GeofenceImplementation.Kept().Contains(regionId))
                    return false;
                var intent = new Intent(ActivityThread.PackageName + ".ACTION_RECEIVE_GEOFENCE");
                intent.PutExtra(Android.Gms.Location.GeofencingEvent.ExtraTransition, Android.Gms.Location.Geofence.GeofenceTransitionEnter);
                intent.PutExtra(Android.Gms.Location.GeofencingEvent.ExtraGeofenceList, regionId);
                ActivityThread.SendBroadcast(intent);
                return true;
            }
            if (!_current.Monitored.ContainsKey(regionId))
                return false;
            GeofenceListener.OnRegionStateChanged(new GeofenceResult
            {
                RegionId = regionId,
                Transition = GeofenceTransition.Entered,
                LastEnteredTime = DateTime.Now
            });
            return true;
        }

        // The app's process ends: what the plugin was set up with in it is gone; the kept regions stay.
        internal static void ProcessEnded()
        {
            _current.Monitored.Clear();
            GeofenceListener = null;
            IsInitialized = false;
        }

        sealed class GeofenceImplementation : IGeofence
        {
            internal readonly Dictionary<string, GeofenceCircularRegion> Monitored = new Dictionary<string, GeofenceCircularRegion>();

            // The ids of the persistent regions, a line each, in the app's data folder.
            static string KeptFile { get { return Path.Combine(ActivityThread.DataDir, "geofences"); } }

            internal static HashSet<string> Kept()
            {
                return File.Exists(KeptFile) ? new HashSet<string>(File.ReadAllLines(KeptFile)) : new HashSet<string>();
            }

            public IReadOnlyDictionary<string, GeofenceCircularRegion> Regions { get { return Monitored; } }

            public void StartMonitoring(IList<GeofenceCircularRegion> regions)
            {
                foreach (var region in regions)
                {
                    Monitored[region.Id] = region;
                    if (GeofenceListener != null)
                        GeofenceListener.OnMonitoringStarted(region.Id);
                }
                File.WriteAllLines(KeptFile, Kept().Union(regions.Where(region => region.Persistent).Select(region => region.Id)));
            }

            public void StopMonitoringAllRegions()
            {
                Monitored.Clear();
                File.Delete(KeptFile);
                if (GeofenceListener != null)
                    GeofenceListener.OnMonitoringStopped();
            }
        }
    }
}

namespace Geofence.Plugin.Service
{
    // Placeholder: the app imports this namespace (StartActivity.cs) but uses nothing from it.
    internal static class NamespacePlaceholder { }
}
