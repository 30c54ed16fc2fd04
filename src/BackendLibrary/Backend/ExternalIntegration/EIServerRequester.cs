/*
 * Posts a request to the external integration server and sorts the reply into the three outcomes
 * callers check in order: null when no string came back, the reply itself when it mentions the
 * request type, or the ERROR constant after logging.
 */
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.ExternalIntegration
{
    public class EIServerRequester : AbstractSimpleServerRequester
    {
        public const string ERROR = "ERROR";

        public static async Task<string> SendPostRequest(string request, string type)
        {
            var response = await AbstractSimpleServerRequester.SendPostRequest($"{Engine.Instance.Model.PartnerInfo.ExternalIntegration.ServerUrl}/1.0/{type}", type, request, "EIServerRequester",
                50000, 1, false, false);
            if (!(response is string))
                return null;

            var responseString = response as string;
            if (responseString.Contains(type))
                return responseString;

            LpLogger.LOG_E("Error type response from EIS: " + response, null, null);
            return ERROR;
        }
    }
}
