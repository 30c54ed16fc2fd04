// Stand-in for Android (the host side of Android.App: the process that runs the app). It holds what the device
// shows and drives: the application, the stack of activities (top last), the shown dialogs, the notifications,
// the running services and the intents that leave the app (dialer, browser, SMS, mail, store, settings). Every
// lifecycle step runs on the main looper's thread, queued as on a phone; the device (or a test) runs the queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public static partial class ActivityThread
    {
        private static readonly List<Activity> _activities = new List<Activity>();
        private static readonly List<Dialog> _dialogs = new List<Dialog>();
        private static readonly List<Service> _services = new List<Service>();
        private static readonly List<Intent> _outgoing = new List<Intent>();
        private static int _startId;
        private static string _dataDir;

        // ---- The app and the device

        // The assembly of the app (set by Launch).
        public static Assembly AppAssembly { get; private set; }

        public static Application Application { get; private set; }

        // The app's package: the manifest's, when AndroidManifest.xml lies next to the app's assembly.
        public static string PackageName { get; set; }

        // The app's data folder (files, shared_prefs, cache); by default the user's Personal folder, where the
        // app keeps its own databases too.
        public static string DataDir
        {
            get { return _dataDir ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); }
            set { _dataDir = value; }
        }

        // The device's identity, as TelephonyManager and Settings.Secure report it.
        public static string DeviceId { get; set; } = "358240051111110";
        public static string AndroidId { get; set; } = "9774d56d682e549c";
        public static string SimSerialNumber { get; set; } = "89014103211118510720";
        public static string NetworkOperatorName { get; set; } = "Stand-in Mobile";
        public static string MacAddress { get; set; } = "02:00:00:00:00:00";

        // The device's network (online over Wi-Fi at first) and location providers (on), and its accounts (none).
        public static bool IsOnline { get; set; } = true;
        public static bool IsOnWifi { get; set; } = true;
        public static bool IsLocationEnabled { get; set; } = true;
        public static readonly List<Android.Accounts.Account> Accounts = new List<Android.Accounts.Account>();

        // ---- What the device shows

        // The app's activities, bottom first; the last one is in front.
        public static IReadOnlyList<Activity> Activities { get { return _activities; } }

        public static Activity TopActivity { get { return _activities.Count == 0 ? null : _activities[_activities.Count - 1]; } }

        // Dialogs shown over the activity in front, in the order they were shown (the last one is in front).
        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                var top = TopActivity;
                return _dialogs.Where(d => { var owner = OwnerOf(d); return owner == null || owner == top; }).ToList();
            }
        }

        // The activity a dialog's window belongs to (null for one made with the application's context).
        private static Activity OwnerOf(Dialog dialog)
        {
            var context = dialog.Context;
            while (true)
            {
                var activity = context as Activity;
                if (activity != null) return activity;
                var wrapper = context as ContextWrapper;
                if (wrapper == null || wrapper.BaseContext == wrapper) return null;
                context = wrapper.BaseContext;
            }
        }

        // Intents the app sent out of itself, each with the device's app that took it (in order; the device may clear it).
        public static List<Intent> OutgoingIntents { get { return _outgoing; } }

        // Toasts shown (their texts, in order; the device may clear it).
        public static List<string> Toasts { get { return Android.Widget.Toast.Shown; } }

        // Notifications in the status bar, by id.
        public static readonly Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();

        public static IReadOnlyList<Service> Services { get { return _services; } }

        internal static int TaskId = 1;

        // ---- Starting the app and running it

        // Starts the app as the launcher does: the calling thread becomes the main thread, the app's
        // [Application] class is created through its (IntPtr, JniHandleOwnership) constructor and OnCreate runs;
        // the [Activity(MainLauncher = true)] is queued to start. Run the queue (RunUntilIdle, RunFor, Loop) next.
        public static void Launch(Assembly app)
        {
            Looper.PrepareMainLooper();
            // The app's files folder (Personal) is there on a phone; the app keeps databases in it.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            AppAssembly = app;
            if (PackageName == null) PackageName = ReadPackageName(app);

            var appType = AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? AppTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t));
            Application = appType == null ? new Application() : CreateApplication(appType);
            Application.OnCreate();

            StartLauncher();
        }

        private static void StartLauncher()
        {
            var launcher = AppTypes().FirstOrDefault(t => { var a = t.GetCustomAttribute<ActivityAttribute>(); return a != null && a.MainLauncher; });
            if (launcher == null) throw new InvalidOperationException("The app has no [Activity(MainLauncher = true)]");
            var intent = new Intent(Application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            StartActivity(Application, intent, -1);
        }

        // Runs the main queue on the calling thread until nothing in it is due. Returns how many entries ran.
        public static int RunUntilIdle() { return Looper.MainLooper.RunUntilIdle(); }

        // Runs the main queue on the calling thread for the given time (delayed work falls due meanwhile).
        public static void RunFor(TimeSpan span) { Looper.MainLooper.RunFor(span); }

        // Runs the main queue until the condition holds (checked between entries) or the time is up.
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                RunUntilIdle();
                if (condition()) return true;
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                Looper.MainLooper.RunFor(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
        }

        // Queues work to the main thread.
        public static void Post(Action action) { Looper.MainLooper.Queue.Enqueue(action, TimeSpan.Zero, null); }

        // The Back key: the dialog in front takes it, else the activity in front.
        public static void PressBack()
        {
            OnMainThread(() =>
            {
                var dialogs = Dialogs;
                if (dialogs.Count > 0) dialogs[dialogs.Count - 1].OnBackPressed();
                else if (TopActivity != null) TopActivity.OnBackPressed();
            });
        }

        // The Home key: the activity in front pauses and stops, and the app stays in the background.
        public static void PressHome()
        {
            OnMainThread(() =>
            {
                var top = TopActivity;
                if (top == null || top.State != Activity.LifeState.Resumed) return;
                top.PerformUserLeaveHint();
                top.PerformPause();
                top.PerformSaveInstanceState(new Bundle());
                top.PerformStop();
            });
        }

        // The app's icon in the launcher, with the app in the background: it comes back where it was, or its
        // launcher activity starts when none of its activities is left.
        public static void BringToFront() { OnMainThread(() => { if (TopActivity == null) StartLauncher(); else ResumeTop(); }); }

        // The options menu of the activity in front (made when it first resumed).
        public static Android.Views.IMenu OptionsMenu { get { return TopActivity == null ? null : TopActivity.OptionsMenu; } }

        // An item of the options menu, or of the action bar, is selected in the activity in front
        // (Android.Resource.Id.Home: the home/up button).
        public static void SelectOptionsItem(int itemId)
        {
            OnMainThread(() =>
            {
                var top = TopActivity;
                if (top == null) return;
                var item = top.OptionsMenu == null ? null : top.OptionsMenu.FindItem(itemId);
                if (item == null && itemId == Android.Resource.Id.Home) item = new Android.Views.MenuItem(itemId, "Home");
                if (item == null) throw new ArgumentException("The options menu has no item " + itemId);
                top.OnOptionsItemSelected(item);
            });
        }

        // Sends a broadcast to the app: each of its [BroadcastReceiver] classes whose [IntentFilter] names the
        // intent's action gets a new instance and OnReceive, on the main thread.
        public static void SendBroadcast(Intent intent)
        {
            var receivers = AppTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(intent.Action))).ToList();
            Post(() =>
            {
                foreach (var type in receivers)
                {
                    var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
                    receiver.OnReceive(Application, new Intent(intent));
                }
            });
        }

        // Forgets the app and everything shown (for a test that starts the app again in the same process).
        public static void Reset()
        {
            lock (_activities) _activities.Clear();
            _dialogs.Clear();
            _services.Clear();
            _outgoing.Clear();
            lock (Notifications) Notifications.Clear();
            lock (Toasts) Toasts.Clear();
            Looper.MainLooper.Queue.Clear();
            Application = null;
            AppAssembly = null;
            _resources = null;
            lock (_systemServices) _systemServices.Clear();
            TaskId = 1;
            Geofence.Plugin.CrossGeofence.ProcessEnded();
        }

        // ---- Activities

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var type = intent.ComponentType;
            if (type == null && intent.Package == null) type = FindAppActivityFor(intent);
            if (type != null && typeof(Activity).IsAssignableFrom(type))
            {
                var caller = from as Activity;
                var copy = new Intent(intent);
                if (copy.ComponentType == null) copy.SetComponent(new ComponentName(PackageName, Java.Lang.Class.JavaName(type)));
                Post(() => LaunchActivity(caller, copy, type, requestCode));
                return;
            }

            // Another app of the device takes it, or none does.
            if (!ResolveActivities(intent).Any())
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            lock (_outgoing) _outgoing.Add(new Intent(intent));
        }

        private static void LaunchActivity(Activity caller, Intent intent, Type type, int requestCode)
        {
            var attr = type.GetCustomAttribute<ActivityAttribute>(false);
            var mode = attr != null ? attr.LaunchMode : LaunchMode.Multiple;
            var flags = intent.Flags;
            var top = TopActivity;

            // A new task replaces every activity there is.
            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
            {
                var old = _activities.ToList();
                foreach (var a in old) a.IsFinishing = true;
                PauseTop(intent);
                TaskId++;
                Create(type, intent, caller, requestCode);
                for (int i = old.Count - 1; i >= 0; i--) StopAndDestroy(old[i]);
                return;
            }

            // ClearTop (or a single-task activity): the activities above an existing one go.
            var existing = _activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (existing != null && ((flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance))
            {
                var above = _activities.Skip(_activities.IndexOf(existing) + 1).ToList();
                bool reuse = mode != LaunchMode.Multiple;
                foreach (var a in above) a.IsFinishing = true;
                if (!reuse) existing.IsFinishing = true;
                PauseTop(intent);
                if (reuse)
                {
                    for (int i = above.Count - 1; i >= 0; i--) _activities.Remove(above[i]);
                    if (existing.State == Activity.LifeState.Stopped) Restart(existing);
                    existing.PerformNewIntent(intent);
                    Resume(existing);
                    for (int i = above.Count - 1; i >= 0; i--) StopAndDestroy(above[i]);
                }
                else
                {
                    Create(type, intent, caller, requestCode);
                    for (int i = above.Count - 1; i >= 0; i--) StopAndDestroy(above[i]);
                    StopAndDestroy(existing);
                }
                return;
            }

            // A single-top activity already in front gets the intent.
            if (top != null && !top.IsFinishing && top.GetType() == type && mode != LaunchMode.Multiple)
            {
                if (top.State == Activity.LifeState.Resumed) top.PerformPause();
                top.PerformNewIntent(intent);
                Resume(top);
                return;
            }

            PauseTop(intent);
            Create(type, intent, caller, requestCode);
            if (top != null) StopBehind(top);
        }

        private static void PauseTop(Intent next)
        {
            var top = TopActivity;
            if (top == null || top.State != Activity.LifeState.Resumed) return;
            // An activity the launch finishes (ClearTop, ClearTask) is not left by the user: it gets no hint.
            if ((next.Flags & ActivityFlags.NoUserAction) == 0 && !top.IsFinishing) top.PerformUserLeaveHint();
            if (top.State == Activity.LifeState.Resumed) top.PerformPause();
        }

        private static void Create(Type type, Intent intent, Activity caller, int requestCode)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            if (requestCode >= 0 && caller != null)
            {
                activity.ResultTo = caller;
                activity.RequestCode = requestCode;
            }
            _activities.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing) return;
            activity.PerformStart();
            if (activity.IsFinishing) return;
            activity.PerformPostCreate(null);
            Resume(activity);
        }

        // The activity in front comes back (after the one above it went).
        private static void ResumeTop()
        {
            var next = TopActivity;
            if (next == null || next.IsFinishing || next.State == Activity.LifeState.Resumed || next.State == Activity.LifeState.New) return;
            if (next.State == Activity.LifeState.Stopped) Restart(next);
            Resume(next);
        }

        private static void Restart(Activity activity)
        {
            activity.PerformRestart();
            activity.PerformStart();
        }

        private static void Resume(Activity activity)
        {
            foreach (var result in activity.PendingResults.ToList())
            {
                activity.PendingResults.Remove(result);
                activity.PerformActivityResult(result.Item1, result.Item2, result.Item3);
            }
            activity.PerformResume();
            activity.PerformPostResume();
            if (activity.OptionsMenu == null) CreateOptionsMenu(activity);
        }

        // The activity that went behind a new one stops (and goes, when it keeps no history).
        private static void StopBehind(Activity activity)
        {
            if (!_activities.Contains(activity)) return;
            var attr = activity.GetType().GetCustomAttribute<ActivityAttribute>(false);
            bool noHistory = (attr != null && attr.NoHistory) || (activity.Intent != null && (activity.Intent.Flags & ActivityFlags.NoHistory) != 0);
            if (noHistory) activity.IsFinishing = true;
            if (activity.IsFinishing)
            {
                StopAndDestroy(activity);
                return;
            }
            if (activity.State == Activity.LifeState.Paused)
            {
                activity.PerformSaveInstanceState(new Bundle());
                activity.PerformStop();
            }
        }

        private static void StopAndDestroy(Activity activity)
        {
            if (!_activities.Contains(activity) && activity.State == Activity.LifeState.Destroyed) return;
            if (activity.State == Activity.LifeState.Resumed) activity.PerformPause();
            if (activity.State == Activity.LifeState.Started || activity.State == Activity.LifeState.Paused) activity.PerformStop();
            _activities.Remove(activity);
            if (activity.State != Activity.LifeState.Destroyed) activity.PerformDestroy();
            ReturnResult(activity);
            foreach (var dialog in _dialogs.Where(d => OwnerOf(d) == activity).ToList()) _dialogs.Remove(dialog);
        }

        private static void ReturnResult(Activity activity)
        {
            if (activity.ResultTo == null || activity.RequestCode < 0) return;
            activity.ResultTo.PendingResults.Add(Tuple.Create(activity.RequestCode, activity.ResultCode, activity.ResultData));
            activity.ResultTo = null;
        }

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            Post(() =>
            {
                if (!_activities.Contains(activity)) return;
                if (activity == TopActivity && activity.State == Activity.LifeState.Resumed)
                {
                    activity.PerformPause();
                    _activities.Remove(activity);
                    ReturnResult(activity);
                    ResumeTop();
                }
                StopAndDestroy(activity);
                ResumeTop();
            });
        }

        // A result for the activity from outside the app (an SDK's screen that returned): OnActivityResult runs
        // on the main thread, the activity paused for it when it is in front, as on a phone.
        public static void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent data)
        {
            Post(() =>
            {
                if (activity.State == Activity.LifeState.Resumed)
                {
                    activity.PerformPause();
                    activity.PendingResults.Add(Tuple.Create(requestCode, resultCode, data));
                    Resume(activity);
                }
                else activity.PendingResults.Add(Tuple.Create(requestCode, resultCode, data));
            });
        }

        private static void CreateOptionsMenu(Activity activity)
        {
            activity.OptionsMenu = new Android.Views.Menu(activity);
            activity.OnCreateOptionsMenu(activity.OptionsMenu);
        }

        // ---- Services

        internal static ComponentName StartService(Context from, Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Service).IsAssignableFrom(type)) return null;
            var copy = new Intent(intent);
            Post(() =>
            {
                var service = _services.FirstOrDefault(s => s.GetType() == type);
                if (service == null)
                {
                    service = (Service)Activator.CreateInstance(type, true);
                    _services.Add(service);
                    service.OnCreate();
                }
                service.OnStartCommand(copy, 0, ++_startId);
            });
            return intent.Component;
        }

        internal static void StopService(Service service)
        {
            OnMainThread(() =>
            {
                if (_services.Remove(service)) service.OnDestroy();
            });
        }

        // ---- Dialogs

        internal static void DialogShown(Dialog dialog) { _dialogs.Add(dialog); }

        internal static void DialogDismissed(Dialog dialog) { _dialogs.Remove(dialog); }

        // ---- The device's apps, and the app's own classes

        // The apps of the device that take intents from others: which actions and data each handles.
        private sealed class SystemApp
        {
            public readonly string Package, Activity;
            public readonly Func<Intent, bool> Takes;
            public SystemApp(string package, string activity, Func<Intent, bool> takes) { Package = package; Activity = activity; Takes = takes; }
        }

        private static string Scheme(Intent i) { return i.Data == null ? null : i.Data.Scheme; }

        private static readonly SystemApp[] SystemApps =
        {
            new SystemApp("com.android.dialer", "com.android.dialer.DialtactsActivity",
                i => (i.Action == Intent.ActionDial || i.Action == Intent.ActionView) && Scheme(i) == "tel"),
            new SystemApp("com.android.browser", "com.android.browser.BrowserActivity",
                i => i.Action == Intent.ActionView && (Scheme(i) == "http" || Scheme(i) == "https")),
            new SystemApp("com.android.mms", "com.android.mms.ui.ComposeMessageActivity",
                i => (i.Action == Intent.ActionView && (Scheme(i) == "sms" || Scheme(i) == "smsto"))
                     || (i.Action == Intent.ActionSend && i.Type != null && i.Type.StartsWith("text/"))),
            new SystemApp("com.android.email", "com.android.email.activity.ComposeActivityEmail",
                i => (i.Action == Intent.ActionView && Scheme(i) == "mailto") || i.Action == Intent.ActionSend),
            new SystemApp("com.android.vending", "com.android.vending.AssetBrowserActivity",
                i => i.Action == Intent.ActionView && Scheme(i) == "market"),
            new SystemApp("com.android.settings", "com.android.settings.Settings",
                i => i.Action == Android.Provider.Settings.ActionSettings || i.Action == Android.Provider.Settings.ActionWirelessSettings),
            // Google services framework (GCM's home): installed, no activity of its own.
            new SystemApp("com.google.android.gsf", null, i => false),
        };

        internal static bool IsSystemPackage(string packageName) { return SystemApps.Any(a => a.Package == packageName); }

        // The activities (of the device's apps and of this one) that take the intent.
        internal static IEnumerable<ComponentName> ResolveActivities(Intent intent)
        {
            if (intent.ComponentType != null)
                return new[] { intent.Component };
            if (intent.Component != null)
                return SystemApps.Where(a => a.Package == intent.Component.PackageName && a.Activity == intent.Component.ClassName)
                    .Select(a => new ComponentName(a.Package, a.Activity)).ToList();
            var found = new List<ComponentName>();
            if (intent.Package == null || intent.Package == PackageName)
            {
                var own = FindAppActivityFor(intent);
                if (own != null) found.Add(new ComponentName(PackageName, Java.Lang.Class.JavaName(own)));
            }
            found.AddRange(SystemApps.Where(a => (intent.Package == null || intent.Package == a.Package) && a.Takes(intent))
                .Select(a => new ComponentName(a.Package, a.Activity)));
            return found;
        }

        // The app's activity whose [IntentFilter] takes the intent's action, categories and data.
        private static Type FindAppActivityFor(Intent intent)
        {
            if (intent.Action == null) return null;
            foreach (var type in AppTypes().Where(t => typeof(Activity).IsAssignableFrom(t)))
            {
                foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (filter.Actions == null || !filter.Actions.Contains(intent.Action)) continue;
                    var categories = intent.Categories;
                    if (categories != null && categories.Any(c => filter.Categories == null || !filter.Categories.Contains(c))) continue;
                    if (filter.DataScheme != null && (intent.Data == null || intent.Data.Scheme != filter.DataScheme)) continue;
                    if (filter.DataHost != null && (intent.Data == null || intent.Data.Host != filter.DataHost)) continue;
                    if (filter.DataScheme == null && intent.Data != null) continue;
                    return type;
                }
            }
            return null;
        }

        // The app class a component names (by its Java name), or null.
        internal static Type FindAppClass(ComponentName component)
        {
            if (component.PackageName != PackageName) return null;
            return AppTypes().FirstOrDefault(t => Java.Lang.Class.JavaName(t) == component.ClassName);
        }

        private static IEnumerable<Type> AppTypes()
        {
            if (AppAssembly == null) return Enumerable.Empty<Type>();
            Type[] types;
            try { types = AppAssembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types;
        }

        internal static string ApplicationClassName
        {
            get
            {
                if (Application == null) return null;
                var attr = Application.GetType().GetCustomAttribute<ApplicationAttribute>();
                return attr != null && attr.Name != null ? attr.Name : Java.Lang.Class.JavaName(Application.GetType());
            }
        }

        // The android:label of the manifest's <application>, when AndroidManifest.xml lies next to the app's assembly.
        internal static string ApplicationLabel
        {
            get
            {
                var manifest = AppAssembly == null ? null : Manifest(AppAssembly);
                var application = manifest == null ? null : manifest.Element("application");
                return application == null ? null : (string)application.Attribute(System.Xml.Linq.XName.Get("label", "http://schemas.android.com/apk/res/android"));
            }
        }

        internal static string SourceDir { get { return "/data/app/" + PackageName + "-1/base.apk"; } }

        private static Application CreateApplication(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            if (ctor != null) return (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            return (Application)Activator.CreateInstance(type, true);
        }

        private static string ReadPackageName(Assembly app)
        {
            var manifest = Manifest(app);
            var package = manifest == null ? null : manifest.Attribute("package");
            return package != null ? package.Value : app.GetName().Name.ToLowerInvariant();
        }

        // The root of AndroidManifest.xml next to the app's assembly, or null.
        private static System.Xml.Linq.XElement Manifest(Assembly app)
        {
            var manifest = Path.Combine(Path.GetDirectoryName(app.Location) ?? AppContext.BaseDirectory, "AndroidManifest.xml");
            return File.Exists(manifest) ? System.Xml.Linq.XDocument.Load(manifest).Root : null;
        }

        // A folder under the app's data folder (made when missing).
        internal static Java.IO.File Folder(params string[] parts)
        {
            var path = Path.Combine(new[] { DataDir }.Concat(parts).ToArray());
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        // ---- Services of the device (Context.GetSystemService)

        private static Android.Content.Res.Resources _resources;
        private static Android.Content.Res.AssetManager _assets;
        private static readonly PackageManager _packageManager = new PackageManager();
        private static readonly ContentResolver _contentResolver = new ContentResolver();
        private static readonly Dictionary<string, Java.Lang.Object> _systemServices = new Dictionary<string, Java.Lang.Object>();

        internal static Android.Content.Res.Resources Resources { get { return _resources ?? (_resources = new Android.Content.Res.Resources()); } }
        internal static Android.Content.Res.AssetManager Assets { get { return _assets ?? (_assets = new Android.Content.Res.AssetManager()); } }
        internal static PackageManager PackageManager { get { return _packageManager; } }
        internal static ContentResolver ContentResolver { get { return _contentResolver; } }

        internal static Java.Lang.Object GetSystemService(Context context, string name)
        {
            if (name == Context.LayoutInflaterService) return Android.Views.LayoutInflater.From(context);
            lock (_systemServices)
            {
                Java.Lang.Object service;
                if (_systemServices.TryGetValue(name, out service)) return service;
                switch (name)
                {
                    case Context.ActivityService: service = new ActivityManager(); break;
                    case Context.AlarmService: service = new AlarmManager(); break;
                    case Context.NotificationService: service = new NotificationManager(); break;
                    case Context.ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                    case Context.LocationService: service = new Android.Locations.LocationManager(); break;
                    case Context.TelephonyService: service = new Android.Telephony.TelephonyManager(); break;
                    case Context.WifiService: service = new Android.Net.Wifi.WifiManager(); break;
                    case Context.InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
                    default: return null;
                }
                _systemServices[name] = service;
                return service;
            }
        }

        private static void OnMainThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Post(action);
        }
    }
}
