/*
 * Reads an optional token and URL from the response's CDATA children. Each property is assigned
 * only when its element is present, so a fresh response leaves a missing one null.
 */
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GetPersonalUrlTokenResponse : Response
    {
        public string Token { get; set; }
        public string Url { get; set; }

        public GetPersonalUrlTokenResponse(string response)
            : base(response)
        {
        }


        public override void Parse()
        {
            if (RootElement.Contains("token"))
            {
                Token = RootElement.GetCData("token");
            }
            if (RootElement.Contains("url"))
            {
                Url = RootElement.GetCData("url");
            }
        }
    }
}
