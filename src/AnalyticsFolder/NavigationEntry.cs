/*
 * Records a move to a screen, given by an upper-cased screen type and an optional object id. When
 * an analytics engine exists, the constructor finds the current session's latest navigation entry.
 * It closes that entry at this entry's timestamp if it is still open, recomputes its duration, and
 * copies its screen type and object id into this entry's previous-screen fields.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
    [JsonObject(Id = "NavigationEntry")]
    public class NavigationEntry : AnalyticsEntry
    {
        [JsonProperty("curST")]
        public string CurrentScreenType;
        [JsonProperty("prevST")]
        public string FromScreenType;
        [JsonProperty("curObj")]
        public int CurrentObjectId;
        [JsonProperty("prevObj")]
        public int PrevObjectId;
        [JsonProperty("exitTS")]
        public long ExitTimestamp;
        [JsonProperty("dur")]
        public long Duration;

        public NavigationEntry(string currentScreenType, int currentObjectId = 0)
        {
            // A null screen type makes ToUpper throw before any session lookup.
            CurrentScreenType = currentScreenType.ToUpper();
            CurrentObjectId = currentObjectId;

            if (Engine.Instance.Analytics != null)
            {
                // O(n) операция, я ничего лучше придумать не могу
                var lastEntry = Engine.Instance.Analytics.CurrentAnalyticsSession.AnalyticsEntries.LastOrDefault(entry => entry is NavigationEntry);
                
                // Если до этого была запись о навигации, то мы заполняем prev и количество времени, потраченное на предыдущей странице
                if (lastEntry is NavigationEntry)
                {
                    // An exit already set, for example by an ApplicationStateEntry, is kept. The
                    // duration is still recomputed from it, so a screen entered at 2000 and exited
                    // at 4500 gets 2500.
                    if ((lastEntry as NavigationEntry).ExitTimestamp <= 0)
                    {
                        (lastEntry as NavigationEntry).ExitTimestamp = Timestamp;
                    }
                    (lastEntry as NavigationEntry).Duration = (lastEntry as NavigationEntry).ExitTimestamp - (lastEntry as NavigationEntry).Timestamp;
                    FromScreenType = (lastEntry as NavigationEntry).CurrentScreenType;
                    PrevObjectId = (lastEntry as NavigationEntry).CurrentObjectId;
                }
            }
        }
    }
}
