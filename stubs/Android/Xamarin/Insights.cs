// Stand-in for Xamarin Insights (Xamarin.Insights): crash and error reporting with no network; the reports and
// identities the app gives are kept in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin
{
    public static partial class Insights
    {
        public enum Severity { Warning, Error, Critical }

        public sealed class ReportedError
        {
            public Exception Exception;
            public IDictionary<string, string> ExtraData;
            public Severity Severity;
        }

        static readonly object _lock = new object();

        public static event EventHandler<bool> HasPendingCrashReport;

        public static bool IsInitialized { get; private set; }
        public static string ApiKey { get; private set; }

        // The user the reports are tied to: Identify's id and its one extra key/value.
        public static string UserId { get; private set; }
        public static IDictionary<string, string> UserTraits { get; } = new Dictionary<string, string>();

        public static IList<ReportedError> Reports { get; } = new List<ReportedError>();

        public static void Initialize(string apiKey, Context appContext, bool blockOnStartupCrashes)
        {
            ApiKey = apiKey;
            IsInitialized = true;
        }

        public static void Identify(string uid, string key, string value)
        {
            lock (_lock)
            {
                UserId = uid;
                UserTraits[key] = value;
            }
        }

        public static void Report(Exception exception, IDictionary<string, string> extraData, Severity warningLevel)
        {
            lock (_lock)
                Reports.Add(new ReportedError { Exception = exception, ExtraData = extraData, Severity = warningLevel });
        }

        // No crash of an earlier run is kept on the device, so there is nothing to purge.
        public static Task PurgePendingCrashReports() { return Task.CompletedTask; }
    }
}
