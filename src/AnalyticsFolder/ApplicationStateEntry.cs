/*
 * Records a named application state. Building one closes the current session's latest navigation
 * entry if it is still open, setting that entry's exit time to this entry's timestamp and its
 * duration from it.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
    [JsonObject(Id = "ApplicationStateEntry")]
    public class ApplicationStateEntry : AnalyticsEntry
    {
        [JsonProperty("nm")]
        public string Name;

        public ApplicationStateEntry(string name)
        {
            Name = name;

            if (Engine.Instance.Analytics != null)
            {
                // O(n) операция, я ничего лучше придумать не могу
                var lastEntry = Engine.Instance.Analytics.CurrentAnalyticsSession.AnalyticsEntries.LastOrDefault(entry => entry is NavigationEntry);

                // Only an open entry, with an exit stamp of 0 or less, is closed. A screen entered
                // at 5000 with a state change at 8000 gets duration 3000.
                if (lastEntry is NavigationEntry && (lastEntry as NavigationEntry).ExitTimestamp <= 0)
                {
                    (lastEntry as NavigationEntry).ExitTimestamp = Timestamp;
                    (lastEntry as NavigationEntry).Duration = (lastEntry as NavigationEntry).ExitTimestamp - (lastEntry as NavigationEntry).Timestamp;
                }
            }
        }
    }
}
