/*
 * Builds the restore-account request body; the two contact values are captured at construction,
 * while the public id is read from the engine model when Generate runs.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for restore-account: public-id attribute, then the email and the phone as CDATA, each
    /// only when given.
    /// </summary>
    public class RestoreAccountRequest : Request
    {
        private readonly string _email;
        private readonly string _phone;

        public RestoreAccountRequest(string email, string phone) : base("restore-account")
        {
            _email = email;
            _phone = phone;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            // Null and empty are treated alike; when both values are missing, the body carries
            // only the public id.
            if (!string.IsNullOrEmpty(_email))
            {
                Writer.WriteStartElement("email");
                Writer.WriteCData(_email);
                Writer.WriteEndElement();
            }
            // Phone always follows email when both are present.
            if (!string.IsNullOrEmpty(_phone))
            {
                Writer.WriteStartElement("phone");
                Writer.WriteCData(_phone);
                Writer.WriteEndElement();
            }
            EndRequest();
        }
    }
}
