/*
 * Builds the generate-invite-friend-promo-code request body, which carries only the model's public
 * id, read from the engine at the moment Generate runs.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for generate-invite-friend-promo-code: only the public-id attribute.
    /// </summary>
    public class GenerateInviteFriendPromoCodeRequest : Request
    {
        public GenerateInviteFriendPromoCodeRequest() : base("generate-invite-friend-promo-code")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            EndRequest();
        }
    }
}
