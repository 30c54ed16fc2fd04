using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Root @public-id and @client-id of the client in the chosen city.
    /// </summary>
    public class ChangeCityResponse : Response
    {
        public int PublicId { get; set; }
        public string ClientId { get; set; }

        public ChangeCityResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            PublicId = Convert.ToInt32(RootElement.GetAttributeValue("public-id"));
            ClientId = RootElement.GetAttributeValue("client-id");
        }
    }
}
