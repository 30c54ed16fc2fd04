/*
 * Builds the token request body; it carries nothing but the public id, which is read from the
 * engine model each time Generate is called.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-best2pay-token: only the public-id attribute.
    /// </summary>
    public class GetBest2PayTokenRequest : Request
    {
        public GetBest2PayTokenRequest() : base("get-best2pay-token")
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
