// Stand-in for Android (Android.Content.Intent, ActivityFlags, ComponentName): what one part of the device asks of
// another. An intent names an app class (Type) or an action with data for whatever app handles it.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        IncludeStoppedPackages = 0x20,
        ClearTask = 0x8000,
        NoUserAction = 0x40000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        private Bundle _extras;
        private readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The packageContext argument is ignored: when Component is read, its package comes from
        /// ActivityThread.PackageName, whereas Android takes the package from the given context.
        /// </summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Package = other.Package;
            Flags = other.Flags;
            ComponentType = other.ComponentType;
            _component = other._component;
            _categories.AddRange(other._categories);
            if (other._extras != null) _extras = new Bundle(other._extras);
        }

        // The app class the intent names (null when it names none, or names another app's class).
        public Type ComponentType { get; private set; }
        private ComponentName _component;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; set; }
        public ICollection<string> Categories { get { return _categories.Count == 0 ? null : new List<string>(_categories); } }

        public ComponentName Component
        {
            get
            {
                if (_component != null) return _component;
                return ComponentType == null ? null : new ComponentName(Android.App.ActivityThread.PackageName, Java.Lang.Class.JavaName(ComponentType));
            }
        }

        // A copy of the extras (null when there are none), as getExtras() gives.
        public Bundle Extras { get { return _extras == null ? null : new Bundle(_extras); } }

        private Bundle ExtrasMap { get { return _extras ?? (_extras = new Bundle()); } }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { if (!_categories.Contains(category)) _categories.Add(category); return this; }

        public Intent SetComponent(ComponentName component)
        {
            _component = component;
            ComponentType = component == null ? null : Android.App.ActivityThread.FindAppClass(component);
            return this;
        }

        public bool HasExtra(string name) { return _extras != null && _extras.ContainsKey(name); }
        public void RemoveExtra(string name) { if (_extras != null) _extras.Remove(name); }
        public Intent ReplaceExtras(Bundle extras) { _extras = extras == null ? null : new Bundle(extras); return this; }

        public Intent PutExtra(string name, bool value) { ExtrasMap.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, int value) { ExtrasMap.PutInt(name, value); return this; }
        public Intent PutExtra(string name, double value) { ExtrasMap.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, string value) { ExtrasMap.PutString(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { ExtrasMap.PutByteArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { ExtrasMap.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { ExtrasMap.PutObject(name, value); return this; }

        public bool GetBooleanExtra(string name, bool defaultValue) { return _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue); }
        public int GetIntExtra(string name, int defaultValue) { return _extras == null ? defaultValue : _extras.GetInt(name, defaultValue); }
        public double GetDoubleExtra(string name, double defaultValue) { return _extras == null ? defaultValue : _extras.GetDouble(name, defaultValue); }
        public string GetStringExtra(string name) { return _extras == null ? null : _extras.GetString(name); }
        public byte[] GetByteArrayExtra(string name) { return _extras == null ? null : _extras.GetByteArray(name); }
        public Bundle GetBundleExtra(string name) { return _extras == null ? null : _extras.GetBundle(name); }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (_categories.Count > 0) parts.Add("cat=[" + string.Join(",", _categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Package != null) parts.Add("pkg=" + Package);
            if (Component != null) parts.Add("cmp=" + Component.FlattenToShortString());
            if (_extras != null && !_extras.IsEmpty) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public sealed partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }

        public string PackageName { get; private set; }
        public string ClassName { get; private set; }

        public static ComponentName UnflattenFromString(string str)
        {
            int sep = str.IndexOf('/');
            if (sep < 0 || sep + 1 >= str.Length) return null;
            string pkg = str.Substring(0, sep);
            string cls = str.Substring(sep + 1);
            if (cls[0] == '.') cls = pkg + cls;
            return new ComponentName(pkg, cls);
        }

        public string FlattenToShortString()
        {
            return PackageName + "/" + (ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName);
        }

        public override string ToString() { return "ComponentInfo{" + PackageName + "/" + ClassName + "}"; }
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public partial class IntentSender : Java.Lang.Object
    {
        public partial class SendIntentException : Android.Util.AndroidException
        {
            public SendIntentException() { }
        }
    }

    public partial class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }
    }
}

namespace Android.OS
{
    public partial interface IParcelable
    {
    }
}
