/*
 * Static build settings: fixed partner, version, language, application name and protocol values,
 * plus a build mode and server URL that are read from environment variables on every access.
 */
using static BackendLibrary.Backend.ModelFolder.Server;


namespace TorriDor.Configuration
{
    public static class Configuration
    {
        // The setting LP_BUILD_MODE=Test runs this build in the Test build mode (the debug screen, the test server).
        public static BuildMode BuildMode { get { return System.Environment.GetEnvironmentVariable("LP_BUILD_MODE") == "Test" ? BuildMode.Test : BuildMode.Release; } }

        public static int PartnerId { get { return 1303; } }

        public static int VersionPrefix { get { return 30; } }

		public static int DefaultLanguageId { get { return 1; } }

        public static string ApplicationName { get { return "DK"; } }

        public static string ProtocolVersion { get { return "9"; } }

        /// <summary>
        /// The URL is chosen in this order: a non-empty LP_SERVER_URL wins; otherwise Release mode
        /// uses the release server and any other mode uses the test server. For example, with
        /// LP_BUILD_MODE=Test and no LP_SERVER_URL set, TEST_SERVER.UrlGet is returned.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                // The setting LP_SERVER_URL points the app at another server (e.g. a local replacement).
                var url = System.Environment.GetEnvironmentVariable("LP_SERVER_URL");
                if (!string.IsNullOrEmpty(url))
                {
                    return url;
                }
                if (BuildMode == BuildMode.Release)
                {
                    return RELEASE_SERVER.UrlGet;
                }
                return TEST_SERVER.UrlGet;
            }
        }
    }
}
