// Stand-in for Android (Android.Content.BroadcastReceiver and its attribute): receivers the host delivers intents to.
using System;
using Android.App;

namespace Android.Content
{
    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Here a plain stored value; Android throws if it is set while no broadcast is pending.
        /// </summary>
        public Result ResultCode { get; set; }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }
}
