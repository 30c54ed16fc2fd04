/*
 * Builds the XML body for registering a new client with the external integration server, carrying
 * the phone, first name and surname entered on the registration form.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Network.Requests;

namespace BackendLibrary.Backend.ExternalIntegration.RegisterNewClient
{
    public class RegisterNewClientRequest : Request
    {
        private readonly string _phone;
        private readonly string _name;
        private readonly string _surname;

        public RegisterNewClientRequest(string phone, string name, string surname) : base("register-new-client")
        {
            _phone = phone;
            _name = name;
            _surname = surname;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("phone");
            Writer.WriteCData(_phone);
            Writer.WriteEndElement();
            // Each value is written as CDATA inside its own element, so characters such as < or &
            // in a name reach the server without entity escaping.
            Writer.WriteStartElement("name");
            Writer.WriteCData(_name);
            Writer.WriteEndElement();
            Writer.WriteStartElement("surname");
            Writer.WriteCData(_surname);
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
