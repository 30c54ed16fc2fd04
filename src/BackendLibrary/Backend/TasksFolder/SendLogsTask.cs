/*
 * Uploads buffered log entries to the server's "log" endpoint in batches and trims the local log
 * store. ExecuteTask first picks which entries to send: the entries around each error, or else
 * every entry at or above LpLogger.MinLevelToServer. It sends only when errors are present, the
 * caller forces it, enough time has passed or the selection is large. After each sent batch it
 * deletes that batch from LpLogger and stamps LastSendingLogsTimestamp. Nothing runs, trimming
 * included, while the network state is NoInternetConnection.
 */
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendLogsTask : Task
    {
        private readonly bool _isNecessarySend;

        public SendLogsTask(bool isNecessarySend, bool isNecessaryTask = false)
            : base("SendLogsTask", isNecessaryTask)
        {
            _isNecessarySend = isNecessarySend;
        }

        public override void ExecuteTask()
        {
            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                return;
            }
            var minCountToSendLog = 50;
            var maxLogsInRequest = 200;
            // Milliseconds elapsed since the last upload, tested against 10,800,000 below.
            var isTimeToSendLogs = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - LpLogger.LastSendingLogsTimestamp;
            var logs = LpLogger.GetLogs();
            var containsErrorLogs = logs.Any(log => log.LogLevel == LogLevel.Error);
            if (containsErrorLogs)
            {
                var requestLogs = new List<Log>();
                var errorCount = 0;
                // Walks from the last entry back to the first. Each error resets the counter to
                // 51, so the error and up to 50 entries before it are kept. Example: 100 logs with
                // one error at index 80 collect indices 80 down to 30, which is 51 entries, newest
                // first. The MinLevelToServer filter does not apply on this path.
                for (var i = logs.Count - 1; i >= 0; i--)
                {
                    if (logs[i].LogLevel == LogLevel.Error)
                    {
                        errorCount = minCountToSendLog + 1;
                    }
                    if (errorCount > 0)
                    {
                        requestLogs.Add(logs[i]);
                        errorCount--;
                    }
                }
                logs = requestLogs;
            }
            else
            {
                logs = logs.Where(log => (int)log.LogLevel >= LpLogger.MinLevelToServer).ToList();
            }
            // Any one condition triggers a send: at least 10,800,000 ms since the last upload, 200
            // or more selected entries, an error, or a forced send requested through the
            // constructor.
            if ((isTimeToSendLogs >= 10800000L || logs.Count >= maxLogsInRequest) || containsErrorLogs || _isNecessarySend)
            {
                var clientId = (Engine.Instance != null && Engine.Instance.Model != null) ? Engine.Instance.Model.ClientId : "YOUR_DEFAULT_CLIENT_ID";
                while (logs.Count > 0)
                {
                    var portionOfLogs = logs.Take(maxLogsInRequest).ToArray();

                    var request = new LogRequest(portionOfLogs, clientId: clientId);

                    var requestData = request.GenerateRequestAndCatchExceptions();
                    // Entries are deleted from the store only when request data was built. The
                    // batch is dropped from the local list either way, so the loop always shrinks
                    // and ends.
                    if (!string.IsNullOrWhiteSpace(requestData))
                    {
                        ServerRequester.SendPostRequest(requestData, "log").Wait();
                        LpLogger.DeleteLogs(portionOfLogs);
                    }
                    LpLogger.LastSendingLogsTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
                    logs.RemoveRange(0, portionOfLogs.Length);
                }
            }

            //remove all except last X logs
            logs = LpLogger.GetLogs();
            // Keeps at most 1000 entries by deleting the first Count - 1000 from the list GetLogs
            // returns. With 1200 entries, the first 200 are deleted.
            const int maxLogsToCache = 1000;
            if (logs.Count > maxLogsToCache)
            {
                LpLogger.DeleteLogs(logs.Take(logs.Count - maxLogsToCache).ToArray());
            }
        }
    }
}
