/*
 * Holds one balance record with a fixed Id and Type and a mutable Value, persisted through
 * data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class Balance
    {
        [DataMember]
        public readonly int Id;
        [DataMember]
        public int Value;
        [DataMember]
        public readonly string Type;

        public Balance(int id, int value, string type)
        {
            Id = id;
            Value = value;
            Type = type;
        }
    }
}
