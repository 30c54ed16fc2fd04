using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Base of every engine task. Tasks are equal when they are of one type and have one name, so
    /// a queue holds a download of one image only once.
    /// </summary>
    public abstract class Task
    {
        private readonly string _taskName;

        public bool IsNecessaryTask { get; }

        protected Task(string taskName, bool isNecessaryTask)
        {
            _taskName = taskName;
            IsNecessaryTask = isNecessaryTask;
        }

        public abstract void ExecuteTask();

        /// <summary>
        /// Runs ExecuteTask and never throws. An error reply goes to HandleErrorResponse, each
        /// network failure to its FailEventsHandler method; any other failure of a necessary task
        /// goes to OnNecessaryTaskFailed and of any other task to the log.
        /// </summary>
        public void DoTaskAndCatchExceptions()
        {
            long startTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            LpLogger.TaskWasStarted(_taskName, startTimestamp);
            try
            {
                ExecuteTask();
                LpLogger.TaskWasCompleted(_taskName, startTimestamp, LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - startTimestamp);
            }
            catch (Exception e)
            {
                // A task that waits on .Result gets the failure wrapped in an AggregateException.
                var ex = e;
                while (ex is AggregateException && ex.InnerException != null)
                    ex = ex.InnerException;
                LpLogger.TaskWasFailed(_taskName, startTimestamp, LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - startTimestamp);

                if (ex is LpUnexpectedResponseException && ((LpUnexpectedResponseException)ex).Response is ErrorResponse)
                    FailEventsHandler.HandleErrorResponse((ErrorResponse)((LpUnexpectedResponseException)ex).Response, this);
                else if (ex is LpNoResponseException)
                    FailEventsHandler.OnNoResponse();
                else if (ex is LpErrorResponseStatusException)
                    FailEventsHandler.OnErrorResponseStatus();
                else if (ex is LpWiFiCaptivePortalException)
                    FailEventsHandler.OnWiFiCaptivePortalDetected();
                else if (ex is LpServiceUnavaliableException)
                    FailEventsHandler.OnCantPingLpServerButHasInternet();
                else if (ex is LpNoInternetException)
                    FailEventsHandler.OnNoInternet();
                else if (ex is LpNetworkTurnedOffException)
                    FailEventsHandler.OnNoAvailableNetworks();
                else if (IsNecessaryTask)
                    FailEventsHandler.OnNecessaryTaskFailed(this, ex.ToString());
                else
                    LpLogger.LOG_E("Task failed", ex, _taskName);
            }
        }

        public override string ToString()
        {
            return _taskName;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Task;
            return other != null && other.GetType() == GetType() && other._taskName == _taskName;
        }

        public override int GetHashCode()
        {
            return _taskName.GetHashCode();
        }
    }
}
