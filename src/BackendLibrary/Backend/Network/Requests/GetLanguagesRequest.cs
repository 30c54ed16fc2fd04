/*
 * Builds the get-languages request body, which holds only the public id read from the engine model
 * at the time Generate is called.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-languages: only the public-id attribute.
    /// </summary>
    public class GetLanguagesRequest : Request
    {
        public GetLanguagesRequest() : base("get-languages")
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
