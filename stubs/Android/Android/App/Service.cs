// Stand-in for Android (Android.App.Service and IntentService): background parts of the app the host starts on
// StartService and keeps running until they stop.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    public abstract partial class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy() { }

        public void StopSelf() { ActivityThread.StopService(this); }
    }

    // Handles each intent it is started with on a worker thread, one after another, and stops when none is left.
    public abstract partial class IntentService : Service
    {
        private readonly Queue<Intent> _intents = new Queue<Intent>();
        private bool _working;

        protected IntentService() { }
        /// <summary>
        /// The name is ignored, so the worker thread takes the class name (see OnStartCommand),
        /// whereas Android names the worker thread from this argument.
        /// </summary>
        protected IntentService(string name) { }
        protected IntentService(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract void OnHandleIntent(Intent intent);

        public override IBinder OnBind(Intent intent) { return null; }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (_intents)
            {
                _intents.Enqueue(intent);
                if (_working) return StartCommandResult.NotSticky;
                _working = true;
            }
            var worker = new Thread(Work) { IsBackground = true, Name = GetType().Name };
            worker.Start();
            return StartCommandResult.NotSticky;
        }

        private void Work()
        {
            while (true)
            {
                Intent next;
                lock (_intents)
                {
                    if (_intents.Count == 0)
                    {
                        _working = false;
                        new Handler(Looper.MainLooper).Post(() => { lock (_intents) if (!_working) StopSelf(); });
                        return;
                    }
                    next = _intents.Dequeue();
                }
                OnHandleIntent(next);
            }
        }
    }
}
