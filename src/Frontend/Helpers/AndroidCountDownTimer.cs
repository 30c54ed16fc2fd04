/*
 * Adapts Android's CountDownTimer to delegates: callers pass a finish action and a tick action
 * instead of subclassing, OnTick forwards the milliseconds still remaining, and OnFinish runs the
 * finish action.
 */
using System;

using Android.OS;

namespace Frontend.Helpers
{
    class AndroidCountDownTimer : CountDownTimer
    {
        private Action _finishAction;
        private Action<long> _tickAction;

        /// <summary>
        /// Used when the runtime wraps an existing Java object; both actions stay null, so the
        /// null-conditional calls below make ticks and finish do nothing.
        /// </summary>
        public AndroidCountDownTimer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) :
            base(javaReference, transfer)
        { }

        public AndroidCountDownTimer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer,
                                     Action finishAction, Action<long> tickAction) :
            base(javaReference, transfer)
        {
            _finishAction = finishAction;
            _tickAction = tickAction;
        }

        public AndroidCountDownTimer(long millisInFuture, long countDownInterval,
                                     Action finishAction, Action<long> tickAction)
            : base(millisInFuture, countDownInterval)
        {
            _finishAction = finishAction;
            _tickAction = tickAction;
        }

        public override void OnFinish()
        {
            _finishAction?.Invoke();
        }

        public override void OnTick(long millisUntilFinished)
        {
            _tickAction?.Invoke(millisUntilFinished);
        }
    }
}
