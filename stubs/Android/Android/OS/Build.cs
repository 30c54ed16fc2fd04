// Stand-in for Android (Android.OS.Build, BuildVersionCodes, Environment, IBinder): what the device says it is.
using System;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        IceCreamSandwich = 14,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        NMr1 = 25,
    }

    // The stand-in device: a generic Android 7.1 phone.
    public static partial class Build
    {
        public static string Brand { get { return "generic"; } }
        public static string Manufacturer { get { return "Stand-in"; } }
        public static string Model { get { return "Stand-in Device"; } }
        public static string Tags { get { return "release-keys"; } }
        public static string Fingerprint { get { return Brand + "/standin/standin:" + VERSION.Release + "/NMF26X/1:user/" + Tags; } }

        public static partial class VERSION
        {
            public static string Codename { get { return "REL"; } }
            public static string Release { get { return "7.1.1"; } }
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.NMr1; } }
        }
    }

    // The device's external storage is the app's data folder, always mounted.
    public partial class Environment : Java.Lang.Object
    {
        public static string MediaMounted { get { return "mounted"; } }
        public static string ExternalStorageState { get { return MediaMounted; } }
    }

    public partial interface IBinder
    {
    }
}
