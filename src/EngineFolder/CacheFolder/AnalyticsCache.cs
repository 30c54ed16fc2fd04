/*
 * Stores each analytics session as one JSON file in isolated storage, named Prefix plus the
 * session id. Serialization uses TypeNameHandling.All so that entry subclasses keep their type
 * names on the way back in, and SendAnalyticsTask later rewrites those names. Loading the newest
 * file and loading every ended session both use the same settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AnalyticsFolder;
using BackendLibrary.CacheFolder;
using Newtonsoft.Json;
using TypeNameHandling = Newtonsoft.Json.TypeNameHandling;

namespace EngineFolder.CacheFolder
{
    public class AnalyticsCache : Cache
    {
        public const string Prefix = "bb_";

        public static void SaveSession(AnalyticsSession session)
        {
            var sb = new StringBuilder();
            using (var writer = new StringWriter(sb))
            {
                var serializer = JsonSerializer.Create(new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                });
                serializer.Serialize(writer, session);
            }
            var data = sb.ToString();
            // FileMode.Create overwrites, so each save replaces the session's whole file.
            SaveStringToFile(Prefix + session.SessionId, data, FileMode.Create);
        }

        public static AnalyticsSession GetLastAnalyticsSession()
        {
            AnalyticsSession analyticsSession = null;
            // The prefix is removed and the rest is parsed as a number. A prefixed file whose rest
            // is not an integer makes Convert.ToInt64 throw. Sorting these numbers compares ids by
            // value, not as text.
            var names = IsolatedStorage.GetFileNames().Where(s => s.StartsWith(Prefix)).Select(name => Convert.ToInt64(name.Replace(Prefix, ""))).ToList();
            if (names.Count > 0)
            {
                names.Sort();
                // The highest id is the latest start time, because ids are start milliseconds.
                string data = LoadStringFromFile(Prefix + names[names.Count - 1]);
                analyticsSession = JsonSerializer.Create(new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                }).Deserialize(new JsonTextReader(new StringReader(data)), typeof(AnalyticsSession)) as AnalyticsSession;
            }
            return analyticsSession;
        }

        public static List<AnalyticsSession> GetAnalyticsSessions(out string logToSend)
        {
            var sessions = new List<AnalyticsSession>();
            var names = IsolatedStorage.GetFileNames();
            var sb = new StringBuilder();
            foreach (var name in names.Where(s => s.StartsWith(Prefix)))
            {
                string data = LoadStringFromFile(name);
                var session = JsonSerializer.Create(new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                }).Deserialize(new JsonTextReader(new StringReader(data)), typeof(AnalyticsSession)) as AnalyticsSession;
                if (session != null)
                {
                    // Unended sessions, such as the one still being recorded, stay on disk and are
                    // left out of both the list and the log.
                    if (session.EndTimestamp > 0)
                    {
                        sessions.Add(session);
                        // The raw JSON is appended one session per line to form the upload body.
                        sb.AppendLine(data);
                    }
                }
            }
            logToSend = sb.ToString();
            return sessions;
        }

        public static void DeleteSession(AnalyticsSession session)
        {
            DeleteFile(Prefix + session.SessionId);
        }
    }
}
