/*
 * Outlet holds the fixed data of one point of sale: id, coordinates, name, address, phones, metro
 * stations and opening hours. Its constructor fills in the name from the address when no name is
 * given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Describes outlet (AKA restaurant, AKA cafe, AKA point, etc.)
    /// </summary>
    [Serializable]
    [DataContract]
    public class Outlet
    {
        [DataMember]
        public readonly int Id;
        [DataMember]
        public readonly double Latitude;
        [DataMember]
        public readonly double Longitude;
        [DataMember]
        public readonly string Name;
        [DataMember]
        public readonly string Address;
        /// <summary>
        /// Phones and MetroStations are stored as the same list references that were passed in and
        /// can be reassigned later; the other fields are readonly.
        /// </summary>
        [DataMember]
        public List<Phone> Phones;
        [DataMember]
        public List<string> MetroStations;
        [DataMember]
        public readonly string OpeningHours;

        public Outlet (int id, double latitude, double longitude, string name, string address, List<Phone> phones,
            List<string> metroStations, string openingHours)
        {
            Id = id;
            Latitude = latitude;
            Longitude = longitude;
            // A null or empty name is replaced by the address, so such an outlet shows its address
            // where the name would appear.
            Name = string.IsNullOrEmpty (name) ? address : name;
            Address = address;
            Phones = phones;
            MetroStations = metroStations;
            OpeningHours = openingHours;
        }

        public override string ToString ()
        {
            // The text includes the name, which is the address when no name was given, followed by
            // the address in parentheses.
            return "Outlet " + Name + " (" + Address + ")";
        }
    }
}
