/*
 * Holds one analytics session's entries and writes the whole session to the cache after each
 * change. StartSession stamps the start time and reuses it as the session id, which is also the
 * cache file key. It then closes out any earlier session left unended: that session's end becomes
 * its last entry's time, or it is deleted if it has no entries. AddEntry and EndSession take
 * Locker, change the list or the end stamp, and save.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.EngineFolder;
using EngineFolder.CacheFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
    [JsonObject(Id = "Session")]
    public class AnalyticsSession
    {
        /// <summary>
        /// Serializes AddEntry and EndSession on this instance so that a save never runs during
        /// another add; JSON skips it.
        /// </summary>
        [JsonIgnore]
        public object Locker = new object();

        [JsonProperty("start")]
        public long StartTimestamp;
        [JsonProperty("end")]
        public long EndTimestamp;
        [JsonProperty("cid")]
        public int PublicId;
        [JsonProperty("sid")]
        public long SessionId;
        [JsonProperty("entries")]
        public List<AnalyticsEntry> AnalyticsEntries;

        public AnalyticsSession()
        {
            AnalyticsEntries = new List<AnalyticsEntry>();
        }

        public void StartSession()
        {
            StartTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
            // Because the id is the start millisecond, the file is named Prefix plus this value,
            // and the cache's numeric sort puts the newest session last.
            SessionId = StartTimestamp;
            if (Engine.Instance.Model != null)
            {
                PublicId = Engine.Instance.Model.PublicId;
            }

            var lastSession = AnalyticsCache.GetLastAnalyticsSession();
            // An end stamp of zero or less marks a session that was never ended, for example one
            // whose app stopped before EndSession ran.
            if (lastSession != null && lastSession.EndTimestamp <= 0)
            {
                if (lastSession.AnalyticsEntries.Count > 0)
                {
                    lastSession.EndTimestamp = lastSession.GetLastEntryTimestamp();
                    AnalyticsCache.SaveSession(lastSession);
                }
                else
                {
                    AnalyticsCache.DeleteSession(lastSession);
                }
            }
        }

        public long GetLastEntryTimestamp()
        {
            // An empty list gives 0, which StartSession would store as an end stamp that still
            // reads as not ended.
            if (AnalyticsEntries.Count <= 0) return 0;

            return AnalyticsEntries[AnalyticsEntries.Count - 1].Timestamp;
        }

        public void AddEntry(AnalyticsEntry entry)
        {
            lock (Locker)
            {
                if (Engine.Instance.Model != null)
                {
                    PublicId = Engine.Instance.Model.PublicId;
                }
                AnalyticsEntries.Add(entry);
                // The sort keeps entries in timestamp order even if one was built earlier but
                // added later; GetLastEntryTimestamp relies on that order.
                AnalyticsEntries.Sort(AnalyticsEntry.PriorityComparator);
                AnalyticsCache.SaveSession(this);
            }
        }

        public void EndSession()
        {
            lock (Locker)
            {
                EndTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
                AnalyticsCache.SaveSession(this);
            }
        }

        public bool IsEnded()
        {
            return EndTimestamp > 0;
        }
    }
}
