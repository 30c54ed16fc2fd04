/*
 * Runs the steps that follow engine loading. It notifies the engine and the backend, schedules the
 * download of missing high-priority images and the sending of analytics, then schedules a
 * PushMessageArrivedTask for each cached push not marked PreparingToSend.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using BackendLibrary.CacheFolder;

    using EngineFolder;

    using global::EngineFolder.TasksFolder;

    using TorriDor.EngineFolder.TasksFolder;
    using TorriDor.ModelFolder.Internal;

    public class EngineLoadingFinishedTask : Task
    {
        public EngineLoadingFinishedTask() : base("EngineLoadingFinishedTask", true)
        {
        }

        public override void ExecuteTask()
        {
            Engine.Instance.OnLoadingCompleted();
            LpBackend.Instance.OnPartnerInfoChanged();

            Engine.ScheduleDownloadMissingHighPriorityImagesInBackground();
            Engine.ScheduleTaskImmediately(new SendAnalyticsTask());

            var saveddPushes = PushCache.LoadAll();
            // When PushCache.LoadAll returns null, no push is replayed.
            if (saveddPushes != null)
            {
                foreach (LpPushMessage pushMessage in saveddPushes)
                {
                    if (!pushMessage.PreparingToSend)
                    {
                        Engine.ScheduleTaskImmediately(new PushMessageArrivedTask(pushMessage));
                    }
                }
            }
        }
    }
}
