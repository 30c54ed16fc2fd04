// Stand-in for the Android Support library v4 (Android.Support.V4.Content): ContextCompat's drawable lookup and
// WakefulBroadcastReceiver, which starts the service it is handed, marking the intent with a wake lock id until the
// service says it is done (no lock is held: the device never sleeps).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Support.V4.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id)
        {
            return context.Resources.GetDrawable(id);
        }
    }

    public abstract partial class WakefulBroadcastReceiver : BroadcastReceiver
    {
        public WakefulBroadcastReceiver() { }
        protected WakefulBroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        private const string ExtraWakeLockId = "android.support.content.wakelockid";
        private static readonly System.Collections.Generic.HashSet<int> _held = new System.Collections.Generic.HashSet<int>();
        private static int _nextId = 1;

        public static ComponentName StartWakefulService(Context context, Intent intent)
        {
            int id;
            lock (_held) _held.Add(id = _nextId++);
            intent.PutExtra(ExtraWakeLockId, id);
            return context.StartService(intent);
        }

        public static bool CompleteWakefulIntent(Intent intent)
        {
            int id = intent.GetIntExtra(ExtraWakeLockId, 0);
            if (id == 0) return false;
            lock (_held) return _held.Remove(id);
        }
    }
}
