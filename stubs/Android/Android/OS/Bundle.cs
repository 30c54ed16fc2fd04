// Stand-in for Android (Android.OS.Bundle): a typed map of keys to values.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public sealed partial class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public Bundle() { }
        /// <summary>
        /// A null source gives an empty bundle here, while Android's copy constructor throws
        /// NullPointerException for it.
        /// </summary>
        public Bundle(Bundle other) { if (other != null) foreach (var e in other.Map) Map[e.Key] = e.Value; }

        public bool IsEmpty { get { return Map.Count == 0; } }

        public bool ContainsKey(string key) { return Map.ContainsKey(key); }
        /// <summary>
        /// Returns a copy, so removing a key from it leaves the bundle unchanged, whereas Android's
        /// keySet is a live view of the map.
        /// </summary>
        public ICollection<string> KeySet() { return new List<string>(Map.Keys); }
        public void Remove(string key) { Map.Remove(key); }

        // The value as a Java object: .NET values come back boxed, as java.lang.Integer/String do.
        public Java.Lang.Object Get(string key)
        {
            object value;
            return Map.TryGetValue(key, out value) ? Java.Lang.Object.Wrap(value) : null;
        }

        private T GetValue<T>(string key, T defaultValue)
        {
            object value;
            return Map.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public bool GetBoolean(string key) { return GetValue(key, false); }
        public bool GetBoolean(string key, bool defaultValue) { return GetValue(key, defaultValue); }
        public int GetInt(string key) { return GetValue(key, 0); }
        public int GetInt(string key, int defaultValue) { return GetValue(key, defaultValue); }
        public long GetLong(string key) { return GetValue(key, 0L); }
        public double GetDouble(string key, double defaultValue) { return GetValue(key, defaultValue); }
        public string GetString(string key) { return GetValue<string>(key, null); }
        public byte[] GetByteArray(string key) { return GetValue<byte[]>(key, null); }
        public Bundle GetBundle(string key) { return GetValue<Bundle>(key, null); }

        public void PutBoolean(string key, bool value) { Map[key] = value; }
        public void PutInt(string key, int value) { Map[key] = value; }
        public void PutLong(string key, long value) { Map[key] = value; }
        public void PutDouble(string key, double value) { Map[key] = value; }
        public void PutString(string key, string value) { Map[key] = value; }
        public void PutByteArray(string key, byte[] value) { Map[key] = value; }
        public void PutBundle(string key, Bundle value) { Map[key] = value; }
        internal void PutObject(string key, object value) { Map[key] = value; }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var e in Map) parts.Add(e.Key + "=" + e.Value);
            return "Bundle[{" + string.Join(", ", parts) + "}]";
        }
    }
}
