/*
 * Stores log entries in a local SQLite table, inserting each one on a background task, and lets
 * callers read and delete them. Warnings and errors also schedule a SendLogsTask while the engine
 * runs, and errors are reported to Xamarin Insights as well. Every database access locks on the
 * connection object, so background inserts and caller reads or deletes run one at a time.
 */
using System;
using BackendLibrary.Backend.TasksFolder;
using Xamarin;
using System.Collections.Generic;
using System.Linq;
using Android.Util;
using SQLite;
using System.Threading.Tasks;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using Task = System.Threading.Tasks.Task;

namespace BackendLibrary.LogFolder
{
    public class LpLogger
    {
        public static int MinLevelToServer = 2;
        public static bool TableExists = false;
        public static long LastSendingLogsTimestamp = 0L;

        private static SQLiteConnection _connection;

        /// <summary>
        /// Created on first access as logs.db3 in the personal folder and kept for the rest of the
        /// process.
        /// </summary>
        public static SQLiteConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    String dbName = "logs.db3";

                    _connection = new SQLiteConnection(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName), true);
                }

                return _connection;
            }
        }

        static void AddLog(Log log)
        {
            // The task is started and not awaited, so the caller returns before the insert, and a
            // GetLogs right afterwards may not see this entry yet.
            var task = Task.Run(() =>
            {
                try
                {
                    lock (Connection)
                    {
                        // The table is created once, on the first insert, and TableExists records
                        // that.
                        if (!TableExists)
                        {
                            Connection.CreateTable<Log>();
                            TableExists = true;
                        }

                        Connection.Insert(log);
                    }
                }
                catch (Exception)
                {
                    //IGNORE
                    TableExists = true;
                }
            });
        }

        /// <summary>
        /// Gives null on failure, which differs from the empty list returned for an empty table.
        /// </summary>
        public static List<Log> GetLogs()
        {
            try
            {
                lock (Connection)
                {
                    return Connection.Table<Log>().ToList();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The first failing delete ends the loop; rows deleted before it stay deleted, and the
        /// error is swallowed.
        /// </summary>
        public static void DeleteLogs(Log[] logs)
        {
            try
            {
                lock (Connection)
                {
                    foreach (var log in logs)
                    {
                        Connection.Delete(log);
                    }
                }
            }
            catch
            {
            }
        }

        public static void DeleteAllLogs()
        {
            try
            {
                lock (Connection)
                {
                    Connection.DeleteAll<Log>();
                }
            }
            catch
            {
            }
        }

        public static void TaskWasStarted(String taskName, long timestamp)
        {
            LOG_D("Task was started.", null, taskName);
        }

        public static void TaskWasCompleted(String taskName, long timestamp, long totalTime)
        {
            LOG_D("Task was completed successfully. Total time: " + totalTime + "ms.", null, taskName);
        }

        public static void TaskWasFailed(String taskName, long timestamp, long totalTime)
        {
            LOG_W("Task was failed. Total time: " + totalTime + "ms.", null, taskName);
        }

        public static void LOG_D(string log, Exception exception = null, string taskName = null)
        {
            AddLog(new Log(LogLevel.Debug, log, taskName, exception));
        }

        public static void LOG_I(string log, Exception exception = null, string taskName = null)
        {
            AddLog(new Log(LogLevel.Info, log, taskName, exception));
        }

        public static void LOG_W(string log, Exception exception = null, string taskName = null)
        {
            AddLog(new Log(LogLevel.Warn, log, taskName, exception));
            // A warning logged under the task name "SendLogsTask" schedules no further send, so
            // warnings from that task do not queue another one each time. Warnings pass false as
            // the first argument and errors pass true.
            if (Engine.IsRunning() && taskName != "SendLogsTask")
                Engine.ScheduleTaskImmediately(new SendLogsTask(false, false));
        }

        public static void LOG_E(string log, Exception exception = null, string taskName = null)
        {
            var _log = new Log(LogLevel.Error, log, taskName, exception);
            AddLog(_log);
            // Each error goes to Insights at once; the report initializes Insights if needed.
            XamarinInsightsReport(_log.Data, exception);

            if (Engine.IsRunning() && taskName != "SendLogsTask")
                Engine.ScheduleTaskImmediately(new SendLogsTask(true, false));
        }

        public static void InitXamarinInsights()
        {
            string apiKey = "YOUR_INSIGHTS_API_KEY";

            // The pending-crash handler is attached before Initialize. For a crash from the
            // previous start, it blocks until pending reports are purged.
            if (!Xamarin.Insights.IsInitialized)
            {
                Xamarin.Insights.HasPendingCrashReport += (sender, isStartupCrash) =>
                {
                    // Handling Xamarin Insights pending crash report
                    if (isStartupCrash)
                    {
                        // Crash was delivered from previous application instance.

                        // Initialization cannot proceed in normal mode with session being tracked.
                        // That could cause another crash.
                        // We will purge pending crash report first without any additional initialization. 
                        Xamarin.Insights.PurgePendingCrashReports().Wait();
                    }
                };

                // Finally we initialize it
                Xamarin.Insights.Initialize(apiKey, global::Frontend.LpFrontend.Context, false);
            }
        }

        public static void XamarinInsightsReport(string log, Exception exception = null)
        {
            InitXamarinInsights();
            // Sent with Warning severity, with the log text under the "Error context" key; the
            // exception is passed through even when null.
            Insights.Report(exception, new Dictionary<string, string> { { "Error context", log } }, Insights.Severity.Warning);
        }
    }
}
