// Stand-in for Android (Android.Views.Window, IWindowManager, Display): the window of an activity or a
// dialog. Its decor view is the root of the view tree that the screen's layout is inflated into; the
// display is a fixed phone (1080x1920 px, density 3).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Android.Views
{
    public partial class Window : Java.Lang.Object
    {
        DecorFrame _decor;

        public Window(Context context) { Context = context; }

        public Context Context { get; private set; }

        // The root of the window's views (a FrameLayout, as on Android).
        public View DecorView { get { return _decor ?? (_decor = new DecorFrame(this)); } }
        internal bool HasDecorView { get { return _decor != null; } }

        public View FindViewById(int id) { return DecorView.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return DecorView.FindViewById<T>(id); }

        internal WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }

        internal SoftInput SoftInputMode { get; private set; }
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }

        public void SetBackgroundDrawable(Drawable drawable) { DecorView.Background = drawable; }

        public void SetLayout(int width, int height) { DecorView.LayoutParameters = new ViewGroup.LayoutParams(width, height); }

        public IWindowManager WindowManager { get { return Display.Manager; } }

        // What View.WindowToken gives the views of this window.
        internal readonly Android.OS.IBinder Token = new WindowToken();

        sealed class WindowToken : Java.Lang.Object, Android.OS.IBinder { }

        internal sealed class DecorFrame : FrameLayout
        {
            public readonly Window Window;
            public DecorFrame(Window window) : base(window.Context) { Window = window; }
        }
    }

    public partial interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public partial class Display : Java.Lang.Object
    {
        internal const int WidthPixels = 1080, HeightPixels = 1920;
        internal const float Density = 3f;

        internal static readonly WindowManagerImpl Manager = new WindowManagerImpl();

        internal Display() { }

        public int Width { get { return WidthPixels; } }
        public int Height { get { return HeightPixels; } }

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = WidthPixels;
            outMetrics.HeightPixels = HeightPixels;
            outMetrics.Density = Density;
            outMetrics.ScaledDensity = Density;
        }

        internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            readonly Display _display = new Display();
            public Display DefaultDisplay { get { return _display; } }
        }
    }

    public partial class WindowManagerBadTokenException : Java.Lang.RuntimeException
    {
        public WindowManagerBadTokenException() { }
        public WindowManagerBadTokenException(string message) : base(message) { }
    }
}
