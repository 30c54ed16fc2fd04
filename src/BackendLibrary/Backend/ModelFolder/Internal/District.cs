/*
 * Holds a district with an id, a name, a float priority and the polygons that outline it. All
 * fields are readonly after construction. Districts sort by ascending priority, and a negative
 * priority marks a featured district, so featured districts sort ahead of the rest.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
	public class District
    {
        [DataMember]
        public readonly int Id;
        [DataMember]
        public readonly string Name;
        [DataMember]
        public readonly float Priority;
        [DataMember]
        public readonly List<DistrictPolygon> Polygons;

        public District(int id, string name, float priority, List<DistrictPolygon> polygons = null)
        {
            Id = id;
            Name = name;
			Priority = priority;
            // A missing polygon list becomes an empty list, so Polygons is never null for callers.
            Polygons = polygons ?? new List<DistrictPolygon>();
        }

		public bool IsFeaturedDistrict()
		{
			// Zero is not featured. Only strictly negative priorities count.
			return Priority < 0;
		}

		public override string ToString()
		{
			return "District (" + Name + ", " + Id + ")";
		}

		/// <summary>
		/// Ascending order, unlike the descending comparators on the other model classes. For -1
		/// and 2 it returns -1, so the featured district (-1) comes first.
		/// </summary>
		public static int PriorityComparator(District first, District second)
		{
			if (first.Priority != second.Priority)
			{
				return first.Priority < second.Priority ? -1 : 1;
			}
			return 0;
		}
    }
}
