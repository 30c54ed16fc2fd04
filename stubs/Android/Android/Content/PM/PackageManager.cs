// Stand-in for Android (Android.Content.PM): the package manager of the device, with the app's package and the apps
// the device has (see ActivityThread.SystemApps).
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        Signatures = 0x40,
        MetaData = 0x80,
        MatchDefaultOnly = 0x10000,
    }

    public partial class PackageManager : Java.Lang.Object
    {
        internal PackageManager() { }

        /// <summary>
        /// The flags are ignored here. On Android, MetaData makes the returned ApplicationInfo
        /// carry the package's meta-data, and this stub's ApplicationInfo has no place for it.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != ActivityThread.PackageName && !ActivityThread.IsSystemPackage(packageName))
                throw new NameNotFoundException(packageName);
            return new ApplicationInfo(packageName);
        }

        /// <summary>
        /// Signatures are always filled here, whatever the flags. Android fills them only when
        /// Signatures is asked for.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != ActivityThread.PackageName && !ActivityThread.IsSystemPackage(packageName))
                throw new NameNotFoundException(packageName);
            return new PackageInfo(packageName);
        }

        // The activities of the device's apps (and of this one) that would take the intent.
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var found = new List<ResolveInfo>();
            // MatchDefaultOnly has no effect here. On Android it keeps only the activities that
            // accept the default category.
            foreach (var component in ActivityThread.ResolveActivities(intent))
                found.Add(new ResolveInfo(new ActivityInfo(component.PackageName, component.ClassName)));
            return found;
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) { return QueryIntentActivities(intent, (PackageInfoFlags)flags); }

        public partial class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public partial class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }
        public string PackageName { get; set; }
        // The label shown to the user: the app's manifest's (read when asked), else the name, else the package.
        public string LoadLabel(PackageManager pm)
        {
            return (PackageName == ActivityThread.PackageName ? ActivityThread.ApplicationLabel : null) ?? Name ?? PackageName;
        }
    }

    public partial class ApplicationInfo : PackageItemInfo
    {
        internal ApplicationInfo(string packageName)
        {
            PackageName = packageName;
            if (packageName == ActivityThread.PackageName)
            {
                Name = ActivityThread.ApplicationClassName;
                SourceDir = ActivityThread.SourceDir;
            }
            else
            {
                SourceDir = "/system/app/" + packageName + "/" + packageName + ".apk";
            }
        }

        public string SourceDir { get; set; }
    }

    public partial class ActivityInfo : PackageItemInfo
    {
        internal ActivityInfo(string packageName, string name) { PackageName = packageName; Name = name; }
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(ActivityInfo activityInfo) { ActivityInfo = activityInfo; }
        public ActivityInfo ActivityInfo { get; set; }
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName)
        {
            Signatures = new[] { new Signature(System.Text.Encoding.UTF8.GetBytes("CN=" + packageName)) };
        }

        public Signature[] Signatures { get; set; }
    }

    // The certificate a package is signed with (the stand-in's: its package name).
    public partial class Signature : Java.Lang.Object
    {
        private readonly byte[] _bytes;
        public Signature(byte[] signature) { _bytes = signature; }
        public byte[] ToByteArray() { return (byte[])_bytes.Clone(); }
    }

    public partial class ConfigurationInfo : Java.Lang.Object
    {
        // OpenGL ES version of the device: 3.0 (major in the upper 16 bits).
        public int ReqGlEsVersion { get { return 0x00030000; } }
    }
}
