// Stand-in for Android (Android.App.Activity and Application): a screen of the app and the app itself. The host
// (ActivityThread) creates them and drives their lifecycle on the main thread.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }
        public ContextThemeWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        // The style the context's views take their look from (0: the app's theme).
        public int ThemeResId { get; private set; }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public partial class Activity : Android.Views.ContextThemeWrapper
    {
        public Activity() { }
        public Activity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        private Window _window;
        private View _contentView;

        // Where the activity is in its lifecycle (host side, read by ActivityThread and the device).
        internal enum LifeState { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal LifeState State = LifeState.New;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal IMenu OptionsMenu;
        internal readonly System.Collections.Generic.List<Tuple<int, Result, Intent>> PendingResults = new System.Collections.Generic.List<Tuple<int, Result, Intent>>();

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        public int TaskId { get { return ActivityThread.TaskId; } }

        public bool IsTaskRoot { get { return ActivityThread.Activities.Count > 0 && ActivityThread.Activities[0] == this; } }

        public Window Window { get { return _window ?? (_window = new Window(this)); } }

        public IWindowManager WindowManager { get { return Window.WindowManager; } }

        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(this); } }

        public MenuInflater MenuInflater { get { return new MenuInflater(this); } }

        // The view that has the focus in the activity's window (null when none has).
        public View CurrentFocus { get { return FindFocused(Window.DecorView); } }

        private static View FindFocused(View view)
        {
            if (view.IsFocused) return view;
            var group = view as ViewGroup;
            if (group != null)
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var focused = FindFocused(group.GetChildAt(i));
                    if (focused != null) return focused;
                }
            return null;
        }

        // The root of the layout given to SetContentView (host side: what the device shows).
        public View ContentView { get { return _contentView; } }

        public virtual void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, (ViewGroup)Window.DecorView, false));
        }

        public virtual void SetContentView(View view)
        {
            // The view goes straight into the decor view and replaces all of its children, whereas
            // Android puts it in the window's content frame inside the decor and keeps the decor's
            // own views.
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            decor.AddView(view);
            _contentView = view;
        }

        public virtual View FindViewById(int id) { return Window.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }

        public override void StartActivity(Intent intent) { ActivityThread.StartActivity(this, intent, -1); }

        public virtual void StartActivityForResult(Intent intent, int requestCode) { ActivityThread.StartActivity(this, intent, requestCode); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish() { ActivityThread.Finish(this); }

        public virtual void OnBackPressed() { Finish(); }

        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }

        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        /// <summary>
        /// These callbacks have empty bodies, and the host never checks that an override calls its
        /// base method, whereas Android throws SuperNotCalledException when an override such as
        /// OnCreate or OnResume skips the base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnUserLeaveHint() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        // The host's entry points into the lifecycle (see ActivityThread).
        internal void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); State = LifeState.Created; }
        internal void PerformPostCreate(Bundle savedInstanceState) { OnPostCreate(savedInstanceState); }
        internal void PerformStart() { OnStart(); State = LifeState.Started; }
        internal void PerformRestart() { OnRestart(); }
        internal void PerformRestoreInstanceState(Bundle savedInstanceState) { OnRestoreInstanceState(savedInstanceState); }
        internal void PerformResume() { OnResume(); State = LifeState.Resumed; }
        internal void PerformPostResume() { OnPostResume(); }
        internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
        internal void PerformUserLeaveHint() { OnUserLeaveHint(); }
        internal void PerformSaveInstanceState(Bundle outState) { OnSaveInstanceState(outState); }
        internal void PerformPause() { OnPause(); State = LifeState.Paused; }
        internal void PerformStop() { OnStop(); State = LifeState.Stopped; }
        internal void PerformDestroy() { OnDestroy(); State = LifeState.Destroyed; }
    }

    public partial class Application : Android.Content.ContextWrapper
    {
        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        // The application's context, for code that has no other (set when the host creates the application).
        public static Context Context { get { return ActivityThread.Application; } }

        public override Context ApplicationContext { get { return this; } }

        public virtual void OnCreate() { }
    }
}
