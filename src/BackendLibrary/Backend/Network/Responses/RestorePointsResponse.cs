/*
 * Parses a restore points reply: Success comes from the root's success attribute and ResultText
 * from all text inside the root. If the boolean conversion throws, both properties keep their
 * defaults.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class RestorePointsResponse : Response
    {
        public bool Success { get; set;}

        public string ResultText { get; set; }

        public RestorePointsResponse(string response) : base(response) { }

        public override void Parse()
        {
            Success = Convert.ToBoolean(RootElement.GetAttributeValue("success"));
            ResultText = RootElement.Value;
        }
    }
}
