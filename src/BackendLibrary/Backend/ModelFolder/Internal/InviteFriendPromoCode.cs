/*
 * Stores an invite-a-friend promo code as an integer, together with a long expiration timestamp.
 * Both are writable properties.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
	public class InviteFriendPromoCode
	{
        [DataMember]
		public int Code { get; set; }
        [DataMember]
        public long ExpirationTimestamp { get; set; }

        public InviteFriendPromoCode(int code, long expirationTimestamp) {
            Code = code;
            ExpirationTimestamp = expirationTimestamp;
        }
	}
}
