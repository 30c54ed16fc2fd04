/*
 * Reads the server's reply to a client existence check and exposes whether the phone number was
 * found, as a boolean taken from the root element's found attribute.
 */
using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.ExternalIntegration.CheckClientExistence
{
    public class CheckClientExistenceResponse : Response
    {
        public bool Found { get; set; }

        public CheckClientExistenceResponse(string responseString) : base(responseString)
        {
        }

        public override void Parse()
        {
            Found = Convert.ToBoolean(RootElement.GetAttributeValueTag("found"));
        }
    }
}
