/*
 * Builds the get-partner-info request body, which holds only the public id read from the engine
 * model at the time Generate is called.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-partner-info: only the public-id attribute.
    /// </summary>
    public class GetPartnerInfoRequest : Request
    {
        public GetPartnerInfoRequest() : base("get-partner-info")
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
