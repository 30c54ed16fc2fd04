/*
 * Builds the change-language request body from the model's public id and selected language id;
 * both values are read from the engine when Generate runs, not at construction.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for change-language: public-id and the selected language-id attributes.
    /// </summary>
    public class ChangeLanguageRequest : Request
    {
        public ChangeLanguageRequest() : base("change-language")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteAttributeString("language-id", Engine.Instance.Model.SelectedLanguageId.ToString());
            EndRequest();
        }
    }
}
