// Stand-in for Android (Android.Animation.ValueAnimator): a value run from start to end over a duration, one
// frame every 16 ms on the main looper.
using System;
using Android.OS;

namespace Android.Animation
{
    public partial class ValueAnimator : Java.Lang.Object
    {
        private const long FrameMillis = 16;
        private int[] _values;
        private long _duration = 300;
        private DateTime _startTime;
        private readonly Handler _handler = new Handler(Looper.MainLooper);

        public static ValueAnimator OfInt(params int[] values) { return new ValueAnimator { _values = values, AnimatedValue = values[0] }; }

        public Java.Lang.Object AnimatedValue { get; private set; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public event EventHandler AnimationEnd;

        public ValueAnimator SetDuration(long duration) { _duration = duration; return this; }

        public void Start()
        {
            _startTime = DateTime.UtcNow;
            _handler.Post(Frame);
        }

        private void Frame()
        {
            // Progress here is linear in time; Android's default interpolator accelerates and then
            // decelerates.
            double fraction = _duration <= 0 ? 1 : Math.Min(1, (DateTime.UtcNow - _startTime).TotalMilliseconds / _duration);
            double position = fraction * (_values.Length - 1);
            int i = Math.Min((int)position, _values.Length - 2);
            int value = _values.Length == 1 ? _values[0] : (int)(_values[i] + (_values[i + 1] - _values[i]) * (position - i));
            AnimatedValue = value;
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            if (fraction < 1) _handler.PostDelayed(Frame, FrameMillis);
            else AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public partial class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; private set; }
        }
    }
}
