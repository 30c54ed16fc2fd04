/*
 * Sends HTTP requests through RestSharp and reports failures as return values rather than
 * exceptions at the lowest level. DoRequestAndGetResponce yields one of several kinds of result:
 * an Exception, an HttpStatusCode, gzip-decoded bytes for GET, or decrypted or plain content for
 * POST. SendPostRequest and SendGetRequest sort that result by its runtime type and set the shared
 * Engine.NetworkState to NormalConnection on success. The POST path hands exceptions back as
 * values, while the GET path rethrows them. LpExecuteTaskAsyncMethod turns RestSharp's
 * callback-based ExecuteAsync into an awaitable Task, and the remaining helpers classify response
 * bodies and image bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Utils;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using RestSharp;
using Method = RestSharp.Method;

namespace BackendLibrary.Backend.EngineFolder
{
    public abstract class AbstractSimpleServerRequester
    {
        /// <summary>
        /// The result type tells the caller what happened: an Exception for offline, transport or
        /// captive-portal failures, an HttpStatusCode for any non-200 status, a byte[] for GET, and
        /// for POST either Crypto.Decrypt's result or response.Content. The encrypt and decrypt
        /// flags only affect POST, and request is ignored for GET.
        /// </summary>
        internal static async Task<object> DoRequestAndGetResponce(string uri, Method httpMethod, string request,
            int timeoutMs, string serverName, bool needToEncryptRequest = true, bool needToDecryptResponse = true,
		    bool requestFromBackground = false)
        {
            try
            {
				// Background requests skip the connectivity check. For other requests, when both
				// cellular data and Wi-Fi are disabled, an LpNetworkTurnedOffException is
				// returned, not thrown, so callers handle it like a transport failure.
				if (!requestFromBackground)
				{
	                var cellularEnabled = LpBackend.Instance.PlatformConfiguration.IsCellularDataEnabled();
	                var wifiEnabled = LpBackend.Instance.PlatformConfiguration.IsWiFiEnabled();
	                if (!cellularEnabled && !wifiEnabled)
	                    return new LpNetworkTurnedOffException("Cant do request because of no connection, server: " + serverName);
				}

                var client = new RestClient
                {
                    BaseUrl = new Uri(uri),
                    Timeout = timeoutMs
                };
                // The body is read directly from RawBytes and Content, so RestSharp's
                // deserialization handlers are not needed.
                client.ClearHandlers();
                client.FollowRedirects = true;
                var restRequest = new RestRequest {Method = httpMethod};
                // The reply is later checked with Gzip.IsGzipped and decompressed by hand, so both
                // compressed and plain bodies are accepted.
                restRequest.AddHeader("Accept-Encoding", "gzip");
                restRequest.Timeout = timeoutMs;
                
                // Only POST gets a body; the else below belongs to the inner needToEncryptRequest
                // test, not to this method check.
                if (httpMethod == Method.POST) // Post
                    if (needToEncryptRequest)
                    {
                        // Encrypted bodies go out as application/octet-stream with a Content-Type
                        // header of gzip; unencrypted ones go out as XML.
                        string encodedRequest = Crypto.Encrypt(request);
                        restRequest.AddParameter("application/octet-stream", encodedRequest, ParameterType.RequestBody);
                        restRequest.AddHeader("Content-Type", "gzip");
                    }
                    else
                    {
                        restRequest.AddParameter("application/xml", request, ParameterType.RequestBody);
                        restRequest.AddHeader("Content-Type", "application/xml");
                    }

	            
	                try
	                {
		                // A fault set by LpExecuteTaskAsyncMethod surfaces here as an exception
		                // from await and lands in the outer catch.
		                var response = await LpExecuteTaskAsyncMethod(client, restRequest);
		                if (response.ErrorException != null)
		                    return response.ErrorException;
		                // Any status other than 200, including other 2xx codes such as 204, is
		                // logged and returned as the HttpStatusCode value.
		                if (response.StatusCode != HttpStatusCode.OK)
		                {
		                    LpLogger.LOG_W(
			                    "Not OK status code from server: " + serverName + " " + response.StatusCode);
		                    return response.StatusCode;
		                }

		                byte[] bytesFromResponse = response.RawBytes;

		                if (Gzip.IsGzipped(bytesFromResponse))
		                    bytesFromResponse = Gzip.Decompress(bytesFromResponse);

		                var responseObject = (object) bytesFromResponse;

		                // An HTML body on a POST received over Wi-Fi is taken as a captive portal
		                // page. The body is lower-cased before the test. The throw is caught by
		                // the outer catch, which returns the exception without the unknown-error
		                // log line.
		                if (httpMethod == Method.POST)
		                {
		                    if (IsHtmlDocumentForPOST(response.Content.ToLower()) &&
		                        LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi())
		                        throw new LpWiFiCaptivePortalException("Html response for POST and connected via WiFi");

		                    if (needToDecryptResponse)
		                        return Crypto.Decrypt(responseObject as byte[]);
		                    return response.Content;
		                }
						
		                return responseObject;
	                }
	                catch (AggregateException aggregateException)
	                {
		                // Unwraps the AggregateException so that the message matching below sees
		                // the underlying error's text.
		                throw aggregateException.InnerException;
	                }
            }
            catch (Exception ex)
            {
                // Known transport failures are recognised by substrings of the message text, so
                // this depends on the exact wording of the HTTP stack, and they are logged
                // briefly. Other exceptions are logged with their details, except captive-portal
                // detections. In both cases this catch returns the exception.
                if (ex.Message.Contains("Error getting response stream") ||
					ex.Message.Contains("Error: ConnectFailure (Connection refused)") ||
					 ex.Message.Contains("Corrupted data ReadInternal") ||
                    ex.Message.Contains("Error writing request") ||
                    ex.Message.Contains("The request timed-out.") ||
					ex.Message.Contains("Error: ConnectFailure (Access denied)") ||
					ex.Message.Contains("Error: ConnectFailure (Network is unreachable)") ||
					ex.Message.Contains("Error: SendFailure (Error writing headers)") ||
					ex.Message.Contains("Error: SendFailure (Cannot access a disposed object.") ||
					ex.Message.Contains("The operation has timed out.") ||
					ex.Message.Contains("Cannot access a disposed object.") ||
					ex.Message.Contains("Error: NameResolutionFailure") ||
					ex.Message.Contains("Error: ReceiveFailure") ||
					ex.Message.Contains("Error: ConnectFailure")
				)
                {
	                LpLogger.LOG_W("Connection error from server: " + serverName + ", error: " + ex.Message);
                    return ex;
                }

	            if (!(ex is LpWiFiCaptivePortalException))
		            LpLogger.LOG_W("Unknown network error from server: " + serverName, ex);
				
                return ex;
            }
        }
		
        /// <summary>
        /// Returns on the first attempt when the result is a string, an Exception or an
        /// HttpStatusCode. The loop repeats only for any other result, up to repeatCount times. It
        /// returns null if no attempt matched, or if repeatCount is 0 or less.
        /// </summary>
        internal static async Task<object> SendPostRequest(string serverUrl, string requestType, string request, string serverName, int timeout = 50000, int repeatCount = 1, bool useEncryption = true
			, bool requestFromBackground = false)
        {
            for (var i = 0; i < repeatCount; ++i)
            {
                // Response decryption follows useEncryption, except for serverName
                // "ServerRequester", where it is on for every requestType but "log". Example:
                // ServerRequester, "log", useEncryption true sends an encrypted request but
                // returns the reply text undecrypted.
                var response = await DoRequestAndGetResponce(serverUrl, Method.POST, request, timeout, 
					serverName: serverName, needToEncryptRequest: useEncryption, 
					needToDecryptResponse: serverName == "ServerRequester" ? requestType != "log" : useEncryption, requestFromBackground: requestFromBackground);

                if (response is string)
                {
                    Engine.NetworkState = Network.NetworkState.NormalConnection;
                    return response as string;
                }

                if (response is Exception)
                {
                    return response as Exception;
                }

                if (response is HttpStatusCode)
                {
                    LogFolder.LpLogger.LOG_W("Error HttpStatusCode from server: " + serverName + " on request with type: " + requestType + ". Code: " + (HttpStatusCode)response);
                    return (HttpStatusCode)response;
                }
            }
            return null;
        }

        /// <summary>
        /// request is appended to serverUrl as is, so it must already carry any path or query
        /// separators. Unlike SendPostRequest, exceptions returned by DoRequestAndGetResponce are
        /// rethrown to the caller here.
        /// </summary>
        public static async Task<object> SendGetRequest(string serverUrl, string requestType, string request, string serverName, int timeoutMs = 30000)
        {
	        var twitterResponce = await DoRequestAndGetResponce(serverUrl + request, Method.GET, null, timeoutMs, serverName);

            if (twitterResponce is byte[])
            {
                Engine.NetworkState = Network.NetworkState.NormalConnection;
                return twitterResponce as byte[];
            }
            if (twitterResponce is Exception)
                throw twitterResponce as Exception;

            if (twitterResponce is HttpStatusCode)
            {
                LogFolder.LpLogger.LOG_W("Error HttpStatusCode from server: " + serverName + " on request with type: " + requestType + ". Code: " + (HttpStatusCode)twitterResponce);
                return (HttpStatusCode)twitterResponce;
            }

            return null;
        }

        public static async Task<object> SendGetForOtherSite(string url, string serverName, int timeoutMs = 30000)
        {
            // The url is used whole, with nothing appended; "ping-other-site" appears only as the
            // request type in the status-code log line.
            return await SendGetRequest(url, "ping-other-site", "", serverName, timeoutMs);
        }

        /// <summary>
        /// Copies everything left in reader into an array in 4096-byte chunks until Read returns 0;
        /// the reader is not disposed here.
        /// </summary>
        public static byte[] ReadAllBytes(BinaryReader reader)
        {
            using (var ms = new MemoryStream())
            {
                const int bufferSize = 4096;
                var buffer = new byte[bufferSize];
                int count;
                while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, count);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The test is case-sensitive, so callers pass lower-cased text, as DoRequestAndGetResponce
        /// does. A body beginning with &lt;response is not treated as HTML even if it contains
        /// &lt;html later.
        /// </summary>
        public static bool IsHtmlDocumentForPOST(string response)
        {
            return !response.StartsWith("<response") && response.Contains("<html");
        }
	    public static bool IsHtmlDocumentForSmartPing(string response)
	    {
		    return response.Contains("<html");
	    }

		/// <summary>
		/// Accepts PNG by its signature bytes 137, 80 and JPEG by its start-of-image marker 255,
		/// 216. A null array, or one shorter than two bytes, is rejected without logging.
		/// </summary>
		public static bool ImageBytesCorrect(byte[] bytes)
        {
            if (bytes == null)
            {
                return false;
            }

            if (bytes.Length < 2)
            {
                return false;
            }

            // Jpeg and Png
            if (bytes[0] == 137 && bytes[1] == 80)
				return true;
            if (bytes[0] == 255 && bytes[1] == 216)
				return true;

	        // The two values are joined without a separator, so bytes 1 and 23 log as (bytes:
	        // 123).
	        var bytesString = "(bytes: " + bytes[0] + bytes[1] + ")";
	        LogFolder.LpLogger.LOG_W("Following bytes are not from image (png or jpg): " + bytesString);
            return false;
        }

	    /// <summary>
	    /// The callback completes the TaskCompletionSource with the response, or faults it with
	    /// response.ErrorException. The Try variants mean a second completion attempt is ignored
	    /// instead of throwing.
	    /// </summary>
	    public static Task<IRestResponse> LpExecuteTaskAsyncMethod(RestClient client, RestRequest request)
	    {
		    if (client == null) throw new NullReferenceException();
		    var tcs = new TaskCompletionSource<IRestResponse>();
		    client.ExecuteAsync(request, response =>
		    {
			    try
			    {
				    if (response.ErrorException != null)
				    {
					    tcs.TrySetException(response.ErrorException);
				    }
				    else
				    {
						tcs.TrySetResult(response);
				    }
			    }
			    catch (Exception ex)
			    {
				    LpLogger.LOG_W("Some strange exception in ExecuteTaskAsync of WebClient", ex);
			    }
		    });
		    return tcs.Task;
	    }
    }
}
