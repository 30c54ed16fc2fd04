/*
 * A user action record that stores the action enum as its integer value, plus parent and object
 * ids that stay 0 when not given.
 */
using static BackendLibrary.Backend.Blackbox.Analytics;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
    [JsonObject(Id = "UserActionEntry")]
    public class UserActionEntry : AnalyticsEntry
    {
        [JsonProperty("act")]
        public int Action;
        [JsonProperty("parId")]
        public int ParentId;
        [JsonProperty("objId")]
        public int ObjectId;

        public UserActionEntry(UserActionTypes action, int parentId = 0, int objectId = 0)
        {
            Action = (int)action;
            ParentId = parentId;
            ObjectId = objectId;
        }
    }
}
