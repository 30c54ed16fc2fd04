/*
 * Single dispatcher that owns four Worker threads: main, cache, images and instant. It sends each
 * queued task to one of them by its type. Image-loading tasks go to the images worker, except
 * LoadImagesOnLoadingScreenTask, which is handled like any other task. Start, Stop, Pause and
 * Resume act on all four workers and track CurrentState. Stop also drops the singleton, so the
 * next Instance() call builds new workers.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
  public class TaskDispatcher
  {
    private static TaskDispatcher _instance;
    private readonly Worker _mainBackgroundWorker;
    private readonly Worker _cacheBackgroundWorker;
    private readonly Worker _imagesBackgroundWorker;
    private readonly Worker _instantBackgroundWorker;
    public enum State
    {
      Started,
      Stopped,
      Paused
    }

    public State CurrentState;
    /// <summary>
    /// Lazy singleton with no locking. The first caller creates the dispatcher in the Stopped
    /// state, and its workers do not run until Start.
    /// </summary>
    public static TaskDispatcher Instance()
    {
      if (_instance == null)
      {
        LpLogger.LOG_D("Creating task dispatcher");
        _instance = new TaskDispatcher();
      }

      return _instance;
    }

    private TaskDispatcher()
    {
      _mainBackgroundWorker = new Worker(Worker.LpTaskType.Main);
      _cacheBackgroundWorker = new Worker(Worker.LpTaskType.Cache);
      _imagesBackgroundWorker = new Worker(Worker.LpTaskType.Images);
      _instantBackgroundWorker = new Worker(Worker.LpTaskType.Instant);
      CurrentState = State.Stopped;
    }

    /// <summary>
    /// Returns false only when the current thread has the name of a worker but a different managed
    /// id. Example: a thread named "Main" that is not the main worker's thread gives false. An
    /// unnamed thread or an exception gives true.
    /// </summary>
    public bool IsThreadAvailable()
    {
      try
      {
        var threadName = System.Threading.Thread.CurrentThread.Name;
        var managedThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (threadName == _mainBackgroundWorker.Thread.Name)
          return managedThreadID == _mainBackgroundWorker.Thread.ManagedThreadId;
        if (threadName == _cacheBackgroundWorker.Thread.Name)
          return managedThreadID == _cacheBackgroundWorker.Thread.ManagedThreadId;
        if (threadName == _imagesBackgroundWorker.Thread.Name)
          return managedThreadID == _imagesBackgroundWorker.Thread.ManagedThreadId;
        if (threadName == _instantBackgroundWorker.Thread.Name)
          return managedThreadID == _instantBackgroundWorker.Thread.ManagedThreadId;
      }
      catch
      {
      }

      return true;
    }

    public void Start()
    {
      if (CurrentState == State.Started)
      {
        LpLogger.LOG_W("TaskDispatcher is already working. Current state: " + CurrentState);
        return;
      }
      LpLogger.LOG_D("Starting workers");
      _mainBackgroundWorker.Start();
      _cacheBackgroundWorker.Start();
      _imagesBackgroundWorker.Start();
      _instantBackgroundWorker.Start();
      CurrentState = State.Started;
    }

    public void Stop()
    {
      if (CurrentState != State.Started)
      {
        LpLogger.LOG_W("TaskDispatcher is not working. Current state: " + CurrentState);
        return;
      }
      LpLogger.LOG_D("Stopping workers");
      _mainBackgroundWorker.Stop();
      _cacheBackgroundWorker.Stop();
      _imagesBackgroundWorker.Stop();
      _instantBackgroundWorker.Stop();
      CurrentState = State.Stopped;
      // Clearing the singleton means the next Instance() call creates new Worker objects with new
      // threads. A stopped worker's thread has already exited, so the old workers cannot run
      // again.
      _instance = null;
    }

    public void AddTask(Task task)
    {
      // Non-image tasks, including LoadImagesOnLoadingScreenTask, are appended to the main
      // worker's queue.
      if (task is AbstractLoadImageTask && !(task is LoadImagesOnLoadingScreenTask))
        _imagesBackgroundWorker.AddTask(task);
      else
        _mainBackgroundWorker.AddTask(task);
    }

    /// <summary>
    /// Routed the same way as AddTask. The duplicate check only applies to
    /// DownloadImageFromInetTask, inside Worker.
    /// </summary>
    public void AddWithDuplicateCheck(Task task)
    {
      if (task is AbstractLoadImageTask && !(task is LoadImagesOnLoadingScreenTask))
        _imagesBackgroundWorker.AddWithDuplicateCheck(task);
      else
        _mainBackgroundWorker.AddWithDuplicateCheck(task);
    }

    public void AddFastCacheTask(Task task)
    {
      //Cache dispatcher should solve only simple tasks {load/write caches/settings or SMTH similar}. Cache dispather should solve tasks fast
      _cacheBackgroundWorker.AddTask(task);
    }

    /// <summary>
    /// Image tasks jump to the front of the images queue. Sync, menu sync and user-data tasks jump
    /// to the front of the main queue. Any other task is appended to the instant worker, which runs
    /// them apart from the main queue.
    /// </summary>
    public void AddHighPriorityTask(Task task)
    {
      if (task is AbstractLoadImageTask && !(task is LoadImagesOnLoadingScreenTask))
        _imagesBackgroundWorker.AddHighPriorityTask(task);
      else if (task is SyncTask || task is SyncMenuTask || task is SendUserDataTask)
        _mainBackgroundWorker.AddHighPriorityTask(task);
      else
        _instantBackgroundWorker.AddTask(task);
    }

    /// <summary>
    /// Unlike AddHighPriorityTask, every non-image task here, including sync tasks, goes to the
    /// instant worker. Each group keeps its list order at the front of its queue.
    /// </summary>
    public void AddHighPriorityListOfTasks(List<Task> tasks)
    {
      var imageTasks = new List<Task>();
      var anotherTasks = new List<Task>();

      foreach (var task in tasks)
      {
        if (task is AbstractLoadImageTask && !(task is LoadImagesOnLoadingScreenTask))
          imageTasks.Add(task);
        else
          anotherTasks.Add(task);
      }

      _instantBackgroundWorker.AddHighPriorityListOfTasks(anotherTasks);
      _imagesBackgroundWorker.AddHighPriorityListOfTasks(imageTasks);
    }

    public void CancelTasks()
    {
      LpLogger.LOG_D("Canceling all tasks");
      _mainBackgroundWorker.ClearTaskQueue();
      _cacheBackgroundWorker.ClearTaskQueue();
      _imagesBackgroundWorker.ClearTaskQueue();
      _instantBackgroundWorker.ClearTaskQueue();
    }

    public void Pause()
    {
      if (CurrentState != State.Started)
      {
        LpLogger.LOG_W("TaskDispatcher is not working. Current state: " + CurrentState);
        return;
      }
      LpLogger.LOG_D("Pausing workers");
      _mainBackgroundWorker.Pause();
      _cacheBackgroundWorker.Pause();
      _imagesBackgroundWorker.Pause();
      _instantBackgroundWorker.Pause();
      CurrentState = State.Paused;
    }

    /// <summary>
    /// Resume does not check CurrentState. A worker that is stopping ignores Resume, but the state
    /// is still set to Started.
    /// </summary>
    public void Resume()
    {
      LpLogger.LOG_D("Resuming workers");
      _mainBackgroundWorker.Resume();
      _cacheBackgroundWorker.Resume();
      _imagesBackgroundWorker.Resume();
      _instantBackgroundWorker.Resume();
      CurrentState = State.Started;
    }

    /// <summary>
    /// Only the images worker pauses, and CurrentState stays Started. ResumeInternetWorkers resumes
    /// just that worker.
    /// </summary>
    public void PauseInternetWorkers()
    {
      if (CurrentState != State.Started)
      {
        LpLogger.LOG_W("TaskDispatcher is not working. Current state: " + CurrentState);
        return;
      }
      LpLogger.LOG_D("Pausing internet workers");
      _imagesBackgroundWorker.Pause();
    }


    public void CancelCurrentTaskOfMainWorker()
    {
      if (CurrentState != State.Started)
      {
        LpLogger.LOG_W("TaskDispatcher is not working. Current state: " + CurrentState);
        return;
      }
      _mainBackgroundWorker.CancelCurrentTask();
    }

    public void ResumeInternetWorkers()
    {
      LpLogger.LOG_D("Resuming internet workers");
      _imagesBackgroundWorker.Resume();
    }
  }
}
