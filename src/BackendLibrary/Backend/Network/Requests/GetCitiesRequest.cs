/*
 * Builds the get-cities request body, whose only content is the public id taken from the engine
 * model when Generate runs.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-cities: only the public-id attribute.
    /// </summary>
    public class GetCitiesRequest : Request
    {
        public GetCitiesRequest() : base("get-cities")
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
