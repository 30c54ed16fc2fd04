/*
 * Builds the get-personal-url-token request body: the token type is fixed when the request is
 * constructed and is written verbatim as an attribute next to the public id, which is read at
 * generation time.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-personal-url-token: public-id and token-type attributes.
    /// </summary>
    public class GetPersonalUrlTokenRequest : Request
    {
        private readonly string _tokenType;

        public GetPersonalUrlTokenRequest(string tokenType) : base("get-personal-url-token")
        {
            _tokenType = tokenType;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteAttributeString("token-type", _tokenType);
            EndRequest();
        }
    }
}
