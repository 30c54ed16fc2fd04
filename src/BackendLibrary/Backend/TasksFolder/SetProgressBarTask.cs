/*
 * Queued task that sets the loading screen's progress bar to a given percent. The task name
 * includes the percent, so each queued step can be told apart.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    class SetProgressBarTask : Task
    {
        private readonly int _percent;

        public SetProgressBarTask(int percent) : base("SetProgressBarTask to " + percent, false)
        {
            _percent = percent;
        }

        public override void ExecuteTask()
        {
            LpBackend.Instance.Frontend.SetLoadingScreenProgressBarValue(_percent);
        }
    }
}
