/*
 * Serializable description of an update: its type, version text, build number and the URL to get
 * it from; the constructor only stores these four values.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class UpdateInfo
    {
        [DataMember]
        public UpdateType UpdateType;

        [DataMember]
        public string UpdateVersion;

        [DataMember]
        public int UpdateBuild;

        [DataMember]
        public string UpdateUrl;

        public UpdateInfo(UpdateType updateType, string updateVersion, int updateBuild, string updateUrl)
        {
            this.UpdateType = updateType;
            this.UpdateVersion = updateVersion;
            this.UpdateBuild = updateBuild;
            this.UpdateUrl = updateUrl;
        }
    }
}
