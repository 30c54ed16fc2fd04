// Stand-in for Android (Android.OS.CountDownTimer): ticks and a finish run on the main looper.
using System;
using Android.Runtime;

namespace Android.OS
{
    public abstract partial class CountDownTimer : Java.Lang.Object
    {
        private readonly long _millisInFuture;
        private readonly long _countDownInterval;
        private readonly Handler _handler = new Handler(Looper.MainLooper);
        private DateTime _stopAt;
        private bool _cancelled;

        protected CountDownTimer(long millisInFuture, long countDownInterval)
        {
            _millisInFuture = millisInFuture;
            _countDownInterval = countDownInterval;
        }

        protected CountDownTimer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnTick(long millisUntilFinished);
        public abstract void OnFinish();

        public CountDownTimer Start()
        {
            lock (this) _cancelled = false;
            if (_millisInFuture <= 0)
            {
                // A timer with no time left finishes through the main looper in this stub, while
                // Android calls OnFinish at once, inside Start.
                _handler.Post(OnFinish);
                return this;
            }
            // Time is read from the wall clock here, which can jump when the clock is set; Android
            // uses SystemClock.ElapsedRealtime.
            _stopAt = DateTime.UtcNow.AddMilliseconds(_millisInFuture);
            _handler.Post(Step);
            return this;
        }

        public void Cancel()
        {
            lock (this) _cancelled = true;
            _handler.RemoveCallbacks(Step);
        }

        private void Step()
        {
            lock (this) if (_cancelled) return;
            long left = (long)(_stopAt - DateTime.UtcNow).TotalMilliseconds;
            if (left <= 0)
            {
                OnFinish();
                return;
            }
            if (left < _countDownInterval)
            {
                _handler.PostDelayed(Step, left);
                return;
            }
            var tickStart = DateTime.UtcNow;
            OnTick(left);
            long delay = _countDownInterval - (long)(DateTime.UtcNow - tickStart).TotalMilliseconds;
            while (delay < 0) delay += _countDownInterval;
            _handler.PostDelayed(Step, delay);
        }
    }
}
