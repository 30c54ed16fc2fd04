// Stand-in for Android (Android.OS.Looper and its message queue): the one main thread of the app. Work is
// queued with a due time; whoever runs the loop (the device, a test) runs it on its own thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed partial class Looper : Java.Lang.Object
    {
        private static readonly Looper _main = new Looper();

        internal readonly MessageQueue Queue = new MessageQueue();
        private Thread _thread;
        private volatile bool _quit;

        private Looper() { }

        public static Looper MainLooper { get { return _main; } }

        // The looper of the calling thread: the main looper on the main thread, none elsewhere.
        public static Looper MyLooper() { return _main.IsCurrentThread ? _main : null; }

        internal bool IsCurrentThread { get { return _thread == Thread.CurrentThread; } }

        // Makes the calling thread the main thread (once; a later caller on another thread takes it over,
        // as a test that starts a fresh device does) and installs the context that brings awaits back to it.
        public static void PrepareMainLooper()
        {
            if (!_main.IsCurrentThread)
            {
                _main._thread = Thread.CurrentThread;
            }
            if (!(SynchronizationContext.Current is LooperSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(_main));
        }

        // Runs the main queue on the calling thread until Quit.
        public static void Loop()
        {
            PrepareMainLooper();
            _main._quit = false;
            while (!_main._quit)
            {
                var work = _main.Queue.Next(Timeout.InfiniteTimeSpan, () => _main._quit);
                if (work != null) _main.Dispatch(work);
            }
        }

        public void Quit() { _quit = true; Queue.Wake(); }

        // Runs every entry that is due now, and those they queue, until none is due. Returns how many ran.
        internal int RunUntilIdle()
        {
            PrepareMainLooper();
            int count = 0;
            Action work;
            while ((work = Queue.NextDue()) != null) { Dispatch(work); count++; }
            return count;
        }

        // Runs the queue for the given span of time, waiting for entries that fall due within it.
        internal void RunFor(TimeSpan span)
        {
            PrepareMainLooper();
            var end = DateTime.UtcNow + span;
            while (true)
            {
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) break;
                var work = Queue.Next(left, () => false);
                if (work != null) Dispatch(work);
            }
            RunUntilIdle();
        }

        private void Dispatch(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                if (!Android.Runtime.AndroidEnvironment.RaiseUnhandled(e))
                    throw;
            }
        }
    }

    // The queue behind a looper: entries ordered by due time, then by the order they were posted.
    internal sealed class MessageQueue
    {
        private sealed class Entry
        {
            public DateTime Due;
            public long Seq;
            public Action Work;
            public object Token;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private long _seq;

        public void Enqueue(Action work, TimeSpan delay, object token)
        {
            lock (_entries)
            {
                var entry = new Entry { Due = DateTime.UtcNow + (delay < TimeSpan.Zero ? TimeSpan.Zero : delay), Seq = _seq++, Work = work, Token = token };
                int i = _entries.Count;
                while (i > 0 && _entries[i - 1].Due > entry.Due) i--;
                _entries.Insert(i, entry);
                Monitor.PulseAll(_entries);
            }
        }

        public void Remove(Func<object, bool> matchToken)
        {
            lock (_entries) _entries.RemoveAll(e => matchToken(e.Token));
        }

        public bool Has(Func<object, bool> matchToken)
        {
            lock (_entries) return _entries.Exists(e => matchToken(e.Token));
        }

        public void Clear()
        {
            lock (_entries) _entries.Clear();
        }

        public void Wake()
        {
            lock (_entries) Monitor.PulseAll(_entries);
        }

        public int Count { get { lock (_entries) return _entries.Count; } }

        // The time until the first entry falls due (null when the queue is empty).
        public TimeSpan? TimeToNext
        {
            get
            {
                lock (_entries)
                {
                    if (_entries.Count == 0) return null;
                    var left = _entries[0].Due - DateTime.UtcNow;
                    return left < TimeSpan.Zero ? TimeSpan.Zero : left;
                }
            }
        }

        public Action NextDue()
        {
            lock (_entries)
            {
                if (_entries.Count == 0 || _entries[0].Due > DateTime.UtcNow) return null;
                var entry = _entries[0];
                _entries.RemoveAt(0);
                return entry.Work;
            }
        }

        // Waits up to `wait` (infinite: no limit) for an entry to fall due; null when the wait ran out or stop() is true.
        public Action Next(TimeSpan wait, Func<bool> stop)
        {
            var end = wait == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + wait;
            lock (_entries)
            {
                while (true)
                {
                    if (stop()) return null;
                    var now = DateTime.UtcNow;
                    if (_entries.Count > 0 && _entries[0].Due <= now)
                    {
                        var entry = _entries[0];
                        _entries.RemoveAt(0);
                        return entry.Work;
                    }
                    if (now >= end) return null;
                    var until = _entries.Count > 0 && _entries[0].Due < end ? _entries[0].Due : end;
                    var timeout = until - now;
                    if (timeout > TimeSpan.FromMinutes(1)) timeout = TimeSpan.FromMinutes(1);
                    Monitor.Wait(_entries, timeout);
                }
            }
        }
    }

    // Posts continuations (await) to the looper's queue, so they run on the main thread.
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;
        public LooperSynchronizationContext(Looper looper) { _looper = looper; }

        public override void Post(SendOrPostCallback d, object state)
        {
            _looper.Queue.Enqueue(() => d(state), TimeSpan.Zero, null);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                _looper.Queue.Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, TimeSpan.Zero, null);
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }
    }
}
