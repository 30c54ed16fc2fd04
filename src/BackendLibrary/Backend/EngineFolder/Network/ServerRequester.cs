/*
 * Sends POST and GET requests through AbstractSimpleServerRequester and turns its untyped result
 * into a return value or a typed exception. The base call returns an object that can be a string,
 * a byte array, an Exception or an HttpStatusCode. Each case is checked in turn. POST treats every
 * failure as an exception. GET returns null for most network failures and throws only on timeouts
 * and status codes.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder.Network
{
  public class ServerRequester : AbstractSimpleServerRequester
  {
    public static int CurrentStatusCode { get; set; }

    public static async Task<string> SendPostRequest(string request, string type, int repeatCount = 1, string uri = null, bool requestFromBackground = false)
    {
      // When no uri is given, the POST base URL is looked up from the persisted server URL, and
      // the request type is appended as the last path segment.
      if (string.IsNullOrWhiteSpace(uri)) uri = Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).UrlPost;
      var result = await AbstractSimpleServerRequester.SendPostRequest(uri + "/" + type, type, request, "ServerRequester", 50000, 1, true, requestFromBackground);

      if (result is String)
      {
        var resStr = result as string;
        // An HTML page in reply to a POST while on WiFi is treated as a captive portal. The check
        // lower-cases the response first, so the tag case does not matter.
        if (IsHtmlDocumentForPOST(resStr.ToLower()) && LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi())
        {
          throw new LpWiFiCaptivePortalException("Html response for POST and connected via WiFi: " + type);
        }
        // A reply counts as an error when it lacks the request type name and contains "error",
        // case-sensitively. Example: type "sync" and a body with "error" but no "sync" throws, and
        // for sync the request is attached encrypted.
        if (!resStr.Contains(type) && resStr.Contains("error"))
        {
          if (type == "sync")
          {
            throw new LpUnexpectedResponseException(new ErrorResponse(resStr), Crypto.LpEncryptString(request));
          }
          throw new LpUnexpectedResponseException(new ErrorResponse(resStr));          
        }
        return resStr;
      }

      // A WebException is sorted by the text of ToString(). A connection reset or a stream read
      // failure gives no-response, and a timeout gives service-unavailable.
      if (result is Exception)
      {      
        var exception = result as Exception;
        if (exception is WebException)
        {
          var webException = exception as WebException;
          if (webException.ToString().Contains("System.Net.Sockets.SocketException") && webException.ToString().Contains("Connection reset by peer"))
          {
            LpLogger.LOG_W("Strange cafe wi-fi was found for: " + type + ", status: " + webException.Status, webException);
            throw new LpNoResponseException();
          }
          if (webException.ToString().Contains("Error getting response stream (ReadDone2)"))
          {
            throw new LpNoResponseException();
          }
          
          if (webException.ToString().Contains("The request timed-out"))
          {
            throw new LpServiceUnavaliableException("TImeout: our server (" + LpBackend.Instance.ServerUrl + ") doesn't responds in time");
          }

          LpLogger.LOG_W("WebException was caught for: " + type + ", status: " + webException.Status, webException);
          throw new LpNoResponseException();
        }
        // These two exceptions are rethrown as they are. Any other non-Web exception falls through
        // to the final LpNoResponseException.
        if (exception is LpNetworkTurnedOffException)
        {
          throw (LpNetworkTurnedOffException)exception;
        }
        if (exception is LpWiFiCaptivePortalException)
        {
          throw (LpWiFiCaptivePortalException)exception;
        }
      }

      // A status code from the base call becomes LpErrorResponseStatusException. Anything else,
      // including a null result, ends in LpNoResponseException.
      if (result is HttpStatusCode)
      {
        throw new LpErrorResponseStatusException((HttpStatusCode)result);
      }
      throw new LpNoResponseException();
    }

    public static async Task<byte[]> SendGetRequest(string request, string requestType, string serverUrl, int timeoutMs = 30000)
    {
      var result = await AbstractSimpleServerRequester.SendGetRequest(serverUrl, requestType, request, "ServerRequester", timeoutMs);

      // Only a byte array counts as success, and the bytes are returned unchanged.
      if (result is byte[])
      {
        return result as byte[];
      }

      if (result is Exception)
      {
        var exception = result as Exception;
        if (exception is WebException)
        {
          var webException = exception as WebException;
          if (webException.ToString().Contains("System.Net.Sockets.SocketException") && webException.ToString().Contains("Connection reset by peer"))
          {
            LpLogger.LOG_W("Strange cafe wi-fi was found for: " + requestType + ", status: " + webException.Status, webException);
            // Unlike POST, these network failures return null instead of throwing, so callers must
            // check for null.
            return null;
          }
          if (webException.ToString().Contains("Error getting response stream (ReadDone2)"))
          {
            return null;
          }
          // The timeout check here reads Message, not ToString(), and is reported as
          // GatewayTimeout so the caller can handle it like a server status.
          if (webException.Message.Contains("The request timed-out") || webException.Message.Contains("Connection timed out"))
          {
            throw new LpErrorResponseStatusException(HttpStatusCode.GatewayTimeout);
          }
          LpLogger.LOG_W("WebException was caught for: " + requestType + ", status: " + webException.Status, webException);
          return null;
        }
      }
      if (result is HttpStatusCode)
      {
        // The code is kept in the static CurrentStatusCode before throwing. Only this GET path
        // sets it, and every call shares it.
        CurrentStatusCode = (int)(HttpStatusCode)result;
        throw new LpErrorResponseStatusException((HttpStatusCode)result);
      }
      return null;
    }
  }
}
