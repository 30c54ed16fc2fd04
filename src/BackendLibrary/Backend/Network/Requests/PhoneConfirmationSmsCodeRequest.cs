/*
 * Builds the request-phone-confirmation-sms-code body: the phone string passed to the constructor
 * is written unchanged in a phone element, after the public id attribute taken from the engine
 * model.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for request-phone-confirmation-sms-code: public-id attribute, then the phone as CDATA.
    /// </summary>
    public class PhoneConfirmationSmsCodeRequest : Request
    {
        private readonly string _phone;

        public PhoneConfirmationSmsCodeRequest(string phone) : base("request-phone-confirmation-sms-code")
        {
            _phone = phone;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("phone");
            Writer.WriteCData(_phone);
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
