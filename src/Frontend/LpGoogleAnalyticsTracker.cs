/*
 * Implements the analytics contract on the Google Analytics Android SDK. Each method takes the
 * GoogleAnalytics instance for LpFrontend.Context and creates a new tracker. It turns on
 * advertising-id collection, builds one hit and sends it. The ForPartnerId variants differ only in
 * using the caller's trackingAccount instead of DefaultTrackerId. Every body sits inside a
 * catch-all, so analytics failures never reach callers.
 */
using Android.Gms.Analytics;
using BackendLibrary.Backend.BlackboxFolder;

namespace Frontend
{
    public class LpGoogleAnalyticsTracker : ILpGoogleAnalyticsTracker
    {
        /// <summary>
        /// Tracking account used by every non-partner method, including the static SendGeoEvent.
        /// </summary>
        private const string DefaultTrackerId = "UA-XXXXXXXX-X";

        /// <summary>
        /// Being static, it can be called without an instance. Unlike the instance methods, it
        /// checks LpFrontend.Context for null first and sends nothing when there is no context.
        /// </summary>
        public static void SendGeoEvent(string key, string value, string label = "", int param = 0)
        {
            try
            {
                if (LpFrontend.Context != null)
                {
                    var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(DefaultTrackerId);
                    tracker.EnableAdvertisingIdCollection(true);
                    // The key becomes the category and the value becomes the action; label and
                    // param pass through unchanged, with defaults of an empty string and 0.
                    tracker.Send(new HitBuilders.EventBuilder().SetCategory(key).SetAction(value).SetLabel(label).SetValue(param).Build());
                }
            }
            catch
            {
            }
        }

        public void SendEvent(string key, string value, string label = "", int param = 0)
        {
            try
            {
                // Any exception from getting the instance, creating the tracker or sending is
                // swallowed by the empty catch, so the event is simply dropped.
                var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(DefaultTrackerId);
                tracker.EnableAdvertisingIdCollection(true);
                tracker.Send(new HitBuilders.EventBuilder().SetCategory(key).SetAction(value).SetLabel(label).SetValue(param).Build());
            }
            catch
            {
            }
        }

        public void SendEventForPartnerId(string key, string value, string trackingAccount, string label = "", int param = 0)
        {
            try
            {
                var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(trackingAccount);
                tracker.EnableAdvertisingIdCollection(true);
                tracker.Send(new HitBuilders.EventBuilder().SetCategory(key).SetAction(value).SetLabel(label).SetValue(param).Build());
            }
            catch
            {
            }
        }

        public void SetValue(int type, string value)
        {
            try
            {
                var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(DefaultTrackerId);
                tracker.EnableAdvertisingIdCollection(true);
                // The custom dimension travels on an otherwise empty event hit. The type argument
                // is the dimension index and value is its content.
                var builder = new HitBuilders.EventBuilder();
                builder.SetCustomDimension(type, value);
                tracker.Send(builder.Build());
            }
            catch
            {
            }
        }

        public void SetValueForPartnerId(int type, string value, string trackingAccount)
        {
            try
            {
                var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(trackingAccount);
                tracker.EnableAdvertisingIdCollection(true);
                var builder = new HitBuilders.EventBuilder();
                builder.SetCustomDimension(type, value);
                tracker.Send(builder.Build());
            }
            catch
            {
            }
        }

        public void TrackPage(string screen)
        {
            try
            {
                var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(DefaultTrackerId);
                tracker.EnableAdvertisingIdCollection(true);
                // The screen name is set on the tracker before the send, so the built screen-view
                // hit goes out under that name.
                var builder = new HitBuilders.ScreenViewBuilder();
                tracker.SetScreenName(screen);
                tracker.Send(builder.Build());
            }
            catch
            {
            }
        }

        public void TrackPageForPartnerId(string screen, string trackingAccount)
        {
            try
            {
                // Same as TrackPage, except the hit goes to trackingAccount.
                var tracker = GoogleAnalytics.GetInstance(LpFrontend.Context).NewTracker(trackingAccount);
                tracker.EnableAdvertisingIdCollection(true);
                var builder = new HitBuilders.ScreenViewBuilder();
                tracker.SetScreenName(screen);
                tracker.Send(builder.Build());
            }
            catch
            {
            }
        }
    }
}
