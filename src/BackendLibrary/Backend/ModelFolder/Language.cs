/*
 * Serializable pair of a language id and a display name; for id 1 named English, ToString gives
 * "Language (English, 1)".
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable, DataContract]
    public class Language
    {
        [DataMember]
        public readonly int Id;
        [DataMember]
        public readonly string Name;

        public Language(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public override string ToString()
        {
            return "Language (" + this.Name + ", " + this.Id + ")";
        }
    }
}
