// Stand-in for the Android Support library v4 (Android.Support.V4.Content): ContextCompat's drawable lookup and
// WakefulBroadcastReceiver, which starts the service it is handed (no wake lock is held: the device never sleeps).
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

        public static ComponentName StartWakefulService(Context context, Intent intent)
        {
            return context.StartService(intent);
        }
    }
}
