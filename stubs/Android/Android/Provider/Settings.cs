// Stand-in for Android (Android.Provider.Settings): the system settings the app reads or opens.
namespace Android.Provider
{
    public sealed partial class Settings : Java.Lang.Object
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";

        public sealed partial class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // The resolver is ignored, and names other than AndroidId give null here; Android
                // looks any name up.
                return name == AndroidId ? Android.App.ActivityThread.AndroidId : null;
            }
        }

        public sealed partial class System : Java.Lang.Object
        {
            public static Android.Net.Uri DefaultNotificationUri { get { return Android.Net.Uri.Parse("content://settings/system/notification_sound"); } }
        }
    }
}
