/*
 * Stores a city's Id and Name for data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class City
    {
        [DataMember]
        public readonly int Id;
        [DataMember]
        public readonly string Name;

        public City(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Id 3 with Name "North" gives "City (North, 3)".
        /// </summary>
        public override string ToString()
        {
            return "City (" + Name + ", " + Id + ")";
        }
    }
}
