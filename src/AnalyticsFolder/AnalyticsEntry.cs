/*
 * Base type for timestamped analytics records: each entry stamps the current UTC time in
 * milliseconds when built, and sessions sort their entries by that stamp.
 */
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
    [JsonObject(IsReference = true)]
    public abstract class AnalyticsEntry
    {
        [JsonProperty("ts")]
        public long Timestamp;

        protected AnalyticsEntry()
        {
            Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
        }

        /// <summary>
        /// Orders by Timestamp ascending, so 1000 against 2000 gives -1 and equal stamps give 0.
        /// </summary>
        public static int PriorityComparator(AnalyticsEntry first, AnalyticsEntry second)
        {
            if (first.Timestamp == second.Timestamp)
                return 0;

            return first.Timestamp < second.Timestamp ? -1 : 1;
        }
    }
}
