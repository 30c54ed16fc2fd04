/*
 * Represents a backend endpoint as a pair of GET and POST URLs derived from one base URL. The
 * preset servers are built once as static readonly instances. GetServerByUrl maps a URL back to a
 * preset, or else to a single shared CustomServer slot.
 */
using System;

namespace BackendLibrary.Backend.ModelFolder
{
    public sealed class Server
    {
        public string UrlGet;
        public string UrlPost;
        public static String IXVAREX_URL = "https://ixvarex.example:";
        public static readonly Server TEST_SERVER = new Server("https://test.syvetor.example/IPLPhoneServerTest");
        public static readonly Server RELEASE_SERVER = new Server("https://release.syvetor.example/IPLPhoneServer");
        public static readonly Server ALPHA_TEST_SERVER = new Server("http://ixvarex.example:8085/ClientTestSystem");
        public static readonly Server AUTOTEST_SERVER = new Server("http://autotest.syvetor.example/IPLPhoneServerAutoTest");
        public static readonly Server DEVELOPMENT_SERVER = new Server("https://atest.syvetor.example/IPLPhoneServer");

        public static Server CustomServer;

        /// <summary>
        /// Matches by exact string comparison against UrlGet, so the caller must pass the full GET
        /// form. An unmatched URL replaces CustomServer, and the previous custom server is no
        /// longer returned.
        /// </summary>
        public static Server GetServerByUrl(string url)
        {
            if (url == RELEASE_SERVER.UrlGet)
            {
                return RELEASE_SERVER;
            }
            if (url == TEST_SERVER.UrlGet)
            {
                return TEST_SERVER;
            }
            if (url == ALPHA_TEST_SERVER.UrlGet)
            {
                return ALPHA_TEST_SERVER;
            }
            if (url == AUTOTEST_SERVER.UrlGet)
            {
                return AUTOTEST_SERVER;
            }
            if (url == DEVELOPMENT_SERVER.UrlGet)
            {
                return DEVELOPMENT_SERVER;
            }

            if (CustomServer != null)
            {
                if (url == CustomServer.UrlGet)
                {
                    return CustomServer;
                }
            }
            CustomServer = new Server(url);
            return CustomServer;
        }

        private Server(string url)
        {
            string serverSuffix = "/PhoneServer";
            // Every "/PhoneServer" is removed before the suffixes are added, so "X/App" and
            // "X/App/PhoneServer" both give UrlGet "X/App/PhoneServer" and UrlPost
            // "X/App/PhoneServerSec/v2".
            this.UrlGet = url.Replace(serverSuffix, "") + serverSuffix;
            this.UrlPost = url.Replace(serverSuffix, "") + "/PhoneServerSec/v2";
        }

        public override string ToString()
        {
            // Returns UrlGet, which GetServerByUrl accepts back and maps to this same instance.
            return this.UrlGet;
        }
    }
}
