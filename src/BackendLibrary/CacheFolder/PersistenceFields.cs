/*
 * Holds user settings written as XML by DataContractSerializer. That serializer does not run this
 * constructor or field initializers when reading, so loaded values come only from the file, and
 * members absent from it keep type defaults.
 */
using System;
using System.Runtime.Serialization;
using TorriDor.Configuration;

namespace BackendLibrary.CacheFolder
{
    [Serializable, DataContract]
    public class PersistenceFields
    {
        public PersistenceFields()
        {
            PartnerId = Configuration.PartnerId;
            ServerUrl = Configuration.ServerUrl;

            SelectedCityId = 0;
            SelectedLanguageId = 0;
        }

        [DataMember]
        public int PartnerId { get; set; }

        [DataMember]
        public string ServerUrl { get; set; }

        [DataMember]
        public bool WPCanUseGeolocation = true;

        [DataMember]
        public int SelectedCityId { get; set; }

        [DataMember]
        public int SelectedLanguageId { get; set; }
    }
}
