// Stand-in for Android (Android.Views: the enums, events and small helpers around View): touch events,
// gravity/soft-input/window flags, the property animator and the tree observer. No drawing, no frames.
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
    }

    public enum Keycode { Back = 4 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    // A touch event; the device makes them (a tap is Down then Up).
    public sealed partial class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; X = x; Y = y; }

        public MotionEventActions Action { get; private set; }
        internal float X { get; private set; }
        internal float Y { get; private set; }
        public float GetX() { return X; }
        public float GetY() { return Y; }
    }

    // Widens the area that takes touches for a view; held only.
    public partial class TouchDelegate : Java.Lang.Object
    {
        public TouchDelegate(Android.Graphics.Rect bounds, View delegateView) { Bounds = bounds; DelegateView = delegateView; }
        internal Android.Graphics.Rect Bounds { get; private set; }
        internal View DelegateView { get; private set; }
    }

    public sealed partial class ViewTreeObserver : Java.Lang.Object
    {
        internal ViewTreeObserver() { }

        // No frames are drawn, so PreDraw is never raised.
        public event EventHandler<PreDrawEventArgs> PreDraw;

        public partial class PreDrawEventArgs : EventArgs
        {
            public PreDrawEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }

    // Animates a view's Y over a duration on the main looper: it starts on its own (as on a phone, at the
    // next frame) or when Start is called, moves the view at the end, then runs the end action.
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        long _duration = 300;
        float? _y;
        Java.Lang.IRunnable _endAction;
        bool _started;

        internal ViewPropertyAnimator(View view)
        {
            _view = view;
            view.Post(Start);
        }

        public ViewPropertyAnimator SetDuration(long duration) { _duration = duration; return this; }
        public ViewPropertyAnimator Y(float value) { _y = value; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { _endAction = runnable; return this; }

        public void Start()
        {
            if (_started) return;
            _started = true;
            _view.PostDelayed(() =>
            {
                if (_y.HasValue) _view.SetY(_y.Value);
                if (_endAction != null) _endAction.Run();
            }, _duration);
        }
    }
}
