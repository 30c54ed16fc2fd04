using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-i18n: only the public-id attribute; the server answers in the client's language.
    /// </summary>
    public class GetI18NRequest : Request
    {
        public GetI18NRequest() : base("get-i18n")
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
