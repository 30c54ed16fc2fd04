// Stand-in for Android (Android.OS.Handler and Message): work and messages queued to a looper.
using System;
using Android.Runtime;

namespace Android.OS
{
    public partial class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        // A handler made without a looper belongs to the calling thread's, and so to the main one.
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper; }
        public Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _looper = Looper.MainLooper; }

        public bool Post(Action action) { return PostDelayed(action, 0); }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Queue.Enqueue(action, TimeSpan.FromMilliseconds(delayMillis), new Token(this, action));
            // Always true in this stub; Android returns false when the looper is quitting.
            return true;
        }

        public void RemoveCallbacks(Action action)
        {
            _looper.Queue.Remove(t => t is Token tk && tk.Handler == this && Equals(tk.Callback, action));
        }

        public bool SendMessage(Message msg)
        {
            _looper.Queue.Enqueue(() => HandleMessage(msg), TimeSpan.Zero, new Token(this, msg));
            return true;
        }

        public virtual void HandleMessage(Message msg) { }

        private sealed class Token
        {
            public readonly Handler Handler;
            public readonly object Callback;
            public Token(Handler handler, object callback) { Handler = handler; Callback = callback; }
        }
    }

    public sealed partial class Message : Java.Lang.Object
    {
        private Bundle _data;

        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }

        public Bundle Data
        {
            get { return _data ?? (_data = new Bundle()); }
            set { _data = value; }
        }
    }
}
