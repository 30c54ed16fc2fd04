// Stand-in for Android (Android.Telephony.TelephonyManager): the phone's identity, as ActivityThread holds it.
namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object
    {
        internal TelephonyManager() { }

        public string DeviceId { get { return Android.App.ActivityThread.DeviceId; } }
        public string SimSerialNumber { get { return Android.App.ActivityThread.SimSerialNumber; } }
        public string NetworkOperatorName { get { return Android.App.ActivityThread.NetworkOperatorName; } }
    }
}
