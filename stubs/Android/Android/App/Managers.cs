// Stand-in for Android (Android.App's system services and notifications): what GetSystemService hands the app,
// and the pending intents and notifications the device keeps.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public partial class ActivityManager : Java.Lang.Object
    {
        internal ActivityManager() { }

        public Android.Content.PM.ConfigurationInfo DeviceConfigurationInfo { get { return new Android.Content.PM.ConfigurationInfo(); } }
    }

    public partial class AlarmManager : Java.Lang.Object
    {
        internal AlarmManager() { }

        // The app sets no alarm, so there is none that matches to cancel.
        public void Cancel(PendingIntent operation) { }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }

        public void Notify(int id, Notification notification)
        {
            lock (ActivityThread.Notifications) ActivityThread.Notifications[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (ActivityThread.Notifications) ActivityThread.Notifications.Remove(id);
        }

        public void CancelAll()
        {
            lock (ActivityThread.Notifications) ActivityThread.Notifications.Clear();
        }
    }

    // A notification in the status bar: its texts are in Extras (ExtraTitle, ExtraText); tapping it sends ContentIntent.
    public partial class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public Notification() { Extras = new Bundle(); }

        public Bundle Extras { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public int Icon { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    // An intent the device sends later for the app (a notification tapped, an alarm gone off).
    public sealed partial class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent[] _intents;
        private readonly bool _isService;

        private PendingIntent(Context context, Intent[] intents, bool isService)
        {
            _context = context;
            _intents = Array.ConvertAll(intents, i => new Intent(i));
            _isService = isService;
        }

        // The intent sent (the last one, for a stack of activities).
        public Intent Intent { get { return _intents[_intents.Length - 1]; } }

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, new[] { intent }, true);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, new[] { intent }, false);
        }

        public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intents, false);
        }

        public void Send()
        {
            foreach (var intent in _intents)
            {
                if (_isService) _context.StartService(new Intent(intent));
                else ActivityThread.StartActivity(_context, new Intent(intent), -1);
            }
        }
    }
}
