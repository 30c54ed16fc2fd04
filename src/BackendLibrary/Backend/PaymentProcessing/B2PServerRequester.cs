/*
 * Sends a card purchase to the payment gateway's webapi/Purchase endpoint as a form-encoded POST
 * and reduces the reply to a single string. Both public entry points forward to DoRequest. One
 * pays with a stored card token; the other sends raw card details and asks the gateway for a
 * token. The caller receives the response body on HTTP 200, SuccessString for a recognised
 * redirect, ErrorStatusCode for any status other than 200 or 302, or null when a 302 is not
 * recognised or the call throws, so callers must tell all four outcomes apart.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;
using TorriDor;
using RestSharp;
using System.Net;
using System.Linq;
using System.Globalization;

namespace BackendLibrary.Backend.PaymentProcessing
{
    public class B2PServerRequester
    {
        public const string SuccessString = "SUCCESS";
        public const string ErrorStatusCode = "ERROR_STATUS_CODE";

        private const string HostDebug = "https://test.best2pay.net/";
        private const string HostRelease = "https://pay.best2pay.net/";

        public static async Task<string> DoRequestWith3DSCard(int sector, int orderId, decimal amount, decimal fee, int currency, string signature, string cvc, string token)
        {
            string result = await DoRequest(
                true,
                sector,
                orderId,
                amount,
                fee,
                currency,
                signature,
                cvc,
                token: token);
            return result;
        }

        public static async Task<string> DoRequestWithUnknownCard(int sector, int orderId, decimal amount, decimal fee, int currency, string signature, string cvc, string pan, string name, int month, int year)
        {
            string result = await DoRequest(
                false,
                sector,
                orderId,
                amount,
                fee,
                currency,
                signature,
                cvc,
                pan,
                name,
                month,
                year);

            return result;
        }

        /// <summary>
        /// Both entry points share this method. knownCard picks the body layout, and in the token
        /// case the optional card fields keep their empty or zero defaults. Neither public method
        /// passes timeoutMs, so every call waits up to 90000 ms (90 s).
        /// </summary>
        private static async Task<string> DoRequest(bool knownCard, int sector, int orderId, decimal amount, decimal fee, int currency, string signature, string cvc, string pan = "", string name = "", int month = 0, int year = 0, string token = "", int timeoutMs = 90000)
        {
            // The setting LP_BEST2PAY_URL names the gateway's host; unset, the release host is used only
            // when the stored server URL maps to the release server, and every other value goes to the test host.
            var url = (System.Environment.GetEnvironmentVariable("LP_BEST2PAY_URL") ?? (Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl) == Server.RELEASE_SERVER ? HostRelease : HostDebug)) + "webapi/Purchase";

            Method method = Method.POST;
            var client = new RestClient
            {
                BaseUrl = new Uri(url),
                Timeout = timeoutMs
            };
            // This removes the client's registered content deserializers. Only response.Content is
            // read below, as raw text, so nothing here depends on them.
            client.ClearHandlers();
            client.FollowRedirects = false; // we need to catch the 302 response

            var request = new RestRequest
                {
                    Method = method,
                };

            try
            {
                request.Parameters.Clear();
                // The timeout is set on the client and again on the request, both to the same
                // timeoutMs.
                request.Timeout = timeoutMs;
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddHeader("Accept", "application/xml,application/xhtml+xml,text/html;q=0.9,text/plain;q=0.8,image/png,*/*;q=0.5");

                string body = "";
                // The token path sends only cvc and token. The raw-card path adds get_token=1 plus
                // pan, name, month and year, and sends no token, so the two bodies are not
                // interchangeable.
                if (knownCard)
                {
                    // InvariantCulture keeps decimals dot-separated whatever the device locale, so
                    // amount 150.5m is written as 150.5 rather than 150,5. Ints go out unpadded,
                    // so month 3 is sent as 3.
                    body = string.Format(CultureInfo.InvariantCulture, "sector={0}&id={1}&action=pay&amount={2}&currency={3}&cvc={4}&token={5}&signature={6}&fee={7}",
                                         sector,
                                         orderId,
                                         amount,
                                         currency,
                                         FormValue(cvc),
                                         FormValue(token),
                                         FormValue(signature),
                                         fee);
                }
                else
                {
                    body = string.Format(CultureInfo.InvariantCulture, "sector={0}&id={1}&get_token=1&action=pay&amount={2}&currency={3}&pan={4}&name={5}&cvc={6}&month={7}&year={8}&signature={9}&fee={10}",
                                         sector,
                                         orderId,
                                         amount,
                                         currency,
                                         FormValue(pan),
                                         FormValue(name),
                                         FormValue(cvc),
                                         month,
                                         year,
                                         FormValue(signature),
                                         fee);
                }
                // The hand-built string becomes the raw request body, so the escaping done by
                // FormValue is the only encoding the string fields get.
                request.AddParameter("application/x-www-form-urlencoded", body, ParameterType.RequestBody);

                var response = await AbstractSimpleServerRequester.LpExecuteTaskAsyncMethod(client, request);
                // Only 200 and 302 are handled specially; 301, 303, 307 and every other code fall
                // to the else branch and return ErrorStatusCode.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return response.Content;
                }
                else if (response.StatusCode == HttpStatusCode.Redirect)
                {
                    // Success is judged only by the redirect target. A 302 with no Location
                    // header, or one pointing elsewhere, leaves this branch without returning.
                    var locationHeader = response.Headers.FirstOrDefault(parameter => parameter.Name == "Location");
                    if (locationHeader != null && locationHeader.Value.ToString().Contains("syvetor.com"))
                    {
                        return SuccessString;
                    }
                }
                else
                {
                    return ErrorStatusCode;
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_E("Cannot connect with b2p", ex);
                return null;
            }

            // Only the unmatched 302 case reaches this line, and the caller sees it as null, the
            // same as a connection failure.
            return null;
        }

        /// <summary>
        /// Null becomes an empty value and anything else is percent-encoded, so "A B&amp;C" becomes
        /// "A%20B%26C" and cannot break the &amp; and = structure of the body.
        /// </summary>
        private static string FormValue(string value)
        {
            return value == null ? "" : Uri.EscapeDataString(value);
        }
    }
}
