/*
 * Copies the token CDATA from the reply root into Token, with no conversion or validation.
 */
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// {token}, null when absent.
    /// </summary>
    public class GetBest2PayTokenResponse : Response
    {
        public string Token { get; set; }

        public GetBest2PayTokenResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            Token = RootElement.GetCData("token");
        }
    }
}
