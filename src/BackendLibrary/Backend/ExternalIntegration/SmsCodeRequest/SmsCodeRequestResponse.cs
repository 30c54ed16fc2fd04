/*
 * Parses the reply to an SMS code request: Result comes from the root's result attribute, and
 * Message holds the optional message text, or an empty string when that element is absent.
 */
using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest
{
    public class SmsCodeRequestResponse : Response
    {
        public bool Result { get; set; }
        public string Message { get; set; }

        public SmsCodeRequestResponse(string responseString) : base(responseString)
        {
        }

        public override void Parse()
        {
            Result = Convert.ToBoolean(RootElement.GetAttributeValueTag("result"));
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }
    }
}
