/*
 * Builds the get-digital-code-for-qrcode request body: the QR string given to the constructor is
 * kept as it is and written inside a qr-code element, after the public id attribute.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for get-digital-code-for-qrcode: public-id attribute, then the QR string as CDATA.
    /// </summary>
    public class GetDigitalCodeForQrCodeRequest : Request
    {
        private readonly string _qrString;

        public GetDigitalCodeForQrCodeRequest(string qrString) : base("get-digital-code-for-qrcode")
        {
            _qrString = qrString;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("qr-code");
            // CDATA keeps the scanned text's characters as they are, so characters such as & or <
            // are not turned into markup escapes.
            Writer.WriteCData(_qrString);
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
