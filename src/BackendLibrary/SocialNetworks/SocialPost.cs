using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.SocialNetworks
{
    /// <summary>
    /// A post the user made, sent with the next sync. NetworkName is the short code: "vk", "fb",
    /// "tw" or "odk".
    /// </summary>
    [Serializable]
    [DataContract]
    public class SocialPost
    {
        [DataMember] public readonly string NetworkName;
        [DataMember] public readonly string WallText;
        [DataMember] public readonly long Timestamp;

        public SocialPost(string networkName, string wallText)
        {
            NetworkName = networkName;
            WallText = wallText;
            Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
        }
    }
}
