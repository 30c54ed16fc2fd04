/*
 * Reads the invite-friend promo code and its expiry from the reply's invite-friend-promo-code
 * element into Code and ExpirationTimestamp.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;invite-friend-promo-code code= expiration-timestamp=/&gt;, as in the sync reply.
    /// </summary>
    public class GenerateInviteFriendPromoCodeResponse : Response
    {
        public int Code { get; set; }
        public long ExpirationTimestamp { get; set; }

        public GenerateInviteFriendPromoCodeResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            var promoCodeElement = RootElement.GetElement("invite-friend-promo-code");
            // The code is parsed as a 32-bit integer and the expiry as a 64-bit one; non-numeric
            // text in either throws FormatException.
            Code = Convert.ToInt32(promoCodeElement.GetAttributeValue("code"));
            ExpirationTimestamp = Convert.ToInt64(promoCodeElement.GetAttributeValue("expiration-timestamp"));
        }
    }
}
