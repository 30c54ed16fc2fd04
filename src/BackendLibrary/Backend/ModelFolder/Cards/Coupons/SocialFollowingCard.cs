/*
 * Abstract base for coupon cards about social following. It holds a success message and a link
 * that are set once in the constructor and serialized as data members. The short description and
 * offer details passed to Coupon are null.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using BackendLibrary.Backend.Utils;
using Org.Json;
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public abstract class SocialFollowingCard : Coupon
    {
        [DataMember]
        public readonly String SuccessMessage;
        [DataMember]
        public readonly String Link;

        public SocialFollowingCard(int id, long version, string previewText, long priority, String successMessage, string link, int sectionId, string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            SuccessMessage = successMessage;
            Link = link;
        }

        /// <summary>
        /// Unlike the concrete cards, it writes no type-name line; it appends the base text, then
        /// the success message and the link.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append(base.ToString());

            sb.AppendLine(" - successMessage: " + SuccessMessage);
            sb.AppendLine(" - link: " + Link);

            return sb.ToString();
        }
    }
}
