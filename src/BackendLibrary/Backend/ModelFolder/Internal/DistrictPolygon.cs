/*
 * Wraps the ordered point list that makes up one district outline as a serializable, readonly
 * field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
	[Serializable]
	[DataContract]
	public class DistrictPolygon
    {
        [DataMember]
        public readonly List<DistrictPolygonPoint> DistrictPolygonPoints;

        public DistrictPolygon(List<DistrictPolygonPoint> districtPolygonPoints)
        {
            // The list is stored as given, and null is not replaced here.
            DistrictPolygonPoints = districtPolygonPoints;
        }
    }
}
