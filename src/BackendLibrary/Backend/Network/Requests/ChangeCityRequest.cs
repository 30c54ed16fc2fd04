/*
 * Builds the change-city request body from the model's public id and selected city id, both read
 * from the engine when Generate runs rather than when the request is constructed.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for change-city: public-id and the selected city-id attributes.
    /// </summary>
    public class ChangeCityRequest : Request
    {
        public ChangeCityRequest() : base("change-city")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteAttributeString("city-id", Engine.Instance.Model.SelectedCityId.ToString());
            EndRequest();
        }
    }
}
