// Stand-in for Google Play Services (Android.Gms.Analytics): trackers build hits and the GoogleAnalytics instance
// keeps every hit sent, in order; nothing leaves the device.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
    public partial class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics _instance = new GoogleAnalytics();

        /// <summary>
        /// The context is not read, and every call returns the one shared instance. So Hits
        /// collects the hits of every tracker made in the process.
        /// </summary>
        public static GoogleAnalytics GetInstance(Context context) { return _instance; }

        // Every hit sent by any tracker, with the tracker's parameters merged in.
        public IList<IDictionary<string, string>> Hits { get; } = new List<IDictionary<string, string>>();

        public Tracker NewTracker(string trackingId) { return new Tracker(this, trackingId); }
    }

    public partial class Tracker : Java.Lang.Object
    {
        readonly GoogleAnalytics _analytics;
        readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        internal Tracker(GoogleAnalytics analytics, string trackingId)
        {
            _analytics = analytics;
            _parameters["&tid"] = trackingId;
        }

        public void EnableAdvertisingIdCollection(bool enabled) { _parameters["&ate"] = enabled ? "1" : "0"; }

        public void SetScreenName(string screenName) { _parameters["&cd"] = screenName; }

        public void Send(IDictionary<string, string> parameters)
        {
            var hit = new Dictionary<string, string>(_parameters);
            foreach (var parameter in parameters)
                hit[parameter.Key] = parameter.Value;
            lock (_analytics.Hits)
                _analytics.Hits.Add(hit);
        }
    }

    public partial class HitBuilders : Java.Lang.Object
    {
        public partial class HitBuilder : Java.Lang.Object
        {
            protected readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

            public HitBuilder SetCustomDimension(int index, string dimension)
            {
                Parameters["&cd" + index] = dimension;
                return this;
            }

            public IDictionary<string, string> Build() { return new Dictionary<string, string>(Parameters); }
        }

        public partial class EventBuilder : HitBuilder
        {
            public EventBuilder() { Parameters["&t"] = "event"; }

            public EventBuilder SetCategory(string category) { Parameters["&ec"] = category; return this; }
            public EventBuilder SetAction(string action) { Parameters["&ea"] = action; return this; }
            public EventBuilder SetLabel(string label) { Parameters["&el"] = label; return this; }
            public EventBuilder SetValue(long value) { Parameters["&ev"] = value.ToString(); return this; }
        }

        public partial class ScreenViewBuilder : HitBuilder
        {
            public ScreenViewBuilder() { Parameters["&t"] = "screenview"; }
        }
    }
}
