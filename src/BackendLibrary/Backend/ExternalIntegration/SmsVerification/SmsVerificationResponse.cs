/*
 * Parses the verification reply: Accepted reports whether the code was accepted, read from the
 * root's accepted attribute, and Message holds optional text, or an empty string when the server
 * sends no message element.
 */
using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.ExternalIntegration.SmsVerification
{
    public class SmsVerificationResponse : Response
    {
        public bool Accepted { get; set; }
        public string Message { get; set; }

        public SmsVerificationResponse(string responseString) : base(responseString)
        {
        }

        public override void Parse()
        {
            Accepted = Convert.ToBoolean(RootElement.GetAttributeValueTag("accepted"));
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }
    }
}
