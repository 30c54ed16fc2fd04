/*
 * Posts a request string to the processing server under API/1.0/{type} through the inherited
 * SendPostRequest, and returns the reply only when it is a string containing waitingType; any
 * other result gives null, and a string without that marker is also logged.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using System.Threading.Tasks;

namespace BackendLibrary.Backend.PaymentProcessing
{
    public class PPServerRequester : AbstractSimpleServerRequester
    {
        public static async Task<string> SendPostRequest(string request, string type, string waitingType)
        {
            // The address is joined directly before API, so PPServerAddress has to end with a
            // slash.
            var result = await SendPostRequest($"{Engine.Instance.Model.PPServerAddress}API/1.0" + "/" + type, type, request, "PPServerRequester"); 

            if (!(result is string))
            {
                return null;
            }

            if ((result as string).Contains(waitingType))
            {
                return result as string;
            }

            LpLogger.LOG_E("Error type response from PPS: " + result);

            return null;
        }
    }
}
