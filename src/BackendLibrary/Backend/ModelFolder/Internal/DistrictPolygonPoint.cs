/*
 * Holds one readonly polygon vertex: latitude, longitude and an integer Ordinal. Nothing in this
 * class orders points by Ordinal. Any ordering is left to whoever reads the list.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
	[Serializable]
	[DataContract]
	public class DistrictPolygonPoint
    {
        [DataMember]
        public readonly double Latitude;
        [DataMember]
        public readonly double Longitude;
        [DataMember]
        public readonly int Ordinal;

        public DistrictPolygonPoint (double latitude, double longitude, int ordinal) {
            Latitude = latitude;
            Longitude = longitude;
            Ordinal = ordinal;
        }
    }
}
