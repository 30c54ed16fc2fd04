/*
 * A social-following card for an Instagram account. It adds a serialized page id to the base card
 * and builds the profile address by appending the base Link to the Instagram site root.
 */
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using Newtonsoft.Json;

namespace ModelFolder.Cards.Coupons
{
    /// <summary>
    /// Если клиент Следит в инстаграмме
    /// </summary>
    [System.Serializable, DataContract]
    public class FollowInstagramCard : SocialFollowingCard
    {
        [DataMember]
        public readonly string PageId;

        /// <summary>
        /// With Link "name", FullLink is the site root followed by "name"; a null Link yields just
        /// the root.
        /// </summary>
        public string FullLink
        {
            get
            {
                return "https://www.instagram.com/" + Link;
            }
        }

        public FollowInstagramCard(int id, long version, string previewText, long priority, string successMessage,
            string link, string pageId, int sectionId, string imageUrl) : base(id, version, previewText,
            priority, successMessage, link, sectionId, imageUrl)
        {
            PageId = pageId;
        }
    }
}
