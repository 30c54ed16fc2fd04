namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Marks the end of a worker's queue; the worker stops on it without running it.
    /// </summary>
    public class WorkerDestroyTask : Task
    {
        public WorkerDestroyTask() : base("WorkerDestroyTask", false)
        {
        }

        public override void ExecuteTask()
        {
        }
    }
}
