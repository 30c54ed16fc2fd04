using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for confirm-phone: public-id attribute, then the entered code in a value attribute.
    /// </summary>
    public class ConfirmPhoneRequest : Request
    {
        private readonly string _code;

        public ConfirmPhoneRequest(string code) : base("confirm-phone")
        {
            _code = code;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("sms-code");
            Writer.WriteAttributeString("value", _code);
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
