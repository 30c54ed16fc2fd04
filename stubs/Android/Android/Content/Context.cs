// Stand-in for Android (Android.Content.Context and ContextWrapper): the context the app's screens and services are.
// Every context of the app shares the host's state (Android.App.ActivityThread): its resources, services and files.
using System;
using Android.App;
using Android.Util;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";

        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Context ApplicationContext { get { return (Context)ActivityThread.Application ?? this; } }

        public virtual string PackageName { get { return ActivityThread.PackageName; } }

        public virtual Android.Content.PM.PackageManager PackageManager { get { return ActivityThread.PackageManager; } }

        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo { get { return ActivityThread.PackageManager.GetApplicationInfo(PackageName, 0); } }

        public virtual Android.Content.Res.Resources Resources { get { return ActivityThread.Resources; } }

        public virtual Android.Content.Res.AssetManager Assets { get { return ActivityThread.Assets; } }

        public virtual Android.Content.Res.Resources.Theme Theme { get { return _theme ?? (_theme = Resources.NewTheme()); } }
        private Android.Content.Res.Resources.Theme _theme;

        public virtual ContentResolver ContentResolver { get { return ActivityThread.ContentResolver; } }

        public virtual Java.IO.File ExternalCacheDir { get { return ActivityThread.Folder("external", "cache"); } }

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            return type == null ? ActivityThread.Folder("external", "files") : ActivityThread.Folder("external", "files", type);
        }

        public virtual Java.Lang.Object GetSystemService(string name) { return ActivityThread.GetSystemService(this, name); }

        public Android.Content.Res.TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs)
        {
            return Resources.ObtainAttributes(set, attrs);
        }

        public virtual void StartActivity(Intent intent) { ActivityThread.StartActivity(this, intent, -1); }

        public virtual ComponentName StartService(Intent service) { return ActivityThread.StartService(this, service); }
    }

    public partial class ContextWrapper : Context
    {
        private readonly Context _base;

        public ContextWrapper() { }
        public ContextWrapper(Context @base) { _base = @base; }
        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        // The context this one wraps; screens, services and the application wrap none and stand for themselves.
        public virtual Context BaseContext { get { return _base ?? this; } }

        /// <summary>
        /// Only StartActivity is passed on to the wrapped context; every other member answers from
        /// the host's shared state, whereas Android's ContextWrapper forwards every call to its
        /// base context.
        /// </summary>
        public override void StartActivity(Intent intent)
        {
            if (_base != null) _base.StartActivity(intent);
            else base.StartActivity(intent);
        }
    }
}
