/*
 * Works out why the app cannot reach its backend and records the outcome in Engine.NetworkState.
 * ExecuteTask pings the app's server up to three times, one second apart. A reply of "true" or
 * "false" counts as a working connection, and the task returns normally. Otherwise it fetches a
 * connection-check page and reports one of four failures by exception: the server alone is down, a
 * WiFi captive portal, networking switched off, or no internet. PingOurServer and
 * PingAppleCheckConnectionPage catch their own errors and return null, so a failed ping reaches
 * ExecuteTask as null.
 */
using System;
using System.Text;
using System.Threading;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SmartPingTask : Task
    {
        private const int RetryMaxTimes = 3;
        private const int RetryDelay = 1 * 1000;

        public SmartPingTask(bool isNecessaryTask = false) : base("SmartPingTask", isNecessaryTask)
        {
        }

        public override void ExecuteTask()
        {
            for (var i = 0; i < RetryMaxTimes; i++)
            {
                var r = PingOurServer();
                // Either literal reply counts as reachable; the value itself is not used further.
                if (r == "true" || r == "false")
                {
                    Engine.NetworkState = NetworkState.NormalConnection;
                    Engine.Instance.Model.SavedForceUpdateInfo = null;
                    return;
                }
                else
                {
                    // Attempts are logged counting from 0. The one-second sleep also follows the
                    // last failed attempt, before the fallback check.
                    LpLogger.LOG_I("Smart-Ping failed: attempt " + i);
                    Thread.Sleep(RetryDelay);
                }
            }

            var response = PingAppleCheckConnectionPage();
            LpLogger.LOG_W("Smart-Ping: apple response: '" + response + "'");
            // A null response, from a failed or throwing fetch, skips both checks below and falls
            // through to the network-off test.
            if (response != null)
            {
                // The check page answered with success, so the internet works and the fault lies
                // with the app's server. NetworkState is set to normal before throwing.
                if (response.ToLowerInvariant().Contains("<body>success</body>"))
                {
                    Engine.NetworkState = NetworkState.NormalConnection;
                    throw new LpServiceUnavaliableException("Our server (" + LpBackend.Instance.ServerUrl + ") doesn't ping, but Apple pings");
                }

                // Any other body over WiFi is treated as a captive portal. The same body over
                // cellular falls through to the generic no-internet error.
                if (LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi())
                {
                    Engine.NetworkState = NetworkState.NoInternetConnection;
                    throw new LpWiFiCaptivePortalException("Captive portal detected (strange response to Apple ping + connected via WiFi)");
                }
            }

            Engine.NetworkState = NetworkState.NoInternetConnection;

            if (!AnyNetworkEnabled())
            {
                Engine.NetworkState = NetworkState.NoInternetConnection;
                throw new LpNetworkTurnedOffException("Mobile and WiFi internet connections turned off");
            }

            Engine.NetworkState = NetworkState.NoInternetConnection;
            throw new LpNoInternetException("Smart-ping result: no internet");
        }

        private string PingOurServer()
        {
            try
            {
                var request = new SmartPingRequest();

                var requestData = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestData))
                    throw new LpEmptyRequestException();

                // The server entry is looked up from the stored URL and its UrlGet address is
                // used. After a non-null reply, that address is stored back as ServerUrl.
                var api = ModelFolder.Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).UrlGet;
                // Times out after 10,000 ms.
                var serverResponseBytes = ServerRequester.SendGetRequest(requestData, ToString(), api, 10000).Result;
                if (serverResponseBytes != null)
                {
                    Engine.Instance.PersistenceFields.ServerUrl = api;
                    return Encoding.UTF8.GetString(serverResponseBytes, 0, serverResponseBytes.Length);
                }
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Smart-ping network error: " + e.Message);
            }
            return null;
        }

        private string PingAppleCheckConnectionPage()
        {
            try
            {
                // 30 second timeout. The setting LP_CONNECTION_CHECK_URL names another check page.
                var serverResponseBytes = (byte[])AbstractSimpleServerRequester.SendGetForOtherSite(System.Environment.GetEnvironmentVariable("LP_CONNECTION_CHECK_URL") ?? "http://www.apple.com/library/test/success.html", "ServerRequester", 30000).Result;
                LpLogger.LOG_W("Smart-Ping: apple response bytes: " + serverResponseBytes);
                if (serverResponseBytes == null)
                {
                    return null;
                }
                LpLogger.LOG_W("Smart-Ping: apple response first bytes: " + serverResponseBytes[0] + ", " + serverResponseBytes[1] + ", " + serverResponseBytes[2]);
                LpLogger.LOG_W("Smart-Ping: apple response bytes: " + serverResponseBytes.Length);
                return Encoding.UTF8.GetString(serverResponseBytes, 0, serverResponseBytes.Length);
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Exception while ping Apple: " + e.Message);
                return null;
            }
        }

        private bool AnyNetworkEnabled()
        {
            // Returns false only when both cellular data and WiFi report disabled.
            return LpBackend.Instance.PlatformConfiguration.IsCellularDataEnabled() || LpBackend.Instance.PlatformConfiguration.IsWiFiEnabled();
        }
    }
}
