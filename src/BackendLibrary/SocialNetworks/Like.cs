using System;
using System.Runtime.Serialization;

namespace BackendLibrary.SocialNetworks
{
    /// <summary>
    /// The user's like of (or membership in) the group or page of one card. IsLiked ones are sent
    /// with the sync; NeedToCheckLike ones are checked again when the application resumes.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Like
    {
        [DataMember] public readonly int CardId;
        [DataMember] public readonly string GroupOrPageId;
        [DataMember] public bool IsLiked;
        [DataMember] public bool NeedToCheckLike;

        public Like(int cardId, string groupOrPageId, bool isLiked, bool needToCheckLike)
        {
            CardId = cardId;
            GroupOrPageId = groupOrPageId;
            IsLiked = isLiked;
            NeedToCheckLike = needToCheckLike;
        }
    }
}
