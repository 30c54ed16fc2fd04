/*
 * Shared base that holds a hint's text and an optional image file name, which the numbered
 * subclasses fill in.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class HintText
    {
        [DataMember]
        public string Value;

        [DataMember]
        public string ImageName;
    }
}
