// Stand-in for Android (Mono.Android's Java.Util bindings): dates, calendars, a hash set, over .NET's own.
using System;
using System.Collections.Generic;

namespace Java.Util
{
    public partial class Date : Java.Lang.Object
    {
        // Milliseconds since 1970-01-01 UTC, as java.util.Date keeps it.
        internal readonly long Millis;
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
        public Date(long millis) { Millis = millis; }
        public long Time { get { return Millis; } }
        internal DateTime Local { get { return DateTimeOffset.FromUnixTimeMilliseconds(Millis).LocalDateTime; } }
        internal static Date FromLocal(DateTime local) { return new Date(new DateTimeOffset(local).ToUnixTimeMilliseconds()); }
        /// <summary>
        /// Leaves out the time-zone name that java.util.Date.toString prints between the time and
        /// the year.
        /// </summary>
        public override string ToString() { return Local.ToString("ddd MMM dd HH:mm:ss yyyy"); }
    }

    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        Date = 5,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
    }

    public partial class Calendar : Java.Lang.Object
    {
        private DateTime _local = DateTime.Now;

        public static Calendar Instance { get { return new Calendar(); } }

        public Date Time
        {
            get { return Date.FromLocal(_local); }
            set { _local = value.Local; }
        }

        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.Year: return _local.Year;
                case CalendarField.Month: return _local.Month - 1;
                case CalendarField.Date: return _local.Day;
                case CalendarField.HourOfDay: return _local.Hour;
                case CalendarField.Minute: return _local.Minute;
                case CalendarField.Second: return _local.Second;
                // Any other field throws ArgumentException here; java.util.Calendar supports every
                // field.
                default: throw new ArgumentException("field " + field);
            }
        }
    }

    public partial class TimeZone : Java.Lang.Object
    {
        private readonly TimeZoneInfo _zone;
        private TimeZone(TimeZoneInfo zone) { _zone = zone; }

        public static TimeZone Default { get { return new TimeZone(TimeZoneInfo.Local); } }

        // Offset from UTC in milliseconds, daylight saving left out.
        public int RawOffset { get { return (int)_zone.BaseUtcOffset.TotalMilliseconds; } }

        // Offset from UTC in milliseconds at the given time (milliseconds since 1970 UTC), daylight saving included.
        public int GetOffset(long date) { return (int)_zone.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds(date)).TotalMilliseconds; }
    }

    public partial interface IIterator
    {
        bool HasNext { get; }
        Java.Lang.Object Next();
        void Remove();
    }

    public partial class HashSet : Java.Lang.Object
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();

        public bool Add(Java.Lang.Object item) { if (_items.Contains(item)) return false; _items.Add(item); return true; }
        public bool Contains(Java.Lang.Object item) { return _items.Contains(item); }
        public bool Remove(Java.Lang.Object item) { return _items.Remove(item); }
        public int Size() { return _items.Count; }
        /// <summary>
        /// Iterates in insertion order, where java.util.HashSet's order follows hashing.
        /// </summary>
        public IIterator Iterator() { return new ListIterator(_items); }

        private sealed class ListIterator : Java.Lang.Object, IIterator
        {
            private readonly List<Java.Lang.Object> _list;
            private int _next;
            public ListIterator(List<Java.Lang.Object> list) { _list = list; }
            public bool HasNext { get { return _next < _list.Count; } }
            public Java.Lang.Object Next() { return _list[_next++]; }
            /// <summary>
            /// Called before Next, this throws ArgumentOutOfRangeException rather than Java's
            /// IllegalStateException, and a repeated Remove can delete the earlier element instead
            /// of throwing.
            /// </summary>
            public void Remove() { _list.RemoveAt(--_next); }
        }
    }
}

namespace Java.Util.Concurrent
{
    // Placeholder: the app imports this namespace but uses no type from it.
    public partial class TimeUnit : Java.Lang.Object { }
}
