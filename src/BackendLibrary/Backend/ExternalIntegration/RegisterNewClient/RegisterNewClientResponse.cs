/*
 * Parses the registration reply: Accepted comes from the root's accepted attribute, and Message
 * holds optional text that is shown when registration is refused.
 */
using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.ExternalIntegration.RegisterNewClient
{
    public class RegisterNewClientResponse : Response
    {
        public bool Accepted { get; set; }
        public string Message { get; set; }

        public RegisterNewClientResponse(string responseString) : base(responseString)
        {
        }

        public override void Parse()
        {
            Accepted = Convert.ToBoolean(RootElement.GetAttributeValueTag("accepted"));
            // A missing message element yields an empty string, never null.
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }
    }
}
