/*
 * Background task that uploads ended analytics sessions. It loads those sessions with their raw
 * JSON, and when the client-analytics feature is off it deletes them without sending. Otherwise it
 * shortens the serialized type markers and posts the text to the analytics server. In the finally
 * block the loaded sessions are deleted whenever the network state is a normal connection, whether
 * or not the post succeeded. Under any other network state they stay for a later run.
 */
using System;
using AnalyticsFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.TasksFolder;
using EngineFolder.CacheFolder;
using Frontend;

namespace EngineFolder.TasksFolder
{
    public class SendAnalyticsTask : Task
    {
        public SendAnalyticsTask() : base("SendAnalyticsTask", false)
        {
            
        }

        /// <summary>
        /// The release backend maps to the release analytics host; any other server maps to the
        /// test host. The setting LP_ANALYTICS_URL names another analytics address.
        /// </summary>
        private string ServerUrl
        {
            get
            {
                return System.Environment.GetEnvironmentVariable("LP_ANALYTICS_URL") ?? (Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl) == Server.RELEASE_SERVER
                    ? "http://release.analytics-server.example/IPLPhoneServer/ca/v1/"
                    : "http://test.analytics-server.example/IPLPhoneServerTest/ca/v1/");
            }
        }

        public override void ExecuteTask()
        {
            string logToSend;
            var sessions = AnalyticsCache.GetAnalyticsSessions(out logToSend);
            if (!Engine.Instance.Model.IsFeatureActive("client-analytics"))
            {
                if (sessions != null)
                {
                    foreach (var session in sessions)
                    {
                        AnalyticsCache.DeleteSession(session);
                    }
                }
                return;
            }

            try
            {
                if (sessions.Count < 0 || string.IsNullOrWhiteSpace(logToSend)) return;

                var packageName = LpFrontend.Context.PackageName;
                // Each "$type" key becomes "at", and each known entry type name becomes a numeric
                // code: 1 for application state, 2 for navigation, 3 for user action. Three
                // assembly names are covered, the last taken from the running package name. Other
                // type names, such as those of the session and its list, are left as they are.
                logToSend = logToSend.Replace("$type", "at")
                    .Replace("\"AnalyticsFolder.ApplicationStateEntry, TorriDor.WindowsPhone\"", "1")
                    .Replace("\"AnalyticsFolder.NavigationEntry, TorriDor.WindowsPhone\"", "2")
                    .Replace("\"AnalyticsFolder.UserActionEntry, TorriDor.WindowsPhone\"", "3")
                    .Replace("\"AnalyticsFolder.ApplicationStateEntry, TorriDor\"", "1")
                    .Replace("\"AnalyticsFolder.NavigationEntry, TorriDor\"", "2")
                    .Replace("\"AnalyticsFolder.UserActionEntry, TorriDor\"", "3")
                    .Replace("\"AnalyticsFolder.ApplicationStateEntry, " + packageName + "\"", "1")
                    .Replace("\"AnalyticsFolder.NavigationEntry, " + packageName + "\"", "2")
                    .Replace("\"AnalyticsFolder.UserActionEntry, " + packageName + "\"", "3");

                // This throw, like any other failure in the try, is swallowed by the empty catch.
                if (string.IsNullOrWhiteSpace(logToSend))
                {
                    throw new LpEmptyRequestException();
                }

                // Wait blocks the task until the post finishes, and a failed request surfaces as
                // an exception that the catch ignores.
                ServerRequester.SendPostRequest(logToSend, "", 1, ServerUrl, false).Wait();
            }
            catch
            {
                //ignore
            }
            finally
            {
                if (sessions != null && Engine.NetworkState == NetworkState.NormalConnection)
                {
                    // Удаляем сессии
                    foreach (var session in sessions)
                    {
                        AnalyticsCache.DeleteSession(session);
                    }
                }
                
            }
            
        }
    }
}
