/*
 * Runs queued tasks one at a time on its own dedicated thread. Consume loops: it waits while
 * paused, waits for a task, removes the head of the list and runs it. It exits when stopping is
 * set or a WorkerDestroyTask is reached. All Worker instances share the static QueueMutex, while
 * each has its own PauseMutex. Adding to the queue pulses QueueMutex to wake the waiting consumer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
  public class Worker
  {
    public enum LpTaskType
    {
      Main,
      Cache,
      Images,
      Instant
    }
    private volatile bool _isPaused = false;
    private const int TIMEOUT = 60000;
    public Thread Thread;
    private readonly string _name;
    private readonly LpTaskType _type;
    private readonly List<Task> _tasks = new List<Task>();
    private Thread _currentTask;


    /// <summary>
    /// Starts as true so that tasks added before Start are dropped and Resume does nothing until
    /// Start clears it.
    /// </summary>
    private volatile bool _isStopping = true;
    public readonly object PauseMutex = new object();
    /// <summary>
    /// Static, so queue changes in all four workers lock the same object. PulseAll wakes every
    /// worker waiting on it, and each re-checks its own list.
    /// </summary>
    public static object QueueMutex = new object();

    public Worker(LpTaskType type)
    {
      _type = type;
      _name = type.ToString();
      Thread = new Thread(Consume);
      Thread.Name = _name;
    }

    public void Start()
    {
      LpLogger.LOG_D("Start thread: " + _name + " (" + Thread.ManagedThreadId + ") ");
      _isStopping = false;
      _isPaused = false;
      try
      {
        Thread.Start();
      }
      catch (ThreadAbortException t)
      {
        LpLogger.LOG_E(_name + " - ThreadAbortException", t);
      }
    }

    public void Stop()
    {
      LpLogger.LOG_D("Stop thread: " + _name + " (" + Thread.ManagedThreadId + ") ");
      ClearTaskQueue();
      // The order matters. The destroy task is queued while _isStopping is still false, because
      // AddTask ignores tasks once it is true. The pulse then releases a thread blocked in the
      // pause wait.
      AddTask(new WorkerDestroyTask());
      _isStopping = true;
      lock (PauseMutex)
        Monitor.PulseAll(PauseMutex);
    }

    public void Pause()
    {
      LpLogger.LOG_D("Pause thread: " + _name + " (" + Thread.ManagedThreadId + ") ");
      lock (PauseMutex)
        _isPaused = true;
    }

    public void Resume()
    {
      if (_isStopping)
        return;
      LpLogger.LOG_D("Resume thread: " + _name + " (" + Thread.ManagedThreadId + ") ");
      lock (PauseMutex)
      {
        _isPaused = false;
        Monitor.PulseAll(PauseMutex);
      }
    }

    private void Consume()
    {
      Task task;

      while (true)
      {
        lock (PauseMutex)
        {
          // The pause check runs only at the top of each loop. A running task is never
          // interrupted, and a thread already waiting for work still runs the next task that
          // arrives before it sees the pause.
          while (_isPaused && !_isStopping)
          {
            Monitor.Wait(PauseMutex);
          }
        }

        if (_isStopping)
          return;

        lock (QueueMutex)
        {
          while (_tasks.Count == 0 && !_isStopping)
            Monitor.Wait(QueueMutex);
          if (_isStopping)
            break;
          task = _tasks[0];
          _tasks.RemoveAt(0);

          // The destroy marker ends the loop and the thread without being executed.
          if (task is WorkerDestroyTask)
          {
            break;
          }
        }
        if (_isStopping)
          return;
        DoTaskAndCatchAllExceptions(task);

      }
    }

    public void AddTask(Task task)
    {
      if (_isStopping)
        return;
      lock (QueueMutex)
      {
        // Example: queue [A, Sync] has count 2 and ends in a SyncTask, so the new SyncTask is
        // dropped. Queue [Sync] has count 1, so the new one is added.
        if (task is SyncTask && _tasks.Count > 1 && _tasks[_tasks.Count - 1] is SyncTask) // we add only 2 sync tasks one showing progress, another simple
          return;
        _tasks.Add(task);
        Monitor.PulseAll(QueueMutex);
      }
    }

    public void AddWithDuplicateCheck(Task task)
    {
      if (_isStopping)
        return;
      lock (QueueMutex)
      {
        // Only DownloadImageFromInetTask is checked for an equal queued task. Every other task is
        // always appended. The pulse runs even when nothing was added.
        if (!shouldRemoveTaskDuplicatesFromQueue(task) || !_tasks.Contains(task))
          _tasks.Add(task);
        Monitor.PulseAll(QueueMutex);
      }
    }

    public void AddHighPriorityTask(Task task)
    {
      if (_isStopping)
        return;
      lock (QueueMutex)
      {
        // An equal queued download task is removed first, so it moves to the front instead of
        // appearing twice. Remove drops only the first match.
        if (shouldRemoveTaskDuplicatesFromQueue(task))
          _tasks.Remove(task);
        _tasks.Insert(0, task);
        Monitor.PulseAll(QueueMutex);
      }
    }

    public void AddHighPriorityListOfTasks(List<Task> tasks)
    {
      if (_isStopping)
        return;
      lock (QueueMutex)
      {
        foreach (var task in tasks)
        {
          if (shouldRemoveTaskDuplicatesFromQueue(task))
            _tasks.Remove(task);
        }
        // The list keeps its own order ahead of existing tasks. Example: [x, y] added to queue [a,
        // b] gives [x, y, a, b]. Duplicates within the new list are kept.
        _tasks.InsertRange(0, tasks);
        Monitor.PulseAll(QueueMutex);
      }
    }

    private bool shouldRemoveTaskDuplicatesFromQueue(Task task)
    {
      return task is DownloadImageFromInetTask;
    }

    public void ClearTaskQueue()
    {
      lock (QueueMutex)
      {
        _tasks.Clear();
        Monitor.PulseAll(QueueMutex);
      }
    }

    public void DoTaskAndCatchAllExceptions(Task task)
    {
      try
      {
        try{
          task.DoTaskAndCatchExceptions();
        }
        catch (Exception)
        {
          // Failures while stopping are swallowed. Otherwise the exception goes to the outer
          // handlers, where thread-abort and method-access errors are only logged and anything
          // else is also reported to FailEventsHandler.
          if (!_isStopping)
            throw;
        }
      }
      catch (ThreadAbortException)
      {
        LpLogger.LOG_W("ThreadAbortException. Task: " + task);
      }
      catch (MethodAccessException)
      {
        LpLogger.LOG_W("MethodAccessException. Task: " + task);
      }
      catch (Exception e)
      {
        LpLogger.LOG_E("Task failed", e, task.ToString());
        FailEventsHandler.OnNecessaryTaskFailed(task, e.ToString());
      }
    }

    public void CancelCurrentTask()
    {
      try
      {
        if (_currentTask != null)
        {
          _currentTask.Abort();
        }
      }
      catch (Exception)
      {
      }
    }

  }
}
