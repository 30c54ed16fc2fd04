/*
 * Reads a geofence sync reply into a Version number and a list of zones, each built from id,
 * radius, lat and lon attributes. Zones are parsed one at a time, so a bad zone is logged as a
 * warning and skipped while the rest still load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BackendLibrary.LogFolder;
using System.Globalization;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SyncGeofencesResponse : Response
    {

        public long Version { get; set; }
        public List<GeofenceZone> GeofenceZones { get; set; }


        public SyncGeofencesResponse (string response) : base (response)
        {
        }

        public override void Parse ()
        {
            // Version is read before the list is created and outside any try, so if it fails the
            // base constructor swallows the error and GeofenceZones stays null rather than empty.
            Version = Convert.ToInt64 (RootElement.GetAttributeValueTag ("version"));
            GeofenceZones = new List<GeofenceZone> ();
            List<XElement> geofences = RootElement.GetElementsList ("geofences", "geofence");
            foreach (XElement geofence in geofences) {
                try {
                    int id = Convert.ToInt32 (geofence.GetAttributeValue ("id"));
                    int radius = Convert.ToInt32 (geofence.GetAttributeValue ("radius"));
                    // The en-US culture fixes the dot as the decimal separator, so "48.85" parses
                    // as 48.85 on any device locale.
                    double lat = Convert.ToDouble (geofence.GetAttributeValue ("lat"), new CultureInfo ("en-US"));
                    double lon = Convert.ToDouble (geofence.GetAttributeValue ("lon"), new CultureInfo ("en-US"));
                    this.GeofenceZones.Add (new GeofenceZone (lat, lon, id, radius));
                } catch (Exception ex) {
                    LpLogger.LOG_W ("Cannot parse geofence: " + geofence.GetAttributeValue ("id"), ex);
                }
            }
        }
    }
}
