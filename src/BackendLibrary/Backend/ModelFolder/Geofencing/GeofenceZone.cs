/*
 * Holds one serializable geofence zone: a latitude and longitude point, an integer Id and an
 * integer Radius. All four values are set by the constructor and stay publicly writable.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Geofencing
{
    [Serializable]
    [DataContract]
    public class GeofenceZone
    {
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public double Longitude { get; set; }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int Radius { get; set; }

        public GeofenceZone(double latitude, double longitude, int id, int radius)
        {
            Latitude = latitude;
            Longitude = longitude;
            Id = id;
            Radius = radius;
        }
    }
}
