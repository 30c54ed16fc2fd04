/*
 * Reports whether the device looks rooted by running four checks in order and stopping at the
 * first one that returns true. The checks look at the build tags, a superuser app file, the usual
 * su binary paths, and the result of running which su. A Java exception from the checks is logged
 * and treated as not rooted.
 */
namespace Frontend.Helpers
{
    using System;
    using System.Linq;

    using Android.OS;

    using BackendLibrary.LogFolder;

    public static class RootHelper
    {
        public static bool IsDeviceRooted()
        {
            try
            {
                return CheckRootMethod1() || CheckRootMethod2() || CheckRootMethod3() || CheckRootMethod4();
            }
            catch (Java.Lang.Exception exc)
            {
                LpLogger.LOG_W("IsDeviceRooted method exception", exc);
            }
            return false;
        }

        private static bool CheckRootMethod1()
        {
            var tags = Build.Tags;

            // True when the build was signed with test keys, which shows up as "test-keys" in the
            // build tags.
            return tags != null && tags.Contains("test-keys");
        }

        private static bool CheckRootMethod2()
        {
            return new Java.IO.File("/system/app/Superuser.apk").Exists();
        }

        private static bool CheckRootMethod3()
        {
            string[] paths = {
                "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su",
                "/system/bin/failsafe/su", "/data/local/su"
            };
            // True if any one of the listed su locations exists.
            return paths.Any(path => new Java.IO.File(path).Exists());
        }

        private static bool CheckRootMethod4()
        {
            try
            {
                // Runs "which su" and treats any first line of output as a found binary; a failure
                // to start the process returns false.
                var reader = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(Java.Lang.Runtime.GetRuntime().Exec(new[] { "/system/xbin/which", "su" }).InputStream));
                return reader.ReadLine() != null;
            }
            catch (Java.Lang.Exception)
            {
                return false;
            }
        }
    }
}
